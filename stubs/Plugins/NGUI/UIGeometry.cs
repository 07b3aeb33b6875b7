// Stand-in for NGUI's UIGeometry (NGUI replacement for running the game outside Unity): the vertices, texture
// coordinates and colours that a widget's OnFill gives when its panel fills it; nothing is drawn from them.
using UnityEngine;

public class UIGeometry
{
	public BetterList<Vector3> verts = new BetterList<Vector3>();
	public BetterList<Vector2> uvs = new BetterList<Vector2>();
	public BetterList<Color32> cols = new BetterList<Color32>();

	public void Clear()
	{
		verts.Clear();
		uvs.Clear();
		cols.Clear();
	}
}
