using UnityEngine;

/// <summary>
/// Notifies the screen how to react when being activated. The most common one is to just fade it in.
/// </summary>
public enum EUIScreenActivate
{
	/// <summary>
	/// Normal is zero, so a screen activated with a default value plays the normal animation and,
	/// unlike DoNotAddToBackStack, is tracked on the back stack.
	/// </summary>
	Normal,							///< play the normal animation when the screen is activated
	DoNotAddToBackStack,			///< play the normal animation while still ensuring this screen isn't tracked on the back
									///	stack.
	SkipFadeIn,						///< DO NOT use the fade in animation
	SkipFadeOut,					///< DO NOT use the fade out animation have it immediately go invisible
	ExitUI,							///< when this screen is activated, it tells the screen system to exit the UI
									///< and take us to gameplay or the main menu, etc. This should ONLY come from
									///< the top screen on the stack.
	ActivateModalDialog,			///< when this screen is activated, it will make itself the focus even while
									///< the screens below are still active
	CloseModalDialog,				///< this screen will lose all activity state and close itself. Used with modals.
	ActivateAchievementPopUp		///< to display an achievement pop up dialog. 
}
