using UnityEngine;
using System.Collections.Generic;

// The per-mission score keeper. One instance lives for a run of a challenge: across the level reloads
// of a restart from a checkpoint (revive, endless continue) it is kept, otherwise Init() starts a new one.
// Scores and stats are kept per stage, so that a stage that is played again starts from nothing, while the
// values that a stage started with (timer, ammo, hit points) are kept for the restart.

public class ScoreData
{
	/// <summary>
	/// Everything scored in one stage, summed over all stages by GetTotalScore() and
	/// CalculateResults(); ResetScore() clears the stats but leaves the three start values.
	/// </summary>
	private class StageScore
	{
		/// <summary>
		/// One slot per EScoreCategory, indexed by the enum's int value; Count only sizes the array
		/// and is not itself a valid slot.
		/// </summary>
		public int[]	m_aCategorisedScore = new int[(int)EScoreCategory.Count];
		public int		m_iShotsTaken;
		public int		m_iShotsMissed;
		public int		m_iAimedShots;
		public int		m_iPerfectHits;
		public int		m_iTargetsSpawned;
		public int		m_iTargetsKilled;
		public int		m_iZombiesKilled;
		public int		m_iBonusObjectHits;
		public int		m_iMelees;
		public int		m_iManualReloads;
		public int		m_iAutoReloads;
		public int		m_iCash;
		public int		m_iCoinsCollected;
		/// <summary>
		/// Results take the maximum of this over all stages rather than a sum.
		/// </summary>
		public int		m_iHighestMultiplier;

		// values the stage started with, for a restart from this stage
		public float	m_fStartTimer;
		public int		m_iStartAmmo;
		public int		m_iStartHitpoints;

		public void ResetScore()
		{
			for (int i = 0; i < m_aCategorisedScore.Length; ++i)
			{
				m_aCategorisedScore[i] = 0;
			}
			m_iShotsTaken = 0;
			m_iShotsMissed = 0;
			m_iAimedShots = 0;
			m_iPerfectHits = 0;
			m_iTargetsSpawned = 0;
			m_iTargetsKilled = 0;
			m_iZombiesKilled = 0;
			m_iBonusObjectHits = 0;
			m_iMelees = 0;
			m_iManualReloads = 0;
			m_iAutoReloads = 0;
			m_iCash = 0;
			m_iCoinsCollected = 0;
			m_iHighestMultiplier = 0;
		}
	}

	// bonuses, as a share of the mission score
	private const float c_fMaxAccuracyBonus = 0.5f;		// at 100% accuracy
	private const float c_fMaxTimeBonus = 0.5f;			// at or under the challenge's fastest time

	// accuracy (percent) needed for each rating point
	private static readonly float[] s_afAccuracyRatings = { 60.0f, 80.0f, 95.0f };

	/// <summary>
	/// Created lazily by GetInstance() and replaced by Init(); the two statics below outlive that
	/// replacement, because they hold what BeforeLevelUnloads() set before the reload.
	/// </summary>
	private static ScoreData s_Instance = null;
	private static int s_iStageToStartFrom = 0;
	private static bool s_bRestartingFromCheckpoint = false;

	/// <summary>
	/// Init() compares this by reference to tell whether a kept instance still belongs to the
	/// current challenge.
	/// </summary>
	private GameDataChallenge m_Challenge;
	private StageScore[] m_aStages;
	private int m_iActiveStage;
	/// <summary>
	/// One goal object per goal of the challenge, each given the stage count so it can reset a
	/// single stage.
	/// </summary>
	private List<ChallengeGoal> m_Goals = new List<ChallengeGoal>();

	private int m_iHitpoints;
	private float m_fStageTimer;

	/// <summary>
	/// Retries carry over to a new instance only through Init(), and only when the old instance had
	/// RecordRetry() called and the challenge matches; revives start again with each new instance.
	/// </summary>
	private int m_iNumRetries;
	private int m_iNumRevives;
	private bool m_bRetrying;

	// what this run has already given the player (results are worked out again after a revive or continue)
	private int m_iRewardGiven;
	/// <summary>
	/// CalculateResults() pays only the difference from these totals, so a later, larger result
	/// adds just what is new.
	/// </summary>
	private int m_iScoreGiven;
	private int m_iKillsGiven;
	private int m_iZombieKillsGiven;
	/// <summary>
	/// The gold streak bonus is paid at most once per instance, not as a difference.
	/// </summary>
	private bool m_bStreakBonusGiven;

