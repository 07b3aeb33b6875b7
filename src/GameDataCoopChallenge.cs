using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Client-side state for the server-run co-op challenge: priority missions spawned on an 8-hour
/// cycle, events batched for the backend, rescans and display text. m_ChallengeState is replaced in
/// OnStateRecieved.
/// </summary>
public class GameDataCoopChallenge
{
	// Constructor
	public GameDataCoopChallenge()
	{
		// Candidate lists are built before ResetProgress clears the spawning state and existing
		// priority missions.
		LoadPriorityMissions();

		ResetProgress();
	}

	public void ResetProgress()
	{
		// With the index at -1, the next UpdatePriorityMissions during an active challenge treats
		// it as new and replaces this date with the challenge start.
		m_dtLastPriorityMissionUpdate = new DateTime(1900, 1, 1);
		m_iPriorityMissionChallengeIdx = -1;
		m_iPriorityMissionCounter = 0;

		ClearPriorityMissions();
	}

	public void Load()
	{
		m_iPriorityMissionChallengeIdx = GameData.LoadInt("CoopChallenge.m_iPriorityMissionChallengeIdx", -1);
		m_iPriorityMissionCounter = GameData.LoadInt("CoopChallenge.m_iPriorityMissionCounter", 0);
		// These defaults match ResetProgress, so a save without these keys behaves like a fresh
		// start.
		m_dtLastPriorityMissionUpdate = GameData.LoadDateTime("CoopChallenge.m_dtLastPriorityMissionUpdate", new DateTime(1900, 1, 1));
		m_iNumRescansThisChallenge = GameData.LoadInt("CoopChallenge.m_iNumRescansThisChallenge", 0);
		m_iNumPriorityMissionsClearedThisChallenge = GameData.LoadInt("CoopChallenge.m_iNumPriorityMissionsClearedThisChallenge", 0);
	}

	public void Save()
	{
		GameData.SaveInt("CoopChallenge.m_iPriorityMissionChallengeIdx", m_iPriorityMissionChallengeIdx);
		GameData.SaveInt("CoopChallenge.m_iPriorityMissionCounter", m_iPriorityMissionCounter);
		GameData.SaveDateTime("CoopChallenge.m_dtLastPriorityMissionUpdate", m_dtLastPriorityMissionUpdate);
		GameData.SaveInt("CoopChallenge.m_iNumRescansThisChallenge", m_iNumRescansThisChallenge);
		GameData.SaveInt("CoopChallenge.m_iNumPriorityMissionsClearedThisChallenge", m_iNumPriorityMissionsClearedThisChallenge);
	}

	public TimeSpan GetTimeToNextPriorityMission()
	{
		TimeSpan tsTimeToNextMission = new TimeSpan(0);

		if (IsChallengeActive(true))
		{
			// Get the current time
			DateTime dtNow = PTBackEnd.GetTime().GetCurrentSyncedUTCTime();

			// The next spawn is the first 8-hour boundary after now, counted from the challenge
			// start. For example, 19 h in: floor(19 / 8) = 2 spawns so far, next at 24 h, which is
			// 5 h away.
			DateTime dtNextMission = m_ChallengeState.dtChallengeStartTime;
			TimeSpan tsInChallenge = dtNow - dtNextMission;
			double fMSElapsedInChallenge = tsInChallenge.TotalMilliseconds;
			float fNumMissionsSpawnedSinceStart = Mathf.Floor((float)(fMSElapsedInChallenge / s_tsTimeBetweenPriorityMissionSpawns.TotalMilliseconds));
			int iNumMissionsSpawned = (int)fNumMissionsSpawnedSinceStart;
			dtNextMission = dtNextMission.AddMilliseconds((iNumMissionsSpawned + 1) * s_tsTimeBetweenPriorityMissionSpawns.TotalMilliseconds);

			tsTimeToNextMission = dtNextMission - dtNow;

			// Handle negative time
			if (tsTimeToNextMission.TotalMilliseconds < 0.0)
			{
				tsTimeToNextMission = new TimeSpan(0);
			}
		}

		return tsTimeToNextMission;
	}

	public int GetRescanGoldCost()
	{
		int iCount = m_aRescanCost.Length;
		// Rescans 0, 1, 2, 3 and 4+ cost 1, 2, 4, 8 and 8. The last entry repeats.
		int iCostIndex = Mathf.Min(m_iNumRescansThisChallenge, iCount-1);
		return m_aRescanCost[iCostIndex];
	}

	public void OnRescan()
	{
		++m_iNumRescansThisChallenge;
	}

