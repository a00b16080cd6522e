// Plain stand-in for HOTween's core namespaces the scripts import: the callback delegate Sequence
// takes, and EaseCurve, which is here so that `using Holoville.HOTween.Core.Easing;` has its namespace
// (a tween sets its end values in one go when its time is up, so no curve is ever evaluated).
using UnityEngine;

namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
	}
}

namespace Holoville.HOTween.Core.Easing
{
	public class EaseCurve
	{
		public EaseCurve(AnimationCurve animationCurve)
		{
		}
	}
}
