/*
 * Picks one loading-screen tip from a fixed table, weighting the pick by each tip's base weight
 * and by how recently it was shown. SelectSuitableTip first filters every tip by its timing
 * category against the current situation: failure or not, daily play, whether a challenge is being
 * entered, and priority missions. It then filters by the tip's own trigger through CheckConditions
 * and draws one survivor in proportion to GetRandomWeight. Each LoadingTip counts calls since it
 * was last shown; every call advances all counters and the chosen tip is reset to zero. The
 * counters live in this instance's tip objects, so the recency effect lasts only while the same
 * instance is reused.
 */
using System;
using System.Collections.Generic;

public class GameDataLoadingTips
{
	public GameDataLoadingTips()
	{
	}
	
	/// <summary>
	/// Each entry gives a text ID, character image, base weight, trigger, timing and a
	/// trigger-dependent string. That string is a challenge ID for EnterLevelFirstTime and
	/// AfterChallengeComplete, and a coop challenge type name for CoopChallengeType; the other
	/// triggers ignore it. A text ID listed twice is a separate candidate each time.
	/// </summary>
	protected LoadingTip[] m_aTips = 
	{
		new LoadingTip( "STR_TIPB_UPGRADES", "LillyL_Neutral", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "FarmI" ),
		new LoadingTip( "STR_TIPB_BODYUPGRADES", "LillyL_Neutral", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "FarmI" ),
		new LoadingTip( "STR_TIPB_CLIPUPGRADES", "LillyL_Neutral", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "FarmI" ),
		new LoadingTip( "STR_TIPB_SIGHTSUPGRADES", "LillyL_Neutral", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "FarmI" ),
		new LoadingTip( "STR_TIPB_PREMIUMWEAPONS", "LillyL_Neutral", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "FarmI" ),
		
		new LoadingTip( "STR_TIPB_SPECIALAGENT", "BillyB_Neutral", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "FarmI" ),

		new LoadingTip( "STR_TIPB_WEAPONPACKS", "BillyB_Neutral", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "FarmI" ),
		
		new LoadingTip( "STR_TIPB_GADGETS", "LillyL_Neutral", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "FarmIII" ),
		new LoadingTip( "STR_TIPB_GADGETS_PROF", "WalterG_Puzzled", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "CanyonMouthIV" ),
		
		new LoadingTip( "STR_TIPB_GADGETUPGRADES", "LillyL_Neutral", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "FarmIII" ),
		new LoadingTip( "STR_TIPB_GADGETUPGRADES_PROF", "WalterG_Puzzled", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "CanyonMouthIV" ),

		new LoadingTip( "STR_TIPB_GRENADES", "LillyL_Neutral", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "StablesV" ),
		new LoadingTip( "STR_TIPB_GRENADES_PROF", "WalterG_Puzzled", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "CanyonMouthIV" ),

		new LoadingTip( "STR_TIPB_ENERGYDRINK", "LillyL_Neutral", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "FarmIII" ),
		new LoadingTip( "STR_TIPB_ENERGYDRINK_PROF", "WalterG_Puzzled", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "CanyonMouthIV" ),

		new LoadingTip( "STR_TIPB_DOUBLEDAMAGE", "LillyL_Neutral", 1f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "CanyonMouthV" ),
		new LoadingTip( "STR_TIPB_DOUBLEDAMAGE_PROF", "WalterG_Puzzled", 1f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "CanyonMouthV" ),

		new LoadingTip( "STR_TIPB_HEADPOPPER", "LillyL_Neutral", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "CanyonMouthIV" ),
		new LoadingTip( "STR_TIPB_HEADPOPPER_PROF", "WalterG_Puzzled", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "CanyonMouthIV" ),

		new LoadingTip( "STR_TIPB_COINMAGNET", "LillyL_Neutral", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "CanyonMinesII" ),
		new LoadingTip( "STR_TIPB_COINMAGNET", "WalterG_Puzzled", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "CanyonMinesII" ),

		new LoadingTip( "STR_TIPB_RANGE", "BillyB_Neutral", 1.0f, ETipTrigger.None, ETipTiming.Default, "" ),
		new LoadingTip( "STR_TIPB_RELOADM", "BillyB_Neutral", 1.0f, ETipTrigger.None, ETipTiming.Default, "" ),
		new LoadingTip( "STR_TIPB_RELOADT", "BillyB_Neutral", 1.0f, ETipTrigger.None, ETipTiming.Default, "" ),

		new LoadingTip( "STR_TIPB_MELEE", "BillyB_Neutral", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "StablesIII" ),
		new LoadingTip( "STR_TIPB_SHOTGUNS", "BillyB_Neutral", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "StablesI" ),
		new LoadingTip( "STR_TIPB_MACHINEGUNS", "BillyB_Neutral", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "StablesII" ),
		new LoadingTip( "STR_TIPB_AIMEDSHOTS", "BillyB_Neutral", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "BarnII" ),

		new LoadingTip( "STR_TIPB_GRINDINGCASH", "BillyB_Neutral", 1.0f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "FarmVI" ),
		new LoadingTip( "STR_TIPB_STARGATES", "LillyL_Neutral", 10f, ETipTrigger.StarBlocked, ETipTiming.Default, "" ),
		
      	new LoadingTip( "STR_TIPB_FACEBOOK", "BillyB_Neutral", 5f, ETipTrigger.FacebookNotConnected, ETipTiming.Default, "" ),
		
		new LoadingTip( "STR_TIPB_STAMINAI", "LillyL_Neutral", 10f, ETipTrigger.EnergyLow, ETipTiming.Default, "FarmI" ),
		new LoadingTip( "STR_TIPB_STAMINAG", "LillyL_Neutral", 10f, ETipTrigger.EnergyLow, ETipTiming.Default, "FarmI" ),
		new LoadingTip( "STR_TIPB_COMBOS", "BillyB_Neutral", 1f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "StablesI" ),
		new LoadingTip( "STR_TIPB_MAXCOMBOS", "LillyL_Neutral", 1f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "FarmI" ),

		new LoadingTip( "STR_TIPB_BONUSOBJECTS", "BillyB_Neutral", 1f, ETipTrigger.None, ETipTiming.Default, "" ),

		new LoadingTip( "STR_TIPB_COINS", "LillyL_Neutral", 1f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "FarmI" ),
		new LoadingTip( "STR_TIPB_LEVELUP", "LillyL_Neutral", 1f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "FarmI" ),
		new LoadingTip( "STR_TIPB_DUCKS", "BillyB_Neutral", 0.1f, ETipTrigger.None, ETipTiming.Default, "" ),
		new LoadingTip( "STR_TIPB_EASTEREGGS", "LillyL_Neutral", 0.1f, ETipTrigger.AfterChallengeComplete, ETipTiming.Default, "StablesV" ),
		
		new LoadingTip( "STR_TIPB_DAILY01", "LillyL_Neutral", 1f, ETipTrigger.None, ETipTiming.Daily, "FarmI" ),
		new LoadingTip( "STR_TIPB_DAILY02", "LillyL_Neutral", 1f, ETipTrigger.None, ETipTiming.Daily, "FarmI" ),
		new LoadingTip( "STR_TIPB_DAILY03", "LillyL_Neutral", 1f, ETipTrigger.None, ETipTiming.Daily, "FarmI" ),
		new LoadingTip( "STR_TIPB_DAILY04", "LillyL_Neutral", 1f, ETipTrigger.None, ETipTiming.Daily, "FarmI" ),
		new LoadingTip( "STR_TIPB_DAILY04", "LillyL_Neutral", 1f, ETipTrigger.None, ETipTiming.Daily, "FarmI" ),
		
		new LoadingTip( "STR_TIPB_FAIL_UPGRADES",  "LillyL_Neutral", 1f, ETipTrigger.AfterChallengeComplete, ETipTiming.OnFailure, "BarnII" ),
		new LoadingTip( "STR_TIPB_FAIL_RELOADT",   "BillyB_Neutral", 1f, ETipTrigger.None, ETipTiming.OnFailure, "" ),
		new LoadingTip( "STR_TIPB_FAIL_RELOADM",   "BillyB_Neutral", 1f, ETipTrigger.None, ETipTiming.OnFailure, "" ),
		new LoadingTip( "STR_TIPB_FAIL_RELOADC",   "BillyB_Neutral", 1f, ETipTrigger.AfterChallengeComplete, ETipTiming.OnFailure, "BarnII" ),
		new LoadingTip( "STR_TIPB_FAIL_DISMEMBER", "BillyB_Neutral", 1f, ETipTrigger.None, ETipTiming.OnFailure, "" ),
		new LoadingTip( "STR_TIPB_FAIL_GADGETS",   "LillyL_Neutral", 1f, ETipTrigger.AfterChallengeComplete, ETipTiming.OnFailure, "FarmIII" ),
		
		new LoadingTip( "STR_TIPB_FAIL_AIMEDSHOTS", "BillyB_Neutral", 1f, ETipTrigger.AfterChallengeComplete, ETipTiming.OnFailure, "BarnII" ),
		new LoadingTip( "STR_TIPB_FAIL_MELEE", "BillyB_Neutral", 1f, ETipTrigger.AfterChallengeComplete, ETipTiming.OnFailure, "StablesIII" ),
		new LoadingTip( "STR_TIPB_FAIL_SHOTGUNS", "BillyB_Neutral", 1f, ETipTrigger.AfterChallengeComplete, ETipTiming.OnFailure, "FarmI" ),
		new LoadingTip( "STR_TIPB_FAIL_MACHINEGUN", "BillyB_Neutral", 1f, ETipTrigger.AfterChallengeComplete, ETipTiming.OnFailure, "StablesII" ),
		
		new LoadingTip( "STR_TIPB_FAIL_HEALTH", "LillyL_Neutral", 1f, ETipTrigger.None, ETipTiming.OnFailure, "FarmI" ),
		
		new LoadingTip( "STR_TIPB_FAIL_DAILY01", "BillyB_Neutral", 1f, ETipTrigger.None, ETipTiming.OnDailyFailure, "" ),
		new LoadingTip( "STR_TIPB_FAIL_DAILY02", "BillyB_Neutral", 1f, ETipTrigger.None, ETipTiming.OnDailyFailure, "" ),
		new LoadingTip( "STR_TIPB_FAIL_DAILY03", "BillyB_Neutral", 1f, ETipTrigger.None, ETipTiming.OnDailyFailure, "" ),
		new LoadingTip( "STR_TIPB_FAIL_DAILY04", "BillyB_Neutral", 1f, ETipTrigger.None, ETipTiming.OnDailyFailure, "" ),
		new LoadingTip( "STR_TIPB_FAIL_DAILY05", "BillyB_Neutral", 1f, ETipTrigger.None, ETipTiming.OnDailyFailure, "" ),
		
		
		new LoadingTip( "STR_TIPB_GLOBAL_COINS01", "BillyB_Neutral", 1f, ETipTrigger.CoopChallengeType, ETipTiming.OnEnterCriticalMission, "CollectCoins" ),
		new LoadingTip( "STR_TIPB_GLOBAL_COINS02", "BillyB_Neutral", 1f, ETipTrigger.CoopChallengeType, ETipTiming.OnEnterCriticalMission, "CollectCoins" ),
		
		new LoadingTip( "STR_TIPB_GLOBAL_KILLZOMBIES01", "BillyB_Neutral", 1f, ETipTrigger.CoopChallengeType, ETipTiming.OnEnterCriticalMission, "KillZombies" ),
		new LoadingTip( "STR_TIPB_GLOBAL_KILLZOMBIES02", "BillyB_Neutral", 1f, ETipTrigger.CoopChallengeType, ETipTiming.OnEnterCriticalMission, "KillZombies" ),
		
		new LoadingTip( "STR_TIPB_GLOBAL_LIMBS01", "BillyB_Neutral", 1f, ETipTrigger.CoopChallengeType, ETipTiming.OnEnterCriticalMission, "Dismember" ),
		new LoadingTip( "STR_TIPB_GLOBAL_LIMBS02", "BillyB_Neutral", 1f, ETipTrigger.CoopChallengeType, ETipTiming.OnEnterCriticalMission, "Dismember" ),
		
		new LoadingTip( "STR_TIPB_GLOBAL_HEADSHOT01", "BillyB_Neutral", 1f, ETipTrigger.CoopChallengeType, ETipTiming.OnEnterCriticalMission, "Headshots" ),
		new LoadingTip( "STR_TIPB_GLOBAL_HEADSHOT02", "BillyB_Neutral", 1f, ETipTrigger.CoopChallengeType, ETipTiming.OnEnterCriticalMission, "Headshots" ),

		new LoadingTip( "STR_TIPB_TUT_TAPTOSHOOT", "BillyB_Neutral", 1f, ETipTrigger.EnterLevelFirstTime, ETipTiming.Special, "Prologue" ),
		new LoadingTip( "STR_TIPB_TUT_TAPTOSHOOT", "BillyB_Neutral", 1f, ETipTrigger.EnterLevelFirstTime, ETipTiming.Special, "BarnI" ),
		new LoadingTip( "STR_TIPB_TUT_SWIPETORELOAD", "BillyB_Neutral", 1f, ETipTrigger.EnterLevelFirstTime, ETipTiming.Special, "StablesI" ),
		new LoadingTip( "STR_TIPB_TUT_SWIPETORELOAD", "BillyB_Neutral", 1f, ETipTrigger.EnterLevelFirstTime, ETipTiming.Special, "FarmI" ),
		new LoadingTip( "STR_TIPB_TUT_UPGRADES", "LillyL_Neutral", 1f, ETipTrigger.EnterLevelFirstTime, ETipTiming.Special, "StablesII" ),
		new LoadingTip( "STR_TIPB_TUT_AIMEDSHOTS", "BillyB_Neutral", 1f, ETipTrigger.EnterLevelFirstTime, ETipTiming.Special, "BarnII" ),
		new LoadingTip( "STR_TIPB_TUT_MACHINEGUN", "BillyB_Neutral", 1f, ETipTrigger.EnterLevelFirstTime, ETipTiming.Special, "FarmII" ),
		new LoadingTip( "STR_TIPB_TUT_POWERUPS", "LillyL_Neutral", 1f, ETipTrigger.EnterLevelFirstTime, ETipTiming.Special, "FarmIII" ),
		new LoadingTip( "STR_TIPB_TUT_GADGETS", "LillyL_Neutral", 1f, ETipTrigger.EnterLevelFirstTime, ETipTiming.Special, "StablesV" ),
	};
	

