/// <summary>
/// Two melee directions; Left, with value zero, is the default.
/// </summary>
public enum EMeleeDirection
{
	Left,
	Right
};
