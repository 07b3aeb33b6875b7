using UnityEngine;

/// <summary>
/// Hidden data type, not really for anyone else's consumption just me.
/// </summary>
enum PTDataType
{
	/// <summary>
	/// No access modifier, so internal; Count (6) stays last.
	/// </summary>
	String,
	Int,
	Float,
	Bool,
	Date,
	DateTime,
	Count
};
