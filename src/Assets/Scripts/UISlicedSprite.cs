using UnityEngine;

/// <summary>
/// A sprite whose type always reports Sliced, and which also runs in edit mode.
/// </summary>
[ExecuteInEditMode]
public class UISlicedSprite : UISprite
{
	/// <summary>
	/// Make it possible to get the sliced type of the sprite
	/// </summary>
	public override Type type { get { return Type.Sliced; } }
}