	public void UpdatePriorityMissions()
	{
		if (IsChallengeActive(true))
		{
			// See if it's time to respawn the priority missions yet.
			// Note that the Challenge has priority since it's server dependent and 
			// we can alter the amount of priority missions at will remotely.  
			if (m_iPriorityMissionChallengeIdx != m_ChallengeState.iCoopChallengeIdx)
			{
				// Refresh the priority missions every new Challenge with 3 new missions
				ClearPriorityMissions();
				SpawnPriorityMissions(3);

				// Note: set the time to be the exact start of the challenge so our spawn system is consistent
				m_dtLastPriorityMissionUpdate = m_ChallengeState.dtChallengeStartTime;
				m_iPriorityMissionChallengeIdx = m_ChallengeState.iCoopChallengeIdx;
				m_iNumRescansThisChallenge = 0;
				m_iNumPriorityMissionsClearedThisChallenge = 0;
			}

			// Get the current time
			DateTime dtNow = PTBackEnd.GetTime().GetCurrentSyncedUTCTime();

			// Spawn Priority Missions based on how much time has passed
			for (int i = 0; ((dtNow > (m_dtLastPriorityMissionUpdate + s_tsTimeBetweenPriorityMissionSpawns))) && (i < 100); ++i)
			{
				m_dtLastPriorityMissionUpdate = m_dtLastPriorityMissionUpdate + s_tsTimeBetweenPriorityMissionSpawns;
				SpawnPriorityMissions(1);
			}
		}
		else
		{
			Debug.Log("UpdatePriorityMissions: Challenge not active!!");
		}

		// Update the prioritymission count
		RefreshNumPriorityMissions();
		Debug.Log("UpdatePriorityMissions: " + m_iNumPriorityMissions + " active");

		// Update the push notifs we'll send for this challenge
		ManageLocalNotificationsForPriorityMissions();
	}

	/// <summary>
	/// Cancels the previous reminder, then schedules one per mission SpawnPriorityMissionCheck
	/// reports. The first is at device UTC now + 16 h, then every 8 h, and none are scheduled at or
	/// after the challenge end.
	/// </summary>
	void ManageLocalNotificationsForPriorityMissions()
	{
		bool bCreatedNoAvailableNotification = false;
		int iPriorityMissionsAvailable = SpawnPriorityMissionCheck();
		int iNumSetNotifications = 0;
		DateTime fireDate = PTServerTime.GetDeviceDateTimeUTC() + s_tsTimeBetweenPriorityMissionSpawns;
		DateTime challengeEndTime = m_ChallengeState.dtChallengeEndTime;

		bool finishedCreatingNotifications = false;

		PTNotifications.CancelLocalNotification("PriorityMissionAvailable");

		if (iPriorityMissionsAvailable > 0)	//If we currently have priority missions available we don't want to send out a "There are no priority missions available" notification until after we've sent out enough notifications to cover how many priority missions are available right now
		{
			while (!finishedCreatingNotifications && fireDate < challengeEndTime)
			{
				if (iNumSetNotifications < iPriorityMissionsAvailable)
				{
					if (bCreatedNoAvailableNotification)
					{
						finishedCreatingNotifications = true;
					}

					CreateGunFingerDailyPlayNotification(fireDate + s_tsTimeBetweenPriorityMissionSpawns);
					++iNumSetNotifications;
				}

				if (iNumSetNotifications == iPriorityMissionsAvailable)
				{
					finishedCreatingNotifications = true;
				}

				fireDate = fireDate + s_tsTimeBetweenPriorityMissionSpawns;
			}
		}
	}

	void CreateGunFingerDailyPlayNotification(DateTime fireDate)
	{
		Dictionary<string, string> dictUserInfo = new Dictionary<string, string>();
		dictUserInfo["PriorityMissionAvailable"] = fireDate.ToString();

		// Random.Range with int bounds excludes the maximum, so this picks 1 or 2.
		int iNotificationToSend = UnityEngine.Random.Range(1, 3);
		string strAction = string.Format("STR_NOTIFICATION_PRIORITYMISSION{0}", iNotificationToSend);
		string strButtonText = Text.Get(strAction);

		PTNotifications.CreateNotification(Text.Get("STR_NOTIFICATION_PRIORITYMISSION_T"), Text.Get("STR_NOTIFICATION_PRIORITYMISSION_B"), fireDate, dictUserInfo, strButtonText);
	}

	void ClearPriorityMissions()
	{
		GameData.GetInstance().ClearPriorityMissions();
		m_iPriorityMissionCounter = 0;
	}

