/*
 * Holds the reward tier tables for the daily and global (co-op) challenges and turns a player's
 * leaderboard rank into a tier index and a display string. ParseRewards must run first, because
 * every lookup afterwards walks the lists it rebuilds through ParseTiers. The daily and co-op
 * getters read the rank and ranked count from GameData. They then go through GetTier, which
 * converts the rank into a percentile and picks the first tier whose bound reaches it.
 * ProcessReward separately routes incoming reward records to the reward popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class GameDataOnlineChallengeRewards
{
	
	/// <summary>
	/// Daily challenge tiers in the order received; each tier's fPercentile acts as the upper rank
	/// percentile it covers.
	/// </summary>
	private List<GameDataRewardTier> m_DCRewards = new List<GameDataRewardTier>();
	
	/// <summary>
	/// Global (co-op) tiers, read from the "globalChallenge" table and used by the co-op lookups.
	/// </summary>
	private List<GameDataRewardTier> m_GCRewards = new List<GameDataRewardTier>();
	
	public GameDataOnlineChallengeRewards()
	{
	}

	
	public void ParseRewards( IDictionary<string, object> rewardsTables )
	{
		// Both lists are emptied up front, so a missing or non-list table leaves that challenge
		// with no tiers rather than stale ones.
		m_DCRewards.Clear();
		m_GCRewards.Clear();
		
		if ( rewardsTables.ContainsKey("globalChallenge") )
		{
			List<object> tiers = rewardsTables["globalChallenge"] as List<object>;
			if ( tiers != null )
			{
				ParseTiers( m_GCRewards, tiers );
			}
		}
		
		if ( rewardsTables.ContainsKey("dailyChallenge") )
		{
			List<object> tiers = rewardsTables["dailyChallenge"] as List<object>;
			if ( tiers != null )
			{
				ParseTiers( m_DCRewards, tiers );
			}
		}
		
		Debug.Log("Reward tiers loaded: "+m_DCRewards.Count+","+m_GCRewards.Count);
	}


	/// <summary>
	/// Appends one tier per dictionary entry and skips entries that are not dictionaries; missing
	/// fields fall back to 0, or to 1 for showfailure.
	/// </summary>
	private void ParseTiers(  List<GameDataRewardTier> outTiers, List<object> tiers )
	{
		float fPrevPercentile = 0.0f;
        foreach ( object it in tiers )
		{
			IDictionary<string, object> tierData = it as IDictionary<string, object>;
			if ( tierData != null )
			{
				GameDataRewardTier tier = new GameDataRewardTier();
				tier.fPercentile = PTBackEndUtil.GetFloat(tierData, "percentile", 0);
				
				// Server values are clamped: gold to 0..500, coins to 0..1000000 and mods to
				// 0..100; showfailure clamps to 0 or 1, so 7 becomes true.
				tier.iGold = Mathf.Clamp( PTBackEndUtil.GetInt(tierData, "gold", 0 ), 0, 500 );
				tier.iCoins= Mathf.Clamp( PTBackEndUtil.GetInt(tierData, "coins", 0 ), 0, 1000000 );
				tier.iMods = Mathf.Clamp( PTBackEndUtil.GetInt(tierData, "mods", 0 ), 0, 100 );
				tier.bShowFailure = (0 != Mathf.Clamp(PTBackEndUtil.GetInt(tierData, "showfailure", 1), 0, 1));
				
				//If there's an underlying problem such as we are adding items in the wrong order in rewards.xml
				//this will produce odd tier breakdown on client, but at least there won't be
				//any out of bounds exceptions.
				if ( tier.fPercentile > fPrevPercentile && tier.fPercentile <= 100.0f )
				{
					outTiers.Add(tier);
				}
			}
		}
	}	
	
	/// <summary>
	/// Returns true for co-op failure/success and daily success after opening the popup;
	/// ReturningPlayer still opens the popup but returns false, and any other type does nothing and
	/// returns false.
	/// </summary>
	public bool ProcessReward( PTBackEndRewardRecord reward )
	{
		if ( reward.strType == "CoopChallengeFailed" || reward.strType == "CoopChallengeSuccess" )
		{
			UIScreen_RewardPopup.GetInstance().DoRewardPopup(reward);
			return true;
		}
		else if ( reward.strType == "DailyChallengeSuccess" )
		{
			UIScreen_RewardPopup.GetInstance().DoRewardPopup(reward);
			return true;
		}
		else if ( reward.strType == "ReturningPlayer" )
		{
			UIScreen_RewardPopup.GetInstance().DoRewardPopup(reward);
		}
		
		return false;
	}
	
	/// <summary>
	/// Rank 1 maps to 0 percent and the last rank to 100, so rank 6 of 11 is 50. A rank of 0 or
	/// less, no ranked players, or a percentile beyond every tier yields null.
	/// </summary>
	public string GetCoopTierString(int iRank, int iRanked )
	{
		if ( iRank <= 0 || iRanked == 0 )
		{
			return null;
		}
		
		float fPercentile = ((float)(iRank - 1) / (float)(iRanked - 1))*100f;
		for ( int i = 0; i < m_GCRewards.Count; ++i )
		{
			GameDataRewardTier tier = m_GCRewards[i];
			if ( fPercentile <= tier.fPercentile )
			{
				// A 100 bound after an earlier tier is shown as a bottom share: with tiers 10, 50,
				// 100 and a player at 70, the text uses 100 - 50 = 50.
				if ( tier.fPercentile >= 100 && i > 0 )
				{
					return String.Format( Text.Get("STR_REWARDS_BOTTOMNPERCENT"), (int)(100.0f-m_GCRewards[i-1].fPercentile) ).ToUpper();
				}
				else
				{
					return String.Format( Text.Get("STR_REWARDS_TOPNPERCENT"), tier.fPercentile ).ToUpper();
				}
			}
		}
		return null;
	}
	
	public string GetDailyChallengeTierString()
	{
		int iRank = GameData.GetInstance().GetDailyData().GetRank();
		int iRanked = GameData.GetInstance().GetDailyData ().GetNumRanked();
		return GetChallengeTierString( m_DCRewards, iRank, iRanked );
	}
	
	public string GetCoopChallengeTierString()
	{
		int iRank = GameData.GetInstance().GetCoopData().GetChallengeState().iPlayerRank;
		int iRanked = GameData.GetInstance().GetCoopData().GetChallengeState().iTotalRanked;
		return GetChallengeTierString(m_GCRewards, iRank, iRanked);
	}
	
	public int GetDailyChallengeTier()
	{
		int iRank = GameData.GetInstance().GetDailyData().GetRank();
		int iRanked = GameData.GetInstance().GetDailyData ().GetNumRanked();
		int iTier = GetTier( m_DCRewards, iRank, iRanked );
		return iTier;
	}
	
	public int GetCoopChallengeTier()
	{
		int iRank = GameData.GetInstance().GetCoopData().GetChallengeState().iPlayerRank;
		int iRanked = GameData.GetInstance().GetCoopData().GetChallengeState().iTotalRanked;
		int iTier = GetTier(m_GCRewards, iRank, iRanked);
		return iTier;
	}	
	
	/// <summary>
	/// Builds "&lt;tier name&gt; (&lt;percent text&gt;)", where the name key is STR_REWARDS_TIER
	/// plus the index, so tier 2 uses STR_REWARDS_TIER2; no rank or no matching tier gives
	/// STR_REWARDS_NONE.
	/// </summary>
	public string GetChallengeTierString( List<GameDataRewardTier> tiers, int iRank, int iRanked )
	{
		if ( iRanked <= 0 || iRank <= 0 )
		{
			return Text.Get("STR_REWARDS_NONE");
		}
		
		int iTier = GetTier(tiers, iRank, iRanked);
		if ( iTier >= 0 )
		{
			string strPercent = null;
			if ( tiers[iTier].fPercentile >= 100 && iTier > 0 )
			{
				strPercent = String.Format( Text.Get("STR_REWARDS_BOTTOMNPERCENT"), (int)(100.0f-tiers[iTier-1].fPercentile) ).ToUpper();
			}
			else
			{
				strPercent = String.Format( Text.Get("STR_REWARDS_TOPNPERCENT"), tiers[iTier].fPercentile ).ToUpper();
			}
			
			if ( strPercent != null )
			{
				return String.Format("{0} ({1})",Text.Get("STR_REWARDS_TIER"+iTier),strPercent);
			}
			else
			{
				return Text.Get("STR_REWARDS_TIER"+iTier);
			}
		}
		return Text.Get("STR_REWARDS_NONE");		
	}
	
	/// <summary>
	/// Returns the first tier index whose bound is at or above the rank percentile, or -1. With
	/// iRanked of 1 the float division by zero matches no tier, so the result is -1.
	/// </summary>
	private int GetTier( List<GameDataRewardTier> tiers, int iRank, int iRanked )
	{
		float fPercentile = ((float)(iRank - 1) / (float)(iRanked-1))*100f;
		for ( int i = 0; i < tiers.Count; ++i )
		{
			GameDataRewardTier tier = tiers[i];
			if ( fPercentile <= tier.fPercentile )
			{
				return i;
			}
		}
		return -1;
	}	
	
	/// <summary>
	/// Returns the stored list itself, so a caller's changes alter the tiers used by the lookups.
	/// </summary>
	public List<GameDataRewardTier> GetDailyChallengeRewards()
	{
		return m_DCRewards;
	}
	
	public List<GameDataRewardTier> GetGlobalChallengeRewards()
	{
		return m_GCRewards;
	}
}

/// <summary>
/// One reward band: the upper rank percentile plus the clamped rewards granted within it.
/// </summary>
public class GameDataRewardTier
{
	public float	fPercentile;
	public int		iGold;
	public int		iCoins;
	public int		iMods;
	public bool		bShowFailure = true;
}
