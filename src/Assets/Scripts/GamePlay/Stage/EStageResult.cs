using UnityEngine;


// NOTE: in most instances that I call failure, it's talking about a fail of the mission. So player death is not a failure,
// but it will result in the mission being failed.
/// <summary>
/// Define the result of a finished stage. The result determines which screen is rendered on the results.
/// </summary>
public enum EStageResult
{
	/// <summary>
	/// None is zero, so a default-initialised result reads as the game still going; the other
	/// values follow implicitly.
	/// </summary>
	None,					 ///< means the game is still going.
	Success,				
	PlayerDead,				
	FailureTrigger,
	OutOfTime,				
	OutOfAmmo,				
	TargetsMissed,			
	BadTargetsHit,			
	CivilianHit,				
	CivilianDead,				
	ChallengeFailed, 			
	ZomBombShot,				
	ZomBombFuse
}
