using UnityEngine;

/// <summary>
/// State of the signed day.
/// </summary>
public enum SignEverydayState
{
	Normal = 0,
	Signed = 1,
	CurrentDay = 2,
	/// <summary>
	/// Values are explicit, so reordering entries keeps their stored numbers.
	/// </summary>
	Invalid = 3,
}