	public void SpawnPriorityMissions(int iCount)
	{
		// Don't bother if we don't have an active challenge yet
		if (!m_ChallengeState.bIsChallengeActive || m_ChallengeState.eType == GameDataCoopChallengeType.None)
		{
			return;
		}

		GameData gameData = GameData.GetInstance();
		int iChallengeType = (int)m_ChallengeState.eType;

		List<CoopPriorityMission> aMissions = m_aPriorityChallengeCandidates[iChallengeType];

		// Add a new random seeded by time aspect
		PTRandom rng = new PTRandom((UInt32)m_ChallengeState.iCurrentSeed);
		rng.MakeMoreRandom();
		for (int jj = 0; jj < m_iPriorityMissionCounter; ++jj)
		{
			// Do something with the random number so it advances our sequence
			rng.Range(0.0f, 1.0f);
		}

		// Attempt to spawn more challenges, but don't spawn more than 5 at a time
		int iActive = GameData.GetInstance().GetNumActivePriorityMissions();
		// Free slots are 5 minus the number active. At 5 or more active, iCount becomes 0 or less
		// and nothing spawns.
		int missionsYetToSpawn = s_iMaxPriorityMissions - iActive;
		iCount = Math.Min(iCount, missionsYetToSpawn);

		for (int i = 0; i < iCount; ++i)
		{
			int iSize = aMissions.Count;
			int iAttempts = 0;
			bool bFound = false;
			// Run the candidates list, find the first one that's unlocked but hasn't been cleared/skipped or activated
			int iSelectedCandidate = rng.Range(0, aMissions.Count);

			while (!bFound && (iAttempts < iSize))
			{
				GameDataChallenge gdc = gameData.FindChallengeByID(aMissions[iSelectedCandidate].strID);
				if (gdc != null && !gdc.IsPriorityMission() && gdc.IsUnlocked())
				{
					// Eligible when unlocked, not already a priority mission, and either completed
					// or without a new feature.
					if (gdc.IsCompleted() || gdc.GetNewFeature() == null)
					{
						gdc.SetAsPriorityMission(aMissions[iSelectedCandidate].iMultiplier);
						bFound = true;
					}
				}


				iSelectedCandidate = (iSelectedCandidate + 1) % aMissions.Count;
				++iAttempts;
			}
			m_iPriorityMissionCounter++;
		}

		// Update the prioritymission count
		RefreshNumPriorityMissions();
	}

	/// <summary>
	/// Uses the same seed and counter as SpawnPriorityMissions but flags nothing. The list stops
	/// one candidate being counted twice, since nothing becomes a priority mission between picks.
	/// At most 10 tries, capped by free slots.
	/// </summary>
	public int SpawnPriorityMissionCheck()	//Returns the amount of priority missions that would spawn if we ran SpawnPriorityMissions(s_iMaxPriorityMissions)
	{
		// Don't bother if we don't have an active challenge yet
		if (!m_ChallengeState.bIsChallengeActive || m_ChallengeState.eType == GameDataCoopChallengeType.None)
		{
			return 0;
		}

		int iCount = 10;
		int iMissionsSpawned = 0;
		GameData gameData = GameData.GetInstance();
		int iChallengeType = (int)m_ChallengeState.eType;

		List<CoopPriorityMission> aMissions = m_aPriorityChallengeCandidates[iChallengeType];

		// Add a new random seeded by time aspect
		PTRandom rng = new PTRandom((UInt32)m_ChallengeState.iCurrentSeed);
		rng.MakeMoreRandom();
		for (int jj = 0; jj < m_iPriorityMissionCounter; ++jj)
		{
			// Do something with the random number so it advances our sequence
			rng.Range(0.0f, 1.0f);
		}

		// Attempt to spawn more challenges, but don't spawn more than 5 at a time
		int iActive = GameData.GetInstance().GetNumActivePriorityMissions();
		int missionsYetToSpawn = s_iMaxPriorityMissions - iActive;
		iCount = Math.Min(iCount, missionsYetToSpawn);

		List<GameDataChallenge> aSelectedCandidates = new List<GameDataChallenge>();

		for (int i = 0; i < iCount; ++i)
		{
			int iSize = aMissions.Count;
			int iAttempts = 0;
			bool bFound = false;
			// Run the candidates list, find the first one that's unlocked but hasn't been cleared/skipped or activated
			int iSelectedCandidate = rng.Range(0, aMissions.Count);

			while (!bFound && (iAttempts < iSize))
			{
				GameDataChallenge gdc = gameData.FindChallengeByID(aMissions[iSelectedCandidate].strID);
				if (gdc != null && !gdc.IsPriorityMission() && gdc.IsUnlocked())
				{
					if (gdc.IsCompleted() || gdc.GetNewFeature() == null)
					{
						if (!aSelectedCandidates.Contains(gdc))
						{
							aSelectedCandidates.Add(gdc);
							bFound = true;
							iMissionsSpawned++;
						}
					}
				}

				iSelectedCandidate = (iSelectedCandidate + 1) % aMissions.Count;
				++iAttempts;
			}
		}

		return iMissionsSpawned;
	}

	public int GetNumPriorityMissions()
	{
		return m_iNumPriorityMissions;
	}

	public void RefreshNumPriorityMissions()
	{
		int iCount = GameData.GetInstance().GetNumActivePriorityMissions();
		m_iNumPriorityMissions = iCount;
	}

