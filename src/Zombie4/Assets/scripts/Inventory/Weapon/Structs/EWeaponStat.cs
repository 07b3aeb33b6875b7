using UnityEngine;

public enum EWeaponStat
{
	Damage,	// originally meant for damage per shot, but is used as the DPS value
	Clip,
	Range,
	Zoom,
	Reload,
	FakePower,	// a strictly cosmetic thing to make the player feel like they have a good weapon, based on upgrades
	/// <summary>
	/// Count is 6 and includes FakePower; keep Count last.
	/// </summary>
	Count
}
