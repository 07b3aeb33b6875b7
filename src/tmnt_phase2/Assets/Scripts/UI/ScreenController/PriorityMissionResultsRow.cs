using UnityEngine;

// One row of the priority mission scan results: the mission found and its score multiplier

public class PriorityMissionResultsRow : MonoBehaviour
{
	public UILabel m_MissionName;
	public UILabel m_Multiplier;

	public void Setup(GameDataChallenge challenge)
	{
		m_MissionName.text = challenge.GetSceneOrChallengeString(true) + challenge.GetName().ToUpper();
		m_Multiplier.text = string.Format("x{0}", challenge.GetPriorityMissionMultiplier());
	}
}
