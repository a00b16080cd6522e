// Plain stand-in for Unity's yield instructions: WaitForSeconds (counted on FrameRunner's clock) and
// Coroutine (what StartCoroutine returns; yielding one waits for it to finish).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		// The routine and the nested routines it yielded, innermost on top.
		internal readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
		internal bool done;
		// What the routine waits for: the frame and clock time to resume at, or another coroutine.
		internal int resumeFrame;
		internal double resumeTime;
		internal Coroutine waitingFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			routines.Push(routine);
		}
	}
}
