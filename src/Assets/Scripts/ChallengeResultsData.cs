// The results of a finished mission, worked out by ScoreData when the mission ends (success or failure)
// and read by the results and failure screens, the challenge's best stats and the analytics

public class ChallengeResultsData
{
	// score
	public int[]	m_aCategorisedScore = new int[(int)EScoreCategory.Count];	// mission score per EScoreCategory
	public int		m_iAccuracyBonus;			// bonus for accuracy
	public float	m_fAccuracy;				// shots on target, in percent
	public int		m_iAccuracyRating;			// 0 - 3
	public int		m_iTimeBonus;				// bonus for finishing quickly
	public float	m_fChallengeTime;			// seconds taken
	public int		m_iTimeRating;				// 0 - 3
	public int		m_iTotalScore;				// mission score + bonuses

	// stars
	public int		m_iNumStars;				// stars won (0 - 3)
	public int		m_iNumNewStars;				// stars won beyond the previous best
	public float	m_fNumStarsIncFraction;		// stars won, with the progress towards the next one (max of 3.99)

	// rewards
	public int		m_iTotalCash;				// value of the coins picked up
	public int		m_iCoinsCollected;			// number of coins picked up
	public int		m_iMissionReward;			// completion reward
	public int		m_iStarReward;				// reward for the new stars
	public int		m_iStreakBonus;				// daily play streak bonus (gold)
	public int		m_iTotalReward;				// coins given: cash + mission reward + star reward
	public bool		m_bDidLevelUp;				// the player went up a level (cleared once the level up screen is shown)

	// stats
	public int		m_iShotsTaken;
	public int		m_iShotsOnTarget;
	public int		m_iPerfectShots;
	public int		m_iNumAimedShots;
	public int		m_iNumMelees;
	public int		m_iNumManualReloads;
	public int		m_iNumAutoReloads;
	public int		m_iHighestMultiplier;
	public int		m_iNumRetries;
	public int		m_iNumRevives;
}
