/*
 * Drives one game run through Host. The constructor resets Host with the prefs path and screen
 * size, sends log lines to the writer, registers layer 14 as "GameCollider" and the two scene
 * builders, and then loads scene 0. Run splits each line into words and passes it to Dispatch,
 * which turns commands into mouse, touch, key, text or menu actions and advances frames with
 * Host.RunFrame. Points are given in world units and converted to screen points through
 * Camera.main. Show prints a summary line, the screen description, the music, the sounds heard
 * since the last show and each active board.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One run of the game from the splash scene, driven by typed commands: the player's mouse,
/// touches, keys and typing, the editor's menu items, and a text picture of the screen.
/// </summary>
public class Session
{
	readonly TextWriter output;

	public Session(string prefsPath, int width, int height, TextWriter output)
	{
		this.output = output;
		Host.Reset(prefsPath, width, height);
		Host.LogSink = output.WriteLine;
		Host.Layers["GameCollider"] = 14;
		// Both builders are registered before LoadScene(0), so the scene can be found when it
		// loads.
		Host.Scenes[0] = Scenes.Splash;
		Host.Scenes[1] = Scenes.Game;
		Host.LoadScene(0);
	}

	public bool Ended { get { return Host.QuitRequested; } }

	public void Run(string line)
	{
		// A null separator splits on any whitespace. Blank lines and lines whose first word begins
		// with # do nothing.
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#"))
		{
			return;
		}
		try
		{
			// Leading whitespace is trimmed from the line so that "type" can take its text from a
			// fixed offset.
			Dispatch(w, line.TrimStart());
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
		{
			// Only bad numbers, missing words and unknown enum names are reported here; any other
			// exception propagates to the caller.
			output.WriteLine("bad arguments: " + line.Trim());
		}
	}

	void Dispatch(string[] w, string line)
	{
		switch (w[0])
		{
		case "wait":
			// Seconds are converted to whole frames. For example, with a frame time of 0.02, "wait
			// 1" runs 50 frames. The loop stops early once quit is requested.
			for (int i = (int)Math.Round(Number(w[1]) / Host.FrameTime); i > 0 && !Ended; i--)
			{
				Host.RunFrame();
			}
			break;
		case "click":
			// An optional second argument picks the nth matching object and defaults to the first.
			// The click is a zero-length drag at the object's world position.
			GameObject target = Find(w[1], w.Length > 2 ? int.Parse(w[2]) : 1);
			if (target != null)
			{
				Drag(target.transform.position, target.transform.position, 0);
			}
			break;
		case "tap":
			Drag(Point(w, 1), Point(w, 1), 0);
			break;
		case "drag":
			Drag(Point(w, 1), Point(w, 3), w.Length > 5 ? Number(w[5]) : 0.5f);
			break;
		case "down":
		case "up":
			Mouse(Point(w, 1));
			// The mouse moves before the button changes state, and an optional third number picks
			// the button, defaulting to 0.
			Host.SetButton(w.Length > 3 ? int.Parse(w[3]) : 0, w[0] == "down");
			Host.RunFrame();
			break;
		case "move":
			Mouse(Point(w, 1));
			Host.RunFrame();
			break;
		case "touch":
			// The phase name is matched case-insensitively, and the optional count in the fourth
			// argument defaults to 1.
			TouchPhase phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), w[1], true);
			Host.SetTouches(new Touch(0, Screen(Point(w, 2)), w.Length > 4 ? int.Parse(w[4]) : 1, phase));
			Host.RunFrame();
			break;
		case "key":
			if (w[1] != "escape")
			{
				// Only escape is supported; any other key ends up reported as bad arguments.
				throw new ArgumentException();
			}
			Host.SetKeyUp(KeyCode.Escape);
			Host.RunFrame();
			break;
		case "type":
			// Uses the first active object, in scene order, that has a text input.
			tk2dUITextInput input = Host.SceneObjects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<tk2dUITextInput>()).FirstOrDefault(i => i != null);
			if (input == null)
			{
				output.WriteLine("no text input on the screen");
				break;
			}
			// Everything after "type " is kept as the text, inner spaces included. For example,
			// "type Ann Lee" sets "Ann Lee", and a bare "type" sets an empty string.
			input.Text = line.Length > 4 ? line.Substring(5) : "";
			Host.RunFrame();
			break;
		case "show":
			Show();
			break;
		case "menu":
			// The menu item is the remaining words rejoined with single spaces.
			Menu(w[1], string.Join(" ", w.Skip(2)));
			break;
		case "pause":
		case "resume":
			Host.Pause(w[0] == "pause");
			break;
		case "quit":
			Host.Quit();
			break;
		default:
			output.WriteLine("unknown command: " + w[0]);
			break;
		}
	}

	#region Input
	static float Number(string text)
	{
		// Invariant culture makes "0.5" parse the same way under any locale.
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	static Vector3 Point(string[] w, int at)
	{
		return new Vector3(Number(w[at]), Number(w[at + 1]), 0);
	}

	static Vector3 Screen(Vector3 world)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		p.z = 0;
		return p;
	}

	static void Mouse(Vector3 world)
	{
		Host.SetMouse(Screen(world));
	}

	// Left button down at from, moved over the given time, up at to; a click when both are one point.
	static void Drag(Vector3 from, Vector3 to, float seconds)
	{
		Mouse(from);
		Host.SetButton(0, true);
		Host.RunFrame();
		// There is one frame for the press, one per step and one for the release. For example, 0.5
		// s at a frame time of 0.02 gives 25 steps, or 27 frames, and 0 s gives just 2 frames.
		int steps = (int)Math.Round(seconds / Host.FrameTime);
		for (int i = 1; i <= steps; i++)
		{
			Mouse(from + (to - from) * ((float)i / steps));
			Host.RunFrame();
		}
		Mouse(to);
		Host.SetButton(0, false);
		Host.RunFrame();
	}

	GameObject Find(string name, int nth)
	{
		// The name also matches with "(Clone)" appended, the suffix Unity gives to instantiated
		// copies. Skip picks the nth match in Host's scene order.
		GameObject found = Host.SceneObjects().Where(go => go.activeInHierarchy && (go.name == name || go.name == name + "(Clone)")).Skip(nth - 1).FirstOrDefault();
		if (found == null)
		{
			output.WriteLine("no active object named " + name + (nth > 1 ? " (" + nth + ")" : ""));
		}
		return found;
	}

	// Runs a [ContextMenu] item of the object's scripts; like the editor, only one that takes no parameters.
	void Menu(string objectName, string item)
	{
		GameObject go = Find(objectName, 1);
		if (go == null)
		{
			return;
		}
		foreach (MonoBehaviour mb in Host.Components(go).OfType<MonoBehaviour>())
		{
			// Walks from the concrete type down to its bases, with DeclaredOnly, so private
			// methods of base classes are checked too. The first match wins, derived types before
			// bases.
			for (Type t = mb.GetType(); t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.GetCustomAttributes<ContextMenu>().Any(a => a.menuItem == item))
					{
						Host.Invoke(mb, m.Name);
						return;
					}
				}
			}
		}
		output.WriteLine("no menu item \"" + item + "\" on " + objectName);
	}
	#endregion

	#region Show
	void Show()
	{
		// The field of view is printed only when a SceneManager exists and it has at least one
		// perspective camera.
		Camera[] perspective = SceneManager.Instance != null ? SceneManager.Instance.AllPerspectiveCameras : new Camera[0];
		output.WriteLine(string.Format(CultureInfo.InvariantCulture, "-- {0:F2} s, screen {1}x{2}, platform {3}{4}, background {5} --", Time.time, UnityEngine.Screen.width, UnityEngine.Screen.height,
			tk2dSystem.CurrentPlatform, perspective.Length > 0 ? string.Format(CultureInfo.InvariantCulture, ", perspective fov {0:F1}", perspective[0].fieldOfView) : "", Camera.main.backgroundColor));
		// Blocks are left out of the screen description; each board is printed separately by
		// ShowBoard.
		foreach (string line in Host.DescribeScreen(go => go.GetComponent<BlockModel>() == null))
		{
			output.WriteLine(line);
		}
		GameObject audio = Host.SceneObjects().FirstOrDefault(go => go.GetComponent<AudioManager>() != null);
		if (audio != null)
		{
			AudioSource music = audio.GetComponent<AudioSource>();
			output.WriteLine(string.Format(CultureInfo.InvariantCulture, "music: {0} {1}, volume {2:F2}; master volume {3:F2}", music.clip == null ? "none" : music.clip.name,
				music.isPlaying ? "playing" : "stopped", music.volume, AudioListener.volume));
		}
		output.WriteLine("sounds: " + (Host.Sounds.Count == 0 ? "none" : string.Join(", ", Host.Sounds)));
		// Sounds are cleared after printing, so each show lists only the sounds heard since the
		// previous one.
		Host.Sounds.Clear();
		foreach (BlockManager board in Host.SceneObjects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<BlockManager>()).Where(b => b != null))
		{
			ShowBoard(board);
		}
	}

	// Each ring, inner to outer, as colour letters by column, read from where the blocks stand; the
	// selected ring is marked with *.
	void ShowBoard(BlockManager board)
	{
		var rows = new char[board.NumRings][];
		for (int i = 0; i < rows.Length; i++)
		{
			rows[i] = new string('.', board.NumColumns).ToCharArray();
		}
		foreach (BlockModel block in board.GetComponentsInChildren<BlockModel>())
		{
			Vector2 polar = PolarCoordinates.CartesianToPolar(block.transform.localPosition, Vector2.zero);
			// This inverts BlockModel's placement. A block in ring k sits at radius baseHeight +
			// (k + 0.5) × blockHeight, which floors back to k. A block still moving out from the
			// centre gives a negative ring and is skipped.
			int ring = (int)Math.Floor((polar.x - board.baseHeight) / board.blockHeight);
			// A block in column c stands at angle (c + 0.5) / N × 2π, so this works out to c. For
			// example, with N = 12 and c = 3, 3.5 − 0.5 rounds to 3.
			int column = (int)Math.Round(polar.y / (2 * Mathf.PI) * board.NumColumns - 0.5f);
			if (ring >= 0 && ring < rows.Length)
			{
				// The double modulo wraps negative columns, so −1 becomes N − 1.
				rows[ring][(column % board.NumColumns + board.NumColumns) % board.NumColumns] = "RGB"[block.GetColour()];
			}
		}
		// The selected ring is the RingView on layer 10, and its start height is converted back to
		// a rounded ring index. Without one, selected stays −1 and no ring is marked.
		RingView selection = board.GetComponentsInChildren<RingView>().FirstOrDefault(r => r.gameObject.layer == 10);
		int selected = selection == null ? -1 : Mathf.RoundToInt((selection.startHeight() - board.baseHeight) / board.blockHeight);
		output.WriteLine("board " + board.Mode.Name + ":");
		for (int i = 0; i < rows.Length; i++)
		{
			output.WriteLine("  ring " + i + (i == selected ? "* " : "  ") + new string(rows[i]));
		}
	}
	#endregion
}
