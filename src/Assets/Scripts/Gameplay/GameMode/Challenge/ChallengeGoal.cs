/*
 * Base type for challenge goals. It holds the game mode, the stage count and whether success ends
 * a stage, and Create picks the subclass from the goal type read from game data. The virtual hooks
 * default to doing nothing, never achieved, and placeholder text, so a subclass overrides only
 * what its goal needs.
 */
using System;
using UnityEngine;

public class ChallengeGoal
{
	protected GameMode m_GameMode;
	protected int m_iNumStages;
	protected bool m_bSuccessEndsStage;

	public ChallengeGoal( GameMode gm, GameDataChallengeGoal goal, int iNumStages )
	{
		m_GameMode = gm;
		m_iNumStages = iNumStages;
		m_bSuccessEndsStage = goal.GetSuccessEndsStage();
	}

	public static ChallengeGoal Create( GameMode gm, GameDataChallengeGoal goal, int iNumStages )
	{
		ChallengeGoal pcg = null;
		switch( goal.GetGoalType() )
		{
        case EChallengeGoalType.ObjectsShot:
            pcg = new ChallengeGoalObjectsShot( gm, goal, iNumStages );
			break;
		case EChallengeGoalType.SpecialShots:
			pcg = new ChallengeGoalSpecialShots( gm, goal, iNumStages );
			break;
		case EChallengeGoalType.Endless:
			pcg = new ChallengeGoalEndless( gm, goal, iNumStages );
			break;
		// Any other goal type gets ChallengeGoalDefault, so Create never returns null.
		default:
			pcg = new ChallengeGoalDefault( gm, goal, iNumStages );
			break;
		}
		return pcg;
	}

	public virtual bool IsAchieved()
	{
		return false;
	}

	public virtual void ResetStage( int iStage )
	{
	}

	public virtual string GetLongDescription()
	{
		return "[Long Description]";
	}
	public virtual string GetProgressString()
	{
		return "[Progress]";
	}

	public bool SuccessEndsStage()
	{
		return m_bSuccessEndsStage;
	}

    public virtual void OnChallengeEnd()
    {
    }

    public virtual void OnTargetHit(PTShootableGameObject shootable)
    {
    }

    public virtual void OnBonusObjectHit(PTShootableGameObject shootable)
    {
    }
}
