// Plain stand-in for UnityEngine.GameObject: components, activation, parent/child links through its
// Transform, and the component lookups the scripts use. New GameObjects join the scene the
// FrameRunner runs, except those built while Resources.Load builds a prefab (those are assets).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		// While a prefab builder runs for Resources.Load, what it creates is an asset, not a scene object.
		[ThreadStatic]
		internal static int buildingAssetDepth;

		// The GameObject whose AddComponent is creating a component; Component's constructor attaches to it.
		[ThreadStatic]
		internal static GameObject adding;

		internal readonly List<Component> components = new List<Component>();
		internal readonly bool isAsset;
		// Set on GameObjects built from a registered prefab, so Instantiate can build another one.
		internal Func<Object> prefabBuilder;
		private bool active = true;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			isAsset = buildingAssetDepth > 0;
			GameObject previous = adding;
			adding = this;
			try
			{
				transform = new Transform();
			}
			finally
			{
				adding = previous;
			}
			if (!isAsset)
			{
				FrameRunner.AddToScene(this);
			}
		}

		public Transform transform { get; private set; }

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		// Active in the running scene: this and all its parents are active and it is not a prefab asset.
		public bool activeInHierarchy
		{
			get { return !isAsset && !destroyed && ActiveInTree; }
		}

		// Active along the parent chain, whether in the scene or in a prefab asset.
		internal bool ActiveInTree
		{
			get
			{
				Transform parent = transform.parent;
				return active && ((object)parent == null || parent.gameObject.ActiveInTree);
			}
		}

		public void SetActive(bool value)
		{
			if (active == value)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			active = value;
			bool isActive = activeInHierarchy;
			if (wasActive != isActive)
			{
				FrameRunner.ActiveChanged(this, isActive);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			GameObject previous = adding;
			adding = this;
			try
			{
				// The component's constructor attaches it to this GameObject (see Component).
				return (Component)Activator.CreateInstance(componentType, true);
			}
			finally
			{
				adding = previous;
			}
		}

		internal void Attach(Component component)
		{
			components.Add(component);
		}

		internal void RemoveComponent(Component component)
		{
			FrameRunner.ComponentRemoved(component);
			components.Remove(component);
			component.destroyed = true;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in components)
			{
				if (component is T)
				{
					return (T)(object)component;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component component in components)
			{
				if (type.IsInstanceOfType(component))
				{
					return component;
				}
			}
			return null;
		}

		// As Unity: depth first from this object, only over active objects unless includeInactive.
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			if (!includeInactive && !ActiveInTree)
			{
				return default(T);
			}
			T found = GetComponent<T>();
			if (found != null)
			{
				return found;
			}
			foreach (Transform child in transform.children)
			{
				found = child.gameObject.GetComponentInChildren<T>(includeInactive);
				if (found != null)
				{
					return found;
				}
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			CollectInChildren(found, includeInactive);
			return found.ToArray();
		}

		private void CollectInChildren<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !ActiveInTree)
			{
				return;
			}
			foreach (Component component in components)
			{
				if (component is T)
				{
					found.Add((T)(object)component);
				}
			}
			foreach (Transform child in transform.children)
			{
				child.gameObject.CollectInChildren(found, includeInactive);
			}
		}

		// Destroys this object, its children and their components, then leaves the scene.
		internal void DestroyTree()
		{
			if (destroyed)
			{
				return;
			}
			foreach (Transform child in transform.children.ToArray())
			{
				child.gameObject.DestroyTree();
			}
			foreach (Component component in components.ToArray())
			{
				FrameRunner.ComponentRemoved(component);
				component.destroyed = true;
			}
			transform.Detach();
			destroyed = true;
			FrameRunner.RemoveFromScene(this);
		}
	}
}
