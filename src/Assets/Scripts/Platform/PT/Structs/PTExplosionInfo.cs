using UnityEngine;

/// <summary>
/// Useful to encapsulate all the info about an explosion to do some fancy stuff.
/// </summary>
public struct PTExplosionInfo
{
	// Data -------------------------------------------------------------------
	/// <summary>Position of the explosion</summary>
	public Vector3	vPos;
	
	/// <summary>Total damage the explosion sheds between its min radius and max radius.
	/// Keep in mind this does not mean the damage is distributed over that same area. It means that at the min
	/// radius the total possible damage is done, but at the max radius, no damage is done.
	/// </summary>
	public float	fDamage;
	
	/// <summary>The radius of pure damage, everything in this area is goners.</summary>
	public float 	fKillRadius;
	
	/// <summary>The radius which triggers the explosion and is therefore the radius of zero damage</summary>
	public float	fOuterRadius;
}