	public void RegisterEvent(GameDataCoopChallengeType eEventType, int iCount = 1)
	{
		if (!IsChallengeActive() || m_ChallengeState.eType != eEventType)
		{
			return;
		}

		if (m_iEventCountChallengeIdx != m_ChallengeState.iCoopChallengeIdx)
		{
			// Discard any events that have occurred for an older challenge
			m_iEventCountChallengeIdx = m_ChallengeState.iCoopChallengeIdx;
			m_iEventCount = 0;
			m_iEventProgressDisplayCount = 0;
		}

		// For example, a count of 3 at multiplier 2 adds 6 to both the server count and the
		// display count.
		int iBaseMulti = m_iCurrentMultiplier; //Save off the multiplier at this time
		iCount *= m_iCurrentMultiplier;
		m_iEventCount += iCount;
		m_iEventProgressDisplayChallengeIdx = m_ChallengeState.iCoopChallengeIdx;
		m_iEventProgressDisplayCount += iCount;
		m_iEventProgressDisplayMulti = iBaseMulti;	//If the multipler died from 2 to 1 between the time the enemy was killed and the time we displayed, it would show zero if we displayed at the end
		m_iEventProgressDisplayTotal = m_ChallengeState.iPlayerScore + m_iEventProgressDisplayCount;
	}

	public void OnMissionCleared()
	{
		// Only missions entered with a multiplier above 1 count. The multiplier is zeroed in
		// FlushEvents, so this must run before FlushEvents.
		if (!IsChallengeActive() || m_iCurrentMultiplier <= 1)
		{
			return;
		}

		m_iNumPriorityMissionsClearedThisChallenge++;

		// Fire off a server call to our new-fangled leaderboard
		PTBackEnd.PostPriorityMissionCleared();
	}

	public void FlushEvents()
	{
		if (m_iEventCount > 0 && m_ChallengeState.bIsChallengeActive)
		{
			// This is a call to the backend telling it we're due for a Challenge event update!
			DateTime dtTime = PTBackEnd.GetTime().GetCurrentSyncedUTCTime();
			// After the end time, nothing is sent and m_iEventCount is kept. RegisterEvent drops
			// it once the challenge index changes.
			if (dtTime < m_ChallengeState.dtChallengeEndTime)
			{
				// Update our state timer so we do the recurring calls on a regular interval (but only on the client)
				m_dtLastStateRefreshRequest = DateTime.Now;
				PTBackEnd.RequestUpdateCoopChallengeState(m_iEventCount);
				m_iEventCount = 0;
			}
		}

		// Reset on every flush, even when nothing was sent. Events count as zero until
		// OnChallengeStarted sets a new multiplier.
		m_iCurrentMultiplier = 0;
	}

	public void OnChallengeStarted()
	{
		if (!IsChallengeActive())
			return;

		GameDataChallenge gdc = GameData.GetInstance().GetCurrentChallenge();
		// The multiplier is read before SetAsPriorityMission(0) clears it on the challenge.
		m_iCurrentMultiplier = gdc.GetPriorityMissionMultiplier();

		gdc.SetAsPriorityMission(0);
		RefreshNumPriorityMissions();

		if (m_iCurrentMultiplier > 1)
		{
			PostAnalyticsEvent("G_PriorityMissionEntered", gdc.GetID());
		}

	}

	public void DisplayProgressPopup()
	{
		if (m_iEventProgressDisplayCount <= 0 || !IsChallengeActive())
			return;

		if (m_iEventProgressDisplayChallengeIdx == m_ChallengeState.iCoopChallengeIdx)
		{
			string strCount = GetChallengeGoalItemString(m_iEventProgressDisplayCount);

			if (m_iEventProgressDisplayMulti > 1)
			{
				string strExtra = string.Format(Text.Get("STR_COOP_PROGRESS_MULTI"), strCount, m_iEventProgressDisplayMulti);
				if (m_ChallengeState.iPlayerRank > 0)
				{
					PTAchievements.GetInstance().AddCoopProgressPopUp(string.Format(Text.Get("STR_COOP_CHALLENGERANK"), m_ChallengeState.iPlayerRank), strExtra);
					PTNotifications.RegisterForRemoteNotificationsBravaDex(Text.Get("STR_PUSHNOTIFICATION_TITLE"), Text.Get("STR_PUSHNOTIFICATION_BODY"));
				}
				else
				{
					PTAchievements.GetInstance().AddCoopProgressPopUp(Text.Get("STR_COOP_CHALLENGE"), strExtra);
					PTNotifications.RegisterForRemoteNotificationsBravaDex(Text.Get("STR_PUSHNOTIFICATION_TITLE"), Text.Get("STR_PUSHNOTIFICATION_BODY"));
				}
			}
			else
			{
				string strExtra = string.Format(Text.Get("STR_COOP_PROGRESS_NOMULTI"), strCount, m_iEventProgressDisplayTotal);
				if (m_ChallengeState.iPlayerRank > 0)
				{
					PTAchievements.GetInstance().AddCoopProgressPopUp(string.Format(Text.Get("STR_COOP_CHALLENGERANK"), m_ChallengeState.iPlayerRank), strExtra);
					PTNotifications.RegisterForRemoteNotificationsBravaDex(Text.Get("STR_PUSHNOTIFICATION_TITLE"), Text.Get("STR_PUSHNOTIFICATION_BODY"));
				}
				else
				{
					PTAchievements.GetInstance().AddCoopProgressPopUp(Text.Get("STR_COOP_CHALLENGE"), strExtra);
					PTNotifications.RegisterForRemoteNotificationsBravaDex(Text.Get("STR_PUSHNOTIFICATION_TITLE"), Text.Get("STR_PUSHNOTIFICATION_BODY"));
				}
			}
		}

		// Cleared even when the popup was skipped for an older challenge index, so stale counts
		// are never shown later.
		m_iEventProgressDisplayCount = 0;
	}

