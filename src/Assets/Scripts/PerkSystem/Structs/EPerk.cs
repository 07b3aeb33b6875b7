/// <summary>
/// Perks; Count is 7, and the legacy entries after it take values 8 to 10, outside that range.
/// </summary>
public enum EPerk
{
	EnergyDrinks,
	Grenades,
	HeadPop,
	DoubleDamage,
	CoinMagnet,
	Shield,
	Rockets,
	Count,
	FreezeAmmo,		// Legacy
	PiercingAmmo,	// Legacy
	ShrinkAmmo		// Legacy
}
