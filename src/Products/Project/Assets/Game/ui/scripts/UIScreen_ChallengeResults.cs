using System;
using System.Collections.Generic;
using UnityEngine;

// Results UI screen

public class UIScreen_ChallengeResults : UIScreen
{
	// inspector variables
	public GameObject m_ButtonBarButtons;					// objects containing buttons at the bottom of screen
	public GameObject m_MainGameModePanels;					// objects to show in main game mode + related data
	public GameObject m_DailyChallengePanels;				// objects to show in daily challenge mode + related data
	public TweenSequencer m_MainGameTweenSequencer;			// main game mode tween sequencer
	public TweenSequencer m_DailyChallengeTweenSequencer;	// daily challenge tween sequencer
	public ResultsScreenScoreLine m_LineMissionScore;		// mission score line
	public ResultsScreenScoreLine m_LineAccuracy;			// accuracy line
	public ResultsScreenScoreLine m_LineTime;				// time line
	public ResultsScreenScoreLine m_LineTotalScore;			// total score line
	public ResultsScreenScoreLine m_LineCoinsCollected;		// coins collected line
	public ResultsScreenScoreLine m_LineMissionReward;		// mission reward line
	public ResultsScreenScoreLine m_LineStarsReward;		// star reward line
	public ResultsScreenScoreLine m_LineTotalReward;		// total reward line
	public UILabel m_StarsRewardLabel;						// text field containing 'stars reward'
	public ResultsScreenScoreLine m_LineCoinsCollectedDaily;// coins collected line (daily challenge)
	public ResultsScreenScoreLine m_LineChallengeRewardDaily;	// daily challenge reward line
	public ResultsScreenScoreLine m_LineTotalRewardDaily;	// total reward line
	public ResultsScreenScoreLine m_LineTotalRewardDailyReplayed;	// total reward line
	public ResultsScreenScoreLine m_LineStreakBonusDaily;	// streak bonus
	public UILabel[] m_aDailyStreakRewards;					// the rewards in the streak box
	public ResultsScreenStar[] m_aStars;					// the star gauges
	public UILabel m_RetryButtonLabel;						// retry button
	public GameObject m_ExtraScoreInfoPanel;				// extra score info (left and right) panels
	public UITweener m_ExtraScoreInfoTweener;				// extra score info tweener
	public UILabel m_ExtraScoreInfoLeft;					// left side panel text
	public UILabel m_ExtraScoreInfoRight;					// right side panel text
	public GameObject m_StreakBonus;						// panel showing that streak bonus is ready to claim
	public GameObject m_StreakBonusClaimed;					// panel showing that streak bonus has been claimed
	public ResultsScreenStreakHighlight m_StreakHighlight;	// main game mode streak highlight
	public GameObject m_ButtonBarContinueOnly;              // continue only button on daily play win
	public GameObject m_ButtonBarContinueRetry;             // retry and continue button on main game play win
	public UILabel m_TitleLabel;                            // text field containing level name


	// non-inspector variables
	private TweenSequencer m_TweenSequencer;				// current tween sequencer (main or daily)
	private float m_fStarTimer;								// star timer used for timing animations			
	private bool m_bStarsDone;								// 'stars done' flag
	private float m_fFractionalStars;						// no of stars awarded including fraction (max of 3.99)
	private float m_fExtraDelayStars;						// extra delay for stars (an extra 2.0 for 3 * star possible)
	private bool m_bDaily;									// daily play flag
	private bool m_bDailyStreakDone;						// 'daily streak done' flag
	private bool m_bDailyFirstClear = true;					// daily challenge first clear (for today) flag


	// Use this for initialization
	public override void Init()
	{
	}