	public GameDataCoopChallengeType GetChallengeTypeFromID(string strChallengeID)
	{
		for (int ii = 0; ii < (int)GameDataCoopChallengeType.Count; ++ii)
		{
			if (strChallengeID == ((GameDataCoopChallengeType)ii).ToString())
			{
				return (GameDataCoopChallengeType)ii;
			}
		}

		return GameDataCoopChallengeType.KillZombies;
	}

	// SERVER STUFF

	// Called by someone when a new server state has been downloaded
	public void OnStateRecieved(GameDataCoopChallengeState ccs)
	{
		m_bHasNewState = true;
		m_ChallengeState = ccs;

		// Find the enum value with the same name as our state string
		bool bFoundEnumForState = false;
		for (int ii = 0; ii < (int)GameDataCoopChallengeType.Count; ++ii)
		{
			if (ccs.strChallengeID == ((GameDataCoopChallengeType)ii).ToString())
			{
				m_ChallengeState.eType = (GameDataCoopChallengeType)ii;
				bFoundEnumForState = true;
			}
		}

		// Unknown IDs leave the challenge inactive. "None" maps to None, which
		// IsWaitingForNextChallenge checks. Anything else maps to KillZombies.
		if (!bFoundEnumForState)
		{
			// Default to kill zombies if it fails
			if (ccs.strChallengeID == "None")
			{
				m_ChallengeState.eType = GameDataCoopChallengeType.None;
			}
			else
			{
				m_ChallengeState.eType = GameDataCoopChallengeType.KillZombies;
			}

			m_ChallengeState.bIsChallengeActive = false;
		}

		// Cause the client to assess the state and update the priority missions
		UpdatePriorityMissions();
	}

	public bool HasStateChanged()
	{
		// One-shot flag: the first call after a new state returns true, and later calls return
		// false.
		if (m_bHasNewState)
		{
			m_bHasNewState = false;
			return true;
		}

		return false;
	}

	/// <summary>
	/// bIgnoreTimeCheck only skips the synced-time validity check; the end time is still compared.
	/// With bPrevChallengeEnabled, the first 10 minutes after start do not count as active.
	/// </summary>
	public bool IsChallengeActive(bool bIgnoreTimeCheck = false)
	{
		if (!PTBackEnd.IsLoggedIn())
		{
			return false;
		}

		if (!bIgnoreTimeCheck)
		{
			if (!PTBackEnd.IsSyncedTimeValid())
				return false;
		}

		if (GameDataPlayer.IsLockedOut(EPlayerLockouts.OnlineChallenges))
		{
			return false;
		}

		// We need to wait until our dates match up before changing on-screen contents for the new challenge
		if (m_ChallengeState.bIsChallengeActive)
		{
			DateTime dtCurDay = PTBackEnd.GetTime().GetCurrentSyncedUTCTime();
			if (dtCurDay < m_ChallengeState.dtChallengeEndTime)
			{
				// Ensure we don't have a grace period bit set, and we're not within the current challenges
				// 10 minutes to process the top players' results
				if (!m_ChallengeState.bPrevChallengeEnabled || dtCurDay >= (m_ChallengeState.dtChallengeStartTime + s_ProcessingResultsTime))
				{
					return true;
				}
			}
		}

		return false;
	}

	public bool IsProcessingResults()
	{
		if (!PTBackEnd.IsLoggedIn())
		{
			return false;
		}

		if (!PTBackEnd.IsSyncedTimeValid())
			return false;

		if (GameDataPlayer.IsLockedOut(EPlayerLockouts.OnlineChallenges))
		{
			return false;
		}

		DateTime dtCurDay = PTBackEnd.GetTime().GetCurrentSyncedUTCTime();

		// Handle the case where we're waiting for our final scores to be processed
		if (m_ChallengeState.bIsChallengeActive && dtCurDay > m_ChallengeState.dtChallengeEndTime)
		{
			// For example, ended 4 minutes ago gives a 6 minute countdown. After 10 minutes it
			// clamps to zero but still returns true while bIsChallengeActive.
			s_ProcessingResultsCountdown = s_ProcessingResultsTime - (dtCurDay - m_ChallengeState.dtChallengeEndTime);
			// Handle negative time
			if (s_ProcessingResultsCountdown.TotalMilliseconds < 0.0)
			{
				s_ProcessingResultsCountdown = new TimeSpan(0,0,0);
			}

			return true;
		}


		if ( m_ChallengeState.bPrevChallengeEnabled && dtCurDay < (m_ChallengeState.dtChallengeStartTime + s_ProcessingResultsTime))
		{
			s_ProcessingResultsCountdown = s_ProcessingResultsTime - (dtCurDay - m_ChallengeState.dtChallengeStartTime);
			// Handle negative time
			if (s_ProcessingResultsCountdown.TotalMilliseconds < 0.0)
			{
				s_ProcessingResultsCountdown = new TimeSpan(0, 0, 0);
			}
			return true;
		}

		return false;
	}

