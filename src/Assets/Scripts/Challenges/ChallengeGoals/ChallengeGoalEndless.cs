/// <summary>
/// A challenge goal with no count or progress text. It keeps the goal's long description and
/// returns it unchanged. It counts as achieved while m_bFailed is false, and OnChallengeEnd clears
/// that flag.
/// </summary>
public class ChallengeGoalEndless : ChallengeGoal
{
	private string m_strLongDesc;
	private bool m_bFailed;
	
	public ChallengeGoalEndless(GameMode gm, GameDataChallengeGoal goal, int iNumStages) : base(gm, goal, iNumStages)
	{
		m_strLongDesc = goal.GetLongDescription();
	}
	
	public override void ResetStage(int iStage)
	{
	}

	public override void OnChallengeEnd()
	{
		m_bFailed = false;
	}
	
	public override bool IsAchieved()
	{
		return !m_bFailed;
	}

	public override string GetLongDescription()
	{
		return m_strLongDesc;
	}

	public override string GetProgressString()
	{
		return string.Empty;
	}
}
