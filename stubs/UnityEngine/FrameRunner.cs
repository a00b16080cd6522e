// Plain stand-in for the part of the Unity player that runs scripts: it keeps the scene's
// GameObjects, calls each MonoBehaviour's Awake, OnEnable, Start (once) and FixedUpdate and
// Update (each frame) by reflection, as Unity does, and steps coroutines. Its clock advances by
// FrameTime per frame, and WaitForSeconds counts that clock. The host and tests drive it.
//
// Awake and OnEnable of a new component run at the next Step, not inside AddComponent or Instantiate:
// that lets the host wire a component's fields first, as a scene does before Awake. Once awake,
// SetActive and `enabled` call OnEnable/OnDisable at once, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class FrameRunner
	{
		private static readonly List<GameObject> scene = new List<GameObject>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Exception> exceptions = new List<Exception>();
		private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
		private static double clock;

		// Seconds the clock advances per frame.
		public static float FrameTime { get; set; } = 1f / 60f;

		// Seconds since the runner started (or was reset).
		public static float Time
		{
			get { return (float)clock; }
		}

		public static int FrameCount { get; private set; }

		// Exceptions thrown by scripts and coroutines. As in Unity they are logged and the frame goes on;
		// they are kept here so a test can check that none happened.
		public static IReadOnlyList<Exception> Exceptions
		{
			get { return exceptions; }
		}

		// Nothing is waiting: no coroutine is running and no active script waits for Awake or Start.
		public static bool IsIdle
		{
			get
			{
				if (coroutines.Count > 0)
				{
					return false;
				}
				foreach (GameObject go in scene.ToArray())
				{
					if (!go.activeInHierarchy)
					{
						continue;
					}
					foreach (MonoBehaviour script in Scripts(go))
					{
						if (!script.awoken || (script.enabled && !script.started))
						{
							return false;
						}
					}
				}
				return true;
			}
		}

		// Runs one frame: Awake/OnEnable of new scripts, Start, FixedUpdate, Update, coroutines.
		public static void Step()
		{
			clock += FrameTime;
			FrameCount++;

			foreach (MonoBehaviour script in ActiveScripts())
			{
				if (!script.awoken && !script.destroyed && script.gameObject.activeInHierarchy)
				{
					script.awoken = true;
					Send(script, "Awake");
					if (script.isActiveAndEnabled && !script.enableCalled)
					{
						script.enableCalled = true;
						Send(script, "OnEnable");
					}
				}
			}
			foreach (MonoBehaviour script in ActiveScripts())
			{
				if (script.awoken && !script.started && !script.destroyed && script.isActiveAndEnabled)
				{
					script.started = true;
					object result = Send(script, "Start");
					IEnumerator routine = result as IEnumerator;
					if (routine != null)
					{
						StartCoroutine(script, routine);
					}
				}
			}
			SendToRunning("FixedUpdate");
			SendToRunning("Update");
			StepCoroutines();
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Step();
			}
		}

		// Steps until the clock has moved on by `seconds`.
		public static void RunFor(float seconds)
		{
			if (FrameTime <= 0f)
			{
				throw new InvalidOperationException("FrameTime must be above zero for the clock to move.");
			}
			double until = clock + seconds - 1e-6;
			while (clock < until)
			{
				Step();
			}
		}

		// Steps until IsIdle, at most maxFrames frames. Returns whether it got idle (a looping coroutine
		// never ends, so it may not).
		public static bool RunUntilIdle(int maxFrames = 10000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (IsIdle)
				{
					return true;
				}
				Step();
			}
			return IsIdle;
		}

		// Empties the scene (its objects count as destroyed, without callbacks), stops every coroutine
		// and sets the clock back to zero, so one test does not see the last one's objects.
		public static void Reset()
		{
			foreach (GameObject go in scene)
			{
				go.destroyed = true;
				foreach (Component component in go.components)
				{
					component.destroyed = true;
				}
			}
			scene.Clear();
			coroutines.Clear();
			exceptions.Clear();
			clock = 0;
			FrameCount = 0;
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return scene.ToArray();
		}

		internal static void AddToScene(GameObject go)
		{
			scene.Add(go);
		}

		internal static void RemoveFromScene(GameObject go)
		{
			scene.Remove(go);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine(owner, routine);
			coroutines.Add(coroutine);
			Advance(coroutine);
			return coroutine;
		}

		// A GameObject went active or inactive in the scene: its awake scripts and those of its children
		// (that are themselves active) get OnEnable or OnDisable; going inactive stops their coroutines.
		internal static void ActiveChanged(GameObject go, bool active)
		{
			foreach (MonoBehaviour script in Scripts(go))
			{
				if (!script.awoken)
				{
					continue;
				}
				if (active && script.enabled && !script.enableCalled)
				{
					script.enableCalled = true;
					Send(script, "OnEnable");
				}
				else if (!active)
				{
					if (script.enableCalled)
					{
						script.enableCalled = false;
						Send(script, "OnDisable");
					}
					StopCoroutines(script);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelf)
				{
					ActiveChanged(child.gameObject, active);
				}
			}
		}

		internal static void EnabledChanged(MonoBehaviour script)
		{
			if (!script.awoken || !script.gameObject.activeInHierarchy)
			{
				return;
			}
			if (script.enabled && !script.enableCalled)
			{
				script.enableCalled = true;
				Send(script, "OnEnable");
			}
			else if (!script.enabled && script.enableCalled)
			{
				script.enableCalled = false;
				Send(script, "OnDisable");
			}
		}

		// A component is being destroyed (alone or with its GameObject).
		internal static void ComponentRemoved(Component component)
		{
			MonoBehaviour script = component as MonoBehaviour;
			if ((object)script == null)
			{
				return;
			}
			if (script.enableCalled)
			{
				script.enableCalled = false;
				Send(script, "OnDisable");
			}
			if (script.awoken)
			{
				Send(script, "OnDestroy");
			}
			StopCoroutines(script);
		}

		private static void StopCoroutines(MonoBehaviour script)
		{
			foreach (Coroutine coroutine in coroutines.ToArray())
			{
				if (ReferenceEquals(coroutine.owner, script))
				{
					coroutine.done = true;
					coroutines.Remove(coroutine);
				}
			}
		}

		private static void StepCoroutines()
		{
			foreach (Coroutine coroutine in coroutines.ToArray())
			{
				if (coroutine.done)
				{
					continue;
				}
				bool ready;
				if (coroutine.waitingFor != null)
				{
					ready = coroutine.waitingFor.done;
				}
				else
				{
					ready = FrameCount >= coroutine.resumeFrame && clock >= coroutine.resumeTime - 1e-6;
				}
				if (ready)
				{
					Advance(coroutine);
				}
			}
			coroutines.RemoveAll(c => c.done);
		}

		// Runs the coroutine until its next yield. A yielded IEnumerator runs as a nested routine first;
		// a yielded Coroutine is waited for; null or anything else waits one frame.
		private static void Advance(Coroutine coroutine)
		{
			coroutine.waitingFor = null;
			while (coroutine.routines.Count > 0)
			{
				IEnumerator routine = coroutine.routines.Peek();
				bool more;
				try
				{
					more = routine.MoveNext();
				}
				catch (Exception e)
				{
					Report(e);
					Finish(coroutine);
					return;
				}
				if (!more)
				{
					coroutine.routines.Pop();
					continue;
				}
				object yielded = routine.Current;
				coroutine.resumeFrame = FrameCount + 1;
				coroutine.resumeTime = 0;
				WaitForSeconds wait = yielded as WaitForSeconds;
				if (wait != null)
				{
					coroutine.resumeTime = clock + wait.seconds;
					return;
				}
				IEnumerator nested = yielded as IEnumerator;
				if (nested != null)
				{
					coroutine.routines.Push(nested);
					continue;
				}
				Coroutine other = yielded as Coroutine;
				if (other != null)
				{
					if (other.done)
					{
						continue;
					}
					coroutine.waitingFor = other;
					return;
				}
				return;
			}
			Finish(coroutine);
		}

		private static void Finish(Coroutine coroutine)
		{
			coroutine.done = true;
			coroutines.Remove(coroutine);
		}

		private static List<MonoBehaviour> ActiveScripts()
		{
			List<MonoBehaviour> scripts = new List<MonoBehaviour>();
			foreach (GameObject go in scene.ToArray())
			{
				if (go.activeInHierarchy)
				{
					scripts.AddRange(Scripts(go));
				}
			}
			return scripts;
		}

		private static List<MonoBehaviour> Scripts(GameObject go)
		{
			List<MonoBehaviour> scripts = new List<MonoBehaviour>();
			foreach (Component component in go.components)
			{
				MonoBehaviour script = component as MonoBehaviour;
				if ((object)script != null)
				{
					scripts.Add(script);
				}
			}
			return scripts;
		}

		// Each frame's message goes to scripts that have started and are still active and enabled when
		// their turn comes (an earlier script may have turned them off).
		private static void SendToRunning(string message)
		{
			foreach (MonoBehaviour script in ActiveScripts())
			{
				if (script.started && !script.destroyed && script.isActiveAndEnabled)
				{
					Send(script, message);
				}
			}
		}

		// Calls the script's own parameterless method of that name, public or not. As Unity, the most
		// derived class that declares it wins. Exceptions are logged and kept, and the frame goes on.
		private static object Send(MonoBehaviour script, string message)
		{
			MethodInfo method = FindMessage(script.GetType(), message);
			if (method == null)
			{
				return null;
			}
			try
			{
				return method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
			catch (Exception e)
			{
				Report(e);
				return null;
			}
		}

		private static MethodInfo FindMessage(Type type, string message)
		{
			string key = type.AssemblyQualifiedName + ":" + message;
			MethodInfo method;
			if (messages.TryGetValue(key, out method))
			{
				return method;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (candidate.Name == message && candidate.GetParameters().Length == 0 && !candidate.IsGenericMethodDefinition)
					{
						method = candidate;
						break;
					}
				}
				if (method != null)
				{
					break;
				}
			}
			messages[key] = method;
			return method;
		}

		private static void Report(Exception e)
		{
			exceptions.Add(e);
			Debug.LogError(e.GetType().FullName + ": " + e.Message + Environment.NewLine + e.StackTrace);
		}
	}
}
