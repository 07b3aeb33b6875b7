using UnityEngine;

/// <summary>
/// Game object events.
/// </summary>
public enum EGameObjectEvent
{
	/// <summary>
	/// Killed is zero, so an unset event reads as Killed.
	/// </summary>
	Killed,
	Finished,
	Despawned,
	Deactivated
}