	// Update is called once per frame
	public override void Process(float fTimeStep)
	{
		// Runs only until m_bStarsDone is set, so the level-up check below is evaluated once, on
		// the frame the stars finish. After that Process does nothing more until the next Enter.
		if ( m_TweenSequencer.IsFinished() && ! m_bStarsDone )
		{
			// The currency display stays locked until the results tween has finished. Stars and XP
			// are unlocked later, by the timer below.
			PTGlobalInfoBar.GetInstance().SetCurrencyDisplayLocked( false );

			if ( m_bDaily )
			{
				if ( ! m_bDailyStreakDone )
				{
					m_bDailyStreakDone = true;

					if ( m_bDailyFirstClear )
					{
						m_StreakHighlight.Play( false );
					}

					// give audience a chance to hear main theme tune
					ThemeTune.Fade( 1.0f );
				}

				// wait a while for 'done'
				m_fStarTimer += fTimeStep;

				// The daily timer is not doubled, so daily results count as done two real seconds
				// after the tween finishes.
				if ( m_fStarTimer > 2.0f )
				{
					// stars done
					m_bStarsDone = true;
				}
			}

			// Main mode advances the timer at double rate. The thresholds 0, 2.2 and 3.2 therefore
			// fill the stars at about 0, 1.1 and 1.6 real seconds.
			if ( ! m_bDaily )
			{
				// update star timer
				m_fStarTimer += fTimeStep * 2.0f;

				// update 'fill' progress
				if ( ( m_fStarTimer > 0.0f ) && ! m_aStars[0].IsTriggered() )
				{
					// fill first star
					ThemeTune.Fade( 0.0f );
					// Each star takes its own slice of the fractional total. For 1.4 stars the
					// values are 1.0, 0.4 and -0.6; for 3.99 stars all three get 1.0.
					float fFilled = Mathf.Min( 1.0f, m_fFractionalStars );
					m_aStars[0].Fill( fFilled, false );

					// The panel was hidden and its tween reset in SetUpExtraScoreInfo, so it first
					// appears together with the first star.
					NGUITools.SetActive( m_ExtraScoreInfoPanel.gameObject, true );
					m_ExtraScoreInfoTweener.Play( true );
				}
				if ( ( m_fStarTimer > 2.2f ) && ! m_aStars[1].IsTriggered() )
				{
					// fill second star
					float fFilled = Mathf.Min( 1.0f, m_fFractionalStars - 1.0f );
					m_aStars[1].Fill( fFilled, false );
				}
				if ( ( m_fStarTimer > 3.2f ) && ! m_aStars[2].IsTriggered() )
				{
					// fill third
					float fFilled = Mathf.Min( 1.0f, m_fFractionalStars - 2.0f );
					m_aStars[2].Fill( fFilled, false );
				}

				// extra delay for a third star
				if ( m_aStars[2].IsTriggered() )
				{
					// A triggered third star adds 2.0 timer units, about one real second, before
					// the displays unlock and the screen counts as done.
					m_fExtraDelayStars = 2.0f;
				}
				else
				{
					m_fExtraDelayStars = 0.0f;
				}

				// build up the coins faster and stuff
				if (m_fStarTimer >= (m_fFractionalStars + m_fExtraDelayStars - 0.5f))
				{
					// Unlocks half a unit before the star total. For 2.5 stars without a third
					// star this is at 2.0 units; completion comes at 4.5 units, about 2.25 real
					// seconds.
					PTGlobalInfoBar.GetInstance().SetStarsDisplayLocked( false );
					PTGlobalInfoBar.GetInstance().SetXPDisplayLocked( false );
				}
					
				// wait a while for 'done'
				if ( m_fStarTimer >= ( m_fFractionalStars + m_fExtraDelayStars + 2.0f ) )
				{
					// stars done
					m_bStarsDone = true;

					// give audience a chance to hear main theme tune
					ThemeTune.Fade( 1.0f );
				}
			}

			// next level available?
			if ( m_bStarsDone )
			{
				// check for level up (need to show level up fanfare after anyway)

				// prepare the score details
				ChallengeResultsData oOverallData = ScoreData.GetInstance().GetOverallResults();

				if ( oOverallData.m_bDidLevelUp )
				{
					// Cleared in the shared results so that a later Enter shows the button bar
					// again and does not send the player to LevelUp a second time.
					oOverallData.m_bDidLevelUp = false;

					// start level up
					UIScreen_LevelUp.SetReturnScreen( "ChallengeResults" );
					// LevelUp is told to come back here. Enter then runs with a previous screen
					// set and skips straight to the final state.
					m_ScreenManager.ActivateScreen( "LevelUp", EUIScreenActivate.Normal );
				}
			}
		}
	}

