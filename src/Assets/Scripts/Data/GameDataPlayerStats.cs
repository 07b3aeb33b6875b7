/*
 * Builds the player stat rows. Each entry in m_aStats pairs a text ID with a static function that
 * reads current game data and returns a display string, plus a flag saying whether the stat is
 * complete. UpdateStats asks every entry to refresh through its delegate, and GetStats hands out
 * the array. The count stats show finished over total and are complete when the two match; the
 * plain totals never report complete.
 */
using UnityEngine;

public class GameDataPlayerStats
{
	// Delegate to enable the fetching of dynamic player stat data
	public delegate string StatUpdateDelegate ( out bool bCompleted );

	public GameDataPlayerStats()
	{
	}

	// Stats configuration, add new delegates as needed
	private enum EPlayerStat : int
	{
		/// <summary>
		/// Lists the nine stats in the same order as m_aStats; Count is 9.
		/// </summary>
		ZombiesKilled = 0,
		TotalPointsEver,
		OverallScore,
		MissionsCompleted,
		Missions3Starred,
		WeaponsOwned,
		WeaponsMaxxed,
		GadgetsUnlocked,
		GadgetsMaxxed,

		Count
	};

	public static string StatUpdateZombiesKilled ( out bool bCompleted )
	{
		bCompleted = false;
		int iNum = GameData.GetInstance().GetPlayerData().GetZombiesKilled();
		// The #,0 format adds group separators and always shows at least one digit: 12345 becomes
		// 12,345 in a culture that groups with commas, and 0 stays 0.
		return string.Format("{0:#,0}", iNum);
	}

	public static string StatUpdateDodgyTotalScore ( out bool bCompleted )
	{
		bCompleted = false;
		// Reads the player's running score total that AwardXP builds up, not the mission total
		// used in the next stat.
		int iNum = GameData.GetInstance().GetPlayerData().GetCurrentScore();
		return string.Format("{0:#,0}", iNum);
	}

	public static string StatUpdateRealTotalScore ( out bool bCompleted )
	{
		bCompleted = false;
		int iNum = GameData.GetInstance().GetTotalMissionScore();
		return string.Format("{0:#,0}", iNum);
	}

	public static string StatUpdateMissionsCompleted ( out bool bCompleted )
	{
		int iTotal = 0;
		int iCompleted = GameData.GetInstance().GetMissionsCompleted(out iTotal, false);
		// Complete when every mission counts; the final argument true in the next stat restricts
		// the count to three-star missions.
		bCompleted = (iCompleted == iTotal);
		return string.Format("{0} / {1}", iCompleted, iTotal);
	}

	public static string StatUpdateMissions3Starred ( out bool bCompleted )
	{
		int iTotal = 0;
		int iCompleted = GameData.GetInstance().GetMissionsCompleted(out iTotal, true);
		bCompleted = (iCompleted == iTotal);
		return string.Format("{0} / {1}", iCompleted, iTotal);
	}

	public static string StatUpdateWeaponsOwned ( out bool bCompleted )
	{
		System.Collections.Generic.List<GameDataStoreWeaponItem> lstWpns = GameData.GetInstance().GetStoreData().GetWeapons();
		int iOwned = 0;
		int iTotal = lstWpns.Count;
		foreach ( GameDataStoreWeaponItem wpn in lstWpns )
		{
			// An owned but challenge-locked weapon is not counted as owned, yet it still counts in
			// the total.
			if ( wpn.IsOwned() && !wpn.IsChallengeLocked() )
				++iOwned;
		}

		bCompleted = (iOwned == iTotal);
		return string.Format("{0} / {1}", iOwned, iTotal);
	}

	public static string StatUpdateWeaponsUpgraded ( out bool bCompleted )
	{
		System.Collections.Generic.List<GameDataStoreWeaponItem> lstWpns = GameData.GetInstance().GetStoreData().GetWeapons();
		int iMaxxed = 0;
		int iTotal = lstWpns.Count;
		foreach ( GameDataStoreWeaponItem wpn in lstWpns )
		{
			// We can't just check the upgrade level without counting the owned upgrades, so let's do it manually:
			bool bIsCompleted = true;
			System.Collections.Generic.List<GameDataStoreUpgradeItem> lstUpgrades = GameData.GetInstance().GetStoreData().GetUpgradesByItem( wpn.GetID() );
			foreach ( GameDataStoreUpgradeItem upgrade in lstUpgrades )
			{
				// A weapon with no upgrades keeps the initial true and counts as maxed; a single
				// unfinished upgrade makes it false for good.
				bIsCompleted = bIsCompleted && ( upgrade.GetCurrentLevel() == upgrade.GetNumLevels() );
			}
			
			if ( bIsCompleted )
				++iMaxxed;
		}
		
		bCompleted = (iMaxxed == iTotal);
		return string.Format("{0} / {1}", iMaxxed, iTotal);
	}

