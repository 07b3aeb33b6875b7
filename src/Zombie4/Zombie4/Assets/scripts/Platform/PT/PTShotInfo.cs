using UnityEngine;

/// <summary>
/// A struct to encapsulate all the info about a shot so that we can reuse a few functions.
/// </summary>
public struct PTShotInfo
{
	// Data ----------------------------------------------------------------
	/// <summary> the ray that was used for this shot </summary>
	public Ray	ray;
	
	/// <summary>
	/// The weapon used in this hit. 
	/// </summary>
	public Weapon weapon;
	
	/// <summary> was the player aiming when this shot was taken </summary>
	public bool	aimed;
	
	/// <summary> was this hit against the external hitbox, or the regular one </summary>
	public bool	extHitBox;
	
	/// <summary>is this a melee attack? </summary>
	public bool melee;
	
	/// <summary> how much damage was done by this hit </summary>
	public float damage;
	

	/// <summary> basically, if all was well set what we hit in the ray </summary>
	public PTRaycastHit rh;
};