	public bool IsWaitingForNextChallenge()
	{
		if (!PTBackEnd.IsLoggedIn())
		{
			return false;
		}

		if (!PTBackEnd.IsSyncedTimeValid())
			return false;

		if (GameDataPlayer.IsLockedOut(EPlayerLockouts.OnlineChallenges))
		{
			return false;
		}

		if (m_ChallengeState.eType == GameDataCoopChallengeType.None)
		{
			DateTime dtCurDay = PTBackEnd.GetTime().GetCurrentSyncedUTCTime();
			if (dtCurDay < m_ChallengeState.dtChallengeEndTime)
			{
				// Ensure we don't have a grace period bit set, and we're not within the current challenges
				// 10 minutes to process the top players' results
				if (!m_ChallengeState.bPrevChallengeEnabled || dtCurDay >= (m_ChallengeState.dtChallengeStartTime + s_ProcessingResultsTime))
				{
					return true;
				}
			}
		}

		return false;
	}
	
	// Client
	public void RefreshChallengeState()
	{
		if (PTBackEnd.IsLoggedIn())
		{
			// Limit the refreshes to the backend's refresh interval
			DateTime dt = System.DateTime.Now;
			if (dt > (m_dtLastStateRefreshRequest + PTBackEnd.GetRefreshInterval(PTBackEnd.ERefreshInterval.CoopChallengeState)))
			{
				m_dtLastStateRefreshRequest = dt;
				PTBackEnd.UpdateCoopChallengeState(0);
			}
		}
	}

	// Client
	public string GetTimeRemainingString(bool bWithEndsInText = true)
	{
		// Get the synced UTC time
		DateTime dtNow = PTBackEnd.GetTime().GetCurrentSyncedUTCTime();
		TimeSpan tsTimeDiff = (m_ChallengeState.dtChallengeEndTime - dtNow);

		// Under 36 h shows total hours, so 1 day 11 h 5 m is "35:05:00". From 36 h it shows days
		// rounded to nearest, so 36 h shows 2.
		if (tsTimeDiff.TotalHours < 36)
		{
			int iHours = tsTimeDiff.Hours + (tsTimeDiff.Days * 24);

			if (bWithEndsInText)
			{
				return string.Format("{0} {1:D2}:{2:D2}:{3:D2}", Text.Get("STR_ONLINECHALLENGE_ENDSIN"),
				iHours, tsTimeDiff.Minutes, tsTimeDiff.Seconds);
			}
			else
			{
				return string.Format("{0:D2}:{1:D2}:{2:D2}",
					iHours, tsTimeDiff.Minutes, tsTimeDiff.Seconds);
			}
		}

		int iDays = (int)Mathf.Round((float)tsTimeDiff.TotalDays);

		if (bWithEndsInText)
		{
			return string.Format("{0} {1} {2}", 
				Text.Get("STR_ONLINECHALLENGE_ENDSIN"), iDays, Text.Get("STR_ONLINECHALLENGE_DAYS"));
		}
		else
		{
			return string.Format("{0} {1}",
				iDays, Text.Get("STR_ONLINECHALLENGE_DAYS"));
		}
	}

	// Client
	public TimeSpan GetProcessingResultsCountdown()
	{
		return s_ProcessingResultsCountdown;
	}

	// Client
	public string GetRankString()
	{
		if (m_ChallengeState.iPlayerRank <= 0)
		{
			return Text.Get("STR_DAILYCHALLENGE_UNRANKED");
		}
		else
		{
			// For example, "#1,234 / 56,789".
			return string.Format("#{0:#,0} / {1:#,0}", m_ChallengeState.iPlayerRank, m_ChallengeState.iTotalRanked);
		}
	}

	// Client
	public string GetGlobalProgressString()
	{
		string strText = Text.Get("STR_COOP_GLOBALPROGRESS");
		float fPercent = ((float)m_ChallengeState.iEventCount / (float)m_ChallengeState.iEventsNeeded) * 100.0f;
		return string.Format("{0} {1}%", strText, fPercent.ToString("n1"));
	}

