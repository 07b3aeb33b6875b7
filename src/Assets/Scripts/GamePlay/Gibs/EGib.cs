using UnityEngine;

/// <summary>
/// Gibble enum.
/// </summary>
public enum EGib
{
	/// <summary>
	/// Values run 0 to 8 in declaration order; Head is 8.
	/// </summary>
	RightLeg,
	RightFoot,
	LeftLeg,
	LeftFoot,
	RightArm,
	RightHand,
	LeftArm,
	LeftHand,
	Head
}


public enum EGibFlip
{
	X,
	Y,
	Z
}
