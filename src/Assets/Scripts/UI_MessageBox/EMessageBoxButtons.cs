using UnityEngine;

/// <summary>
/// Defines the different sets of buttons the message box could have visible
/// </summary>
public enum EMessageBoxButtons
{
	/// <summary>
	/// YesNo is zero, so an unset button set shows Yes and No.
	/// </summary>
	YesNo,		///< both the Yes and No buttons are visible
	OkCancel,	///< both the Ok and Cancel buttons are visible
	OkOnly		///< only the Ok button is visible
}
