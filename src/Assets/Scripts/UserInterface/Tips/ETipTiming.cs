/// <summary>
/// Six tip timings; Default is zero, so it matches the default value.
/// </summary>
public enum ETipTiming
{
	Default,
	Daily,
	OnFailure,
	OnDailyFailure,
	OnEnterCriticalMission,
	Special
}
