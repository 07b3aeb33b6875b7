using UnityEngine;

/// <summary> Describes the way the perk panels operate differently based on the kind of perks being displayed on it </summary>
public enum PerkPanelType
{
	/// <summary>
	/// Explicit values; Blessing is zero, so it is the default panel type.
	/// </summary>
	Blessing = 0,	/// the units will have some weird loot label, weird loot colors, etc..
	Perk = 1		/// the units will have a normal looking perk with a perk price, perk colors, and they can be selected
}
