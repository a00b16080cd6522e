// Plain stand-in for 2D Toolkit's sprites (tk2dSprite, tk2dSlicedSprite): a component holding its tint
// and the name of the sprite it shows. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	// Stands in for the sprite collection: the names of the sprites it holds, in id order. The host
	// fills it when a screen depends on which sprites exist; empty means no art here.
	public List<string> SpriteNames { get; set; } = new List<string>();

	public Color color { get; set; } = Color.white;

	public int spriteId { get; set; }

	// The sprite last set by name, so the host can show what would be drawn.
	public string CurrentSpriteName { get; set; }

	// As tk2d: the sprite's id in the collection, 0 when the collection has no sprite of that name.
	public int GetSpriteIdByName(string name)
	{
		int id = SpriteNames.IndexOf(name);
		return id < 0 ? 0 : id;
	}

	// Missing art is a blank placeholder: the name is kept even when the collection lacks it. Returns
	// whether the collection has it, as tk2d does.
	public bool SetSprite(string spriteName)
	{
		CurrentSpriteName = spriteName;
		int id = SpriteNames.IndexOf(spriteName);
		spriteId = id < 0 ? 0 : id;
		return id >= 0;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
}
