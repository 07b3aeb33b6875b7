/// <summary>
/// Default has value 2, not zero, so an unset goal type is ObjectsShot.
/// </summary>
public enum EChallengeGoalType
{
	ObjectsShot,
	SpecialShots,
	Default,
	Endless,
	Undefined
}
