using UnityEngine;

/// <summary>
/// Inherits from UISlicedSprite, but type reports Tiled rather than Sliced.
/// </summary>
[ExecuteInEditMode]
public class UITiledSprite : UISlicedSprite
{
	/// <summary>
	/// Make it possible to get the tiled type of the sprite
	/// </summary>
	public override Type type { get { return Type.Tiled; } }
}
