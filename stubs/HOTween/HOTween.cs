// Plain stand-in for HOTween (Holoville.HOTween): a tween finishes at once. HOTween.To sets each named
// property or field of the target to its end value when it is called, and a Sequence runs its steps
// in order, all at once, when played. Intervals and easing take no time here.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear
	}

	public static class HOTween
	{
		public static Tweener To(object target, float duration, TweenParms parms)
		{
			Tweener tweener = new Tweener(target, duration, parms);
			tweener.Apply();
			return tweener;
		}
	}

	public class TweenParms
	{
		internal readonly List<TweenProp> props = new List<TweenProp>();

		public TweenParms Prop(string propName, object endValue)
		{
			return Prop(propName, endValue, false);
		}

		// A relative end value is added to the value the property has when the tween first runs.
		public TweenParms Prop(string propName, object endValue, bool isRelative)
		{
			props.Add(new TweenProp(propName, endValue, isRelative));
			return this;
		}

		public TweenParms Prop(string propName, ABSTweenPlugin plugin)
		{
			return Prop(propName, plugin.EndValue, plugin.IsRelative);
		}

		// Easing shapes the way to the end value; here the end value is reached at once, so there is no way
		// to shape and the ease is not kept.
		public TweenParms Ease(EaseType easeType)
		{
			return this;
		}

		public TweenParms Ease(AnimationCurve animationCurve)
		{
			return this;
		}
	}

	internal class TweenProp
	{
		internal readonly string name;
		internal object endValue;
		internal bool isRelative;

		internal TweenProp(string name, object endValue, bool isRelative)
		{
			this.name = name;
			this.endValue = endValue;
			this.isRelative = isRelative;
		}
	}

	public class Tweener
	{
		private readonly object target;
		private readonly TweenParms parms;
		private bool killed;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			this.Duration = duration;
			this.parms = parms ?? new TweenParms();
		}

		public float Duration { get; private set; }

		public bool IsComplete { get; private set; }

		// The tween has already reached its end, so killing it only stops later Play/Restart calls.
		public void Kill()
		{
			killed = true;
		}

		public void Play()
		{
			if (!killed && !IsComplete)
			{
				Apply();
			}
		}

		// Plays it again from the start, which here means setting the end values again.
		public void Restart()
		{
			if (!killed)
			{
				Apply();
			}
		}

		// Sets every prop to its end value. A relative prop's end value is worked out the first time, so
		// running the tween again (a Sequence replays its tweeners) lands on the same values.
		internal void Apply()
		{
			foreach (TweenProp prop in parms.props)
			{
				SetProp(prop);
			}
			IsComplete = true;
		}

		private void SetProp(TweenProp prop)
		{
			const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			Type type = target.GetType();
			PropertyInfo property = type.GetProperty(prop.name, Flags);
			FieldInfo field = property == null ? type.GetField(prop.name, Flags) : null;
			if ((property == null || !property.CanWrite) && field == null)
			{
				UnityEngine.Debug.LogWarning("HOTween: " + type.Name + " has no writable property or field named \"" + prop.name + "\"");
				return;
			}
			Type valueType = property != null ? property.PropertyType : field.FieldType;
			if (prop.isRelative)
			{
				object current = property != null ? property.GetValue(target) : field.GetValue(target);
				prop.endValue = Add(current, prop.endValue, valueType);
				prop.isRelative = false;
			}
			object value = Convert(prop.endValue, valueType);
			if (property != null)
			{
				property.SetValue(target, value);
			}
			else
			{
				field.SetValue(target, value);
			}
		}

		private static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
			{
				return value;
			}
			return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		private static object Add(object current, object by, Type type)
		{
			if (type == typeof(Vector3))
			{
				return (Vector3)current + (Vector3)by;
			}
			if (type == typeof(Color))
			{
				return (Color)current + (Color)by;
			}
			double sum = System.Convert.ToDouble(current) + System.Convert.ToDouble(by);
			return System.Convert.ChangeType(sum, type, System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	public class Sequence
	{
		private readonly List<Action> steps = new List<Action>();
		private bool played;

		// The tweener has already been applied by HOTween.To; it is applied again in its place when the
		// sequence plays (unless killed), so the steps land in order. Returns the sequence's length in
		// seconds, as HOTween does.
		public float Append(Tweener tweener)
		{
			steps.Add(tweener.Restart);
			Duration += tweener.Duration;
			return Duration;
		}

		public void AppendCallback(TweenDelegate.TweenCallback callback)
		{
			steps.Add(() => callback());
		}

		// Waits take no time here.
		public float AppendInterval(float duration)
		{
			Duration += duration;
			return Duration;
		}

		public float Duration { get; private set; }

		// Runs the steps in order, at once. A played sequence is complete, so playing it again does nothing.
		public void Play()
		{
			if (played)
			{
				return;
			}
			played = true;
			foreach (Action step in steps)
			{
				step();
			}
		}
	}

	// The component HOTween's editor panel puts on a GameObject; it holds the tweeners it made.
	public class HOTweenComponent : MonoBehaviour
	{
		public List<Tweener> generatedTweeners = new List<Tweener>();
	}
}