	private ChallengeResultsData m_OverallResults = new ChallengeResultsData();


	private ScoreData(int iNumStages)
	{
		// A count of zero or less still gives one stage, so GetStageIndex() always has a valid
		// slot.
		m_aStages = new StageScore[Mathf.Max(1, iNumStages)];
		for (int i = 0; i < m_aStages.Length; ++i)
		{
			m_aStages[i] = new StageScore();
		}

		m_Challenge = GetCurrentChallenge();
		if (m_Challenge != null)
		{
			// Goals are built with a null game mode if no Gameplay instance exists yet.
			GameMode gameMode = (Gameplay.GetInstance() != null) ? Gameplay.GetInstance().GetGameMode() : null;
			foreach (GameDataChallengeGoal goal in m_Challenge.GetGoals())
			{
				m_Goals.Add(ChallengeGoal.Create(gameMode, goal, m_aStages.Length));
			}
		}
	}

	public static ScoreData GetInstance()
	{
		if (s_Instance == null)
		{
			// One-stage fallback when Init() has not run; the challenge and goals are whatever
			// GameData holds at this moment.
			s_Instance = new ScoreData(1);
		}
		return s_Instance;
	}

	// bResetRestartedStage: when restarting from a checkpoint, the stage played again loses what was scored in it
	public static void Init(int iNumStages, bool bResetRestartedStage)
	{
		GameDataChallenge challenge = GetCurrentChallenge();

		// Uses the same Mathf.Max as the constructor, so a request for 0 stages matches a kept
		// one-stage instance.
		bool bKeep = s_bRestartingFromCheckpoint
			&& s_Instance != null
			&& s_Instance.m_Challenge == challenge
			&& s_Instance.m_aStages.Length == Mathf.Max(1, iNumStages);

		if (bKeep)
		{
			// Only the stage being restarted from is cleared; earlier stages keep their scores,
			// and the cleared stage keeps its start values for the restart.
			if (bResetRestartedStage)
			{
				s_Instance.Reset(s_iStageToStartFrom);
			}
		}
		else
		{
			ScoreData previous = s_Instance;
			s_Instance = new ScoreData(iNumStages);

			// A plain reload after RecordRetry() keeps the retry count; revives, stats and the
			// given totals all start again at zero.
			if (previous != null && previous.m_bRetrying && previous.m_Challenge == challenge)
			{
				s_Instance.m_iNumRetries = previous.m_iNumRetries;
			}
		}
	}

	private static GameDataChallenge GetCurrentChallenge()
	{
		GameData gameData = GameData.GetInstance();
		return (gameData != null) ? gameData.GetCurrentChallenge() : null;
	}

	/// <summary>
	/// Init() reads these on the next load, so this has to run before the level unloads.
	/// </summary>
	public static void BeforeLevelUnloads(bool bRestartFromCheckpoint, int iStage)
	{
		s_bRestartingFromCheckpoint = bRestartFromCheckpoint;
		s_iStageToStartFrom = iStage;
	}

	public static bool IsRestartingFromCheckpoint()
	{
		return s_bRestartingFromCheckpoint;
	}

	public static int GetStageToStartFrom()
	{
		return s_iStageToStartFrom;
	}

	public static void SetStageToStartFrom(int iStage)
	{
		s_iStageToStartFrom = iStage;
	}

	//------------------------------------------------------------------------
	// Stages

	private int GetStageIndex(int iStage)
	{
		// Out-of-range stages are clamped, not rejected: with 3 stages, stage 5 writes to slot 2
		// and stage -1 to slot 0.
		return Mathf.Clamp(iStage, 0, m_aStages.Length - 1);
	}

	private StageScore GetActiveStageScore()
	{
		return m_aStages[GetStageIndex(m_iActiveStage)];
	}

	// Clears what was scored in a stage (not the values it started with)
	public void Reset(int iStage)
	{
		// Goals get the clamped index too, so they clear the same slot.
		int iIndex = GetStageIndex(iStage);
		m_aStages[iIndex].ResetScore();

		foreach (ChallengeGoal goal in m_Goals)
		{
			goal.ResetStage(iIndex);
		}
	}

	public void SetActiveStage(int iStage)
	{
		m_iActiveStage = iStage;
	}

	public int GetCurrentStage()
	{
		return m_iActiveStage;
	}

