using UnityEngine;

/// <summary>
/// Item subtype.
/// </summary>
public enum EIAPSubType
{
	Normal, ///< Items that have a specific function in the game that are bought once and then locked in
	Deal, ///< Store deals that only appear on certain days and only for a limited amount of time
	CurrencyPack, ///< Packs of cash or gold
	/// <summary>
	/// Count is 3; keep it last so it equals the entry count.
	/// </summary>
	Count
}
