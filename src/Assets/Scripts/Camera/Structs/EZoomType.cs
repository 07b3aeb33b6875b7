using UnityEngine;

public enum EZoomType
{
	/// <summary>
	/// NoZoom is zero, the default for any unassigned zoom field.
	/// </summary>
	NoZoom,				///< Player is not zoomed at all.
	FloatingCrosshair,	///< Zoom in like a typical shooter. Show crosshair at all times.
	FixedCrosshair,		///< Have to press down to zoom. Once zoomed in, only show crosshair if your aim is on an object.
	AutomaticWeapon		///< For MGs and sniper rifles we zoom in all the time
};
