/// <summary>
/// Four damage kinds; Claw is zero, so it is the default.
/// </summary>
public enum EPlayerDamageType
{
	Claw,
	Bite,
	Spit,
	Rocket
}