	//------------------------------------------------------------------------
	// Hit points and stage start values

	public int GetHitpoints()
	{
		return m_iHitpoints;
	}

	public void SetHitpoints(int iHitpoints)
	{
		m_iHitpoints = iHitpoints;
	}

	public void SetStageStartHitpoints(int iHitpoints)
	{
		// Writes to the active stage, so SetActiveStage() has to come first or the value lands on
		// the previous stage.
		GetActiveStageScore().m_iStartHitpoints = iHitpoints;
	}

	public float GetStageTimer()
	{
		return m_fStageTimer;
	}

	public void SetStageTimer(float fTimer)
	{
		m_fStageTimer = fTimer;
	}

	public float GetStageStartTimer()
	{
		return GetActiveStageScore().m_fStartTimer;
	}

	public void SetStageStartTimer(float fTimer)
	{
		GetActiveStageScore().m_fStartTimer = fTimer;
	}

	public int GetStageStartAmmo()
	{
		return GetActiveStageScore().m_iStartAmmo;
	}

	public void SetStageStartAmmo(int iAmmo)
	{
		GetActiveStageScore().m_iStartAmmo = iAmmo;
	}

	//------------------------------------------------------------------------
	// Score and stats

	public void AddScore(int iScore, EScoreCategory eCategory)
	{
		GetActiveStageScore().m_aCategorisedScore[(int)eCategory] += iScore;
	}

	public void RegisterCombo(int iComboScore, int iMultiplier)
	{
		StageScore stage = GetActiveStageScore();
		stage.m_iHighestMultiplier = Mathf.Max(stage.m_iHighestMultiplier, iMultiplier);
	}

	/// <summary>
	/// Sums every category of every stage; the accuracy and time bonuses from CalculateResults()
	/// are not included.
	/// </summary>
	public int GetTotalScore()
	{
		int iTotal = 0;
		foreach (StageScore stage in m_aStages)
		{
			foreach (int iScore in stage.m_aCategorisedScore)
			{
				iTotal += iScore;
			}
		}
		return iTotal;
	}

	public void AddCash(int iAmount, int iNumCoins)
	{
		StageScore stage = GetActiveStageScore();
		stage.m_iCash += iAmount;
		stage.m_iCoinsCollected += iNumCoins;
	}

	public void AddShotsTaken(int iCount)
	{
		GetActiveStageScore().m_iShotsTaken += iCount;
	}

	public void AddShotsMissed(int iCount)
	{
		GetActiveStageScore().m_iShotsMissed += iCount;
	}

	public void AddAimedShot()
	{
		GetActiveStageScore().m_iAimedShots++;
	}

	public void AddPerfectHits(int iCount)
	{
		GetActiveStageScore().m_iPerfectHits += iCount;
	}

	public void AddTargetsSpawned(int iCount)
	{
		GetActiveStageScore().m_iTargetsSpawned += iCount;
	}

	public void AddTargetsKilled(int iCount)
	{
		GetActiveStageScore().m_iTargetsKilled += iCount;
	}

	public void AddZombiesKilled(int iCount)
	{
		GetActiveStageScore().m_iZombiesKilled += iCount;
	}

	public void AddBonusObjectHits(int iCount)
	{
		GetActiveStageScore().m_iBonusObjectHits += iCount;
	}

	public void AddMelee()
	{
		GetActiveStageScore().m_iMelees++;
	}

	public void RecordManualReload()
	{
		GetActiveStageScore().m_iManualReloads++;
	}

	public void RecordAutoReload()
	{
		GetActiveStageScore().m_iAutoReloads++;
	}

	public void RecordRevive()
	{
		m_iNumRevives++;
	}

	public void RecordRetry()
	{
		m_iNumRetries++;
		m_bRetrying = true;
	}

	// Minutes and seconds ("1:05"), with hundredths if asked ("0:42.37")
	public string FormatTimeString(float fSeconds, bool bShowFraction)
	{
		if (fSeconds < 0.0f)
		{
			fSeconds = 0.0f;
		}

		if (bShowFraction)
		{
			// Example: 42.375 s gives 4237 hundredths, which is 0 minutes, 42 seconds and 37
			// hundredths, shown as "0:42.37"; minutes are not capped at 59.
			int iHundredths = Mathf.FloorToInt(fSeconds * 100.0f);
			return string.Format("{0}:{1:00}.{2:00}", iHundredths / 6000, (iHundredths / 100) % 60, iHundredths % 100);
		}

		// Whole seconds round up, so 65.2 s becomes 66 and shows as "1:06", and a countdown shows
		// 0:01 until it reaches zero.
		int iSeconds = Mathf.CeilToInt(fSeconds);
		return string.Format("{0}:{1:00}", iSeconds / 60, iSeconds % 60);
	}

