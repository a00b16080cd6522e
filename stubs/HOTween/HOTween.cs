// Plain stand-in for HOTween (Holoville.HOTween): a tween runs on FrameRunner's clock, as a coroutine
// of no script. HOTween.To starts it, and once its duration has passed (at the earliest in the next
// frame, after Start and Update) it sets each named property or field of the target to its end value;
// there are no values in between, as no easing is worked out. A Sequence runs its steps in order when
// played, each once the steps before it and its own seconds have passed.
using System;
using System.Collections;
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
			tweener.Play();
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

		// A relative end value is added to the value the property has when the tween first ends.
		public TweenParms Prop(string propName, object endValue, bool isRelative)
		{
			props.Add(new TweenProp(propName, endValue, isRelative));
			return this;
		}

		public TweenParms Prop(string propName, ABSTweenPlugin plugin)
		{
			return Prop(propName, plugin.EndValue, plugin.IsRelative);
		}

		// Easing shapes the way to the end value; here the end value is set in one go at the end, so there
		// is no way to shape and the ease is not kept.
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
		// Play, Restart, Kill and a Sequence taking the tween over each start a new run; the run before
		// it, still waiting out its duration, then does nothing.
		private int run;
		private bool running;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			this.Duration = duration;
			this.parms = parms ?? new TweenParms();
		}

		public float Duration { get; private set; }

		public bool IsComplete { get; private set; }

		// A killed tween stops where it is: a run not yet over never sets its end values.
		public void Kill()
		{
			killed = true;
			Stop();
		}

		// Does nothing while the tween runs or once it is complete.
		public void Play()
		{
			if (!killed && !IsComplete && !running)
			{
				running = true;
				FrameRunner.StartCoroutine(null, Run(++run));
			}
		}

		// Plays it again from the start: its end values are set again once its duration has passed.
		public void Restart()
		{
			if (!killed)
			{
				Stop();
				IsComplete = false;
				Play();
			}
		}

		internal void Stop()
		{
			run++;
			running = false;
		}

		private IEnumerator Run(int thisRun)
		{
			yield return new WaitForSeconds(Duration);
			if (thisRun == run)
			{
				running = false;
				Apply();
			}
		}

		// Sets every prop to its end value, unless killed. A relative prop's end value is worked out the
		// first time, so running the tween again lands on the same values.
		internal void Apply()
		{
			if (killed)
			{
				return;
			}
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
		// Each step: the seconds it takes, then what it does at its end.
		private readonly List<KeyValuePair<float, Action>> steps = new List<KeyValuePair<float, Action>>();
		private bool played;

		// The sequence takes the tweener over from HOTween.To: it sets its end values (unless killed) in
		// its place. Returns the sequence's length in seconds, as HOTween does.
		public float Append(Tweener tweener)
		{
			tweener.Stop();
			steps.Add(new KeyValuePair<float, Action>(tweener.Duration, tweener.Apply));
			Duration += tweener.Duration;
			return Duration;
		}

		public void AppendCallback(TweenDelegate.TweenCallback callback)
		{
			steps.Add(new KeyValuePair<float, Action>(0f, () => callback()));
		}

		public float AppendInterval(float duration)
		{
			steps.Add(new KeyValuePair<float, Action>(duration, null));
			Duration += duration;
			return Duration;
		}

		public float Duration { get; private set; }

		// Starts the steps on the frame runner. Playing it again does nothing, as it runs only once here.
		public void Play()
		{
			if (played)
			{
				return;
			}
			played = true;
			FrameRunner.StartCoroutine(null, Run());
		}

		// Nothing happens in the frame of the Play call; a step with no seconds of its own (a callback)
		// runs in the frame the step before it ended.
		private IEnumerator Run()
		{
			yield return null;
			foreach (KeyValuePair<float, Action> step in steps)
			{
				if (step.Key > 0f)
				{
					yield return new WaitForSeconds(step.Key);
				}
				if (step.Value != null)
				{
					step.Value();
				}
			}
		}
	}

	// The component HOTween's editor panel puts on a GameObject; it holds the tweeners it made.
	public class HOTweenComponent : MonoBehaviour
	{
		public List<Tweener> generatedTweeners = new List<Tweener>();
	}
}