	public override void Enter()
	{
		// reset 
		// set defaults - challenge is opening
		m_bDaily = GameData.GetInstance().IsDailyPlay();
		// Process reads m_TweenSequencer every frame, so Enter must choose it before the first
		// Process call.
		m_TweenSequencer = m_bDaily ? m_DailyChallengeTweenSequencer : m_MainGameTweenSequencer;

		// show/hide any gameobject panels
		NGUITools.SetActive( m_MainGameModePanels, ! m_bDaily );
		NGUITools.SetActive( m_DailyChallengePanels, m_bDaily );

		// fade out / suspend any tune
		ThemeTune.Fade( 0.2f );

		// retry button
		int iEnergyCost = GameData.GetInstance().GetCurrentChallenge().GetEnergyCost();
		string strValue = ":NRG:x" + iEnergyCost.ToString();
		m_RetryButtonLabel.text = string.Format( Text.Get("STR_RESULTS_RETRY"), strValue );

		// (always) save game data when returning from a challenge
		GameData oGameData = GameData.GetInstance();
		// Saves on every Enter, including when returning from LevelUp or the shop.
		oGameData.Save();

		// has previous screen been set?
		bool bPreviousScreenSet = ( m_ScreenManager.GetPrevScreen() != null );

        // prepare the score details
        ChallengeResultsData oOverallData = ScoreData.GetInstance().GetOverallResults();

		// hide any UI elements that are not relevant
		bool bContinueOnly = oGameData.IsDailyPlay();
		// Continue-only for daily play, which has the same value as m_bDaily.
		NGUITools.SetActive( m_ButtonBarContinueOnly, bContinueOnly );
		NGUITools.SetActive( m_ButtonBarContinueRetry, ! bContinueOnly );

		// title
		m_TitleLabel.text = bContinueOnly ? Text.Get("STR_RESULTS_TITLE_DAILY") : Text.Get("STR_RESULTS_TITLE");

		// show button bar if not showing level up
		m_ButtonBarButtons.SetActive( ! oOverallData.m_bDidLevelUp );

		// set the view button status
		InfoBuyButton = ! oOverallData.m_bDidLevelUp;

		// do 3 lines of info
		// score details
		int iTotalMeleeScore = oOverallData.m_aCategorisedScore[2] + oOverallData.m_aCategorisedScore[0] + oOverallData.m_aCategorisedScore[1];
		// The mission score is the sum of categories 0 to 2, so m_aCategorisedScore needs at least
		// three entries. SuccessEvent reports the same sum as LevelScore.
		m_LineMissionScore.Setup( string.Format("{0:#,0}", iTotalMeleeScore ), "", 0 );
		m_LineAccuracy.Setup( string.Format("+{0:#,0}", oOverallData.m_iAccuracyBonus), oOverallData.m_fAccuracy.ToString("0.")+"%", oOverallData.m_iAccuracyRating );
		// Times under 60 seconds use the short format flag.
		m_LineTime.Setup( string.Format("+{0:#,0}", oOverallData.m_iTimeBonus), ScoreData.GetInstance().FormatTimeString(oOverallData.m_fChallengeTime, (oOverallData.m_fChallengeTime < 60) ), oOverallData.m_iTimeRating );

        m_LineTotalScore.Setup( string.Format("{0:#,0}", oOverallData.m_iTotalScore), "", 0 );

        if ( ! m_bDaily )
        {
	        m_LineCoinsCollected.Setup( string.Format(":COIN: {0:#,0}", oOverallData.m_iTotalCash), string.Format("{0:#,0}", oOverallData.m_iCoinsCollected), 0);
	        m_LineMissionReward.Setup( string.Format(":COIN: {0:#,0}", oOverallData.m_iMissionReward), "", 0);
	        m_LineStarsReward.Setup( string.Format(":COIN: {0:#,0}", oOverallData.m_iStarReward), "", 0);
	        m_LineTotalReward.Setup( string.Format(":COIN: {0:#,0}", oOverallData.m_iTotalReward), "", 0 );
        }
        else
        {
			// Set only in daily mode. In main mode it keeps its last value, which starts as true.
			m_bDailyFirstClear = GameData.GetInstance().GetDailyData().IsFirstClearToday();

			m_LineCoinsCollectedDaily.Setup( string.Format(":COIN: {0:#,0}", oOverallData.m_iTotalCash), string.Format("{0:#,0}", oOverallData.m_iCoinsCollected), 0);
	        m_LineTotalRewardDaily.Setup( string.Format(":COIN: {0:#,0}", oOverallData.m_iTotalReward), "", 0 );
	        m_LineTotalRewardDailyReplayed.Setup( string.Format(":COIN: {0:#,0}", oOverallData.m_iTotalReward), "", 0 );
	        m_LineChallengeRewardDaily.Setup( string.Format(":COIN: {0:#,0}", oOverallData.m_iMissionReward), "", 0);
	        m_LineStreakBonusDaily.Setup( string.Format(":GOLD: {0:#,0}", oOverallData.m_iStreakBonus), "", 0);

			// A first clear shows the reward and streak breakdown. A replay shows only the single
			// total line.
			NGUITools.SetActive( m_LineTotalRewardDaily.gameObject, m_bDailyFirstClear );
			NGUITools.SetActive( m_LineChallengeRewardDaily.gameObject, m_bDailyFirstClear );
			NGUITools.SetActive( m_LineStreakBonusDaily.gameObject, m_bDailyFirstClear );
			NGUITools.SetActive( m_LineTotalRewardDailyReplayed.gameObject, ! m_bDailyFirstClear );

			// get daily data
			GameDataDailyChallenge oDaily = GameData.GetInstance().GetDailyData();

			// set up the rewards (gold amounts from GameData)
			for ( int i = 0 ; i < m_aDailyStreakRewards.Length ; i++ )
			{
				// Label i shows the bonus for streak day i+1, so label 0 holds day 1.
				m_aDailyStreakRewards[i].text = string.Format( ":GOLD:{0}", oDaily.GetStreakBonus(i+1) );
			}
        }
		// update reward sections
		if ( oOverallData.m_iNumNewStars == 0 )
		{
			// Zero new stars uses the plain label; otherwise the count is formatted into the label
			// text.
			m_StarsRewardLabel.text = Text.Get("STR_RESULTS_STARSREWARD");	// stars reward
		}
		else
		{
			m_StarsRewardLabel.text = string.Format( Text.Get("STR_RESULTS_STARSREWARDCOUNT"), oOverallData.m_iNumNewStars );
		}

		// set up star display
		m_fStarTimer = 0.0f;
		// Reset before the tween plays so that Process starts the star sequence from zero on every
		// Enter.
		m_fFractionalStars = oOverallData.m_fNumStarsIncFraction;
		m_bStarsDone = false;
		m_bDailyStreakDone = false;

		// start tweener
		m_TweenSequencer.Play();

		// reset other items
		if ( ! m_bDaily )
		{
			foreach( ResultsScreenStar oStar in m_aStars )
			{
				oStar.Init();
			}
		}
		else
		{
			// highlight the correct day in the daily streak
			m_StreakHighlight.Init( oGameData.GetDailyData().GetStreakCount(), m_bDailyFirstClear );

			NGUITools.SetActive( m_StreakBonus, m_bDailyFirstClear );
			NGUITools.SetActive( m_StreakBonusClaimed, ! m_bDailyFirstClear );

			if ( ! m_bDailyFirstClear )
			{
				// A replay shows the highlight straight away (Play(true)). A first clear animates
				// it from Process once the tween ends.
				m_StreakHighlight.Play( true );
			}
		}
		
		// has previous screen been set?
		if ( bPreviousScreenSet )
		{
			// 'skip' results animations
			m_TweenSequencer.Skip();

			if ( ! m_bDaily )
			{
				// 'fill up' stars and update ui elements
				m_aStars[0].Fill( Mathf.Min( 1.0f, m_fFractionalStars ), true );
				m_aStars[1].Fill( Mathf.Min( 1.0f, m_fFractionalStars - 1.0f ), true );
				m_aStars[2].Fill( Mathf.Min( 1.0f, m_fFractionalStars - 2.0f ), true );
				SetUpExtraScoreInfo( true );
			}
			else
			{
				m_StreakHighlight.Play( true );
			}

			// no sound for these cases

			// done
			m_bStarsDone = true;

			// give audience a chance to hear main theme tune
			ThemeTune.Fade( 1.0f );
		}
		else
		{
			if ( ! m_bDaily )
			{
				SetUpExtraScoreInfo( false );
				// Only on a fresh main-mode entry. This also calls CompleteMission, so a return to
				// this screen does not complete the mission again.
				PostEndOfChallengeAnalytics( "Success" );
			}
		}
		
		if( m_bDaily )
		{
			CreateGunFingerDailyPlayNotification();
			
			// Runs on every daily Enter, including returns from another screen.
			LogDailyChallengeOfflineComplete( "Success" );
		}
	}

