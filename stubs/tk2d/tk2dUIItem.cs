// Plain stand-in for 2D Toolkit's tk2dUIItem (a clickable UI item): its click events, and
// SimulateClick for the host and tests to click it as a player would.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnClick;

	public event Action<tk2dUIItem> OnClickUIItem;

	public event Action<tk2dUIItem> OnUpUIItem;

	// Clicks the item as a press and release over it do: OnUpUIItem (the release), then OnClick and
	// OnClickUIItem. As with a real touch, nothing happens when the item is disabled, its GameObject is
	// not active in the scene, or its colliders are all turned off. Returns whether the click landed.
	// Handlers' exceptions reach the caller.
	public bool SimulateClick()
	{
		if (!isActiveAndEnabled)
		{
			return false;
		}
		bool hasCollider = false;
		bool hittable = false;
		foreach (Component component in gameObject.components)
		{
			Collider collider = component as Collider;
			if ((object)collider != null)
			{
				hasCollider = true;
				hittable = hittable || collider.enabled;
			}
		}
		if (hasCollider && !hittable)
		{
			return false;
		}
		if (OnUpUIItem != null)
		{
			OnUpUIItem(this);
		}
		if (OnClick != null)
		{
			OnClick();
		}
		if (OnClickUIItem != null)
		{
			OnClickUIItem(this);
		}
		return true;
	}
}
