using UnityEngine;

/// <summary>
/// The type of background that coudl go behind a UI screen. NOTE: This is tied directly to UIBackground
/// </summary>
public enum EUIBackground
{
	/// <summary>
	/// Values after Default are implicit, so reordering entries changes their numbers.
	/// </summary>
	Default = 0,
	Map,
	BlurredMap,
	Blurred,
	None
}
