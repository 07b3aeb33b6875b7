/// <summary>
/// Counts target hits that meet optional quality rules. When the goal requires perfect hits, only
/// perfect hits count, and aimed hits work the same way; with neither flag set, every target hit
/// counts. Counts are kept per stage, so ResetStage clears just one stage, and IsAchieved compares
/// their sum with the required number. Each counted hit shows a HUD pop-up with the progress.
/// </summary>
public class ChallengeGoalSpecialShots : ChallengeGoal
{
	private bool m_bMustBePerfect;
	private bool m_bMustBeAimed;
	private string m_strShortDesc;
	private string m_strLongDesc;
	private int m_iRequired;
	private int[] m_aiCountPerStage;
	
	public ChallengeGoalSpecialShots(GameMode gm, GameDataChallengeGoal goal, int iNumStages) : base(gm, goal, iNumStages)
	{
		m_aiCountPerStage = new int[iNumStages];
		m_iRequired = goal.GetNumRequired();
		m_strShortDesc = goal.GetShortDescription();
		m_strLongDesc = goal.GetLongDescription();
		m_bMustBePerfect = goal.GetMustBePerfect();
		m_bMustBeAimed = goal.GetMustBeAimed();
	}
	
	public override void ResetStage(int iStage)
	{
		m_aiCountPerStage[iStage] = 0;
	}
	
	public override bool IsAchieved()
	{
		int iTotal = GetTotal();
		
		return iTotal >= m_iRequired;
	}
	
	public override void OnTargetHit(PTShootableGameObject shootable)
	{
		// A hit passes a rule when the rule is off or the hit meets it. For example, with
		// MustBePerfect on and MustBeAimed off, a perfect unaimed hit counts while an aimed
		// imperfect hit is skipped.
		bool bMeetsPerfect = shootable.WasPerfectHit() || !m_bMustBePerfect;
		bool bMeetsAimed = shootable.WasAimedHit() || !m_bMustBeAimed; 
		
		if (!bMeetsAimed || !bMeetsPerfect)
			return;
		
		int iStage = m_GameMode.GetCurrentStage();
		m_aiCountPerStage[iStage]++;
		int total = GetTotal();
		
		string strMsg;
		if (total <= m_iRequired)
		{
			string strProgress = total.ToString() + "/" + m_iRequired.ToString();
			strMsg = string.Format(m_strShortDesc, strProgress);
		}
		else
		{
			string strProgress = total.ToString();
			strMsg = string.Format(m_strShortDesc, strProgress);
		}

		Gameplay.GetInstance().GetHUD().ShowPopUpMessage(strMsg, "TargetHit");
	}

	public int GetTotal()
	{
		//accumulate over all stages part of this goal
		int total = 0;
		for (int i = 0; i < m_iNumStages; ++i)
		{
			total += m_aiCountPerStage[i];
		}
		return total;
	}

	public override string GetLongDescription()
	{
		return string.Format(m_strLongDesc, m_iRequired.ToString());
	}

	public override string GetProgressString()
	{
		int iTotal = GetTotal();
		// Once the total passes the requirement the denominator is dropped, so 6 against 5 shows
		// as 6.
		if (iTotal > m_iRequired)
			return iTotal.ToString();
		else
			return iTotal.ToString() + "/" + m_iRequired.ToString();
	}
}
