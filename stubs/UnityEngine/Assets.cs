// Plain stand-in for UnityEngine's asset types and attributes the scripts name (AudioClip,
// AnimationCurve, AudioMixerGroup, HeaderAttribute). They carry no data: there is no sound or curve
// evaluation here, a missing clip is a blank placeholder.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	// Only used as a value handed to HOTween's Ease; tweens set their end values in one go, so the curve is never read.
	public class AnimationCurve
	{
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public readonly string header;

		public HeaderAttribute(string header)
		{
			this.header = header;
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : UnityEngine.Object
	{
	}
}
