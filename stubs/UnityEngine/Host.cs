// Stand-in for the Unity player's main loop, and the host-facing surface that example/ uses (not
// Unity API): scenes built by registered builders, prefabs held outside the scene, messages found by
// name at any access level, frames in simulated time, coroutines, and the screen as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public static float FrameTime = 0.02f;
		public static Action<string> LogSink;
		public static readonly List<string> Sounds = new List<string>();
		public static readonly List<string> Errors = new List<string>();
		public static readonly Dictionary<string, int> Layers = new Dictionary<string, int>();
		public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
		public static bool QuitRequested { get; private set; }
		public static int Frame { get; private set; }

		internal static int pendingLevel = -1;
		static bool loading;
		static double clock, levelClock;
		static List<GameObject> objects = new List<GameObject>();
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<Routine> routines = new List<Routine>();
		static List<Object> doomed = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator steps;
			public int resumeFrame;
			public double resumeTime;
			public bool done;
		}

		#region Host surface
		// A fresh player: no objects, time zero, no input, PlayerPrefs read from the given file.
		public static void Reset(string prefsPath, int screenWidth, int screenHeight)
		{
			objects = new List<GameObject>();
			behaviours = new List<MonoBehaviour>();
			routines = new List<Routine>();
			doomed = new List<Object>();
			Sounds.Clear();
			Errors.Clear();
			Scenes.Clear();
			Layers.Clear();
			Holoville.HOTween.HOTween.tweens.Clear();
			tk2dUIManager.held = null;
			tk2dUITextInput.focused = null;
			QuitRequested = false;
			pendingLevel = -1;
			Frame = 0;
			clock = levelClock = 0;
			Time.time = Time.timeSinceLevelLoad = Time.realtimeSinceStartup = Time.deltaTime = 0;
			Screen.width = screenWidth;
			Screen.height = screenHeight;
			AudioListener.volume = 1;
			ClearInput();
			PlayerPrefs.Load(prefsPath);
		}

		// A prefab: an object held outside the scene, which gets no messages; Instantiate copies it.
		public static GameObject Prefab(string name)
		{
			return new GameObject(name) { isPrefab = true };
		}

		public static void LoadScene(int index)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.transform.parent == null)
				{
					DestroyNow(go);
				}
			}
			objects.RemoveAll(go => go.destroyed);
			HOTweenPurge();
			levelClock = 0;
			Time.timeSinceLevelLoad = 0;
			loading = true;
			try
			{
				Scenes[index]();
			}
			finally
			{
				loading = false;
			}
			foreach (GameObject go in SceneObjects().ToArray())
			{
				if (go.transform.parent == null && go.activeSelf)
				{
					Activate(go);
				}
			}
		}

		public static void SetMouse(Vector3 screenPosition)
		{
			Input.mouse = screenPosition;
		}

		public static void SetButton(int button, bool pressed)
		{
			(pressed ? Input.down : Input.up)[button] = true;
		}

		public static void SetTouches(params Touch[] touches)
		{
			Input.touchList = touches;
		}

		public static void SetKeyUp(KeyCode key)
		{
			Input.keysUp.Add(key);
		}

		public static void RunFrame()
		{
			Frame++;
			clock += FrameTime;
			levelClock += FrameTime;
			Time.deltaTime = FrameTime;
			// realtimeSinceStartup follows the simulated clock, so it advances only inside
			// RunFrame. In Unity it is wall-clock time and keeps moving between frames.
			Time.time = Time.realtimeSinceStartup = (float)clock;
			Time.timeSinceLevelLoad = (float)levelClock;
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.liveEnabled && !mb.started)
				{
					mb.started = true;
					Send(mb.start, mb);
				}
			}
			// FixedUpdate runs exactly once per frame, before Update, using the frame's deltaTime.
			// Unity instead runs it on its own fixed timestep, zero or more times per frame.
			Each(mb => mb.fixedUpdate);
			Guard(tk2dUIManager.Tick);
			Each(mb => mb.update);
			foreach (Routine r in routines.ToArray())
			{
				if (!r.done && Frame >= r.resumeFrame && clock >= r.resumeTime)
				{
					Advance(r);
				}
			}
			routines.RemoveAll(r => r.done);
			Guard(() => Holoville.HOTween.HOTween.Step(FrameTime));
			foreach (Object o in doomed.ToArray())
			{
				if (o is GameObject go)
				{
					DestroyNow(go);
				}
				else if (o is Component c && !c.destroyed)
				{
					DestroyComponent(c);
				}
			}
			doomed.Clear();
			objects.RemoveAll(go => go.destroyed);
			behaviours.RemoveAll(mb => mb.destroyed);
			ClearInput();
			if (pendingLevel >= 0)
			{
				int level = pendingLevel;
				pendingLevel = -1;
				LoadScene(level);
			}
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in Awakened().ToArray())
			{
				if (mb.onPause != null)
				{
					Send(() => mb.onPause(paused), mb);
				}
			}
		}

		// OnApplicationQuit to every object, PlayerPrefs saved, the host's loop ends.
		public static void Quit()
		{
			foreach (MonoBehaviour mb in Awakened().ToArray())
			{
				Send(mb.onQuit, mb);
			}
			PlayerPrefs.Save();
			QuitRequested = true;
		}

		public static IEnumerable<GameObject> SceneObjects()
		{
			return objects.Where(InScene);
		}

		// The renderer stand-in: each visible thing on the screen, nearest the camera first, then top
		// to bottom and left to right.
		public static List<string> DescribeScreen(Func<GameObject, bool> include)
		{
			Camera cam = Camera.main;
			Vector3 low = cam.ScreenToWorldPoint(Vector3.zero), high = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
			var lines = new List<(float z, float y, float x, string text)>();
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy || !include(go))
				{
					continue;
				}
				Renderer r = go.GetComponent<Renderer>();
				Vector3 p = go.transform.position, s = go.transform.lossyScale;
				foreach (Component c in go.components)
				{
					string text = c.Describe();
					bool fullScreen = c is GUITexture;
					if (text == null || (!fullScreen && ((r != null && !r.enabled) || s.x == 0 || s.y == 0
						|| p.x < low.x - 0.01f || p.x > high.x + 0.01f || p.y < low.y - 0.01f || p.y > high.y + 0.01f)))
					{
						continue;
					}
					string where = fullScreen ? "" : string.Format(CultureInfo.InvariantCulture, " at ({0:F2}, {1:F2})", p.x, p.y)
						+ (Math.Abs(s.x - 1) < 0.005f ? "" : string.Format(CultureInfo.InvariantCulture, " size {0:F2}", s.x));
					lines.Add((fullScreen ? float.MinValue : p.z, -(float)Math.Round(p.y, 2), (float)Math.Round(p.x, 2), go.name + ": " + text + where));
				}
			}
			return lines.OrderBy(l => l.z).ThenBy(l => l.y).ThenBy(l => l.x).Select(l => l.text).ToList();
		}

		public static IEnumerable<Component> Components(GameObject go)
		{
			return go.components.Where(c => !c.destroyed).ToArray();
		}

		// Runs a method found by name at any access level, as SendMessage and the editor's menu do.
		public static bool Invoke(MonoBehaviour mb, string methodName, params object[] args)
		{
			MethodInfo method = Find(mb.GetType(), methodName, args.Length);
			if (method == null)
			{
				return false;
			}
			Send(() => method.Invoke(mb, args), mb);
			return true;
		}
		#endregion

		#region Life cycle
		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		static bool InScene(GameObject go)
		{
			Transform t = go.transform;
			while (t.parentTransform != null)
			{
				t = t.parentTransform;
			}
			return !go.destroyed && !t.gameObject.isPrefab;
		}

		internal static bool Live(GameObject go)
		{
			return !loading && InScene(go);
		}

		static IEnumerable<MonoBehaviour> Awakened()
		{
			return behaviours.Where(mb => mb.awoken && !mb.destroyed && InScene(mb.go) && mb.go.activeInHierarchy);
		}

		internal static Component Attach(GameObject go, Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			c.name = go.name;
			go.components.Add(c);
			if (c is MonoBehaviour mb)
			{
				// No LateUpdate or OnGUI is looked up, so those methods never run here, unlike in
				// Unity.
				mb.awake = Message(mb, "Awake");
				mb.onEnable = Message(mb, "OnEnable");
				mb.start = Message(mb, "Start");
				mb.update = Message(mb, "Update");
				mb.fixedUpdate = Message(mb, "FixedUpdate");
				mb.onDisable = Message(mb, "OnDisable");
				mb.onDestroy = Message(mb, "OnDestroy");
				mb.onQuit = Message(mb, "OnApplicationQuit");
				MethodInfo pause = Find(type, "OnApplicationPause", 1);
				mb.onPause = pause == null ? null : (Action<bool>)pause.CreateDelegate(typeof(Action<bool>), mb);
				behaviours.Add(mb);
			}
			return c;
		}

		static Action Message(MonoBehaviour mb, string name)
		{
			MethodInfo method = Find(mb.GetType(), name, 0);
			return method == null ? null : (Action)method.CreateDelegate(typeof(Action), mb);
		}

		static MethodInfo Find(Type type, string name, int parameters)
		{
			MethodInfo found;
			if (!methods.TryGetValue((type, name + parameters), out found))
			{
				for (Type t = type; t != null && found == null; t = t.BaseType)
				{
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
				}
				methods[(type, name + parameters)] = found;
			}
			return found;
		}

		internal static void Send(Action message, MonoBehaviour mb)
		{
			if (message == null)
			{
				return;
			}
			try
			{
				message();
			}
			catch (Exception e)
			{
				Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				Errors.Add(inner.ToString());
				Log("error: ", "exception in " + mb.name + ": " + inner.GetType().Name + ": " + inner.Message);
			}
		}

		static void Guard(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Errors.Add(e.ToString());
				Log("error: ", "exception: " + e.GetType().Name + ": " + e.Message);
			}
		}

		static void Each(Func<MonoBehaviour, Action> message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.liveEnabled && mb.started && !mb.destroyed && mb.go.activeInHierarchy)
				{
					Send(message(mb), mb);
				}
			}
		}

		internal static void SetLiveEnabled(MonoBehaviour mb, bool value)
		{
			if (mb.liveEnabled != value)
			{
				mb.liveEnabled = value;
				Send(value ? mb.onEnable : mb.onDisable, mb);
			}
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Send(mb.awake, mb);
			}
			if (!mb.destroyed && mb.go.activeInHierarchy && Live(mb.go))
			{
				SetLiveEnabled(mb, mb.enabled);
			}
		}

		// Awake and OnEnable for the active part of a hierarchy that has just become active.
		internal static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy || go.destroyed)
			{
				return;
			}
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.destroyed)
				{
					Wake(mb);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				Activate(child.gameObject);
			}
		}

		// OnDisable for the active part of a hierarchy about to become inactive; its coroutines stop.
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb)
				{
					SetLiveEnabled(mb, false);
					StopCoroutines(mb);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				Deactivate(child.gameObject);
			}
		}

		internal static void ScheduleDestroy(Object obj)
		{
			if (Object.Alive(obj) && !doomed.Contains(obj))
			{
				doomed.Add(obj);
			}
		}

		static void DestroyNow(GameObject go)
		{
			if (go.destroyed)
			{
				return;
			}
			Deactivate(go);
			Retire(go);
			go.transform.parent = null;
		}

		static void Retire(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb && mb.awoken)
				{
					Send(mb.onDestroy, mb);
				}
				c.destroyed = true;
			}
			go.destroyed = true;
			foreach (Transform child in go.transform.children.ToArray())
			{
				Retire(child.gameObject);
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				SetLiveEnabled(mb, false);
				StopCoroutines(mb);
				if (mb.awoken)
				{
					Send(mb.onDestroy, mb);
				}
			}
			c.destroyed = true;
			c.go.components.Remove(c);
		}
		#endregion

		#region Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator steps)
		{
			if (!owner.go.activeInHierarchy)
			{
				Log("error: ", "Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var r = new Routine { owner = owner, steps = steps };
			routines.Add(r);
			Advance(r);
			return new Coroutine();
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Routine r in routines)
			{
				if (r.owner == (object)owner)
				{
					r.done = true;
				}
			}
		}

		// Runs to the next yield: null waits a frame, WaitForSeconds until that much time has passed.
		static void Advance(Routine r)
		{
			bool more = false;
			Send(() => more = r.steps.MoveNext(), r.owner);
			if (!more)
			{
				r.done = true;
				return;
			}
			r.resumeFrame = Frame + 1;
			// Any yielded value other than WaitForSeconds, including a Coroutine or
			// WaitForEndOfFrame, just waits one frame. Unity would wait for that coroutine to
			// finish or for the end of the frame.
			r.resumeTime = r.steps.Current is WaitForSeconds wait ? clock + wait.seconds - 1e-4 : 0;
		}
		#endregion

		#region Instantiate
		internal static Object Clone(Object original)
		{
			GameObject root = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			bool wasLoading = loading;
			loading = true;
			GameObject copy;
			try
			{
				copy = CopyTree(root, map);
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component)
					{
						CopyFields(pair.Key, pair.Value, map);
					}
				}
				copy.name = root.name + "(Clone)";
			}
			finally
			{
				loading = wasLoading;
			}
			if (Live(copy))
			{
				Activate(copy);
			}
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components)
			{
				if (!(c is Transform) && !c.destroyed)
				{
					map[c] = Attach(go, c.GetType());
				}
			}
			foreach (Transform child in source.transform.children)
			{
				CopyTree(child.gameObject, map).transform.parent = go.transform;
			}
			return go;
		}

		// Public (or [SerializeField]) fields of the game's scripts, every field of the stand-ins'
		// own components; references into the copied hierarchy point into the copy.
		static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
			{
				bool own = t.Assembly == typeof(Host).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)
						|| (!own && !f.IsPublic && !f.IsDefined(typeof(SerializeField))))
					{
						continue;
					}
					object value = CopyValue(f.GetValue(source), f.FieldType, map, own);
					if (value != null || !f.FieldType.IsValueType)
					{
						f.SetValue(target, value);
					}
				}
			}
		}

		static object CopyValue(object value, Type type, Dictionary<Object, Object> map, bool own)
		{
			if (value == null || type.IsValueType || value is string)
			{
				return value;
			}
			if (value is Object o)
			{
				return map.TryGetValue(o, out Object copy) ? copy : o;
			}
			if (value is Array array)
			{
				var result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					result.SetValue(CopyValue(array.GetValue(i), result.GetType().GetElementType(), map, own), i);
				}
				return result;
			}
			// A game script's field holding a List or another [Serializable] class becomes null in
			// the copy. Unity's Instantiate would copy its serialized contents instead.
			return own ? value : null;
		}
		#endregion

		#region Input and logging
		static void ClearInput()
		{
			Array.Clear(Input.down, 0, 3);
			Array.Clear(Input.up, 0, 3);
			Input.touchList = new Touch[0];
			Input.keysUp.Clear();
		}

		internal static void Log(string kind, object message)
		{
			LogSink?.Invoke(kind + message);
		}

		static void HOTweenPurge()
		{
			Holoville.HOTween.HOTween.tweens.RemoveAll(t => t.target is Object o && !Object.Alive(o));
		}
		#endregion
	}
}