	/// <summary>
	/// chalIfEntering is null when no challenge is being entered. When set during daily play, it
	/// restricts the pool to Daily tips, and it is passed to every CheckConditions call. Returns
	/// null when nothing qualifies.
	/// </summary>
	public LoadingTip SelectSuitableTip( GameDataChallenge chalIfEntering, bool bFailure )
	{	
		bool 	   		bGotSpecial = false;
		List<LoadingTip> lstTipsToChooseFrom = new List<LoadingTip>();
		bool            bDailyPlay = GameData.GetInstance().IsDailyPlay();
		
		bool wantsCritMission = false;
		if ( chalIfEntering != null )
		{
			// Any multiplier above 1 counts as a priority mission; with no challenge the flag
			// stays false.
			wantsCritMission = chalIfEntering.GetPriorityMissionMultiplier() > 1;
		}
		
		foreach( LoadingTip tip in m_aTips )
		{	
			// Filter by the timing.
			bool bTimingOK = false;
			
			// Once a Special tip has been accepted, this first filter admits only Special tips for
			// the rest of the loop.
			if ( bGotSpecial )
			{
				bTimingOK = tip.GetTipTiming() == ETipTiming.Special;
			}
			else if ( bFailure )
			{
				// On failure only failure tips pass, with a separate set used during daily play.
				if ( bDailyPlay )
				{
					bTimingOK = tip.GetTipTiming() == ETipTiming.OnDailyFailure;
				}
				else
				{
					bTimingOK = tip.GetTipTiming() == ETipTiming.OnFailure;
				}
			}
			else
			{
				// Outside failure, every timing except the two failure timings passes this step.
				bTimingOK = tip.GetTipTiming() != ETipTiming.OnFailure &&
						    tip.GetTipTiming() != ETipTiming.OnDailyFailure;
			}
			
			// These overrides replace the result above. Entering a challenge during daily play
			// admits only Daily tips; in every other case Daily tips are rejected.
			if ( bDailyPlay && chalIfEntering != null )
			{
				bTimingOK = tip.GetTipTiming() == ETipTiming.Daily;
			}
			else if ( tip.GetTipTiming() == ETipTiming.Daily )
			{
				bTimingOK = false;
			}
			
			
			if ( wantsCritMission )
			{
				bTimingOK = false; // so we don't show tips about collecting coins when in priority missions
			}
			
			// This runs after the priority-mission reset, so inside a priority mission only
			// OnEnterCriticalMission tips survive. Outside one, those tips are always rejected.
			if ( tip.GetTipTiming() == ETipTiming.OnEnterCriticalMission )
			{
				bTimingOK = wantsCritMission;
			}
			
			// Check the tip-specific conditions
			if ( bTimingOK && tip.CheckConditions( chalIfEntering ) )
			{
				// The first Special tip to pass discards every candidate gathered so far, so a
				// first-visit tutorial tip outranks earlier general tips.
				if ( !bGotSpecial && tip.GetTipTiming() == ETipTiming.Special )
				{
					bGotSpecial = true;
					lstTipsToChooseFrom.Clear();
				}
				
				lstTipsToChooseFrom.Add( tip );
			}

			// This runs for every tip, whether or not it passed, and before the chosen tip is
			// reset below. A tip shown on one call therefore has a count of 1 when weights are
			// computed on the next call, and weighs 0.2 of its base.
			tip.IncrementTipsSinceSeen();
		}
		// end foreach
		
		if ( lstTipsToChooseFrom.Count == 0 )
		{
			UnityEngine.Debug.Log( "*** LOADINGTIPS: NO VALID TIPS! ***" );
			// Callers must handle a null result.
			return null;
		}

		float randomWeight = 0.0f;
		
		foreach( LoadingTip tip in lstTipsToChooseFrom )
		{
			randomWeight += tip.GetRandomWeight();
		}
		
		// Random.Range with float arguments can return either bound, so the draw may equal the
		// total weight.
		float random = UnityEngine.Random.Range(0.0f,randomWeight);
		
		randomWeight = 0.0f;
		
		LoadingTip tipToShow = null;
		
		foreach( LoadingTip tip in lstTipsToChooseFrom )
		{
			float weight = tip.GetRandomWeight();
			
			// Each tip owns the span from the running total to the total plus its weight. The loop
			// does not stop at a match, so on a shared boundary the later tip wins. Example:
			// weights 1, 10 and 0.1 give spans 0–1, 1–11 and 11–11.1, and a draw of 1.0 selects
			// the second tip. If every candidate weighs 0, the draw is 0 and the last candidate is
			// chosen.
			if ( random >= randomWeight && random <= randomWeight + weight )
			{
				tipToShow = tip;
			}
			
			randomWeight += weight;
		}
		
		// Resetting here, after this call's increments, is why the next call sees a count of 1 for
		// this tip.
		if ( tipToShow != null ) 
		{
			tipToShow.MarkAsSeen();
		}
		
		return tipToShow;
	}
		

}





