using UnityEngine;

/// <summary>
/// The player has certain abilities locked based on what stage they are on. 
/// This will be turned off/on when finishing/restarting the game.
/// </summary>
public enum EPlayerLockouts
{
	Melee,
	Aiming,
	Advertising,
	Combos,
	OnlineChallenges,
	/// <summary>
	/// Count is 5; keep it last so it equals the number of lockouts.
	/// </summary>
	Count
}
