using UnityEngine;

/// <summary>
/// A sprite whose type always reports Filled. ExecuteInEditMode makes it run in the editor too.
/// </summary>
[ExecuteInEditMode]
public class UIFilledSprite : UISprite
{
	/// <summary>
	/// Make it possible to get the filled type of the sprite
	/// </summary>
	public override Type type { get { return Type.Filled; } }
}