	// Client
	public string GetGlobalProgressNumbersString()
	{
		// Gone beyond 100%, displaying the count only
		if (m_ChallengeState.iEventCount > m_ChallengeState.iEventsNeeded)
		{
			return GetChallengeGoalItemString(m_ChallengeState.iEventCount);
		}

		return GetChallengeGoalItemString(m_ChallengeState.iEventCount, m_ChallengeState.iEventsNeeded);
	}

	// Client
	public float GetGlobalProgressBarFill()
	{
		float fPercent = ((float)m_ChallengeState.iEventCount / (float)m_ChallengeState.iEventsNeeded);
		return Mathf.Clamp(fPercent, 0f, 1f);
	}

	// Client
	// Get the current challenge description
	public string GetChallengeDescriptionString()
	{
		string strLookup = string.Format("STR_COOP_CHALLENGENAME{0}", (int)m_ChallengeState.eType);
		return Text.Get(strLookup);
	}

	// Version for editor windows to access GameDataCoopChallengeType enum
	public string GetChallengeGoalItemString(int iCount, int iOutOf = -1, GameDataCoopChallengeType eType = GameDataCoopChallengeType.Count)
	{
		// Count acts as the default, meaning use the current challenge type.
		if (eType == GameDataCoopChallengeType.Count)
		{
			// Client
			eType = m_ChallengeState.eType;
		}

		// Client
		if (iOutOf >= 0)
		{
			// The singular key is chosen when the total is 1. Otherwise the key with the P suffix
			// is used.
			if (iOutOf == 1)
			{
				return string.Format("{0:#,0} / {1:#,0} {2}", iCount, iOutOf, Text.Get(string.Format("STR_COOP_CHALLENGESTAT{0}", (int)eType)));
			}

			return string.Format("{0:#,0} / {1:#,0} {2}", iCount, iOutOf, Text.Get(string.Format("STR_COOP_CHALLENGESTAT{0}P", (int)eType)));
		}

		if (iCount == 1)
		{
			return string.Format("{0:#,0} {1}", iCount, Text.Get(string.Format("STR_COOP_CHALLENGESTAT{0}", (int)eType)));
		}

		return string.Format("{0:#,0} {1}", iCount, Text.Get(string.Format("STR_COOP_CHALLENGESTAT{0}P", (int)eType)));
	}

	// Get the index into the array of (current) challenges that's on the server
	public int GetCurrentChallengeIndex()
	{
		return m_ChallengeState.iCoopChallengeIdx;
	}

	public GameDataCoopChallengeState GetChallengeState()
	{
		return m_ChallengeState;
	}

	public GameDataCoopChallengeType GetChallengeType()
	{
		return m_ChallengeState.eType;
	}

	private void LoadPriorityMissions()
	{
		TextAsset kTextAsset = Resources.Load("CoopData") as TextAsset;

		PTXmlDocument kDoc = new PTXmlDocument();
		try
		{
			kDoc.Load(new StringReader(kTextAsset.text));
		}
		catch
		{
			Debug.Log("*********************************************************");
			Debug.Log("  Unable to load CoopData.xml, probably malformed XML!   ");
			Debug.Log("*********************************************************");
			DebugUtil.Assert(false, "GameData: Unable to load CoopData.xml");
			return;
		}

		PTXmlNode ndRoot = kDoc.SelectSingleNode("CoopData");
		if (ndRoot == null)
		{
			return;
		}

		DebugUtil.Assert(ndRoot != null, "CoopData: Couldn't find root node");

		// Create a list up front for each challenge type so the Badge system knows to expect it
		m_aPriorityChallengeCandidates = new List<CoopPriorityMission>[(int)GameDataCoopChallengeType.Count];

		// Different challenge types
		PTXmlNodeList challengeList = ndRoot.SelectNodes("Challenge");
		foreach (PTXmlNode challengeNode in challengeList)
		{
			string strType = XmlUtil.GetString(challengeNode, "id", "[Unnamed]");

			// Find the challenge
			GameDataCoopChallengeType eType = GameDataCoopChallengeType.Count;
			for (int ii = 0; ii < (int)GameDataCoopChallengeType.Count; ++ii)
			{
				if (((GameDataCoopChallengeType)ii).ToString() == strType)
				{
					eType = (GameDataCoopChallengeType)ii;
				}
			}

			// Add it to the list
			if (eType != GameDataCoopChallengeType.Count)
			{
				List<CoopPriorityMission> aMissions = new List<CoopPriorityMission>();
				m_aPriorityChallengeCandidates[(int)eType] = aMissions;

				// Read all the Mission buckets added to thie challenge
				PTXmlNodeList missionList = challengeNode.SelectNodes("Mission");
				foreach (PTXmlNode missionNode in missionList)
				{
					string strID = XmlUtil.GetString(missionNode, "id", "[Unnamed]");
					int iMulti = XmlUtil.GetInt(missionNode, "multi", 1);
					aMissions.Add(new CoopPriorityMission(strID, iMulti));
				}
			}
			else
			{
				DebugUtil.Assert(false, strType + " is not in the GameDataCoopChallengeType enum");
			}
		}

		// Make sure everything got loaded
		foreach (List<CoopPriorityMission> aMissions in m_aPriorityChallengeCandidates)
		{
			DebugUtil.Assert(aMissions != null, "Priority Mission list missing for one of the Global Challenge types!");
		}
	}