	//------------------------------------------------------------------------
	// Challenge goals

	public int GetNumChallengeGoals()
	{
		return m_Goals.Count;
	}

	public ChallengeGoal GetChallengeGoal(int iGoal)
	{
		// No bounds check: iGoal must be below GetNumChallengeGoals().
		return m_Goals[iGoal];
	}

	public void ChallengeGoals_OnTargetHit(PTShootableGameObject shootable)
	{
		foreach (ChallengeGoal goal in m_Goals)
		{
			goal.OnTargetHit(shootable);
		}
	}

	public void ChallengeGoals_OnBonusObjectHit(PTShootableGameObject shootable)
	{
		foreach (ChallengeGoal goal in m_Goals)
		{
			goal.OnBonusObjectHit(shootable);
		}
	}

	// Success once every goal whose success ends the stage is achieved
	public EStageResult ChallengeGoals_ShouldChallengeEnd()
	{
		// Goals whose success does not end the stage are ignored; with no ending goals at all, the
		// result stays None.
		bool bAnyEndingGoal = false;
		foreach (ChallengeGoal goal in m_Goals)
		{
			if (goal.SuccessEndsStage())
			{
				bAnyEndingGoal = true;
				if (!goal.IsAchieved())
				{
					return EStageResult.None;
				}
			}
		}
		return bAnyEndingGoal ? EStageResult.Success : EStageResult.None;
	}

	/// <summary>
	/// Unlike ChallengeGoals_ShouldChallengeEnd(), this checks every goal, and it returns true when
	/// there are no goals.
	/// </summary>
	public bool AreChallengeGoalsComplete()
	{
		foreach (ChallengeGoal goal in m_Goals)
		{
			if (!goal.IsAchieved())
			{
				return false;
			}
		}
		return true;
	}

	public void OnChallengeEnd()
	{
		foreach (ChallengeGoal goal in m_Goals)
		{
			goal.OnChallengeEnd();
		}
	}

	//------------------------------------------------------------------------
	// Results

	public ChallengeResultsData GetOverallResults()
	{
		return m_OverallResults;
	}

	public void CalculateResultsOnSuccess()
	{
		// A level finished with unmet goals is a failed challenge
		CalculateResults(AreChallengeGoalsComplete());
	}

	public void CalculateResultsOnFailure()
	{
		CalculateResults(false);
	}