	private void CreateGunFingerDailyPlayNotification()
	{
		// Cancels any pending reminder first, so at most one exists. A new one is made only when
		// today is won and a streak bonus is on offer.
		PTNotifications.CancelLocalNotification( "DailyPlay_Callback", null );
		
		GameDataDailyChallenge gameDataDailyChallenge = GameData.GetInstance().GetDailyData();
		
		if ( gameDataDailyChallenge.HasWonToday() && gameDataDailyChallenge.GetStreakBonus(true) > 0 )
		{
			// deliver 24 hours from now, but no later than 19h on that day
			System.DateTime deliveryDate = System.DateTime.Now.AddHours(24);
			// Local time, 24 hours ahead, capped at 19:00 on that day. 21:30 now gives 19:00
			// tomorrow; 10:00 now gives 10:00 tomorrow.
			if( deliveryDate.Hour >= 19 )
			{
				System.DateTime newDeliveryDate = new System.DateTime(deliveryDate.Year, deliveryDate.Month, deliveryDate.Day).AddHours(19);
				deliveryDate = newDeliveryDate;
			}
			
			Dictionary<string,string> payload = new Dictionary<string, string>();
			payload["DailyPlay_Callback"] = deliveryDate.ToString();
			
			// The integer Range excludes its maximum, so this picks 1 or 2.
			int randomIdx = UnityEngine.Random.Range(1, 3);
			string streakExpired = string.Format("STR_NOTIFICATION_STREAKEXPIRING{0}", randomIdx);
			string strDeliveryMessage = Text.Get( streakExpired );
			// The chosen text must contain {0}, which receives the streak bonus.
			strDeliveryMessage = string.Format(strDeliveryMessage, gameDataDailyChallenge.GetStreakBonus(true));

			PTNotifications.CreateNotification(
				Text.Get("STR_NOTIFICATION_AN_STREAK_T"),
				Text.Get("STR_NOTIFICATION_AN_STREAK_B"),
				deliveryDate,
				payload,
				strDeliveryMessage);
		}
	}

