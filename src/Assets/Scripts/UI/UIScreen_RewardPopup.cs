/*
 * Shows a popup for one back-end reward record and grants its currencies once the back end
 * confirms the reward is consumed. DoRewardPopup stores the record and picks a layout by its type:
 * co-op challenge success or failure, daily challenge success, or returning player. It then checks
 * the leaderboard-rank achievements and activates the screen. Accept, Continue and Back all call
 * AcceptReward, which hides the buttons, shows a progress indicator and asks the back end to
 * consume the reward. RewardConsumed then adds coins, gold and mod points, posts the analytics
 * event chosen during setup, and goes back, using the record, event ID and success flag the setup
 * stored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIScreen_RewardPopup : UIScreen
{
	/// <summary>
	/// Objects shown only for a successful co-op challenge. Each setup method switches each of
	/// these arrays on or off as a group.
	/// </summary>
	public	GameObject[]	m_GCSuccessObjects;
	public	GameObject[]	m_GCFailedObjects;
	public	GameObject[]	m_DCSuccessObjects;
	public	GameObject[]	m_ReturnRewardObjects;

	public	UILabel			m_TitleDate;

	public	GameObject      m_GCStatsPanel;
	public	UILabel			m_ResultLabel;
	public	UILabel			m_ProgressLabel;
	public	UILabel			m_ContribLabel;
	public	UILabel			m_RankLabel;
	public  UISprite        m_BarFill;
	public	UILabel			m_SuccessMessage;
	public	UILabel			m_SuccessMessageRewards;
	public	UILabel			m_FailMessage;

	public	GameObject      m_DCStatsPanel;
	public	UILabel			m_DCWinner;
	public	UILabel			m_DCTopScore;
	public	UILabel			m_DCYourScore;
	public	UILabel			m_DCYourRank;
	public	UILabel			m_DCSuccessMessage;
	public	UILabel			m_DCSuccessMessageRewards;
	public	UILabel			m_ReturnRewardMessage;

	public	GameObject		m_AcceptButton;
	public	GameObject		m_ContinueButton;
    public GameObject       m_ProgressIndicator;

	/// <summary>
	/// The reward being shown. DoRewardPopup sets it and the setup methods and RewardConsumed read
	/// it. AcceptReward clears it on the offline path, which makes RewardConsumed ignore any later
	/// reply.
	/// </summary>
	private PTBackEndRewardRecord m_Reward = null;
	/// <summary>
	/// Full width of the bar fill, captured in Init. The co-op layout scales from this stored
	/// value, so earlier shrinking of the bar does not carry into the next popup.
	/// </summary>
	private float			m_fBarWidth;

	/// <summary>
	/// Event posted after a successful consume. It is reset to null for each popup and stays null
	/// when the type matches no layout, so no event is posted in that case.
	/// </summary>
	private string			m_strAnalyticsEventID = null;
	/// <summary>
	/// Forwarded to PostAnalyticsEvent, where false reports the reward level as -1.
	/// </summary>
	private bool			m_bChallengeSuccess = false;

    private static UIScreen_RewardPopup s_Instance = null;

    /// <summary>
    /// Registers the static instance and records the bar width before any layout changes it.
    /// </summary>
    public override void Init()
    {
        s_Instance = this;

		m_fBarWidth = m_BarFill.width;
    }

    public static UIScreen_RewardPopup GetInstance()
    {
        return s_Instance;
    }

	/// <summary>
	/// Type matches are exact, case-sensitive string comparisons. A type matching none leaves the
	/// previous layout and texts in place, but the achievements are still checked and the screen is
	/// still activated. The progress indicator shown by the last accept is hidden here.
	/// </summary>
	public void DoRewardPopup( PTBackEndRewardRecord reward )
	{
		m_strAnalyticsEventID = null;

		m_Reward = reward;
        NGUITools.SetActive(m_ProgressIndicator, false);

		if ( reward.strType == "CoopChallengeFailed" )
		{
			SetupCoopResults( false );
		}
		if ( reward.strType == "CoopChallengeSuccess" )
		{
			SetupCoopResults( true );
		}
		if ( reward.strType == "DailyChallengeSuccess" )
		{
			SetupDailyResults();
		}
		if ( reward.strType == "ReturningPlayer" )
		{
			SetupReturningPlayerResults();
		}
		// Runs for every reward type and uses the record's leaderboard fields.
		CheckRankAchievements();

        UIScreenManager.GetInstance().ActivateScreen("RewardPopup", EUIScreenActivate.Normal);
    }

    public override void Process(float fTimeStep)
    {
    }

    public override void Enter()
    {
    }

    public override void Exit()
    {
    }

    public void ContinueButtonPressed()
    {
		AcceptReward();
    }

    public void AcceptButtonPressed()
    {
		AcceptReward();
    }

	/// <summary>
	/// Hides both buttons and shows the indicator so the reward cannot be accepted twice while
	/// waiting. When logged in, the result arrives later in RewardConsumed. When not, it shows a
	/// network error, goes back and drops the record without granting anything.
	/// </summary>
	private void AcceptReward()
	{
		NGUITools.SetActive( m_AcceptButton, false );
		NGUITools.SetActive( m_ContinueButton, false );
		NGUITools.SetActive( m_ProgressIndicator, true );

		if ( PTBackEnd.IsLoggedIn() )
		{
			PTBackEnd.GetRewards().ConsumeReward( m_Reward );
		}
		else
		{
			PTBackEnd.DisplayGenericNetworkError();
			m_ScreenManager.Back();
			m_Reward = null;
		}
	}

    public override void ButtonPressed( string strButton )
    {
		if ( strButton == "Back" || strButton == "HWBack" )
		{
			AcceptReward();
		}
	}

	/// <summary>
	/// Acts only while this screen is active and holds a record, so a reply that arrives after
	/// leaving, or after the offline path cleared the record, is ignored. On success it adds each
	/// positive currency, posts the event if one was set, goes back and confirms a save. On failure
	/// it shows an error and goes back without granting anything.
	/// </summary>
	public	void	RewardConsumed( bool bSuccess )
	{
		if ( m_eState == EUIScreenState.Active && m_Reward != null )
		{
			if ( bSuccess )
			{
				GameDataPlayer kPlayerData = GameData.GetInstance().GetPlayerData();
				if ( m_Reward.iCoins > 0 )
				{
					kPlayerData.AddCurrency( ECurrencyType.Cash, m_Reward.iCoins, false );
				}
				if ( m_Reward.iGold > 0 )
				{
					kPlayerData.AddCurrency( ECurrencyType.Gold, m_Reward.iGold, false );
				}
				if ( m_Reward.iMods > 0 )
				{
					kPlayerData.AddCurrency( ECurrencyType.ModPoints, m_Reward.iMods, false );
				}
				if ( m_strAnalyticsEventID != null )
				{
					PostAnalyticsEvent( m_strAnalyticsEventID, m_bChallengeSuccess );
				}
				m_ScreenManager.Back();
                GameData.ConfirmSave();
			}
			else
			{
				PTBackEnd.DisplayGenericNetworkError();
				m_ScreenManager.Back();
			}
		}
	}

	/// <summary>
	/// Shows the success or failure objects and the co-op stats panel. It then fills the date, the
	/// reward or fail message, the result percentage, progress, contribution, rank and bar.
	/// </summary>
	private void	SetupCoopResults( bool bSuccess )
	{
		m_strAnalyticsEventID = "G_GlobalChallengeOver";
		m_bChallengeSuccess = bSuccess;

		foreach ( GameObject kObj in m_GCSuccessObjects )
		{
			NGUITools.SetActive( kObj, bSuccess );
		}
		foreach ( GameObject kObj in m_GCFailedObjects )
		{
			NGUITools.SetActive( kObj, !bSuccess );
		}
		foreach ( GameObject kObj in m_ReturnRewardObjects )
		{
			NGUITools.SetActive( kObj, false );
		}
		foreach ( GameObject kObj in m_DCSuccessObjects )
		{
			NGUITools.SetActive( kObj, false );
		}

		NGUITools.SetActive( m_GCStatsPanel, true );
		NGUITools.SetActive( m_DCStatsPanel, false );

		// strParam1 carries the challenge type ID used to format the progress strings.
		string				strType = m_Reward.strParam1;
		GameDataCoopChallenge	kData = GameData.GetInstance().GetCoopData();
		GameDataCoopChallengeType eType = kData.GetChallengeTypeFromID( strType );

		// strParam2 is read as progress/goal: "30/40" gives 30, 40 and 75 percent. With no slash
		// after the first character it stays 0 of 1, which is 0 percent. A part that is not a
		// number makes Convert.ToInt32 throw.
		string				strProgress = m_Reward.strParam2;
		int					iProgressSep = strProgress.IndexOf('/');
		int					iProgress = 0;
		int					iProgressGoal = 1;
		if ( iProgressSep > 0 )
		{
			iProgress = System.Convert.ToInt32( strProgress.Substring( 0, iProgressSep ) );
			iProgressGoal = System.Convert.ToInt32( strProgress.Substring( iProgressSep+1 ) );
		}
		float				fProgressPCT = ((float)iProgress / (float)iProgressGoal) * 100.0f;

		// Full month name, two-digit day and year in the current culture, upper-cased.
		m_TitleDate.text = string.Format( "{0:MMMM dd, yyyy}", m_Reward.eventEndDate ).ToUpper();

		if ( bSuccess )
		{
			// The tier is made 1-based and clamped to 1..6 to pick a reward string. Tier 0 uses T1
			// and tier 9 uses T6.
			int				nTier = Mathf.Clamp( m_Reward.iRewardTier + 1, 1, 6 );
			string			success = Text.Get( string.Format( "STR_REWARDS_REWARDT{0}", nTier ) );
			string			rewards = string.Empty;
			// Joins only the positive amounts, in the order mods, gold, coins, with "  and  "
			// between them. Example: mods 0, gold 5 and coins 100 list gold and coins.
			if ( m_Reward.iMods > 0 )
			{
				rewards += Text.CurrencyDark( m_Reward.iMods, ECurrencyType.ModPoints );
			}
			if ( m_Reward.iGold > 0 )
			{
				if ( rewards.Length > 0 )
				{
					rewards += "  and  ";
				}
				rewards += Text.CurrencyDark( m_Reward.iGold, ECurrencyType.Gold );
			}
			if ( m_Reward.iCoins > 0 )
			{
				if ( rewards.Length > 0 )
				{
					rewards += "  and  ";
				}
				rewards += Text.CurrencyDark( m_Reward.iCoins, ECurrencyType.Cash );
			}

			m_SuccessMessageRewards.text = string.Format( "{0}\n{1}", success, rewards );
			NGUITools.SetActive( m_AcceptButton, true );
			NGUITools.SetActive( m_ContinueButton, false );
		}
		else
		{
			// Above 85 percent counts as close, below 50 as hopeless, and anything else as normal.
			// Example: 90/100 is close and 45/100 is hopeless.
			if ( fProgressPCT > 85.0f )
			{
				m_FailMessage.text = Text.Get( "STR_REWARDS_FAIL_CLOSE" );
			}
			else if ( fProgressPCT < 50.0f )
			{
				m_FailMessage.text = Text.Get( "STR_REWARDS_FAIL_HOPELESS" );
			}
			else
			{
				m_FailMessage.text = Text.Get( "STR_REWARDS_FAIL_NORMAL" );
			}
			NGUITools.SetActive( m_AcceptButton, false );
			NGUITools.SetActive( m_ContinueButton, true );
		}

		
		string				strResultLabel = Text.Get( "STR_REWARDS_FINALRESULT" );
		// "n1" gives one decimal place with group separators, for example 75.0.
		m_ResultLabel.text = string.Format( strResultLabel, fProgressPCT.ToString( "n1" ) );
		m_ProgressLabel.text = kData.GetChallengeGoalItemString( iProgress, iProgressGoal, eType );
		// The player's own score is formatted with a goal of -1.
		m_ContribLabel.text = kData.GetChallengeGoalItemString( m_Reward.iScore, -1, eType );
		m_RankLabel.text = string.Format( "#{0:#,0} / {1:#,0}", m_Reward.iLeaderboardRank, m_Reward.iNumLeaderboardEntries );
		// Full width times the fraction, clamped to 0..1, so progress over 100 percent draws a
		// full bar. Example: width 200 at 75 percent gives 150.
		m_BarFill.width = (int)( m_fBarWidth * Mathf.Clamp( fProgressPCT * 0.01f, 0.0f, 1.0f ) );
	}

	/// <summary>
	/// Used only for the daily success type, so the success flag is fixed at true and the accept
	/// button is shown.
	/// </summary>
	private void	SetupDailyResults()
	{
		m_strAnalyticsEventID = "G_DailyChallengeOver";
		m_bChallengeSuccess = true;

		foreach ( GameObject kObj in m_GCSuccessObjects )
		{
			NGUITools.SetActive( kObj, false );
		}
		foreach ( GameObject kObj in m_GCFailedObjects )
		{
			NGUITools.SetActive( kObj, false );
		}
		foreach ( GameObject kObj in m_ReturnRewardObjects )
		{
			NGUITools.SetActive( kObj, false );
		}
		foreach ( GameObject kObj in m_DCSuccessObjects )
		{
			NGUITools.SetActive( kObj, true );
		}

		NGUITools.SetActive( m_DCStatsPanel, true );
		NGUITools.SetActive( m_GCStatsPanel, false );

		NGUITools.SetActive( m_AcceptButton, true );
		NGUITools.SetActive( m_ContinueButton, false );

		m_TitleDate.text = string.Format( "{0:MMMM dd, yyyy}", m_Reward.eventEndDate ).ToUpper();

		// Same tier clamp and reward listing as the co-op success case.
		int				nTier = Mathf.Clamp( m_Reward.iRewardTier + 1, 1, 6 );
		string			success = Text.Get( string.Format( "STR_REWARDS_REWARDT{0}", nTier ) );
		string			rewards = string.Empty;
		if ( m_Reward.iMods > 0 )
		{
			rewards += Text.CurrencyDark( m_Reward.iMods, ECurrencyType.ModPoints );
		}
		if ( m_Reward.iGold > 0 )
		{
			if ( rewards.Length > 0 )
			{
				rewards += "  and  ";
			}
			rewards += Text.CurrencyDark( m_Reward.iGold, ECurrencyType.Gold );
		}
		if ( m_Reward.iCoins > 0 )
		{
			if ( rewards.Length > 0 )
			{
				rewards += "  and  ";
			}
			rewards += Text.CurrencyDark( m_Reward.iCoins, ECurrencyType.Cash );
		}
		
		m_DCSuccessMessageRewards.text = string.Format( "{0}\n{1}", success, rewards );

		// strParam2 holds the top score. If parsing throws, the exception is swallowed and 0 is
		// shown. strParam1 is shown as the winner.
		int				topScore = 0;
		try
		{
			topScore = System.Convert.ToInt32( m_Reward.strParam2 );
		}
		catch ( Exception )
		{
		}

		m_DCWinner.text = m_Reward.strParam1;
		m_DCTopScore.text = string.Format( "{0:#,0}", topScore );
		m_DCYourScore.text = string.Format( "{0:#,0}", m_Reward.iScore );
		m_DCYourRank.text = string.Format( "#{0:#,0} / {1:#,0}", m_Reward.iLeaderboardRank, m_Reward.iNumLeaderboardEntries );
	}

	/// <summary>
	/// Hides both stats panels and the date. Rewards are joined with "  +  " and no tier message is
	/// added.
	/// </summary>
	private void	SetupReturningPlayerResults()
	{
		m_strAnalyticsEventID = "G_PlayerReturned";

		foreach ( GameObject kObj in m_GCSuccessObjects )
		{
			NGUITools.SetActive( kObj, false );
		}
		foreach ( GameObject kObj in m_GCFailedObjects )
		{
			NGUITools.SetActive( kObj, false );
		}
		foreach ( GameObject kObj in m_DCSuccessObjects )
		{
			NGUITools.SetActive( kObj, false );
		}
		foreach ( GameObject kObj in m_ReturnRewardObjects )
		{
			NGUITools.SetActive( kObj, true );
		}

		NGUITools.SetActive( m_DCStatsPanel, false );
		NGUITools.SetActive( m_GCStatsPanel, false );

		NGUITools.SetActive( m_AcceptButton, true );
		NGUITools.SetActive( m_ContinueButton, false );

		m_TitleDate.text = string.Empty;

		string			rewards = string.Empty;
		if ( m_Reward.iMods > 0 )
		{
			rewards += Text.CurrencyDark( m_Reward.iMods, ECurrencyType.ModPoints );
		}
		if ( m_Reward.iGold > 0 )
		{
			if ( rewards.Length > 0 )
			{
				rewards += "  +  ";
			}
			rewards += Text.CurrencyDark( m_Reward.iGold, ECurrencyType.Gold );
		}
		if ( m_Reward.iCoins > 0 )
		{
			if ( rewards.Length > 0 )
			{
				rewards += "  +  ";
			}
			rewards += Text.CurrencyDark( m_Reward.iCoins, ECurrencyType.Cash );
		}
		
		m_ReturnRewardMessage.text = string.Format( rewards );
	}

	/// <summary>
	/// Rank becomes a zero-based percentage: (rank - 1) / entries * 100. At 1 percent or less both
	/// achievements unlock; at 25 percent or less only BraggingRights does. Example: rank 2 of 200
	/// is 0.5 and rank 30 of 200 is 14.5. The check is skipped when there are no entries, which
	/// also avoids dividing by zero.
	/// </summary>
	public void		CheckRankAchievements()
	{
		if ( m_Reward.iNumLeaderboardEntries > 0 )
		{
			float			fRank = ( m_Reward.iLeaderboardRank - 1 );
			float			fRankPCT = ( fRank / (float)m_Reward.iNumLeaderboardEntries ) * 100.0f;
			if ( fRankPCT <= 1.0f )
			{
				( PTAchievements.GetInstance().GetAchievement( "Achievement_ThatOneAchievement" ) as Achievement_Binary ).Unlock();
			}
			if ( fRankPCT <= 25.0f )
			{
				( PTAchievements.GetInstance().GetAchievement( "Achievement_BraggingRights" ) as Achievement_Binary ).Unlock();
			}
		}
	}

	/// <summary>
	/// Combines the stored record with the current player level, total stars, gold and cheat flag.
	/// A failed challenge reports reward level -1, and the end date is written as yyyyMMdd.
	/// </summary>
	public void		PostAnalyticsEvent( string strID, bool bSuccess )
	{
		Dictionary< string, string > Params = new Dictionary< string, string >();

		int			nRewardLevel = ( bSuccess ) ? m_Reward.iRewardTier : -1;
		string		strEndDate = m_Reward.eventEndDate.ToString( "yyyyMMdd" );

		Params.Add( "FinalLBPos", m_Reward.iLeaderboardRank.ToString() );
		Params.Add( "FinalLBSize", m_Reward.iNumLeaderboardEntries.ToString() );
		Params.Add( "Score", m_Reward.iScore.ToString() );
		Params.Add( "EndDate", strEndDate );
		Params.Add( "RewardLevel", nRewardLevel.ToString() );
		Params.Add( "PlayerLevel", GameData.GetInstance().GetPlayerData().GetCurrentLevel().ToString() );
		Params.Add( "Stars", GameData.GetInstance().GetTotalCurrentStars().ToString() );
		Params.Add( "Gold", GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Gold).ToString());
		Params.Add( "Cheater", ( PTCheatDetection.HasEverBeenFlaggedACheat() ? "1" : "0" ) );
		
		PTAnalytics.LogEventWithParameters( strID, Params );
	}
}