	// For Zone Select and at the end of challenges
	public void PostAnalyticsEvent(string strID, string strChallengeID = null)
	{
		if (IsChallengeActive())
		{
			// Calculate the percentile of the player on this challenge
			float fPercent = 100.0f;
			if (m_ChallengeState.iTotalRanked > 0)
			{
				// Rank 1 of 200 gives 0, and rank 51 of 200 gives 25. The 100 default applies when
				// no one is ranked.
				fPercent = (((float)(m_ChallengeState.iPlayerRank - 1) / (float)m_ChallengeState.iTotalRanked) * 100.0f);
			}
			int iPercentile = Mathf.RoundToInt(fPercent);

			Dictionary<string, string> dictEventParams = new Dictionary<string, string>();
			dictEventParams.Add("PlayerLevel", GameData.GetInstance().GetPlayerData().GetCurrentLevel().ToString());
			dictEventParams.Add("PriorityMissionsComplete", m_iNumPriorityMissionsClearedThisChallenge.ToString());
			dictEventParams.Add("Index", m_ChallengeState.iCoopChallengeIdx.ToString());
			dictEventParams.Add("Contribution", m_ChallengeState.iPlayerScore.ToString());
			dictEventParams.Add("LBPercentile", iPercentile.ToString());
			dictEventParams.Add("NumRescans", m_iNumRescansThisChallenge.ToString());
			dictEventParams.Add("Stars", GameData.GetInstance().GetTotalCurrentStars().ToString());
			dictEventParams.Add("Cheater",PTCheatDetection.HasEverBeenFlaggedACheat() ? "1" : "0");

			// With no challenge ID, the player's gold is sent instead.
			if (strChallengeID == null)
			{
				dictEventParams.Add("Gold", GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Gold).ToString());
			}
			else
			{
				dictEventParams.Add("ChallengeID", strChallengeID);
			}

			PTAnalytics.LogEventWithParameters(strID, dictEventParams);
		}
	}
	// Member Data
	private GameDataCoopChallengeState m_ChallengeState;
	protected int[] m_aRescanCost = { 1, 2, 4, 8 };

	/// <summary>
	/// Starts at construction time, so the first RefreshChallengeState request waits a full refresh
	/// interval.
	/// </summary>
	private DateTime m_dtLastStateRefreshRequest = System.DateTime.Now;

	private bool m_bHasNewState = false;

	// Event Management for sending aggregate results to the server
	private int m_iEventCount = 0;
	private int m_iEventCountChallengeIdx = 0;

	// Everything that is sent off to the server gets stored, the display count is what we look at when picking a number to display
	// Otherwise Multiple events by an older thing between the time an event happens and a display happens can cause us to display 6 progress when we do 9 dps at the end of a mission due to multi dying at certain times
	private int m_iEventProgressDisplayChallengeIdx = 0;
	private int m_iEventProgressDisplayCount = 0;
	private int m_iEventProgressDisplayMulti = 1;
	private int m_iEventProgressDisplayTotal = 0;

	// Priority Mission Spawning Management
	static private TimeSpan s_tsTimeBetweenPriorityMissionSpawns = new TimeSpan(8, 0, 0);

	private DateTime m_dtLastPriorityMissionUpdate = new DateTime(1900, 1, 1);

	// Track which challenge our priority missions were set for, so we can reset if new one found
	private int m_iPriorityMissionChallengeIdx = -1;

	private List<CoopPriorityMission>[] m_aPriorityChallengeCandidates;
	private int m_iPriorityMissionCounter = 0;
	private int m_iNumRescansThisChallenge = 0;
	private int m_iNumPriorityMissionsClearedThisChallenge = 0;
	private int m_iNumPriorityMissions = 0;
	private int m_iCurrentMultiplier = 0;

	private const int s_iMaxPriorityMissions = 5;
	private const int s_iInitialPriorityMissions = 2;

	// ProcessingResults Management
	private TimeSpan s_ProcessingResultsCountdown = new TimeSpan(0);
	static private TimeSpan s_ProcessingResultsTime = new TimeSpan(0, 10, 0);
	
}

/// <summary>
/// A candidate challenge ID and the multiplier it gets as a priority mission. The multi attribute
/// defaults to 1.
/// </summary>
public class CoopPriorityMission
{
	public CoopPriorityMission(string strID, int iMultiplier)
	{
		this.strID = strID;
		this.iMultiplier = iMultiplier;
	}

	public string strID;
	public int iMultiplier;
}
