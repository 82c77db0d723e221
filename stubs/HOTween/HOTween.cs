// Stand-in for HOTween: a small working replacement. Tweens advance by Time.deltaTime after their
// delay and set the named field or property of their target through the eases the game uses.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween
{
	/// <summary>
	/// Only nine eases exist in this stub. HOTween's EaseType also has many more, such as the
	/// elastic and bounce eases.
	/// </summary>
	public enum EaseType
	{
		Linear,
		EaseInSine,
		EaseOutSine,
		EaseInQuad,
		EaseInOutQuad,
		EaseInCubic,
		EaseInBack,
		EaseOutBack,
		EaseInOutBack
	}

	public class TweenEvent
	{
		public readonly object[] parms;

		internal TweenEvent(object[] parms)
		{
			this.parms = parms;
		}
	}

	public class TweenParms
	{
		internal readonly List<(string name, ABSTweenPlugin plugin)> props = new List<(string, ABSTweenPlugin)>();
		internal float delay;
		internal EaseType ease = EaseType.Linear;
		internal float overshoot = 1.70158f;
		internal Action onComplete;
		internal TweenDelegate.TweenCallback onUpdate;

		public TweenParms Prop(string propName, ABSTweenPlugin plugin)
		{
			props.Add((propName, plugin));
			return this;
		}

		// A plain end value.
		public TweenParms Prop(string propName, object endValue)
		{
			// Only float, Color and Vector3 end values work here; any other type fails the cast to
			// Vector3. HOTween instead picks a plugin for more types, such as int, Vector2 and
			// Quaternion.
			return Prop(propName, endValue is float f ? new PlugFloat(f) : endValue is UnityEngine.Color c ? new PlugColor(c) : (ABSTweenPlugin)new PlugVector3((UnityEngine.Vector3)endValue));
		}

		public TweenParms Delay(float seconds)
		{
			delay = seconds;
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			ease = easeType;
			return this;
		}

		public TweenParms Ease(EaseType easeType, float backOvershoot)
		{
			ease = easeType;
			overshoot = backOvershoot;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback callback)
		{
			onComplete = () => callback();
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms callback, params object[] callbackParms)
		{
			onComplete = () => callback(new TweenEvent(callbackParms));
			return this;
		}

		public TweenParms OnUpdate(TweenDelegate.TweenCallback callback)
		{
			onUpdate = callback;
			return this;
		}
	}

	/// <summary>
	/// This stub's Tweener has no public members, so a returned tween can't be paused, played or
	/// killed through itself as HOTween's can.
	/// </summary>
	public class Tweener
	{
		internal object target;
		internal float duration, elapsed;
		internal TweenParms parms;
		internal bool started, finished;
		internal Func<object> [] getters;
		internal Action<object>[] setters;
		internal object[] from, to;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			this.duration = duration;
			this.parms = parms;
			int n = parms.props.Count;
			getters = new Func<object>[n];
			setters = new Action<object>[n];
			from = new object[n];
			to = new object[n];
			for (int i = 0; i < n; i++)
			{
				string name = parms.props[i].name;
				PropertyInfo p = target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
				FieldInfo f = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public);
				if (p == null && f == null)
				{
					throw new ArgumentException("HOTween: no property or field '" + name + "' on " + target.GetType().Name);
				}
				getters[i] = p != null ? () => p.GetValue(target) : () => f.GetValue(target);
				setters[i] = p != null ? v => p.SetValue(target, v) : v => f.SetValue(target, v);
			}
		}

		// Reads the start values; a From tween has already set its own.
		internal void Begin()
		{
			if (started)
			{
				return;
			}
			started = true;
			for (int i = 0; i < getters.Length; i++)
			{
				if (to[i] == null)
				{
					from[i] = getters[i]();
					to[i] = parms.props[i].plugin.End(from[i]);
				}
			}
		}

		internal void Apply(float t)
		{
			for (int i = 0; i < setters.Length; i++)
			{
				setters[i](parms.props[i].plugin.Lerp(from[i], to[i], t));
			}
		}
	}

	public static class HOTween
	{
		internal static readonly List<Tweener> tweens = new List<Tweener>();

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			var tween = new Tweener(target, duration, parms);
			tweens.Add(tween);
			return tween;
		}

		// From the given value back to the current one: the target jumps to the given value at once.
		public static Tweener From(object target, float duration, TweenParms parms)
		{
			var tween = new Tweener(target, duration, parms);
			for (int i = 0; i < tween.getters.Length; i++)
			{
				tween.to[i] = tween.getters[i]();
				tween.from[i] = parms.props[i].plugin.End(tween.to[i]);
			}
			tween.Apply(0);
			tweens.Add(tween);
			return tween;
		}

		// Stops the target's tweens; no callback runs.
		public static int Kill(object target)
		{
			List<Tweener> killed = tweens.FindAll(t => ReferenceEquals(t.target, target));
			foreach (Tweener t in killed)
			{
				t.finished = true;
				tweens.Remove(t);
			}
			return killed.Count;
		}

		// Jumps the target's tweens to their end and runs their OnComplete.
		public static int Complete(object target)
		{
			List<Tweener> ending = tweens.FindAll(t => ReferenceEquals(t.target, target));
			foreach (Tweener t in ending)
			{
				Finish(t);
			}
			return ending.Count;
		}

		static void Finish(Tweener t)
		{
			if (t.finished)
			{
				return;
			}
			t.finished = true;
			tweens.Remove(t);
			t.Begin();
			t.Apply(1);
			t.parms.onUpdate?.Invoke();
			t.parms.onComplete?.Invoke();
		}

		internal static void Step(float deltaTime)
		{
			foreach (Tweener t in tweens.ToArray())
			{
				if (t.finished)
				{
					continue;
				}
				if (t.target is UnityEngine.Object o && !o)
				{
					tweens.Remove(t);
					continue;
				}
				t.elapsed += deltaTime;
				if (t.elapsed < t.parms.delay)
				{
					continue;
				}
				t.Begin();
				float progress = t.duration <= 0 ? 1 : Math.Min(1, (t.elapsed - t.parms.delay) / t.duration);
				if (progress >= 1)
				{
					Finish(t);
					continue;
				}
				t.Apply(Ease(t.parms.ease, progress, t.parms.overshoot));
				t.parms.onUpdate?.Invoke();
			}
		}

		internal static float Ease(EaseType ease, float t, float s)
		{
			const float halfPi = (float)Math.PI / 2;
			switch (ease)
			{
			case EaseType.EaseInSine:
				return 1 - (float)Math.Cos(t * halfPi);
			case EaseType.EaseOutSine:
				return (float)Math.Sin(t * halfPi);
			case EaseType.EaseInQuad:
				return t * t;
			case EaseType.EaseInOutQuad:
				return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
			case EaseType.EaseInCubic:
				return t * t * t;
			case EaseType.EaseInBack:
				return t * t * ((s + 1) * t - s);
			case EaseType.EaseOutBack:
				t -= 1;
				return t * t * ((s + 1) * t + s) + 1;
			case EaseType.EaseInOutBack:
				s *= 1.525f;
				t *= 2;
				if (t < 1)
				{
					return t * t * ((s + 1) * t - s) / 2;
				}
				t -= 2;
				return (t * t * ((s + 1) * t + s) + 2) / 2;
			default:
				return t;
			}
		}
	}
}

