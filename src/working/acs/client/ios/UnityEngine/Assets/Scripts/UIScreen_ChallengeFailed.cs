/*
 * Runs the screen shown after a failed challenge. Enter reads the overall results and the current
 * game mode, then fills in the title, the coin line, the failure messages, the retry and revive
 * labels and a tip or weapon recommendation, and picks which button group to show. Process waits
 * for the intro tween to finish, unlocks the info bar and, when a level-up is pending, counts down
 * before switching to the LevelUp screen. The button handlers log a G_MissionFail analytics event
 * before they exit, retry, revive or open another screen, and retry and revive check energy and
 * gold first. m_fLevelUpTimer is the only state Enter hands to Process, and Exit clears the
 * texture that Enter put on the tip image's material.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIScreen_ChallengeFailed : UIScreen
{
	//Inspector set
	public TweenSequencer	m_TweenSequencer;
	public UILabel			m_TitleLabel;
	public GameObject 		m_ButtonsWithRevive;
	public GameObject 		m_ButtonsWithoutRevive;
	public UILabel			m_ReviveButtonLabel;
	public UILabel[] 		m_aRetryButtonLabels;

	public UILabel 			m_BigFailMessage;					//Long failure message (OutOfTime, BadSpell)
	public UILabel			m_GoalFailMessage;					//Goal specific failure message
	public UILabel			m_GoalFailValue;

	//Misc.
	public UITexture		m_FailureTipImage;
	public UILabel			m_FailureTipText;
	public UILabel			m_FailureTipRecommendation;
	public UILabel			m_RecommendedStatLabel;
	public UILabel			m_RecommendedStatValue;
	public UISprite			m_RecommendedStatSprite;

	public ResultsScreenScoreLine	m_CoinsCollected;

	/// <summary>
	/// Greater than zero only while a level-up is pending. Enter sets it to 1 and Process counts it
	/// down by unpausable delta time.
	/// </summary>
	private float m_fLevelUpTimer;

	public override void Init()
	{

	}

	public override void Process( float fTimeStep )
	{
		// Nothing happens until the intro tween has finished, so the level-up switch can't
		// interrupt the intro. The info bar is unlocked on every frame after that.
		if(m_TweenSequencer.IsFinished())
		{
			PTGlobalInfoBar.GetInstance().SetCurrencyDisplayLocked(false);
			PTGlobalInfoBar.GetInstance().SetXPDisplayLocked(false);
			
			if (m_fLevelUpTimer > 0.0f) 
			{
				m_fLevelUpTimer -= Gameplay.GetInstance().GetUnpausableDeltaTime();
				if (m_fLevelUpTimer <= 0.0f)
				{
				    // The flag is cleared before LevelUp opens, so a later Enter doesn't start the
				    // countdown again.
				    ChallengeResultsData results = ScoreData.GetInstance().GetOverallResults();
				    results.m_bDidLevelUp = false;
				    
					UIScreen_LevelUp.SetReturnScreen("ChallengeFailed");
					m_ScreenManager.ActivateScreen("LevelUp", EUIScreenActivate.Normal);
				}
			}
		}
	}

	public override void Enter()
	{
		// When a previous screen is recorded, the entry counts as a quick exit. The intro is
		// skipped, any level-up is ignored and no analytics event is logged.
		bool        bWasQuickExit = m_ScreenManager.GetPrevScreen() != null;

		if (GameData.GetInstance().IsDailyPlay()) 
				m_TitleLabel.text = Text.Get("STR_FAILED_TITLE_DAILY");
		else	m_TitleLabel.text = Text.Get("STR_FAILED_TITLE");

		m_TweenSequencer.Play();
		if (bWasQuickExit) m_TweenSequencer.Skip(); //Skip the intro.


		ThemeTune.Pause();

		ChallengeResultsData results = ScoreData.GetInstance().GetOverallResults();

		// The #,0 format adds group separators, so a total of 12345 shows as "12,345" (the
		// separator depends on the culture).
		m_CoinsCollected.Setup(	string.Format(":COIN: {0:#,0}", results.m_iTotalCash ), 
								string.Format("{0:#,0}", results.m_iCoinsCollected),
								0 );
		//Check for level up. 
		bool bDidLevelUp = false;
		if (!bWasQuickExit)
		{
			bDidLevelUp = results.m_bDidLevelUp;
		}
		// InfoBuyButton gates the EnergyRefill button in ButtonPressed, so that button does
		// nothing while a level-up is pending.
		InfoBuyButton = !bDidLevelUp;
		if (bDidLevelUp)
		{
			// Both button groups stay hidden during a level-up, because the screen moves on to
			// LevelUp by itself.
			NGUITools.SetActive ( m_ButtonsWithRevive, 		false );
			NGUITools.SetActive ( m_ButtonsWithoutRevive, 	false );
			m_fLevelUpTimer = 1;
		}
		else
		{
			// Revive is offered only past the first stage and never in EndlessChallenge. For
			// example, failing on stage 0 shows only the group without revive.
			m_fLevelUpTimer = 0;

			//Check for revive
			bool bShowRevive = Gameplay.GetInstance().GetGameMode().GetCurrentStage() > 0;

			//Not for endless
			if (GameData.GetInstance().GetCurrentChallenge().GetGameMode() == EGameMode.EndlessChallenge) bShowRevive = false; //No revive for you.
			
			if (bShowRevive ) 
			{
				NGUITools.SetActive ( m_ButtonsWithRevive, 		true );
				NGUITools.SetActive ( m_ButtonsWithoutRevive, 	false );
			}
			else 
			{
				NGUITools.SetActive ( m_ButtonsWithRevive, 		false );
				NGUITools.SetActive ( m_ButtonsWithoutRevive, 	true );
			}
		}

		//Fill out retry labels
		GameDataChallenge challenge = GameData.GetInstance().GetCurrentChallenge();
		string strCost = challenge.GetResourceCostString();
		foreach ( UILabel label in m_aRetryButtonLabels ) 
		{
			// Every retry label gets the same text, with the challenge's resource cost string put
			// into STR_FAILED_RETRY.
			label.text = string.Format ( Text.Get("STR_FAILED_RETRY"), strCost );
		}

		//Fill out revive label
		int iReviveCost = GameData.GetInstance().GetPlayerData().GetReviveGoldCost();
		// A revive cost of 50 puts ":GOLD:50" into STR_FAILED_REVIVE.
		m_ReviveButtonLabel.text = string.Format ( Text.Get ( "STR_FAILED_REVIVE" ), ":GOLD:" + iReviveCost );



		GameData gameData = GameData.GetInstance();

		gameData.Save();

		//Why did we fail?
		bool bFailedForNonLevelGoal = !Gameplay.GetInstance().GetGameMode().IsLevelFailed();
		// This is true when the level itself wasn't failed or when the stage result is
		// ChallengeFailed. In both cases the specific goal is shown instead of the big reason.
		bFailedForNonLevelGoal |= Gameplay.GetInstance().GetGameMode().GetStageResult() == EStageResult.ChallengeFailed;
		NGUITools.SetActive ( m_GoalFailMessage.gameObject, false );
		NGUITools.SetActive ( m_BigFailMessage.gameObject, false );
		// Both messages start hidden and at y 0, so the layout from an earlier visit doesn't carry
		// over.
		SceneUtil.SetY ( m_GoalFailMessage.gameObject, 0f );
		SceneUtil.SetY ( m_BigFailMessage.gameObject, 0f );

		if (!bFailedForNonLevelGoal) 
		{
			NGUITools.SetActive ( m_BigFailMessage.gameObject, true );
			m_BigFailMessage.text = Gameplay.GetInstance().GetGameMode().GetStageFailureReason().ToUpper ();

			// An OutOfTime failure shows both messages, stacked with the big reason at y 22 and
			// the goal at y -24.
			if (Gameplay.GetInstance().GetGameMode().GetStageResult() == EStageResult.OutOfTime)
			{
				bFailedForNonLevelGoal = true;
				SceneUtil.SetY ( m_GoalFailMessage.gameObject, -24f );
				SceneUtil.SetY ( m_BigFailMessage.gameObject, 22f );
			}
		}

		if (bFailedForNonLevelGoal)
		{
			//Find overall failed score goal first
			ScoreData scoreData = ScoreData.GetInstance();
			int iNumGoals = scoreData.GetNumChallengeGoals();
			ChallengeGoal overallFailedGoal = null;
			for ( int iChallengeGoal = 0; iChallengeGoal < iNumGoals; iChallengeGoal++ )
			{
				ChallengeGoal challengeGoal = scoreData.GetChallengeGoal( iChallengeGoal );
				// The first unachieved goal is taken, then replaced by any later unachieved goal
				// that isn't a ChallengeGoalDefault. With [Default, Coins] both unachieved, Coins
				// is shown. If only the Default goal is unachieved, it is shown itself.
				if ( challengeGoal.IsAchieved() == false )
				{
					//Default has all the goals, we only want to display the one indiviudal that really failed
					if ( overallFailedGoal == null || ( overallFailedGoal != null && !(challengeGoal is ChallengeGoalDefault) ) ) 
						overallFailedGoal = challengeGoal;
				}
			}
			
			//Show failed goal message
			NGUITools.SetActive ( m_GoalFailMessage.gameObject, true );
			
			if ( overallFailedGoal != null )
			{
				m_GoalFailMessage.text 	= overallFailedGoal.GetLongDescription().ToUpper();
				m_GoalFailValue.text = overallFailedGoal.GetProgressString().ToUpper();
			}
			else
			{
				// If no goal is unachieved, placeholder text is shown and the value is left blank.
				m_GoalFailMessage.text = "[ERROR - NO GOAL FAILED?!]";
				m_GoalFailValue.text = string.Empty;
			}
		}

		// Check for weapon recommendation
		GameDataWeaponRequirement weapRec = GameData.GetInstance().GetRecommendationIgnored();
		if (weapRec != null)
		{
			// The material is copied, so swapping mainTexture changes only this widget and not the
			// shared material.
			Material mat = new Material(m_FailureTipImage.material);
			mat.mainTexture = UIScreenManager.GetDialogCharacterTexture("LillyL_Neutral", true);
			m_FailureTipImage.material = mat;
			NGUITools.SetActive(m_FailureTipText.gameObject, false);
			NGUITools.SetActive(m_FailureTipRecommendation.gameObject, true);
			string recommendation = string.Format(Text.Get("STR_FAILED_UPGRADETIP"), GameDataChallenge.GetWeaponClassName(weapRec.GetClass()));
			m_FailureTipRecommendation.text = recommendation;
			m_RecommendedStatLabel.text = weapRec.GetStatName();
			m_RecommendedStatValue.text = weapRec.GetStatValueString();
			m_RecommendedStatSprite.spriteName = weapRec.GetStatIcon();
		}
		else
		{
			//And finally select a random tip for the player or a recommendation!
			NGUITools.SetActive(m_FailureTipText.gameObject, true);
			NGUITools.SetActive(m_FailureTipRecommendation.gameObject, false);
			// If no tip is returned, error text is shown and the tip image keeps its current
			// texture.
			LoadingTip tip = GameData.GetInstance().GetLoadingTips().SelectSuitableTip(null, true);
			if ( tip == null )
			{
				m_FailureTipText.text = "[Error - No Valid Tips!]";
				NGUITools.SetActive( m_FailureTipText.gameObject, true );
			}
			else
			{
				Material mat = new Material(m_FailureTipImage.material);
				mat.mainTexture = UIScreenManager.GetDialogCharacterTexture(tip.GetCharImage(), true);
				m_FailureTipImage.material = mat;
				m_FailureTipText.text = Text.Get(tip.GetTextID());
			}
		}


		// On a normal entry, daily plays and regular challenges log to different analytics calls.
		if (!bWasQuickExit)
		{
			//Register Analytics event
			if(GameData.GetInstance().IsDailyPlay())
			{
				UIScreen_ChallengeResults.LogDailyChallengeOfflineComplete("Failed");
			}
			else
			{
				UIScreen_ChallengeResults.PostEndOfChallengeAnalytics("Failed");
			}
		}
	}

	public override void Exit()
	{
		// This clears the texture on the copied material that Enter set.
		m_FailureTipImage.material.mainTexture = null;
	}

	public override void ButtonPressed ( string strButton )
	{
		// The on-screen Back button and the hardware back button both lead to the same exit path.
		if ( strButton == "Back" || strButton == "HWBack" ) 
		{
			ExitButtonPressed();
		}
		else if ( strButton == "GotoShop" ) 
		{
			m_ScreenManager.ActivateScreen("ShopSelect", EUIScreenActivate.Normal);
		}
		else if(strButton == "EnergyRefill" && InfoBuyButton)
		{
			Energy.DisplayRefillScreen();
		}
	}

	public void WeaponButtonPressed()
	{
		// The flag is set before gameplay exits. lastWeaponID is updated only if a Weapon is found
		// under the [WeaponManager] object, and each early return leaves it unchanged.
		Sky_setting.showWeaponPanel = true;
		FailEvent ( "Exit" );
		m_ScreenManager.ActivateScreen ( null, EUIScreenActivate.ExitUI );
		Gameplay.GetInstance().Exit();
		PTGlobalInfoBar.GetInstance().SetCurrencyDisplayLocked(false);
		PTGlobalInfoBar.GetInstance().SetXPDisplayLocked(false);
		// Get Weapon By tag.
		GameObject go = GameObject.Find("[WeaponManager]");
		if(go == null){
			return;
		}
		// The name of the first Weapon component found under the manager is stored as the weapon
		// ID.
		Component weapon = go.GetComponentInChildren(typeof(Weapon));
		if(weapon == null){
			return;
		}
		go = weapon.gameObject;
		if(go == null){
			return;
		}
		Sky_setting.lastWeaponID = go.name;
	}

	public void RetryButtonPressed()
	{
		// The event is logged before any change, so stamina and gold are recorded as they were at
		// the time of the failure.
		FailEvent ( "Retry" );
		Energy energy = GameData.GetInstance().GetEnergy();
		int iEnergyCost = GameData.GetInstance().GetCurrentChallenge().GetEnergyCost();
		int iGoldCost = GameData.GetInstance().GetCurrentChallenge().GetGoldCost();
		// Energy is checked before gold, and the level restarts only when both are enough. Either
		// shortfall opens a prompt and keeps this screen open.
		if ( energy.GetCurrentEnergy() < iEnergyCost ) energy.PromptForEnergyRefill ();
		else if ( iGoldCost > GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Gold) )
		{
			PTPurchaseHelper.NotEnoughPrompt ( ECurrencyType.Gold, iGoldCost );
		}
		else
		{
			m_ScreenManager.ActivateScreen ( null, EUIScreenActivate.ExitUI );
			Gameplay.GetInstance().RestartLevel();
		}
		// The info bar is unlocked in every branch, including when a prompt is shown.
		PTGlobalInfoBar.GetInstance().SetCurrencyDisplayLocked(false);
		PTGlobalInfoBar.GetInstance().SetXPDisplayLocked(false);
	}

	public void ReviveButtonPressed() 
	{
		// FailEvent runs before the gold is deducted, and LogReviveEvent runs after it. So the two
		// events record the gold balance before and after the revive.
		FailEvent ( "Revive" );
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		int iReviveCost = playerData.GetReviveGoldCost();
		// Gold exactly equal to the cost is enough to revive.
		if ( playerData.GetCurrentCurrency(ECurrencyType.Gold) >= iReviveCost ) 
		{
			playerData.DecrementCurrentCurrency ( ECurrencyType.Gold, iReviveCost );
			m_ScreenManager.ActivateScreen ( null, EUIScreenActivate.ExitUI );
			Gameplay.GetInstance().Revive();
			GameData.GetInstance().GetPlayerData().IncrementReviveCount();
			
			// This is logged after the deduction, so its Gold value is the balance that is left.
			LogReviveEvent( iReviveCost );
			
		}
		else
		{
			PTPurchaseHelper.NotEnoughPrompt ( ECurrencyType.Gold, iReviveCost );
		}
		PTGlobalInfoBar.GetInstance().SetCurrencyDisplayLocked(false);
		PTGlobalInfoBar.GetInstance().SetXPDisplayLocked(false);
	}

	public void LogReviveEvent( int iGoldCost )
	{
		ChallengeResultsData results = ScoreData.GetInstance().GetOverallResults();

		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("LevelID", GameData.GetInstance().GetCurrentChallenge().GetID().ToString() );
		parameters.Add("GoldReviveCost", iGoldCost.ToString());
		parameters.Add("Levelscore", results.m_iTotalScore.ToString());
		parameters.Add("Stage", Gameplay.GetInstance().GetGameMode().GetCurrentStage().ToString() );
		parameters.Add("Gold",GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Gold).ToString());
		parameters.Add("Coins", GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Cash).ToString());
		parameters.Add("Stars", GameData.GetInstance().GetTotalCurrentStars().ToString());
		// The value is "1" if the player has ever been flagged and "0" otherwise.
		parameters.Add("Cheater", PTCheatDetection.HasEverBeenFlaggedACheat() ? "1" : "0");
		
		PTAnalytics.LogEventWithParameters("G_ReviveUsed", parameters);
	}

	public void FailEvent(string actionTaken)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		string strChallengeId = GameData.GetInstance().GetCurrentChallenge().GetID();
		parameters.Add("LevelID", strChallengeId );
		parameters.Add("Stamina",GameData.GetInstance().GetEnergy().GetCurrentEnergy().ToString());
		parameters.Add("ActionTaken",actionTaken);
		parameters.Add("Gold",GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Gold).ToString());
		parameters.Add("Coins",GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Cash).ToString());
		parameters.Add("Stars",GameData.GetInstance().GetTotalCurrentStars().ToString());
		parameters.Add("Stage", Gameplay.GetInstance().GetGameMode().GetCurrentStage().ToString() );
		//Why did you lose:
		parameters.Add("GoldReviveCost", GameData.GetInstance().GetPlayerData().GetReviveGoldCost().ToString());
		// The failure reason is logged with every action, including Retry and Revive.
		parameters.Add("FailReason", Gameplay.GetInstance().GetGameMode().GetStageFailureReason().ToString());
		PTAnalytics.LogEventWithParameters("G_MissionFail", parameters);
	}

	public void ExitButtonPressed()
	{
		// This runs the same exit sequence as WeaponButtonPressed, without the weapon panel flag
		// and the weapon lookup.
		FailEvent ( "Exit" );
		m_ScreenManager.ActivateScreen ( null, EUIScreenActivate.ExitUI );
		Gameplay.GetInstance().Exit();
		PTGlobalInfoBar.GetInstance().SetCurrencyDisplayLocked(false);
		PTGlobalInfoBar.GetInstance().SetXPDisplayLocked(false);
	}

}