	public static void PostEndOfChallengeAnalytics(string strResult)
	{
		// Runs before the early return, so a daily mountain match (positional ID -1) still
		// completes the mission.
		GameData.GetInstance().CompleteMission();

		// do not post event as a result of a daily mountain match completing.
		if(GameData.GetInstance().GetCurrentChallenge().GetPositionalID() == -1)
			return;

		// Built once and shared by all four emission events, which links them to each other. It
		// hashes the device identifier with the current local time.
		string strSubID = MathUtil.Md5Sum( SystemInfo.deviceUniqueIdentifier + DateTime.Now.ToString() );

		// Importing all ChallengeResultsData for post
		ChallengeResultsData oOverallData = ScoreData.GetInstance().GetOverallResults();

		// Tutorial-specific event
		Dictionary<string,string> eventSuccess = new Dictionary<string, string>();
		eventSuccess.Add("Outcome", strResult);
		eventSuccess.Add("Score", oOverallData.m_iTotalScore.ToString());
		eventSuccess.Add("StarsAwarded", oOverallData.m_iNumStars.ToString());
		eventSuccess.Add("RetryRevive", (oOverallData.m_iNumRetries + oOverallData.m_iNumRevives).ToString());
		eventSuccess.Add("TotalShots", oOverallData.m_iShotsTaken.ToString());
		// Float division, then truncation: 7 hits from 9 shots gives 77.77, reported as 77.
		eventSuccess.Add("Accuracy", ((int)(100f * oOverallData.m_iShotsOnTarget / oOverallData.m_iShotsTaken)).ToString());
		eventSuccess.Add("ManualReloads", oOverallData.m_iNumManualReloads.ToString());

		// Tutorial-specific events
		if( GameData.GetInstance().GetCurrentChallenge().GetID().CompareTo("BarnI") == 0 )
		{
			eventSuccess.Add("PerfectShots", ((int)(100f * oOverallData.m_iPerfectShots / oOverallData.m_iShotsTaken)).ToString());
			eventSuccess.Add("AutoReloads", oOverallData.m_iNumAutoReloads.ToString());
			PTAnalytics.UJEvent("J_10_EndFirstMission", eventSuccess);
		}
		if( GameData.GetInstance().GetCurrentChallenge().GetID().CompareTo("StablesI") == 0 )
		{
			eventSuccess.Add("PerfectShots", ((int)(100f * oOverallData.m_iPerfectShots / oOverallData.m_iShotsTaken)).ToString());
			eventSuccess.Add("AutoReloads", oOverallData.m_iNumAutoReloads.ToString());
			PTAnalytics.UJEvent("J_13_Stables1Complete", eventSuccess);
		}
		if( GameData.GetInstance().GetCurrentChallenge().GetID().CompareTo("FarmI") == 0 )
		{
			eventSuccess.Add("PerfectShots", ((int)(100f * oOverallData.m_iPerfectShots / oOverallData.m_iShotsTaken)).ToString());
			eventSuccess.Add("AutoReloads", oOverallData.m_iNumAutoReloads.ToString());
			PTAnalytics.UJEvent("J_16_Farm1Complete", eventSuccess);
		}
		if( GameData.GetInstance().GetCurrentChallenge().GetID().CompareTo("BarnII") == 0 )
		{
			eventSuccess.Add("PerfectShots", ((int)(100f * oOverallData.m_iPerfectShots / oOverallData.m_iShotsTaken)).ToString());
			eventSuccess.Add("AimedShots", ((int)(100f * oOverallData.m_iNumAimedShots / oOverallData.m_iShotsTaken)).ToString());
			PTAnalytics.UJEvent("J_20_Barn2Complete", eventSuccess);
		}
		if( GameData.GetInstance().GetCurrentChallenge().GetID().CompareTo("StablesII") == 0 )
		{
			eventSuccess.Add("PerfectShots", ((int)(100f * oOverallData.m_iPerfectShots / oOverallData.m_iShotsTaken)).ToString());
			eventSuccess.Add("AimedShots", ((int)(100f * oOverallData.m_iNumAimedShots / oOverallData.m_iShotsTaken)).ToString());
			PTAnalytics.UJEvent("J_22_Stables2Complete", eventSuccess);
		}
		if( GameData.GetInstance().GetCurrentChallenge().GetID().CompareTo("FarmII") == 0 )
		{
			eventSuccess.Add("PerfectShots", ((int)(100f * oOverallData.m_iPerfectShots / oOverallData.m_iShotsTaken)).ToString());
			eventSuccess.Add("AimedShots", ((int)(100f * oOverallData.m_iNumAimedShots / oOverallData.m_iShotsTaken)).ToString());
			PTAnalytics.UJEvent("J_24_Farm2Complete", eventSuccess);
		}
		if( GameData.GetInstance().GetCurrentChallenge().GetID().CompareTo("StablesIII") == 0 )
		{
			eventSuccess.Add("Melees", oOverallData.m_iNumMelees.ToString());
			eventSuccess.Add("TotalStars", GameData.GetInstance().GetTotalCurrentStars().ToString());
			PTAnalytics.UJEvent("J_26_Stables3Complete", eventSuccess);
		}

		// challenges at position 50 and beyond are grouped together
		string strChID = GameData.GetInstance().GetCurrentChallenge().GetPositionalID()>=50 ? "50+" : GameData.GetInstance().GetCurrentChallenge().GetID();

		// GE emissions
		Dictionary<string,string> eventEM_Scores = new Dictionary<string,string>();
		eventEM_Scores.Add("SubID", strSubID);
		eventEM_Scores.Add("Score", oOverallData.m_iTotalScore.ToString() );
		eventEM_Scores.Add("Outcome", strResult );
		eventEM_Scores.Add("Stage", Gameplay.GetInstance().GetGameMode().GetCurrentStage().ToString() );
		eventEM_Scores.Add("PlayerLevel", GameData.GetInstance().GetPlayerData().GetCurrentLevel().ToString() );
		eventEM_Scores.Add("CoinsEarned", oOverallData.m_iTotalReward.ToString() );
		eventEM_Scores.Add("StarsAwarded", oOverallData.m_iNumStars.ToString() );
		eventEM_Scores.Add("Coins", GameData.GetInstance().GetPlayerData().GetCurrentCurrency( ECurrencyType.Cash ).ToString() );
		eventEM_Scores.Add("Gold", GameData.GetInstance().GetPlayerData().GetCurrentCurrency( ECurrencyType.Gold ).ToString() );
		PTAnalytics.LogEventWithParameters( "G_EM_Scores_" + strChID, eventEM_Scores );

		Dictionary<string,string> eventEM_PlayerState = new Dictionary<string,string>();
		eventEM_PlayerState.Add("SubID", strSubID );
		// The flags are sent as the strings "1" and "0".
		eventEM_PlayerState.Add("PayingPlayer", (GameData.GetInstance().IsSpecialAgent() ? "1" : "0") );
		eventEM_PlayerState.Add("Cheater", (PTCheatDetection.HasEverBeenFlaggedACheat() ? "1":"0") );
		eventEM_PlayerState.Add("TotalStars", GameData.GetInstance().GetTotalCurrentStars().ToString() );
		eventEM_PlayerState.Add("Stamina", GameData.GetInstance().GetEnergy().GetCurrentEnergy().ToString() );
		AddWeaponUpgradeStats( eventEM_PlayerState );
		PTAnalytics.LogEventWithParameters( "G_EM_PlayerState_" + strChID, eventEM_PlayerState );

		Dictionary<string,string> eventEM_Times = new Dictionary<string,string>();
		eventEM_Times.Add("SubID", strSubID );
		eventEM_Times.Add("TimeSinceAppStart", PTAnalytics.GetTimeSinceAppStart().TotalSeconds.ToString() );
		eventEM_Times.Add("NumberAppStarts", PTAnalytics.GetNumAppStarts().ToString() );
		eventEM_Times.Add("TotalActiveTime", PTAnalytics.GetTotalActiveTime().TotalSeconds.ToString() );
		eventEM_Times.Add("EstSessions", PTAnalytics.GetNumEstSessions().ToString() );
		eventEM_Times.Add("Retries", oOverallData.m_iNumRetries.ToString() );
		eventEM_Times.Add("Revives", oOverallData.m_iNumRevives.ToString() );
		eventEM_Times.Add("MissionsComplete", GameData.GetInstance().GetMissionsComplete().ToString() );
		eventEM_Times.Add("MissionsCompleteTotal", GameData.GetInstance().GetMissionsComplete().ToString() );
		PTAnalytics.LogEventWithParameters( "G_EM_Times_" + strChID, eventEM_Times );

		Dictionary<string,string> eventEM_Accuracy = new Dictionary<string,string>();
		eventEM_Accuracy.Add("SubID", strSubID );
		eventEM_Accuracy.Add("PerfectShots", ((int)(100f * oOverallData.m_iPerfectShots / oOverallData.m_iShotsTaken)).ToString() );
		eventEM_Accuracy.Add("AimedShots", ((int)(100f * oOverallData.m_iNumAimedShots / oOverallData.m_iShotsTaken)).ToString() );
		eventEM_Accuracy.Add("MaxCombo", oOverallData.m_iHighestMultiplier.ToString() );
		eventEM_Accuracy.Add("ManualReloads", oOverallData.m_iNumManualReloads.ToString() );
		eventEM_Accuracy.Add("AutoReloads", oOverallData.m_iNumAutoReloads.ToString() );
		eventEM_Accuracy.Add("Melees", oOverallData.m_iNumMelees.ToString() );
		PTAnalytics.LogEventWithParameters( "G_EM_Accuracy_" + strChID, eventEM_Accuracy );
	}

