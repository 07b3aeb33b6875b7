/// <summary>
/// Camera animation modes; Invalid is zero, so a default-initialized value is Invalid.
/// </summary>
public enum ECameraAnimation
{
	Invalid,
	Animate,
	AnimateOrBlend,
	AnimBlended,
	Blend
}
