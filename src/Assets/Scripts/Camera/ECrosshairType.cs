using UnityEngine;

/// <summary>
/// Defines the different types of crosshair animations.
/// </summary>
public enum ECrosshairType
{
	Aiming = 0, ///< use aiming crosshair
	/// <summary>
	/// ShotTaken is implicitly 1, one past Aiming's explicit zero.
	/// </summary>
	ShotTaken ///< use shot taken crosshair
}