	public static void LogDailyChallengeOfflineComplete( string strResult )
	{
		// Importing all ChallengeResultsData for post
		GameDataDailyChallenge gameDailyChallenge = GameData.GetInstance().GetDailyData();

		Dictionary<string,string> eventEM_Daily = new Dictionary<string,string>();
		eventEM_Daily.Add("PlayerLevel", GameData.GetInstance().GetPlayerData().GetCurrentLevel().ToString() );
		eventEM_Daily.Add("CurrStars", GameData.GetInstance().GetTotalCurrentStars().ToString() );

		eventEM_Daily.Add("DailySeed", gameDailyChallenge.GetCurrentSeed().ToString() );
		eventEM_Daily.Add("DailyAttempts", gameDailyChallenge.GetAttemptCount().ToString() );

		eventEM_Daily.Add("Gold", GameData.GetInstance().GetPlayerData().GetCurrentCurrency( ECurrencyType.Gold ).ToString() );
		eventEM_Daily.Add("Coins", GameData.GetInstance().GetPlayerData().GetCurrentCurrency( ECurrencyType.Cash ).ToString() );
		eventEM_Daily.Add("Outcome", strResult);
		eventEM_Daily.Add("DaysStreak", gameDailyChallenge.GetStreakCount().ToString() );
		eventEM_Daily.Add("Cheater", (PTCheatDetection.HasEverBeenFlaggedACheat() ? "1":"0") );

		PTAnalytics.LogEventWithParameters( "G_DailyChallengeOfflineComplete", eventEM_Daily );
	}

