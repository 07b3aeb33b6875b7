using UnityEngine;

/// <summary> Allows you to control the position of the mini dialog, relative to the screen or hint </summary>
public enum EMiniDialogPosition
{
	/// <summary>
	/// Explicit values keep stored positions stable if entries are reordered.
	/// </summary>
	Left = 0,
	Right = 1,
	Top = 2
}
