// Plain stand-in for 2D Toolkit's tk2dTextMesh: a component holding the text it would draw.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text { get; set; } = string.Empty;

	// tk2d rebuilds the mesh here; nothing is drawn in this stand-in, and `text` already holds the text.
	public void Commit()
	{
	}
}
