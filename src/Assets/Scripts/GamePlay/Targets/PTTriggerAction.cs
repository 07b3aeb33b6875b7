/// <summary>
/// Trigger actions; FailMission is zero, so an unset value defaults to failing the mission.
/// </summary>
public enum PTTriggerAction
{
	FailMission,
	TriggerAnim,
	AudioOnly
};
