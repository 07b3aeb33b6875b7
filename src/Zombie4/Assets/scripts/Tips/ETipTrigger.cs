/// <summary>
/// Tip triggers; None is zero, so an unset trigger is None.
/// </summary>
public enum ETipTrigger 
{
	None,
	AfterChallengeComplete,
	EnterLevelFirstTime,
	FacebookNotConnected,
	EnergyLow,
	CoopChallengeType,
	StarBlocked
}
