/// <summary>
/// Weapon classes; Count is 4, one past Shotgun, which equals the number of classes.
/// </summary>
public enum EWeaponClass
{
	Pistol,
	MachineGun,
	SniperRifle,
	Shotgun,
	Count
}