	public static void AddWeaponUpgradeStats(Dictionary<string,string> eventDict)
	{
		Weapon oWeapon = Gameplay.GetInstance().GetPlayer().GetWeapon();
		
		// "Unknown" is kept when there is no weapon, no store entry or no such upgrade. WeaponID
		// is added only when a weapon exists.
		string strBodyUpgradeLevel = "Unknown";
		string strClipUpgradeLevel = "Unknown";
		string strSightUpgradeLevel = "Unknown";
		
		if (oWeapon != null)
		{
			eventDict.Add("WeaponID", oWeapon.GetWeaponID());
			
			GameDataStoreWeaponItem oWeaponData = GameData.GetInstance().GetStoreData().GetWeapon( oWeapon.GetWeaponID() );
			
			if (oWeaponData != null)
			{
				GameDataStoreUpgradeItem oBodyUpgrade = oWeaponData.GetUpgrade("Body");
				GameDataStoreUpgradeItem oClipUpgrade = oWeaponData.GetUpgrade("Clip");
				GameDataStoreUpgradeItem oSightUpgrade = oWeaponData.GetUpgrade("Sight");
				
				if (oBodyUpgrade != null)
				{
					// Upgrade progress as a truncated percentage: level 3 of 5 gives 60, and level
					// 2 of 3 gives 66.
					strBodyUpgradeLevel = ((int)(100f * oBodyUpgrade.GetCurrentLevel() / oBodyUpgrade.GetNumLevels())).ToString();
				}
				
				if (oClipUpgrade != null)
				{
					strClipUpgradeLevel = ((int)(100f * oClipUpgrade.GetCurrentLevel() / oClipUpgrade.GetNumLevels())).ToString();
				}
				
				if (oSightUpgrade != null)
				{
					strSightUpgradeLevel = ((int)(100f * oSightUpgrade.GetCurrentLevel() / oSightUpgrade.GetNumLevels())).ToString();
				}
			}
		}

		eventDict.Add("WeaponBody", strBodyUpgradeLevel);
		eventDict.Add("WeaponClip", strClipUpgradeLevel);
		eventDict.Add("WeaponSights", strSightUpgradeLevel);
	}
	
	private void InitScorePopup(string strGroup)
	{
		GameObject group = SceneUtil.FindChildGameObject(m_screenRoot, strGroup, true );

		if ( group != null )
		{
			// The group starts hidden while its Particles child is switched on, so the particles
			// are ready when the group is later shown.
			group.SetActive( false );
		}

		if(group != null)
		{
			GameObject particles = SceneUtil.FindChildGameObject(group, "Particles", true );
			if(particles != null)
			particles.SetActive(true);
		}
	}
	
	private void SetScorePopupValue(string strGroup, string strLabel, string strValue)
	{
		GameObject group = SceneUtil.FindChildGameObject(m_screenRoot, strGroup, true );
		
		if ( group != null )
		{
			SetUILabelText( strLabel, strValue, group );
		}
	}

	private void SetUpExtraScoreInfo( bool bShowNow )
	{
		GameData oGameData = GameData.GetInstance();
		GameDataChallenge oChallengeData = oGameData.GetCurrentChallenge();

		// prepare the score details
		ChallengeResultsData oOverallData = ScoreData.GetInstance().GetOverallResults();
		int iNewScore = oOverallData.m_iTotalScore;
		int iOldScore = oChallengeData.GetBestScore();
		int iTargetScore = oChallengeData.GetScoringData().m_iThreeStarScore;

		// show target score?
		if ( iTargetScore >= iOldScore )
		{
			m_ExtraScoreInfoRight.text = string.Format( Text.Get("STR_RESULTS_TARGETSCORE"), iTargetScore );
			NGUITools.SetActive( m_ExtraScoreInfoRight.gameObject, true);
		}
		else
		{
			NGUITools.SetActive( m_ExtraScoreInfoRight.gameObject, false);
		}

		// old score / new score?
		if ( iNewScore >= iOldScore )
		{
			// A tie with the stored best also counts as a new best.
			m_ExtraScoreInfoLeft.text = string.Format( Text.Get("STR_RESULTS_NEWBESTSCORE") );
            // only when arriving here without a previous screen
            if ( m_ScreenManager.GetPrevScreen() == null )
            {
                // Applied only on a fresh entry, so a return to this screen does not add the value
                // again.
                Sky_setting.AddLevelValue(3.0f);
            }
		}
		else
		{
			// calculate stars attained (if any)
			string strStars = ":STAR::ESTAR::ESTAR:";
			// Any best-star value other than 2 or 3, including 0, shows one filled star.
			if ( oChallengeData.GetBestStars() == 2 ) strStars = ":STAR::STAR::ESTAR:";
			if ( oChallengeData.GetBestStars() == 3 ) strStars = ":STAR::STAR::STAR:";

			m_ExtraScoreInfoLeft.text = string.Format( Text.Get("STR_RESULTS_BESTSCORE"), iOldScore, strStars );
		}

		// update score labels
		NGUITools.SetActive( m_ExtraScoreInfoPanel.gameObject, false );
		m_ExtraScoreInfoTweener.Play( true );
		m_ExtraScoreInfoTweener.Reset();

		if ( bShowNow )
		{
			NGUITools.SetActive( m_ExtraScoreInfoPanel.gameObject, true );
			m_ExtraScoreInfoTweener.Play( true );
		}
	}