namespace Holoville.HOTween.Core
{
	public static class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
	}
}

namespace Holoville.HOTween.Plugins.Core
{
	using UnityEngine;

	public abstract class ABSTweenPlugin
	{
		internal object endValue;
		internal bool relative;

		internal virtual object End(object start)
		{
			return relative ? Add(start, endValue) : endValue;
		}

		internal abstract object Add(object a, object b);
		internal abstract object Lerp(object a, object b, float t);
	}

	public class PlugFloat : ABSTweenPlugin
	{
		public PlugFloat(float end)
		{
			endValue = end;
		}

		internal override object Add(object a, object b) { return (float)a + (float)b; }
		internal override object Lerp(object a, object b, float t) { return (float)a + ((float)b - (float)a) * t; }
	}

	public class PlugColor : ABSTweenPlugin
	{
		public PlugColor(Color end)
		{
			endValue = end;
		}

		internal override object Add(object a, object b) { Color p = (Color)a, q = (Color)b; return new Color(p.r + q.r, p.g + q.g, p.b + q.b, p.a + q.a); }
		internal override object Lerp(object a, object b, float t) { return Color.LerpUnclamped((Color)a, (Color)b, t); }
	}

	public class PlugVector3 : ABSTweenPlugin
	{
		public PlugVector3(Vector3 end, bool isRelative = false)
		{
			endValue = end;
			relative = isRelative;
		}

		internal override object Add(object a, object b) { return (Vector3)a + (Vector3)b; }
		internal override object Lerp(object a, object b, float t) { return Vector3.LerpUnclamped((Vector3)a, (Vector3)b, t); }
	}
}

namespace Holoville.HOTween.Plugins
{
	using UnityEngine;
	using Holoville.HOTween.Plugins.Core;

	// Tweens only the z of a Vector3 property.
	public class PlugVector3Z : PlugVector3
	{
		public PlugVector3Z(float z, bool isRelative) : base(new Vector3(0, 0, z), isRelative)
		{
		}

		internal override object End(object start)
		{
			Vector3 s = (Vector3)start;
			return new Vector3(s.x, s.y, relative ? s.z + ((Vector3)endValue).z : ((Vector3)endValue).z);
		}
	}
}