//
// LoadingTip
//

public class LoadingTip
{
		
	private string m_strTextID;
	private string m_strCharPic;
	private float m_fRandomWeight;
	private ETipTrigger m_eTipTrigger;
	private ETipTiming m_eTipTiming;
	private string m_strChallenge;
	
	/// <summary>
	/// Counts calls since this tip was last shown, capped at 1000; it scales the weight in
	/// GetRandomWeight.
	/// </summary>
	private int m_iTipsSinceLastShown;
	
	public LoadingTip ( string strTextID, string strCharPic, float fRandomWeight, ETipTrigger eTrigger, ETipTiming eTiming, string strChallenge )
	{
		m_strTextID = strTextID;
		m_strCharPic = strCharPic;
		m_fRandomWeight = fRandomWeight;
		m_eTipTrigger = eTrigger;
		m_eTipTiming = eTiming;
		m_strChallenge = strChallenge;
		
		// Starting at the cap gives a tip that has never been shown its full weight.
		m_iTipsSinceLastShown = 1000;
		
	}
	
	public ETipTiming GetTipTiming()
	{
		return m_eTipTiming;
	}
	
	public void IncrementTipsSinceSeen()
	{
		// The cap keeps the counter bounded however many calls occur. Any count of 5 or more
		// already gives full weight.
		m_iTipsSinceLastShown =	UnityEngine.Mathf.Min( m_iTipsSinceLastShown + 1, 1000 );
	}
	
