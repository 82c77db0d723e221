// Stand-in for the Unity engine's object model (UnityEngine.Object, Component, Behaviour,
// MonoBehaviour, GameObject, Transform): a plain stand-in that lets the game's scripts run headless,
// not a rebuild of the engine. Host.cs drives the life cycle.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;

		public string name { get; set; }

		internal static bool Alive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static implicit operator bool(Object o)
		{
			return Alive(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			if (!Alive(a) || !Alive(b))
			{
				// Two different destroyed objects compare equal here because both count as dead,
				// while Unity compares two non-null references by instance and calls them unequal.
				return !Alive(a) && !Alive(b);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : (other == null && !Alive(this));
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			// Unity's Object.ToString adds the type in brackets after the name; this stub gives
			// the name alone, or null when none was set.
			return name;
		}

		public static Object Instantiate(Object original)
		{
			return Host.Clone(original);
		}

		public static void Destroy(Object obj)
		{
			Host.ScheduleDestroy(obj);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

		public T GetComponent<T>()
		{
			return go.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return go.GetComponent(type);
		}

		public T[] GetComponentsInChildren<T>()
		{
			var found = new List<T>();
			go.transform.Collect(found);
			return found.ToArray();
		}

		// What the renderer stand-in prints for this component, or null when it draws nothing.
		internal virtual string Describe()
		{
			return null;
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
				{
					return;
				}
				isEnabled = value;
				if (this is MonoBehaviour mb)
				{
					Host.SetLiveEnabled(mb, value && mb.awoken && Host.Live(go) && go.activeInHierarchy);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started, liveEnabled;
		[NonSerialized] internal Action awake, onEnable, start, update, fixedUpdate, onDisable, onDestroy, onQuit;
		[NonSerialized] internal Action<bool> onPause;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Host.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			Host.StopCoroutines(this);
		}
	}

	public sealed class Coroutine
	{
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool isPrefab;
		[NonSerialized] internal bool active = true;

		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.go = this;
			components.Add(transform);
			Host.Register(this);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return active && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value)
			{
				return;
			}
			if (!value)
			{
				Host.Deactivate(this);
			}
			active = value;
			if (value && Host.Live(this))
			{
				Host.Activate(this);
			}
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T t && !c.destroyed)
				{
					return t;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(required.type) == null)
				{
					AddComponent(required.type);
				}
			}
			Component c = Host.Attach(this, type);
			if (c is MonoBehaviour mb && Host.Live(this) && activeInHierarchy)
			{
				Host.Wake(mb);
			}
			return c;
		}

		/// <summary>
		/// An undefined tag gives null in this stub, unlike Unity, which throws; here any string
		/// works as a tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Host.SceneObjects())
			{
				if (go.tag == tag && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public void SendMessage(string methodName)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour mb && Host.Invoke(mb, methodName))
				{
					received = true;
				}
			}
			if (!received)
			{
				Host.Log("error: ", "SendMessage " + methodName + " has no receiver!");
			}
		}
	}

	public class Transform : Component
	{
		[NonSerialized] internal Transform parentTransform;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

		// Setting the parent keeps the local values.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				// Unity's parent setter keeps the world position, rotation and scale and
				// recomputes the local values; this one keeps the local values, so the child moves
				// in world space.
				if (parentTransform != null)
				{
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value != null)
				{
					value.children.Add(this);
				}
			}
		}

		public Vector3 position
		{
			get { return TransformPoint(Vector3.zero); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

		internal Vector3 lossyScale
		{
			get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
		}

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localRot * Vector3.Scale(p, localScl) + localPos;
			return parentTransform == null ? local : parentTransform.TransformPoint(local);
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentTransform != null)
			{
				p = parentTransform.InverseTransformPoint(p);
			}
			return Vector3.Unscale(Quaternion.Inverse(localRot) * (p - localPos), localScl);
		}

		internal Vector3 InverseTransformDirection(Vector3 d)
		{
			if (parentTransform != null)
			{
				d = parentTransform.InverseTransformDirection(d);
			}
			return Vector3.Unscale(Quaternion.Inverse(localRot) * d, localScl);
		}

		// Components of type T on this object and its active children, depth first.
		internal void Collect<T>(List<T> found)
		{
			if (!gameObject.activeSelf)
			{
				return;
			}
			foreach (Component c in gameObject.components)
			{
				if (c is T t && !c.destroyed)
				{
					found.Add(t);
				}
			}
			foreach (Transform child in children)
			{
				child.Collect(found);
			}
		}
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class ContextMenu : Attribute
	{
		public readonly string menuItem;

		public ContextMenu(string itemName)
		{
			menuItem = itemName;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public readonly Type type;

		public RequireComponent(Type type)
		{
			this.type = type;
		}
	}
}
