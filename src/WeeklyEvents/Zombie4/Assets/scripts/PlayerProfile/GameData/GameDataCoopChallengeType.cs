/// <summary>
/// Coop challenge types; Count is 8, and None follows it with value 9, outside that range.
/// </summary>
public enum GameDataCoopChallengeType
{
	KillZombies,
	BreakTargets,
	Dismember,
	CollectCoins,
	Headshots,
	ExplodeZombies,
	Halloween,
	Xmas,
	Count,
	None
}
