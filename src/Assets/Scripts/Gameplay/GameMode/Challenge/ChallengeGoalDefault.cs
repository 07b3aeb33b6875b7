/*
 * Goal that counts as achieved unless the level was failed. The result is read at OnChallengeEnd;
 * before that, m_bFailed is false, so IsAchieved reports true and the progress string shows OK.
 */
using UnityEngine;
public class ChallengeGoalDefault : ChallengeGoal
{
	private string m_strLongDesc;
	private bool m_bFailed;

	public ChallengeGoalDefault( GameMode gm, GameDataChallengeGoal goal, int iNumStages ) : base( gm, goal, iNumStages )
	{
		m_strLongDesc = goal.GetLongDescription();
	}

	public override void ResetStage( int iStage )
	{
	}

    public override void OnChallengeEnd()
    {
		m_bFailed = Gameplay.GetInstance().GetGameMode().IsLevelFailed();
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
		return IsAchieved() ? "OK" : "FAILED";
	}
}
