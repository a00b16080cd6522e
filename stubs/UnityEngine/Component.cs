// Plain stand-in for UnityEngine's component classes the scripts use: Component, Behaviour,
// MonoBehaviour (StartCoroutine; its Awake/OnEnable/Start/Update are called by FrameRunner),
// Collider/BoxCollider, Renderer and AudioSource. Nothing is rendered, collided or played.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		// Attaches to the GameObject whose AddComponent is running. A component made with `new`
		// outside AddComponent gets a GameObject of its own, so it can still be used on its own.
		public Component()
		{
			GameObject owner = GameObject.adding;
			if ((object)owner == null)
			{
				owner = new GameObject(GetType().Name);
			}
			gameObject = owner;
			owner.Attach(this);
		}

		public GameObject gameObject { get; private set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return gameObject.GetComponent(type);
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return gameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return gameObject.GetComponentsInChildren<T>(includeInactive);
		}
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;

		// As Unity: turning an awake behaviour on or off in an active object calls OnEnable/OnDisable.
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
				MonoBehaviour script = this as MonoBehaviour;
				if ((object)script != null)
				{
					FrameRunner.EnabledChanged(script);
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return isEnabled && gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// The runner's bookkeeping: Awake done, OnEnable called (and not yet matched by OnDisable), Start done.
		internal bool awoken;
		internal bool enableCalled;
		internal bool started;

		// As Unity: runs the routine at once up to its first yield, then FrameRunner steps it each frame.
		// An inactive object can't start one (Unity logs the same error).
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				throw new ArgumentNullException("routine");
			}
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return FrameRunner.StartCoroutine(this, routine);
		}
	}

	public class Collider : Component
	{
		// A disabled collider takes no clicks: tk2dUIItem.SimulateClick checks it.
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;

		// Nothing is drawn here, so nothing measures the sprite: the host sets the size its art has.
		public Bounds bounds { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public UnityEngine.Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

		public float volume { get; set; } = 1f;

		// No sound is played here, so there is nothing to stop.
		public void Stop()
		{
		}
	}
}
