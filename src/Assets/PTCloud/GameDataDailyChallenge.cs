/*
 * Tracks the player's daily endless challenge: the challenge and weapon picked for the current
 * day, the attempt count, the win streak, and the challenge window and ranking supplied by the
 * server. The constructor collects every EndlessChallenge outside the Debug area and Experimental
 * levels, clears the allowed content and seeds a first pick in testing mode. Server data arrives
 * through OnStateRecieved and OnProgressRecieved. Allowed challenges and weapons should be added
 * before OnStateRecieved, because it marks the challenge inactive when those lists are empty.
 * SetSeed derives the day's pick and resets lapsed attempts and streaks, while OnChallengeStarted
 * and OnChallengeEnded update progress and save it through GameData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameDataDailyChallenge
{
	// Public stuff

	public GameDataDailyChallenge()
	{
		// ResetProgress runs first so the dates and counters hold their defaults before SetSeed
		// compares them at the end of the constructor.
		ResetProgress();

		// build list of daily challenges as a sanity check
		// we could probably look these up on request instead
		GameData gameData = GameData.GetInstance();

		int iNumAreas = gameData.GetNumAreas();
		for( int iArea = 0; iArea < iNumAreas; ++iArea )
		{
			GameDataArea levelArea = gameData.GetArea(iArea);
			// Areas and levels are skipped only on an exact, case-sensitive name match.
			if( levelArea.GetName() == "Debug" ) // skip
				continue;

			int iNumLevels = levelArea.GetNumLevels();
			for( int iLevel = 0; iLevel < iNumLevels; ++iLevel )
			{
				GameDataLevel level = levelArea.GetLevel(iLevel);
				int iNumChallenges = level.GetNumChallenges();

				// skip experimental challenges
				if( level.GetName() == "Experimental" )
					continue;

				for( int iChallenge = 0; iChallenge < iNumChallenges; ++iChallenge )
				{
					GameDataChallenge challenge = level.GetChallenge(iChallenge);					
					// Only challenges in EndlessChallenge mode are kept, and this list is read
					// only by the bTestingInScene branch of SetSeed.
					if( challenge.GetGameMode() == EGameMode.EndlessChallenge )
						m_DailyChallenges.Add(challenge);
				}
			}
		}

		// The allowed lists are static and shared by all instances, so this also clears content
		// added earlier through any other instance.
		ResetAllowedContent();
		
		m_ChallengeState.bIsChallengeActive = false; // initial state - server will update
		m_ChallengeState.dtDate = DateTime.Now;
		// Offset 0 takes the seed from m_ChallengeState.iSeed. Testing mode makes the pick come
		// from m_DailyChallenges and a built weapon ID rather than from the allowed lists, which
		// are still empty at this point.
		SetSeed(0, true);
	}

	public void ResetProgress()
	{
		m_dtLastWon = m_dtLastPlayed = m_dtCurrentDate = s_DefaultDate;
		m_iAttemptCount = 0;
		m_iStreakCount = 0;
	}
	
	/// <summary>
	/// If the challenge date is later than the last played date, the attempt count restarts before
	/// this attempt is counted. m_bAlreadyCleared records whether today was already won, and
	/// IsFirstClearToday reports it.
	/// </summary>
	public void OnChallengeStarted()
	{
		// provisional update
		if(m_dtCurrentDate.Date > m_dtLastPlayed.Date)
			m_iAttemptCount = 0;
		m_iAttemptCount++;
		m_bAlreadyCleared = IsChallengeClearedToday();
		
		GameData.GetInstance().SaveDailyData();
	}
	
	/// <summary>
	/// Returns true only when the player is logged in, synced time is valid, the player is not
	/// locked out, the server marks the challenge active, and synced UTC now lies from 23h50m
	/// before dtEndTime up to dtEndTime inclusive. For example, with dtEndTime at 00:00, play opens
	/// at 00:10 the day before.
	/// </summary>
	public bool IsChallengeActive()
	{
		// need to be logged in to play
		if( !PTBackEnd.IsLoggedIn() )
			return false;
		
		// time must be valid
        if( !PTBackEnd.IsSyncedTimeValid() )
            return false;

        // leaderboards are locked out
		if( GameDataPlayer.IsLockedOut(EPlayerLockouts.OnlineChallenges) )
			return false;

		if( m_ChallengeState.bIsChallengeActive )
		{
            // leaderboards still open
            DateTime dtNow = PTBackEnd.GetTime().GetCurrentSyncedUTCTime();
			if( dtNow <= m_ChallengeState.dtEndTime )
            {
                DateTime dtStart = m_ChallengeState.dtEndTime - new TimeSpan(24,0,0); // 24 hours standard
                if( dtNow >= dtStart + s_ProcessingResultsTime)
                    return true;
            }
		}

		return false;
	}

    /// <summary>
    /// Covers the gaps on either side of the playable window that IsChallengeActive leaves out, and
    /// fills s_ProcessingResultsCountdown for GetProcessingResultsCountdown.
    /// </summary>
    public bool IsProcessingResults()
    {
        // need to be logged in to play
        if( !PTBackEnd.IsLoggedIn() )
            return false;

        // time must be valid
        if( !PTBackEnd.IsSyncedTimeValid() )
            return false;

        // leaderboards are locked out
        if( GameDataPlayer.IsLockedOut(EPlayerLockouts.OnlineChallenges) )
            return false;
        
        if( m_ChallengeState.bIsChallengeActive )
        {
            DateTime dtNow = PTBackEnd.GetTime().GetCurrentSyncedUTCTime();
            
            // challenge have finished
            if( dtNow > m_ChallengeState.dtEndTime )
            {
                // After the end time the countdown falls from 10 minutes: 3 minutes past the end
                // leaves 7 minutes. From 10 minutes past onward it is clamped to zero, and this
                // branch keeps returning true.
                s_ProcessingResultsCountdown = s_ProcessingResultsTime - (dtNow - m_ChallengeState.dtEndTime); // time remaining in this round

                // fix negative displays
                if( s_ProcessingResultsCountdown.TotalMilliseconds < 0.0 )
                    s_ProcessingResultsCountdown = new TimeSpan(0,0,0);

                return true;
            }

            // before the start of this round
            DateTime dtStart = m_ChallengeState.dtEndTime - new TimeSpan(24,0,0); // 24 hours
            if( dtNow < dtStart + s_ProcessingResultsTime )
            {
                // Within the first 10 minutes after the round's start, 4 minutes in gives a 6
                // minute countdown. A time before the start gives more than 10 minutes.
                s_ProcessingResultsCountdown = s_ProcessingResultsTime - (dtNow - dtStart); // time remaining in previous round

                // fix negative displays
                if( s_ProcessingResultsCountdown.TotalMilliseconds < 0.0 )
                    s_ProcessingResultsCountdown = new TimeSpan(0,0,0);

                return true;
            }
        }
        
        return false;
    }
	
	public bool IsChallengeAvailable()
	{
		// check days
		if( !IsChallengeActive() )
			return false;

		// Uses synced local time, while the window checks above use UTC. The challenge is
		// available unless m_dtLastWon falls on the same local calendar day.
		DateTime dtNow = PTBackEnd.GetTime().GetCurrentSyncedLocalTime();
		return m_dtLastWon.Date != dtNow.Date; // won yet?
	}
	
	public void OnChallengeEnded(bool bSuccess)
	{
		// A win counts once per challenge date. A second win on the same m_dtCurrentDate changes
		// nothing but still triggers the save below.
		if( bSuccess && m_dtLastWon.Date != m_dtCurrentDate.Date )
		{
			if( m_dtLastWon.Date != m_dtCurrentDate.Date )
				m_iStreakCount++;
			if(m_iStreakCount < 1)
				m_iStreakCount = 1;

			// Only the date part is stored, which keeps the Date comparisons in SetSeed,
			// HasWonToday and IsChallengeClearedToday consistent.
			m_dtLastWon = m_dtCurrentDate.Date;
		}
		
		GameData.GetInstance().SaveDailyData();
	}
	
	public bool IsChallengeClearedToday()
	{
		return m_dtLastWon.Date == m_dtCurrentDate.Date;
	}
	
	public bool IsFirstClearToday()
	{
		return !m_bAlreadyCleared;
	}

	/// <summary>
	/// Missing keys fall back to s_DefaultDate and zero. m_dtCurrentDate, the seed and the current
	/// picks are not persisted; SetSeed rebuilds them.
	/// </summary>
	public void Load()
	{
		m_dtLastPlayed = GameData.LoadDate("DailyChallenge.LastPlayed", s_DefaultDate);
		m_iAttemptCount = GameData.LoadInt("DailyChallenge.AttemptCount", 0);
		m_dtLastWon = GameData.LoadDate("DailyChallenge.LastWon", s_DefaultDate);
		m_iStreakCount = GameData.LoadInt("DailyChallenge.StreakCount", 0);
	}
		
	/// <summary>
	/// Writes the same four keys that Load reads, so the key strings must stay identical in both
	/// methods.
	/// </summary>
	public void Save()
	{
		GameData.SaveDate("DailyChallenge.LastPlayed", m_dtLastPlayed);
		GameData.SaveInt("DailyChallenge.AttemptCount", m_iAttemptCount);
		GameData.SaveDate("DailyChallenge.LastWon", m_dtLastWon);
		GameData.SaveInt("DailyChallenge.StreakCount", m_iStreakCount);
	}

	/// <summary>
	/// Picks the day's weapon and challenge from a PTRandom seeded by the server seed, or by the
	/// shifted date when iDebugDayOffset is nonzero, then sets the player level override and resets
	/// lapsed attempts and streaks. Draws are taken in a fixed order (class, then tier or weapon,
	/// then challenge), so reordering them or changing the allowed lists changes what a given seed
	/// selects.
	/// </summary>
	public void SetSeed(int iDebugDayOffset = 0, bool bTestingInScene = false)
	{
		// randomness
		DateTime dtToday = m_ChallengeState.dtDate;
		
		// The shifted date becomes m_dtCurrentDate, and every per-day check in this class compares
		// against it.
		dtToday = dtToday.AddDays(iDebugDayOffset);
		
		GameData gameData = GameData.GetInstance();
		GameDataPlayer player = gameData.GetPlayerData();
		GameDataStore store = gameData.GetStoreData();
		
		// special bit for debugging
		m_dtCurrentDate = dtToday;

		if( iDebugDayOffset == 0 )
		{
			// use result from server
			m_iCurrentSeed = m_ChallengeState.iSeed;
		}
		else
		{
			// use a seed based on date
			m_iCurrentSeed = dtToday.Day * 1000000 + dtToday.Month * 10000 + dtToday.Year; // works because num days < 31
		}

		PTRandom rand = new PTRandom((uint)m_iCurrentSeed, true);
		
		// iClass 1 means shotgun, 2 means machine gun, and any other value means pistol.
		int iClass = rand.Range(0, 3);
		
		if(bTestingInScene)
		{
			int iTier = rand.Range(0, 3) + 1;
			string strWeaponClassPrefix = "PistolTier";
			string strVariantSuffix = "Premium_1";
			
			if (iClass == 1)
				strWeaponClassPrefix = "ShotgunTier";
			if (iClass == 2)
				strWeaponClassPrefix = "MachineGunTier";

			int iChallenge = rand.Range(0, m_DailyChallenges.Count);

			m_CurrentChallenge = m_DailyChallenges[iChallenge];

			// Example: class 1 with tier 2 builds ShotgunTier2Premium_1. The assert fires when the
			// store has no weapon with that ID.
			string strWeapon = strWeaponClassPrefix + iTier.ToString() + strVariantSuffix;
			m_CurrentWeapon = store.GetWeapon(strWeapon);

			DebugUtil.Assert(m_CurrentWeapon != null, "Weapon not found: '" + strWeapon + "'");
		}
		else
		{
			EWeaponClass eClass = EWeaponClass.Pistol;
			if( iClass == 1 )
				eClass = EWeaponClass.Shotgun;
			// Machine gun is chosen only when its allowed list is non-empty; otherwise class 2
			// falls back to pistol. This matches OnStateRecieved, which tolerates an empty
			// machine-gun list.
			if( iClass == 2 && m_aAllowedWeapons[(int)EWeaponClass.MachineGun].Count > 0 )
				eClass = EWeaponClass.MachineGun;

			int iWpn = rand.Range(0, m_aAllowedWeapons[(int)eClass].Count);
			m_CurrentWeapon = m_aAllowedWeapons[(int)eClass][iWpn];

			int iChallenge = rand.Range(0, m_AllowedChallenges.Count);
			m_CurrentChallenge = m_AllowedChallenges[iChallenge];
		}
		
		// The override is reset to 0 first, and each tier check can then overwrite it through a
		// substring match on the ID. For example, PistolTier3Premium_1 sets 16, and an ID with no
		// tier keeps 0.
		player.SetPlayerLevelOverride(0); // auto = 0
		if(m_CurrentWeapon.GetID().Contains("Tier1"))
		{
			player.SetPlayerLevelOverride(3);
		}
		if(m_CurrentWeapon.GetID().Contains("Tier2"))
		{
			player.SetPlayerLevelOverride(9);
		}
		if(m_CurrentWeapon.GetID().Contains("Tier3"))
		{
			player.SetPlayerLevelOverride(16);
		}
		if(m_CurrentWeapon.GetID().Contains("Tier4"))
		{
			player.SetPlayerLevelOverride(25);
		}

		
		// Lapsed challenge?

		if(m_dtCurrentDate.Date > m_dtLastPlayed.Date) // yesterday or more days ago
		{
			m_dtLastPlayed = m_dtCurrentDate.Date;
			m_iAttemptCount = 0; // reset attempts
		}

		// Example: a last win on day D keeps the streak on D+1 and clears it on D+2.
		if(m_dtCurrentDate.Date > m_dtLastWon.AddDays(1).Date) // two days or more ago
		{
			// never won yesterday - reset streak
			m_iStreakCount = 0;
		}
	}
	
	public bool HasWonToday()
	{
		return m_dtCurrentDate.Date == m_dtLastWon.Date;
	}

	public bool HasEverPlayed()
	{
		// Becomes true once SetSeed has moved m_dtLastPlayed off s_DefaultDate, or once a saved
		// value has been loaded.
		return m_dtLastPlayed != s_DefaultDate;
	}

    /// <summary>
    /// The attempt count indexes m_aPlayCost and is clamped to the last entry. Counts 0 to 4 cost
    /// 0, 1, 2, 4 and 8, and any higher count stays at 8.
    /// </summary>
    public int GetGoldCost()
	{
		int iLimitedAttemptCount = m_iAttemptCount;
		
		iLimitedAttemptCount = Mathf.Clamp(iLimitedAttemptCount, 0, m_aPlayCost.Length-1);

		int iCost = m_aPlayCost[iLimitedAttemptCount];
						
		return iCost;
	}
	
	/// <summary>
	/// With bAfterChallenge the streak already includes today's win, so it is shifted down by one.
	/// Streak 3 gives index 2 and bonus 2, streak 0 or 1 gives 1, and 5 or more gives the capped 3.
	/// </summary>
	public int GetStreakBonus(bool bAfterChallenge = true)
	{
		// daily streak after challenge has been played, today streak before challenge has been played
		int iLimitedStreakCount = bAfterChallenge? m_iStreakCount - 1 : m_iStreakCount;
		
		iLimitedStreakCount = Mathf.Clamp(iLimitedStreakCount, 0, m_aStreakBonus.Length-1);

		int iBonus = m_aStreakBonus[iLimitedStreakCount];
						
		return iBonus;
	}
	
	/// <summary>
	/// Uses the same table with an explicit streak, always shifted down by one, so 1 gives the
	/// first entry.
	/// </summary>
	public int GetStreakBonus(int iStreak)
	{
		// iStreak is the actual streak value
		int iLimitedStreakCount = iStreak - 1;
		
		iLimitedStreakCount = Mathf.Clamp(iLimitedStreakCount, 0, m_aStreakBonus.Length-1);

		int iBonus = m_aStreakBonus[iLimitedStreakCount];
						
		return iBonus;
	}
	
	public string GetStreakBonusString(bool bAfterChallenge = true)
	{
		return Text.Currency(GetStreakBonus(bAfterChallenge), ECurrencyType.Gold, true);
	}

	public string GetStreakString()
	{
		if(m_iStreakCount == 0)
		{
			return Text.Get("STR_DAILYCHALLENGE_NOSTREAK");
		}
		else if(m_iStreakCount == 1)
		{
			return Text.Get("STR_DAILYCHALLENGE_1DAY");
		}
		else
		{
			return string.Format(Text.Get("STR_DAILYCHALLENGE_NDAYS"), m_iStreakCount);
		}
	}
	
	public string GetRankString()
	{
		// A rank of 0 or below means no rank yet. Otherwise both numbers use the current culture's
		// group separator, for example #1,234 / 56,789.
		if(m_ChallengeState.iPlayerRank <= 0)
		{
			return Text.Get("STR_DAILYCHALLENGE_UNRANKED");
		}
		
		return string.Format("#{0:#,0} / {1:#,0}", m_ChallengeState.iPlayerRank, m_ChallengeState.iTotalRanked);
	}
	
	public int GetStreakCount()
	{
		return m_iStreakCount; // raw value
	}

	public int GetAttemptCount()
	{
		return m_iAttemptCount;
	}

	public int GetCurrentSeed()
	{
		return m_iCurrentSeed;
	}
	
	public DateTime GetCurrentDate()
	{
		return m_dtCurrentDate;
	}
	
	public string GetLocalisedDateString()
	{
		DateTime now = m_dtCurrentDate;
		
		// The month number, 1 to 12, selects a localised month text key. The layout stays month,
		// day, year whatever the language.
		string mname = Text.Get( "STR_GLOBAL_MONTH_" + ((int)now.Month).ToString() );
		string day = now.Day.ToString();
		string year = now.Year.ToString();
		
		string date = mname + " " + day + ", " + year;

		return date;
	}
	
	public int GetRank()
	{
		return m_ChallengeState.iPlayerRank;
	}
	
	public int GetNumRanked()
	{
		return m_ChallengeState.iTotalRanked;
	}
	
	public string GetCurrentDateInLBFormat()
	{
		return GetDateInLBFormat(m_dtCurrentDate);
	}
	
	public string GetDateInLBFormat(DateTime dt)
	{
		// '22092014'
		return string.Format( "{0}{1}{2}",  dt.Day.ToString("D2"), dt.Month.ToString("D2"), dt.Year.ToString("D4") );
	}
		
	public TimeSpan GetTimeRemaining()
	{
		// Measured against synced UTC and clamped at zero once dtEndTime has passed.
		TimeSpan tsRemaining = m_ChallengeState.dtEndTime - PTBackEnd.GetTime().GetCurrentSyncedUTCTime();
			
		if(tsRemaining.TotalMilliseconds < 0.0)
			tsRemaining = new TimeSpan(0,0,0); // fix negative displays
		
		return tsRemaining;
	}

    public TimeSpan GetProcessingResultsCountdown()
    {
        return s_ProcessingResultsCountdown;
    }
	
	public GameDataStoreWeaponItem GetCurrentWeapon()
	{
		return m_CurrentWeapon;
	}
	
	public GameDataChallenge GetCurrentChallenge()
	{
		return m_CurrentChallenge;
	}
	
	public void OnStateRecieved(GameDataDailyChallengeState state)
	{
		// The whole state is replaced, so rank, score and totals from OnProgressRecieved become
		// whatever the new state carries.
		m_ChallengeState = state;
		
		// catch inactive weapons and challenges

		if(m_AllowedChallenges.Count < 1)
		{
			m_ChallengeState.bIsChallengeActive = false;
		}

		// Any empty weapon class other than index 2 also deactivates the challenge.
		for( int i = 0; i < 4; ++i )
		{
			if(m_aAllowedWeapons[i].Count < 1)
			{
				if( i != 2 ) // cheap hack, no premium machine guns
					m_ChallengeState.bIsChallengeActive = false;
			}
		}			
	}
	
	public void OnProgressRecieved(int iScore, int iRank, int iNumEntries)
	{
		m_ChallengeState.iPlayerRank = iRank;
		m_ChallengeState.iPlayerScore = iScore;
		m_ChallengeState.iTotalRanked = iNumEntries;
	}
	
	public void ResetAllowedContent()
	{
		m_AllowedChallenges.Clear();
		// Creates four fresh lists, one per EWeaponClass index used by AddAllowedWeapon and
		// SetSeed, so weapon classes must map to 0 to 3.
		for(int i = 0; i < 4; ++i)
			m_aAllowedWeapons[ i ] = new List<GameDataStoreWeaponItem>();
	}
	
	public void AddAllowedChallenge(GameDataChallenge chal)
	{
		m_AllowedChallenges.Add(chal);
	}
	
	public void AddAllowedWeapon(EWeaponClass eClass, GameDataStoreWeaponItem wpn)
	{
		m_aAllowedWeapons[ (int)eClass ].Add(wpn);
	}
	
	public void RefreshChallengeState()
	{
		if( PTBackEnd.IsLoggedIn() )
		{
			DateTime now = DateTime.Now;
			// Throttles server requests by the DailyChallengeState interval using local time. The
			// timestamp starts at construction, so the first request waits one full interval.
			if( now > m_dtLastStateRefreshRequest + PTBackEnd.GetRefreshInterval(PTBackEnd.ERefreshInterval.DailyChallengeState) )
			{
				m_dtLastStateRefreshRequest = now;
				PTBackEnd.UpdateDailyChallengeState();					
			}
		}
	}

	// Private stuff


	private GameDataDailyChallengeState m_ChallengeState;
	
	private DateTime m_dtCurrentDate;
	private int m_iCurrentSeed;
	
	private GameDataStoreWeaponItem m_CurrentWeapon;
	private GameDataChallenge m_CurrentChallenge;
	
	private DateTime m_dtLastPlayed;
	private DateTime m_dtLastWon;
	private int m_iAttemptCount;
	private int m_iStreakCount;

	private bool m_bAlreadyCleared;
	
	/// <summary>
	/// Static, so it is shared by every instance and untouched by ResetProgress.
	/// </summary>
	private static List<GameDataChallenge> m_AllowedChallenges = new List<GameDataChallenge>();
	private static List<GameDataStoreWeaponItem>[] m_aAllowedWeapons = new List<GameDataStoreWeaponItem>[4];
	
	private List<GameDataChallenge> m_DailyChallenges = new List<GameDataChallenge>();

    private DateTime m_dtLastStateRefreshRequest = DateTime.Now;

    /// <summary>
    /// Written only by IsProcessingResults, so it holds the value from the last time that method
    /// returned true.
    /// </summary>
    private TimeSpan s_ProcessingResultsCountdown = new TimeSpan(0);

    private static DateTime s_DefaultDate = new DateTime(1970,1,1,0,0,0); // unix time 0
    private static TimeSpan s_ProcessingResultsTime = new TimeSpan(0, 10, 0); // 10 minutes

    protected int[]		m_aPlayCost = new int[] { 0, 1, 2, 4, 8 }; // cost per play by attempt count
    protected int[]		m_aStreakBonus = new int[] { 1, 1, 2, 2, 3 }; // bonus per streak day, 5 is max displayed
	
}
