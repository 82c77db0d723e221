// Stand-in for the Unity player's services: cameras and screen, the fader's GUITexture, audio (a
// device stand-in: state is kept and one-shots are recorded, nothing is heard), input set by the
// host each frame, simulated time, scene loading, PlayerPrefs in a plain text file, and logging.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	// Orthographic: orthographicSize world units above and below the centre fill Screen.height pixels.
	public class Camera : Behaviour
	{
		public float orthographicSize = 4;
		float fov = 60;
		Color background = Color.clear;

		/// <summary>
		/// Only stored: every conversion in this class treats the camera as orthographic, while
		/// Unity projects a perspective camera with this angle.
		/// </summary>
		public float fieldOfView { get { return fov; } set { fov = value; } }
		public Color backgroundColor { get { return background; } set { background = value; } }

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Host.SceneObjects())
				{
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled && go.tag == "MainCamera" && go.activeInHierarchy)
					{
						return cam;
					}
				}
				return null;
			}
		}

		float UnitsPerPixel { get { return 2 * orthographicSize / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
		}

		// Looks along +z from the camera's plane.
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 origin = ScreenToWorldPoint(p);
			origin.z = transform.position.z;
			// The direction stays +z whatever the camera's rotation, where Unity uses the camera's
			// forward axis and starts the ray at the near clip plane.
			return new Ray(origin, new Vector3(0, 0, 1));
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 480;
		public static int height { get; internal set; } = 800;
	}

	public class GUITexture : Behaviour
	{
		Color tint = Color.white;

		public Color color { get { return tint; } set { tint = value; } }
		public Rect pixelInset { get; set; }

		internal override string Describe()
		{
			return enabled && tint.a > 0 ? "full screen " + tint : null;
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; }
		public int priority { get; set; }
		public bool isPlaying { get; private set; }

		public void Play()
		{
			// isPlaying stays true until Stop is called, while Unity's turns false once a
			// non-looping clip ends; nothing is heard.
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip oneShot)
		{
			Host.Sounds.Add(oneShot == null ? "(none)" : oneShot.name);
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1;
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public Touch(int fingerId, Vector2 position, int tapCount, TouchPhase phase)
		{
			this.fingerId = fingerId;
			this.position = position;
			this.tapCount = tapCount;
			this.phase = phase;
		}

		public int fingerId { get; }
		public Vector2 position { get; }
		public int tapCount { get; }
		public TouchPhase phase { get; }
	}

	public enum KeyCode
	{
		None,
		Escape
	}

	public enum TextAnchor
	{
		MiddleCenter,
		MiddleRight
	}

	// What the host set for the current frame: button and key edges last one frame.
	public static class Input
	{
		internal static Vector3 mouse;
		internal static bool[] down = new bool[3], up = new bool[3];
		internal static Touch[] touchList = new Touch[0];
		internal static List<KeyCode> keysUp = new List<KeyCode>();

		public static Vector3 mousePosition { get { return mouse; } }
		public static Touch[] touches { get { return touchList; } }

		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return down[button]; }
		public static bool GetMouseButtonUp(int button) { return up[button]; }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
	}

	public static class Application
	{
		public static void LoadLevel(int index)
		{
			Host.pendingLevel = index;
		}

		public static void Quit()
		{
			Host.Quit();
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Log("", message); }
		public static void LogWarning(object message) { Host.Log("warning: ", message); }
		public static void LogError(object message) { Host.Log("error: ", message); }
	}

	// Editor drawing: nothing in the player shows it.
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	// Kept in a plain text file whose path the host sets: read at start, written by Save.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		internal static string path;

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }

		public static void Save()
		{
			if (path == null)
			{
				return;
			}
			var text = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in values)
			{
				text.Append(Escape(pair.Key)).Append('\t').Append(pair.Value is int ? 'i' : 's').Append('\t').Append(Escape(Convert.ToString(pair.Value, CultureInfo.InvariantCulture))).Append('\n');
			}
			File.WriteAllText(path, text.ToString());
		}

		internal static void Load(string file)
		{
			path = file;
			values.Clear();
			if (!File.Exists(file))
			{
				return;
			}
			foreach (string line in File.ReadAllLines(file))
			{
				string[] parts = line.Split('\t');
				if (parts.Length == 3)
				{
					values[Unescape(parts[0])] = parts[1] == "i" ? int.Parse(parts[2], CultureInfo.InvariantCulture) : (object)Unescape(parts[2]);
				}
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
		}

		static string Unescape(string s)
		{
			var text = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char next = s[++i];
					text.Append(next == 't' ? '\t' : next == 'n' ? '\n' : next);
				}
				else
				{
					text.Append(s[i]);
				}
			}
			return text.ToString();
		}
	}
}
