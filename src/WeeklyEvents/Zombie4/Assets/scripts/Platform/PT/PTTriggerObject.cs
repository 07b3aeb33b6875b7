/// <summary>
/// Four trigger object kinds; EnemyCharacter is zero, so it is the default.
/// </summary>
public enum PTTriggerObject
{
	EnemyCharacter,
	FriendlyCharacter,
	WaypointedBreakable,
	MainCamera
};
