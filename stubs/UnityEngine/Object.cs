// Plain stand-in for UnityEngine.Object: names, Unity's null rules (a destroyed object compares equal
// to null and converts to false), Destroy, Instantiate and FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private string objectName;

		// Set by Destroy; from then on the object compares equal to null, as in Unity.
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// Destroys at once rather than at the end of the frame: the runner has no frame end to wait for.
		public static void Destroy(Object obj)
		{
			if ((object)obj == null || obj.destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				go.DestroyTree();
				return;
			}
			Component component = obj as Component;
			if ((object)component != null)
			{
				if (component is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + component.name + "'.");
					return;
				}
				if ((object)component.gameObject != null)
				{
					component.gameObject.RemoveComponent(component);
				}
				return;
			}
			obj.destroyed = true;
		}

		// Kept simple: a GameObject that came from a registered prefab (Resources.Register) is cloned by
		// running the prefab's builder again, so it gets the prefab's components, children and wiring.
		// Any other GameObject is cloned as a new, empty GameObject with the same name, active state and
		// transform values: its components and children are not copied.
		public static Object Instantiate(Object original)
		{
			if ((object)original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject go = original as GameObject;
			if ((object)go != null)
			{
				return CloneGameObject(go);
			}
			Component component = original as Component;
			if ((object)component != null)
			{
				GameObject clone = CloneGameObject(component.gameObject);
				return clone.GetComponent(component.GetType());
			}
			// Plain assets (clips and the like) hold no state here, so a shallow copy is a full one.
			Object copy = (Object)original.MemberwiseClone();
			copy.destroyed = false;
			return copy;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		private static GameObject CloneGameObject(GameObject original)
		{
			GameObject clone;
			if (original.prefabBuilder != null)
			{
				clone = Resources.BuildInstance(original.prefabBuilder);
			}
			else
			{
				clone = new GameObject(original.name);
				clone.SetActive(original.activeSelf);
			}
			clone.transform.localPosition = original.transform.localPosition;
			clone.transform.localScale = original.transform.localScale;
			return clone;
		}

		// As Unity: only objects that are active in the scene are found.
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in FrameRunner.SceneObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (go is T)
				{
					return (T)(Object)go;
				}
				foreach (Component component in go.components)
				{
					if (component is T)
					{
						return (T)(Object)component;
					}
				}
			}
			return null;
		}
	}
}