	public static string StatUpdateGadgetsOwned ( out bool bCompleted )
	{
		GameDataPerks perks = GameData.GetInstance().GetPerkData();
		int iOwned = 0;
		int iTotal = 0;
		// Can't use a list as global perks don't have any storeID
		for ( int i = 0; i < 7; ++i )
		{
			// Some items are sold in the store but not giveable, we do not consider
			// them when computing the stats
			if (perks.GetPerk( (EPerk)i ).IsComingSoon() == false)
			{
				// Perks 0 to 6 are checked by enum value, and coming-soon perks are left out of
				// both counts. If all seven were coming soon, the stat would read 0 / 0 and be
				// complete.
				if ( perks.GetPerk( (EPerk)i ).IsUnlocked() )
					++iOwned;

				++iTotal;
			}
		}

		bCompleted = (iOwned == iTotal);
		return string.Format("{0} / {1}", iOwned, iTotal);
	}

	public static string StatUpdateGadgetsUpgraded ( out bool bCompleted )
	{
		System.Collections.Generic.List<GameDataStorePerkItem> lstPerks = GameData.GetInstance().GetStoreData().GetPerks();
		int iMaxxed = 0;
		int iTotal = 0;
		foreach ( GameDataStorePerkItem perk in lstPerks )
		{
			// We first check if the current perk is still purchasable
			// It might be a perk from an alpha version that no longer 
			// exists
			if (perk.IsComingSoon() == false)
			{
				// The >= test counts a perk at or past its level count as maxed.
				if ( perk.GetCurrentLevel() >= perk.GetNumLevels() )
					++iMaxxed;
				
				++iTotal;
			}
		}
		bCompleted = (iMaxxed == iTotal);
		return string.Format("{0} / {1}", iMaxxed, iTotal);
	}

	public static string StatUpdateNone ( out bool bCompleted )
	{
		bCompleted = false;
		// Placeholder for rows without live data; it never reports complete.
		return "-";
	}


	// Helpers
	public GameDataPlayerStat[] GetStats ()
	{
		return m_aStats;
	}
	public void UpdateStats()
	{
		foreach ( GameDataPlayerStat stat in m_aStats )
		{
			// Each stat runs its own delegate, in array order.
			stat.Update();
		}
	}

	// Player stat collection
	private GameDataPlayerStat[] m_aStats =
	{
		new GameDataPlayerStat ( "STR_PLAYERSTAT_ZOMBIESKILLED", StatUpdateZombiesKilled ),
		new GameDataPlayerStat ( "STR_PLAYERSTAT_TOTALPOINTS_EVER", StatUpdateDodgyTotalScore ),
		new GameDataPlayerStat ( "STR_PLAYERSTAT_OVERALLSCORE", StatUpdateRealTotalScore ),
		new GameDataPlayerStat ( "STR_PLAYERSTAT_MISSIONSCOMPLETED", StatUpdateMissionsCompleted ),
		new GameDataPlayerStat ( "STR_PLAYERSTAT_MISSIONS3STARRED", StatUpdateMissions3Starred ),

		new GameDataPlayerStat ( "STR_PLAYERSTAT_WEAPONSOWNED", StatUpdateWeaponsOwned ),
		new GameDataPlayerStat ( "STR_PLAYERSTAT_WEAPONSMAXXED", StatUpdateWeaponsUpgraded ),

		new GameDataPlayerStat ( "STR_PLAYERSTAT_GADGETSUNLOCKED", StatUpdateGadgetsOwned ),
		new GameDataPlayerStat ( "STR_PLAYERSTAT_GADGETSMAXXED", StatUpdateGadgetsUpgraded )
	};
}