	public float GetRandomWeight()
	{
		// A count of 0 gives weight 0, a count of 1 gives 0.2 of the base, 3 gives 0.6, and 5 or
		// more gives the full base. For example, a 10f tip at a count of 2 weighs 4.
		float multiplier = UnityEngine.Mathf.Min( m_iTipsSinceLastShown / 5.0f, 1.0f );
		
		return m_fRandomWeight * multiplier;		
	}
	
	public void MarkAsSeen()
	{
		m_iTipsSinceLastShown = 0;
	}
		
	public string GetTextID() { return m_strTextID; }
	public string GetCharImage() { return m_strCharPic; }
	
	/// <summary>
	/// chal may be null, and only EnterLevelFirstTime reads it; the other triggers query GameData
	/// directly.
	/// </summary>
	public bool CheckConditions( GameDataChallenge chal )
	{
		switch ( m_eTipTrigger )
		{
		case ETipTrigger.None:
			return true;
			
		case ETipTrigger.EnterLevelFirstTime:
			// Needs the exact challenge ID and a best result of 0 stars, so the tip stops
			// appearing once the player has earned a star there.
			if ( chal != null && chal.GetID() == m_strChallenge && chal.GetBestStars() == 0 )
			{
				return true;
			}
			return false;
		
		case ETipTrigger.CoopChallengeType:
			// The challenge type enum is turned into text with ToString, so table strings must
			// spell the enum member names exactly.
			if ( GameData.GetInstance().GetCoopData().IsChallengeActive( false ) &&
			     GameData.GetInstance().GetCoopData().GetChallengeType().ToString() == m_strChallenge )
			{
				return true;
			}
			return false;
			
		case ETipTrigger.AfterChallengeComplete:
			// If no challenge with that ID is found, the tip never qualifies.
			GameDataChallenge challenge = GameData.GetInstance().FindChallengeByID( m_strChallenge, false );
			if ( challenge != null )
			{
				return challenge.GetBestStars() > 0;
			}
			return false;
			
		case ETipTrigger.EnergyLow:
			Energy energy = GameData.GetInstance().GetEnergy();
			// True only while current energy is below 2.
			return (energy.GetCurrentEnergy() < 2);
		
		case ETipTrigger.StarBlocked:
		// StarBlocked and any trigger without its own case, such as FacebookNotConnected, return
		// false.
		default:
			return false;
		}
	}
}
