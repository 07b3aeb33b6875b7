using UnityEngine;

/// <summary>The animation info.</summary>
public struct AnimInfo
{
	/// <summary>
	/// Normalized current time of currently playing motion.
	/// </summary>
	public float currentNormalizedTime; //normalized current motion time
	
	/// <summary>
	/// The previous normalized time.
	/// </summary>
	public float previousNormalizedTime; //normalized previous motion time
	
	/// <summary>
	/// The current weight.
	/// </summary>
	public float currentWeight;//current animation weight
	
	/// <summary>
	/// The contributing weight.
	/// </summary>
	public float contributingWeight;//how much this anim contributes to overall mix
	
	//Positions are used by mixed animation
	/// <summary>
	/// The current position.
	/// </summary>
	public Vector3 currentPosition; //position derived from current motion time
	
	/// <summary>
	/// The previous position.
	/// </summary>
	public Vector3 previousPosition; //position derived from previous motion time
	
	/// <summary>
	/// The start position.
	/// </summary>
	public Vector3 startPosition;	//the position of this individual anim when fully blended
	
	/// <summary>
	/// The end position.
	/// </summary>
	public Vector3 endPosition;	//the position of this individual anim when fully blended
	
	/// <summary>
	/// The current axis.
	/// </summary>
	public Vector3 currentAxis; //forward axis derived from current motion time
	
	/// <summary>
	/// The previous axis.
	/// </summary>
	public Vector3 previousAxis; //forward axis derived from previous motion time
	
	/// <summary>
	/// The start axis.
	/// </summary>
	public Vector3 startAxis;	//the forward axis of this individual anim when fully blended
	
	/// <summary>
	/// The end axis.
	/// </summary>
	public Vector3 endAxis;	//the forward axis of this individual anim when fully blended
	
	/// <summary>
	/// The total rotation.
	/// </summary>
	public Quaternion totalRotation;//total rotation in relation to the parent animation
}
