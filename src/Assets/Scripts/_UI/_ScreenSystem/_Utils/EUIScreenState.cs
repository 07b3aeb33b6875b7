using UnityEngine;

/// <summary>
/// Defines the states a UI screen can be in at any given time.
/// </summary>
public enum EUIScreenState
{
	Inactive = 0,   ///< The screen is hidden. For all intents and purposes, it does not exist.
	/// <summary>
	/// Numeric order is not lifecycle order: FadingIn (4) comes after Active (1), so don't compare
	/// states with &lt; or &gt;.
	/// </summary>
	Active,         ///< Screen is fully visible and will accept input.
	PreFadingIn,	///< The screen is moving out of the way and will calculate it's fade target next frame
	ExitPending,	///< This screen will deactivate immeidately before the next frame renders.
	FadingIn,       ///< screen is coming onto activation. Fading in will naturally have a transition period.
	FadingOut       ///< screen is going away. Fading away will naturally have a transition period.
}
