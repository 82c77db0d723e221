// Stand-in for the 2D Toolkit (tk2d): a small working replacement with only the members the game
// calls. Sprites keep a colour and a sprite name, text meshes keep their text, UI items are pressed
// by the left mouse button through the camera ray, as tk2d's UI manager does in a scene.
using System;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
	Color tint = Color.white;
	string sprite = "";

	public Color color { get { return tint; } set { tint = value; } }

	public bool SetSprite(string spriteName)
	{
		sprite = spriteName;
		return true;
	}

	internal override string Describe()
	{
		return tint.a <= 0 ? null : "sprite " + sprite + (tint == Color.white ? "" : " " + tint);
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

// A font asset; blank placeholder.
public class tk2dFontData : UnityEngine.Object
{
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
	// Estimated glyph size in world units at scale 1.
	public static float CharWidth = 0.12f, LineHeight = 0.24f;

	string shown = "";
	Color tint = Color.white;
	Vector3 textScale = Vector3.one;

	public string text { get { return shown; } set { shown = value ?? ""; } }
	public Color color { get { return tint; } set { tint = value; } }
	public Vector3 scale { get { return textScale; } set { textScale = value; } }
	public TextAnchor anchor { get; set; }
	public tk2dFontData font { get; set; }

	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = str.Split('\n');
		int longest = 0;
		foreach (string line in lines)
		{
			longest = Math.Max(longest, line.Length);
		}
		return new Bounds(Vector3.zero, new Vector3(longest * CharWidth * textScale.x, lines.Length * LineHeight * textScale.y, 0));
	}

	internal override string Describe()
	{
		if (tint.a <= 0 || shown.Length == 0)
		{
			return null;
		}
		string size = textScale.x == 1 ? "" : string.Format(System.Globalization.CultureInfo.InvariantCulture, " x{0:F2}", textScale.x);
		return "\"" + shown.Replace("\n", "\\n") + "\"" + (tint == Color.white ? "" : " " + tint) + size;
	}
}

public struct tk2dUITouch
{
	public tk2dUITouch(TouchPhase phase, int fingerId, Vector2 position, Vector2 deltaPosition, float deltaTime)
	{
	}
}

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";
	bool pressed, over;

	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;
	public event Action OnRelease;

	public bool Press(tk2dUITouch touch)
	{
		pressed = over = true;
		OnDown?.Invoke();
		return true;
	}

	// The pointer left the item while held: it is up, but not released.
	internal void Exit()
	{
		if (pressed && over)
		{
			over = false;
			OnUp?.Invoke();
		}
	}

	// After a press, still over the item: OnUp, OnClick and the scene-set message to the scene-set
	// target. Then OnRelease in any case.
	public void Release()
	{
		if (!pressed)
		{
			return;
		}
		pressed = false;
		if (over)
		{
			OnUp?.Invoke();
			OnClick?.Invoke();
			if (sendMessageTarget != null && SendMessageOnClickMethodName.Length > 0)
			{
				sendMessageTarget.SendMessage(SendMessageOnClickMethodName);
			}
		}
		OnRelease?.Invoke();
	}
}

public class tk2dUITextInput : MonoBehaviour
{
	// The field the last left press hit; a press anywhere else takes the focus away.
	internal static tk2dUITextInput focused;
	string typed = "";

	public string Text { get { return typed; } set { typed = value ?? ""; } }
	public bool IsFocus { get { return focused == this; } }

	internal override string Describe()
	{
		return "input \"" + typed + "\"";
	}
}

public static class tk2dUITime
{
	public static float deltaTime { get { return Time.deltaTime; } }
}

public static class tk2dSystem
{
	public static string CurrentPlatform { get; set; }
}

public class tk2dCamera : MonoBehaviour
{
	// The visible world rectangle of the camera on this object.
	public Rect ScreenExtents
	{
		get
		{
			Camera cam = GetComponent<Camera>();
			Vector3 low = cam.ScreenToWorldPoint(Vector3.zero), high = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
			return new Rect(low.x, low.y, high.x - low.x, high.y - low.y);
		}
	}
}

// What tk2d's UI manager does in a scene: a left press presses the UI item whose collider is the
// nearest hit along the camera ray and focuses the text input it hits; moving off it lets it up;
// the release releases it.
static class tk2dUIManager
{
	internal static tk2dUIItem held;

	static Collider Under(Camera cam)
	{
		RaycastHit hit;
		return Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit) ? hit.collider : null;
	}

	internal static void Tick()
	{
		Camera cam = Camera.main;
		if (cam == null)
		{
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			Collider pressed = Under(cam);
			held = pressed?.GetComponent<tk2dUIItem>();
			tk2dUITextInput.focused = pressed?.GetComponent<tk2dUITextInput>();
			if (held != null)
			{
				held.Press(new tk2dUITouch(TouchPhase.Began, 0, Input.mousePosition, Vector2.zero, 0));
			}
		}
		else if (held != null && Under(cam)?.gameObject != held.gameObject)
		{
			held.Exit();
		}
		if (Input.GetMouseButtonUp(0) && held != null)
		{
			tk2dUIItem item = held;
			held = null;
			item.Release();
		}
	}
}
