using UnityEngine;

/// <summary>
/// Defines which sub-panel is currently active in the weapon detail panel
/// </summary>
public enum EWeaponDetailsView 
{
	BodyUpgrade,
	ClipUpgrade,
	SightsUpgrade,
	WeaponMod,
	/// <summary>
	/// NoSelection is 4, not zero; defaults read as BodyUpgrade.
	/// </summary>
	NoSelection,
	ConfirmWeaponPurchase,
	PreviewWeapon,
}