	// Exit - called just before we close
	public override void Exit()
	{
		// Releases all three locks, because the skip path in Enter never reaches the unlocks in
		// Process.
		PTGlobalInfoBar.GetInstance().SetCurrencyDisplayLocked( false );
		PTGlobalInfoBar.GetInstance().SetStarsDisplayLocked( false );
		PTGlobalInfoBar.GetInstance().SetXPDisplayLocked( false );
	}
		
	public  void ContinueButtonPressed()
	{
		// Ask for push notifications after a daily play
		if(m_bDaily)
			PTNotifications.RegisterForRemoteNotificationsBravaDex(Text.Get("STR_PUSHNOTIFICATION_TITLE"), Text.Get("STR_PUSHNOTIFICATION_BODY"));
		// Logged before the screen closes, while the current challenge and results are still the
		// ones shown.
		SuccessEvent("Continue");
				
		// close this screen
		m_ScreenManager.ActivateScreen( null, EUIScreenActivate.ExitUI );
		
		// MENU ONLY until level end is show first
		Gameplay.GetInstance().ResultsContinue();
	}

	public void RetryButtonPressed()
	{
		// Logged before the energy check, so "Retry" is recorded even when only the refill prompt
		// appears.
		SuccessEvent("Retry");

		// check energy
		int iEnergyCost = GameData.GetInstance().GetCurrentChallenge().GetEnergyCost();
		Energy oEnergy = GameData.GetInstance().GetEnergy();

		// On a shortfall the screen stays open and only the refill prompt is shown.
		if ( oEnergy.GetCurrentEnergy() >= iEnergyCost )
		{
			// close this screen
			m_ScreenManager.ActivateScreen( null, EUIScreenActivate.ExitUI );

			// re-run / retry challenge
			// MENU ONLY until level end is show first
			Gameplay.GetInstance().RestartLevel();
		}
		else
		{
			oEnergy.PromptForEnergyRefill();
		}
	}

	public void SuccessEvent(string actionTaken)
	{
		Dictionary<string,string> successEvent = new Dictionary<string, string>();
		string levelId = GameData.GetInstance().GetCurrentChallenge().GetID();
		successEvent.Add("LevelID", levelId );
		successEvent.Add("Stamina", GameData.GetInstance().GetEnergy().GetCurrentEnergy().ToString() );
		successEvent.Add("ActionTaken", actionTaken );
		successEvent.Add("Gold", GameData.GetInstance().GetPlayerData().GetCurrentCurrency( ECurrencyType.Gold ).ToString() );
		successEvent.Add("Coins", GameData.GetInstance().GetPlayerData().GetCurrentCurrency( ECurrencyType.Cash ).ToString() );
		successEvent.Add("Stars", GameData.GetInstance().GetTotalCurrentStars().ToString() );
		ChallengeResultsData oOverallData = ScoreData.GetInstance().GetOverallResults();
		successEvent.Add("FurthestPoint", GameData.GetInstance().GetPlayerData().GetHighestLevelUnlocked().ToString() );
		successEvent.Add("LevelScore", (oOverallData.m_aCategorisedScore[2] + oOverallData.m_aCategorisedScore[0] + oOverallData.m_aCategorisedScore[1]).ToString());
		successEvent.Add("LevelTime", oOverallData.m_fChallengeTime.ToString());
		PTAnalytics.LogEventWithParameters("G_MissionSuccess", successEvent);
	}

	public override void ButtonPressed(string strButton)
	{
		if ( strButton == "GotoShop" )
		{
			// jump to store screen
			m_ScreenManager.ActivateScreen( "ShopSelect", EUIScreenActivate.Normal );
		}
		else if ( strButton == "EnergyRefill" )
		{
			// information button pressed
			if (InfoBuyButton)
			{
				Energy.DisplayRefillScreen();
			}
		}
		else if (strButton == "HWBack")
		{
			// The hardware back button behaves exactly like Continue, including the daily
			// push-notification request.
			ContinueButtonPressed();
		}
	}
}
