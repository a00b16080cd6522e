// Plain stand-in for UnityEngine.Transform: local position and scale, the parent link that makes
// GameObjects children of others, and world position/scale worked out through the parents. There is
// no rotation.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		private Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		// Only a GameObject makes its Transform, as in Unity.
		internal Transform()
		{
		}

		public Vector3 localPosition { get; set; }

		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 lossyScale
		{
			get
			{
				if ((object)parentTransform == null)
				{
					return localScale;
				}
				return Vector3.Scale(parentTransform.lossyScale, localScale);
			}
		}

		public Vector3 position
		{
			get
			{
				if ((object)parentTransform == null)
				{
					return localPosition;
				}
				return parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
			}
			set
			{
				if ((object)parentTransform == null)
				{
					localPosition = value;
					return;
				}
				localPosition = Divide(value - parentTransform.position, parentTransform.lossyScale);
			}
		}

		// As Unity's parent property: the world position and scale stay where they were.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (ReferenceEquals(value, parentTransform))
				{
					return;
				}
				for (Transform t = value; (object)t != null; t = t.parentTransform)
				{
					if (ReferenceEquals(t, this))
					{
						Debug.LogError("Can't make '" + name + "' a child of itself or of its own child.");
						return;
					}
				}
				Vector3 worldPosition = position;
				Vector3 worldScale = lossyScale;
				bool wasActive = gameObject.activeInHierarchy;
				Detach();
				parentTransform = value;
				if ((object)value != null)
				{
					value.children.Add(this);
				}
				position = worldPosition;
				localScale = (object)value == null ? worldScale : Divide(worldScale, value.lossyScale);
				bool isActive = gameObject.activeInHierarchy;
				if (wasActive != isActive)
				{
					FrameRunner.ActiveChanged(gameObject, isActive);
				}
			}
		}

		internal void Detach()
		{
			if ((object)parentTransform != null)
			{
				parentTransform.children.Remove(this);
				parentTransform = null;
			}
		}

		// A zero scale would divide by zero: that axis keeps 0, as nothing there can be placed.
		private static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}
	}
}