	/// <summary>
	/// Both entry points end here, and it may run more than once per instance, which is why the
	/// payouts below are differences against the m_i*Given totals.
	/// </summary>
	private void CalculateResults(bool bSuccess)
	{
		GameData gameData = GameData.GetInstance();
		GameDataChallenge challenge = gameData.GetCurrentChallenge();
		GameDataPlayer player = gameData.GetPlayerData();
		bool bDaily = gameData.IsDailyPlay();

		ChallengeResultsData results = new ChallengeResultsData();

		int iShotsMissed = 0;
		int iTargetsKilled = 0;
		int iZombiesKilled = 0;
		foreach (StageScore stage in m_aStages)
		{
			for (int i = 0; i < stage.m_aCategorisedScore.Length; ++i)
			{
				results.m_aCategorisedScore[i] += stage.m_aCategorisedScore[i];
			}
			results.m_iShotsTaken += stage.m_iShotsTaken;
			iShotsMissed += stage.m_iShotsMissed;
			results.m_iNumAimedShots += stage.m_iAimedShots;
			results.m_iPerfectShots += stage.m_iPerfectHits;
			results.m_iNumMelees += stage.m_iMelees;
			results.m_iNumManualReloads += stage.m_iManualReloads;
			results.m_iNumAutoReloads += stage.m_iAutoReloads;
			results.m_iTotalCash += stage.m_iCash;
			results.m_iCoinsCollected += stage.m_iCoinsCollected;
			results.m_iHighestMultiplier = Mathf.Max(results.m_iHighestMultiplier, stage.m_iHighestMultiplier);
			iTargetsKilled += stage.m_iTargetsKilled;
			iZombiesKilled += stage.m_iZombiesKilled;
		}
		// Clamped at zero so that more misses than shots cannot give a negative count.
		results.m_iShotsOnTarget = Mathf.Max(0, results.m_iShotsTaken - iShotsMissed);
		results.m_iNumRetries = m_iNumRetries;
		results.m_iNumRevives = m_iNumRevives;

		int iMissionScore = 0;
		foreach (int iScore in results.m_aCategorisedScore)
		{
			iMissionScore += iScore;
		}

		// The stage timer counts down from the time limit, or up when there is none
		float fTimeLimit = challenge.GetTimeLimit();
		// Example: a 120 s limit with 35 s left gives a challenge time of 85 s; without a limit,
		// the timer's own value is the time. Only the current m_fStageTimer is read, not a sum
		// over stages.
		results.m_fChallengeTime = (fTimeLimit > 0.0f) ? Mathf.Max(0.0f, fTimeLimit - m_fStageTimer) : m_fStageTimer;

		// Example: 80 shots with 8 missed gives 72 on target and 90% accuracy.
		results.m_fAccuracy = (results.m_iShotsTaken > 0) ? (100.0f * results.m_iShotsOnTarget / results.m_iShotsTaken) : 0.0f;

		int iBestStarsBefore = challenge.GetBestStars();
		int iStarsForXP = iBestStarsBefore;

		if (bSuccess)
		{
			// Accuracy bonus
			for (int i = 0; i < s_afAccuracyRatings.Length; ++i)
			{
				// The thresholds ascend, so the last one passed wins: 90% passes 60 and 80 but not
				// 95, giving rating 2.
				if (results.m_fAccuracy >= s_afAccuracyRatings[i])
				{
					results.m_iAccuracyRating = i + 1;
				}
			}
			// Example: a mission score of 10000 at 90% accuracy gives 10000 * 0.5 * 90 / 100 =
			// 4500.
			results.m_iAccuracyBonus = Mathf.RoundToInt(iMissionScore * c_fMaxAccuracyBonus * results.m_fAccuracy / 100.0f);

			// Time bonus: full at the fastest time, none at the slowest
			GameDataChallengeScoring scoring = challenge.GetScoringData();
			// If the slowest time is not above the fastest, there is no time bonus and no time
			// rating, which also avoids a zero or negative divisor.
			if (scoring.m_fSlowestTime > scoring.m_fFastestTime)
			{
				// Example: slowest 120, fastest 60 and time 90 give (120 - 90) / 60 = 0.5, a bonus
				// of 10000 * 0.5 * 0.5 = 2500 and rating 2. Times at or under the fastest clamp to
				// 1, and times at or over the slowest clamp to 0.
				float fTimeRatio = Mathf.Clamp01((scoring.m_fSlowestTime - results.m_fChallengeTime) / (scoring.m_fSlowestTime - scoring.m_fFastestTime));
				results.m_iTimeBonus = Mathf.RoundToInt(iMissionScore * c_fMaxTimeBonus * fTimeRatio);

				if (fTimeRatio >= 1.0f)
				{
					results.m_iTimeRating = 3;
				}
				else if (fTimeRatio >= 0.5f)
				{
					results.m_iTimeRating = 2;
				}
				else if (fTimeRatio > 0.0f)
				{
					results.m_iTimeRating = 1;
				}
			}

			results.m_iTotalScore = iMissionScore + results.m_iAccuracyBonus + results.m_iTimeBonus;

			// Stars: one for completing, then the score thresholds
			int iTotal = results.m_iTotalScore;
			// Success gives at least one star; the fraction shows progress toward the next
			// threshold, capped at .99 so it never reaches the next whole star.
			if (iTotal >= scoring.m_iThreeStarScore)
			{
				results.m_iNumStars = 3;
				// Score past three stars is measured against the gap between the two- and
				// three-star thresholds, floored at 1 so equal thresholds never divide by zero.
				float fRange = Mathf.Max(1.0f, (float)scoring.m_iThreeStarScore - (float)scoring.m_iTwoStarScore);
				results.m_fNumStarsIncFraction = 3.0f + Mathf.Min(0.99f, (iTotal - (float)scoring.m_iThreeStarScore) / fRange);
			}
			else if (iTotal >= scoring.m_iTwoStarScore)
			{
				results.m_iNumStars = 2;
				float fRange = Mathf.Max(1.0f, (float)scoring.m_iThreeStarScore - (float)scoring.m_iTwoStarScore);
				results.m_fNumStarsIncFraction = 2.0f + Mathf.Min(0.99f, (iTotal - (float)scoring.m_iTwoStarScore) / fRange);
			}
			else
			{
				results.m_iNumStars = 1;
				float fRange = Mathf.Max(1.0f, (float)scoring.m_iTwoStarScore);
				// Example: a two-star score of 20000 and a total of 17000 give 1 + 0.85 = 1.85; a
				// negative total counts as 0.
				results.m_fNumStarsIncFraction = 1.0f + Mathf.Min(0.99f, Mathf.Max(0.0f, iTotal) / fRange);
			}
			// Only stars above the previous best count as new: a best of 2 and a run of 3 gives 1.
			results.m_iNumNewStars = Mathf.Max(0, results.m_iNumStars - iBestStarsBefore);
			// XP never gets a star count lower than the old best.
			iStarsForXP = Mathf.Max(iBestStarsBefore, results.m_iNumStars);

			// Rewards
			if (bDaily)
			{
				// Daily play pays the completion reward and streak bonus only on the first clear
				// of the day, and never sets a star reward.
				bool bFirstClear = gameData.GetDailyData().IsFirstClearToday();
				results.m_iMissionReward = bFirstClear ? challenge.GetCompletionReward() : 0;
				results.m_iStreakBonus = bFirstClear ? gameData.GetDailyData().GetStreakBonus(true) : 0;
			}
			else
			{
				results.m_iMissionReward = challenge.GetCompletionReward();
				// Integer division: a star reward of 100 with 2 new stars pays 66.
				results.m_iStarReward = challenge.GetStarReward() * results.m_iNumNewStars / 3;
			}
		}
		else
		{
			// Failure keeps the raw mission score, with no bonuses, ratings or stars set.
			results.m_iTotalScore = iMissionScore;
		}

		// Cash picked up counts on failure as well; the mission and star rewards are set only in
		// the success branch.
		results.m_iTotalReward = results.m_iTotalCash + results.m_iMissionReward + results.m_iStarReward;

		// Give the player what this run has not given yet
		int iReward = Mathf.Max(0, results.m_iTotalReward - m_iRewardGiven);
		// Example: a failure pays 300, then a continue ends with a total of 500, so this pays 200;
		// a lower later total pays nothing.
		if (iReward > 0)
		{
			player.AddCurrency(ECurrencyType.Cash, iReward, true);
			m_iRewardGiven += iReward;
		}

		// Gold, kept apart from the cash total and guarded by a flag rather than by a difference.
		if (results.m_iStreakBonus > 0 && !m_bStreakBonusGiven)
		{
			player.AddCurrency(ECurrencyType.Gold, results.m_iStreakBonus, true);
			m_bStreakBonusGiven = true;
		}

		// Kills and score follow the same pay-the-difference rule as cash, so repeated calls do
		// not count them twice.
		int iNewKills = Mathf.Max(0, iTargetsKilled - m_iKillsGiven);
		int iNewZombieKills = Mathf.Max(0, iZombiesKilled - m_iZombieKillsGiven);
		int iNewScore = Mathf.Max(0, results.m_iTotalScore - m_iScoreGiven);
		m_iKillsGiven += iNewKills;
		m_iZombieKillsGiven += iNewZombieKills;
		m_iScoreGiven += iNewScore;

		player.RecordKills(iNewKills);
		if (iNewZombieKills > 0)
		{
			player.RecordZombiesKilled(iNewZombieKills);
		}

		// A level-up is found by comparing the level before and after AwardXP().
		int iLevelBefore = player.GetCurrentLevel();
		player.AwardXP(iNewScore, iNewKills, iBestStarsBefore, iStarsForXP);
		results.m_bDidLevelUp = player.GetCurrentLevel() > iLevelBefore;

		// Set after the payouts, so GetOverallResults() returns the latest calculation.
		m_OverallResults = results;

		Debug.Log(string.Format("ScoreData: {0} - score {1} (mission {2}, accuracy +{3}, time +{4}), stars {5}, reward {6}",
			bSuccess ? "success" : "failure", results.m_iTotalScore, iMissionScore, results.m_iAccuracyBonus, results.m_iTimeBonus,
			results.m_iNumStars, results.m_iTotalReward));
	}
}
