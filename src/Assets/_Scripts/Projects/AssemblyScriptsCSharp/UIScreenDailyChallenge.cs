/// <summary>
/// Runs the daily challenge screen. Enter resets the debug date shift and calls Refresh, which
/// seeds the daily data and reads today's challenge and weapon. Refresh then fills the labels,
/// picks the first leaderboard page and flags the 3D weapon for reloading. Each frame, Process
/// sends the player back to OnlineChallenges once the challenge is no longer active, handles
/// rewards and deferred notifications, loads the weapon model only while the screen is Active and
/// then fades its render quad in, and treats a click that hits no collider as Back. The leaderboard
/// arrows cycle a day offset from -7 to 1 and redraw the panel, and Exit releases the weapon model
/// and hides its render target.
/// </summary>
public class UIScreen_DailyChallenge : UIScreen
{
	//=====================================================
	// Public Data
	//===================================================== 
	public PTLeaderboardView m_LeaderboardView;
	public UILabel m_LeaderboardTitle;
	public UILabel m_LeaderboardPageDots;

	public UnityEngine.GameObject m_BillyBobPanel; //BillyBobPanel
	public UnityEngine.GameObject m_LeaderboardPanel; //LeaderboardPanel
	public UnityEngine.GameObject m_RewardsButton;
	public UnityEngine.GameObject m_DebugInfoPanel;
	public UILabel m_DebugDateLabel;
	public UILabel m_DebugSeedLabel;
	public UILabel m_DebugLocalTimeLabel;
	public UILabel m_DebugSyncedTimeLabel;
	public UILabel m_DebugSyncedUTCLabel;
	public FrontEndWeaponRenderToTexture m_WeaponRTT;
	public UILabel m_ChallengeTitleLabel;
	public UnityEngine.GameObject m_ChallengeClearedTitle;
	public UnityEngine.GameObject m_ChallengeTimerTitle;
	public UILabel m_ChallengeTimerLabel;
	public UnityEngine.GameObject m_PlayButton;
	public UILabel m_PlayButtonLabel;
	public UnityEngine.GameObject m_PlayButtonGlowing;
	public UILabel m_PlayButtonGlowingLabel;
	
	public UITexture m_WeaponRenderQuad;
	public UILabel m_WeaponName;
	public UISegmentedProgressBar m_WeaponPowerBar;
	public UILabel m_PowerMin;
	public UILabel m_PowerMax;
	
	public UnityEngine.GameObject m_InfoIfCompleted;
	public UnityEngine.GameObject m_InfoIfNotCompleted;
	
	public UILabel m_Location;
	public UILabel m_Reward;
	public UILabel m_Streak;
	public UILabel m_StreakBonus;
	
	public UILabel m_Rank;
	public UILabel m_RewardTier;
	public UILabel m_BillyBobText;
	//=====================================================
	// Private Data
	//===================================================== 
	private static UIScreen_DailyChallenge s_Instance = null;
	
	private FrontEndWeaponModel m_WeaponModel;
	private GameDataChallenge m_Challenge;
	private GameDataStoreWeaponItem m_Weapon;
	private UnityEngine.Camera m_2DCam;
	/// <summary>
	/// Set in Init to layers 0–15 minus the scrolling challenge map layer, so clicks on that layer
	/// count as misses in Process.
	/// </summary>
	private int m_iRaycastMask;
	/// <summary>
	/// Day shift passed to SetSeed on every Refresh; Enter resets it to 0 and only the debug
	/// plus/minus buttons change it.
	/// </summary>
	private int m_iDateAdjust;
	private int m_iGoldCost;
	/// <summary>
	/// Set by Refresh and cleared by Process once the screen is Active, so model loading waits
	/// until the screen has finished fading in.
	/// </summary>
	private bool m_bRefreshModel;
	/// <summary>
	/// Ranges 0 to 1 and scales the render quad colour, alpha included; it rises by 2 per second,
	/// so the fade takes half a second.
	/// </summary>
	private float m_f3DModelFade;
	/// <summary>
	/// Leaderboard page, kept between -7 and 1. 1 is today's unplayed challenge, 0 is today's
	/// scores, -1 is yesterday, -7 is the longest streak and the rest are dated pages.
	/// </summary>
	private int m_iLeaderboardDayOffset;
	/// <summary>
	/// Set on Enter and consumed the first Active frame in Process, so popups show once per visit.
	/// </summary>
	private bool m_bDisplayNotificationPopups;
	
	//=====================================================
	// Public Functions
	//===================================================== 
	public void Refresh()
	{
		GameDataDailyChallenge kDaily = GameData.GetInstance().GetDailyData();
		// The seed has to be set before the challenge and weapon are read, because both come from
		// the seeded daily data.
		kDaily.SetSeed(m_iDateAdjust);
		m_Challenge = kDaily.GetCurrentChallenge();
		m_Weapon = kDaily.GetCurrentWeapon();
		
		bool bCleared = kDaily.HasWonToday();
		string strFriendlyDate = kDaily.GetLocalisedDateString();
		
		m_ChallengeTitleLabel.text = string.Format("{0} ({1})",Text.Get("STR_DAILYCHALLENGE"),strFriendlyDate.ToUpper());
		
		if (bCleared)
		{
			NGUITools.SetActive(m_ChallengeTimerTitle,false);
			NGUITools.SetActive(m_ChallengeClearedTitle,true);	
		}
		else
		{
			NGUITools.SetActive(m_ChallengeTimerTitle,true);
			NGUITools.SetActive(m_ChallengeClearedTitle,false);	
		}
		
		m_iGoldCost = m_Challenge.GetGoldCost();
		string strResourceCost = m_Challenge.GetResourceCostString();
		
		// The resource cost, when there is one, is appended after a colon. The glowing button is
		// shown until the challenge is cleared today, and the plain one after that.
		string strPlayButton = kDaily.IsChallengeClearedToday() ? Text.Get("STR_CHALLENGEINFO_PLAYAGAIN") : Text.Get("STR_CHALLENGEINFO_PLAY");
		if (strResourceCost != null)
			strPlayButton = strPlayButton + ": " + strResourceCost;
		
		m_PlayButtonGlowingLabel.text = m_PlayButtonLabel.text = strPlayButton;
		NGUITools.SetActive(m_PlayButtonGlowing,!kDaily.IsChallengeClearedToday());
		NGUITools.SetActive(m_PlayButton,kDaily.IsChallengeClearedToday());
		
		m_WeaponName.text = m_Weapon.GetName().ToUpper();
		
		m_Weapon.CalcUpgradedStats();
		m_PowerMin.text = m_Weapon.GetBaseStat( EWeaponStat.FakePower).ToString();
		m_PowerMax.text = m_Weapon.GetMaxxedStat( EWeaponStat.FakePower).ToString();
		
		int iNumUpgrades = 0, iMaxUpgrades = 0;
		m_Weapon.GetNumUpgrades(ref iNumUpgrades,ref iMaxUpgrades);
		// Clamped to at least 1 so the power bar always has one segment.
		if (iMaxUpgrades <= 0)
			iMaxUpgrades = 1;
		
		m_WeaponPowerBar.numSegments = iMaxUpgrades;
		m_WeaponPowerBar.fillAmount = iMaxUpgrades;

		
		m_Location.text = m_Challenge.GetLevel().GetDisplayName().ToUpper();
		m_Streak.text = Text.Orange() + kDaily.GetStreakString();
		
		NGUITools.SetActive(m_InfoIfCompleted,bCleared);
		NGUITools.SetActive(m_InfoIfNotCompleted,!bCleared);
		
		// An uncleared challenge shows its streak bonus and cash reward. A cleared one shows the
		// player's reward tier and rank instead.
		if (!bCleared)
		{
			m_StreakBonus.text = bCleared ? Text.White() + "-" : kDaily.GetStreakBonusString(false);
			m_Reward.text = bCleared ? Text.White() + "-" : Text.Currency(m_Challenge.GetCompletionReward(), ECurrencyType.Cash);	
		}
		else
		{
			m_RewardTier.text = GameData.GetInstance().GetRewards().GetDailyChallengeTierString();
			m_Rank.text = kDaily.GetRankString();
		}
		
		string strBillyBobMessage = Text.Get("STR_DAILYCHALLENGE_MESSAGE");
		m_BillyBobText.text = string.Format(strBillyBobMessage,m_Challenge.GetLevel().GetDisplayNameForDialogue(),m_Weapon.GetName());
		
		RefreshTimers();
		
		// The model reload waits for Process. The quad is made fully transparent so nothing shows
		// until the fade starts.
		m_bRefreshModel = true;
		m_f3DModelFade = 0.0f;
		
		m_WeaponRenderQuad.color = new UnityEngine.Color(0,0,0,0);
		
		// Opens on today's scores once cleared, otherwise on the challenge page (offset 1), which
		// shows the message panel.
		m_iLeaderboardDayOffset = kDaily.IsChallengeClearedToday() ? 0 : 1;
		RefreshLeaderboard();
	}
	
	private void RefreshLeaderboard()
	{
		GameDataDailyChallenge kDaily = GameData.GetInstance().GetDailyData();
		
		// Offsets the current date by whole days; for example, -3 gives the date three days
		// earlier.
		System.DateTime kDate = kDaily.GetCurrentDate() + new System.TimeSpan(m_iLeaderboardDayOffset,0,0,0);
		
		bool bDate = true;
		bool bStreak = false;
		
		// Offset 1 clears bDate so the message panel replaces the leaderboard.
		if (m_iLeaderboardDayOffset == 1)
		{
			bDate = false;
			m_LeaderboardTitle.text = Text.Get("STR_DAILYCHALLENGE_TODAYSCHALLENGE");
		}
		else if (m_iLeaderboardDayOffset == 0)
		{
			m_LeaderboardTitle.text = Text.Get("STR_DAILYCHALLENGE_TODAYSSCORES");
		}
		else if (m_iLeaderboardDayOffset == -1)
		{
			m_LeaderboardTitle.text = Text.Get("STR_DAILYCHALLENGE_YESTERDAYSSCORES");
		}
		else if (m_iLeaderboardDayOffset == -7)
		{
			m_LeaderboardTitle.text = Text.Get("STR_DAILYCHALLENGE_LONGESTSTREAK");
			bStreak = true;
		}
		else
		{
			// Any other offset from -6 to -2 titles the page with its date, formatted like "MARCH
			// 05, 2024".
			m_LeaderboardTitle.text = string.Format(Text.Get("STR_DAILYCHALLENGE_SCORESFORDATE"), string.Format("{0:MMMM dd, yyyy}",kDate).ToUpper());
		}
		
		// Maps the offset range -7..1 onto dot positions 0..8 out of 9.
		m_LeaderboardPageDots.text = Text.GetPageDots(m_iLeaderboardDayOffset + 7, 9);
		
		// The leaderboard is requested and shown only for a date page while logged in; otherwise
		// the message panel is shown.
		if (bDate && PTBackEnd.IsLoggedIn())
		{
			if (bDate)
			{
				if (!bStreak)
				{
					// The daily board is partitioned by date, and the key is the page's date in
					// leaderboard format.
					m_LeaderboardView.m_strLeaderboardID = "LB_DailyChallenge";
					m_LeaderboardView.m_strPartitionName = "date";
					
					string strDate = kDaily.GetDateInLBFormat(kDate);
					m_LeaderboardView.RequestData(strDate);
				}
				else
				{
					// The streak board has no partition, so it is requested with a null key.
					m_LeaderboardView.m_strLeaderboardID = "LB_DailyStreak";
					m_LeaderboardView.m_strPartitionName = string.Empty;
					m_LeaderboardView.RequestData(null);
				}
			}
			
			
			NGUITools.SetActive(m_BillyBobPanel,false);
			NGUITools.SetActive(m_LeaderboardPanel,true);
		}
		else
		{
			NGUITools.SetActive(m_BillyBobPanel,true);
			NGUITools.SetActive(m_LeaderboardPanel,false);	
		}
		
	}
	
	void Leaderboards_PrevDay()
	{
		m_iLeaderboardDayOffset--;
		// Wraps from the streak page (-7) round to the challenge page (1).
		if (m_iLeaderboardDayOffset < -7)
		{
			m_iLeaderboardDayOffset = 1;
		}
		
		RefreshLeaderboard();
	}
	
	void Leaderboards_NextDay()
	{
		m_iLeaderboardDayOffset++;
		// Wraps from the challenge page (1) round to the streak page (-7).
		if (m_iLeaderboardDayOffset > 1)
		{
			m_iLeaderboardDayOffset = -7;
		}
		RefreshLeaderboard();
	}

	public void Refresh3DModel()
	{
		// Releases the previous model so a repeated Refresh does not leave two weapons on the
		// pivot.
		if (m_WeaponModel != null)
		{
			m_WeaponModel.SetInactive();
			m_WeaponModel = null;
		}
		
		m_WeaponModel = WeaponManager.GetInstance().LoadAndInitFrontEndWeapon(m_Weapon);
		
		if (m_WeaponModel != null)
		{
			m_WeaponModel.SetActive(m_WeaponRTT.GetWeaponPivotNode());
			m_WeaponModel.GetRootNode().transform.localPosition = UnityEngine.Vector3.zero;
			
			GameDataStoreUpgradeItem kBody = m_Weapon.GetUpgrade("Body"); 
			GameDataStoreUpgradeItem kClip = m_Weapon.GetUpgrade("Clip"); 
	    	GameDataStoreUpgradeItem kSights = m_Weapon.GetUpgrade("Sights"); 
			
			// A missing upgrade slot counts as level 0; otherwise the slot's GetNumLevels value is
			// shown on the model.
			int iBodyLevel = kBody != null ? kBody.GetNumLevels() : 0;
			int iClipLevel = kClip != null ? kClip.GetNumLevels() : 0;
			int iSightsLevel = kSights != null ? kSights.GetNumLevels() : 0;
		
			m_WeaponModel.GetGunModel().ApplyUpgradeLevels(iBodyLevel,iClipLevel,iSightsLevel);
			m_WeaponRTT.Align3DWeaponAndCamera(m_WeaponModel);
		}
		
		// The render target is switched on even when loading returned no model.
		m_WeaponRTT.gameObject.SetActive(true);
	}
	
	private void RefreshTimers()
	{
		GameDataDailyChallenge kDaily = GameData.GetInstance().GetDailyData();
		// Skipped while the label is hidden. The format shows the Hours, Minutes and Seconds
		// components; for example, 3h 5m 9s left shows "03:05:09".
		if (m_ChallengeTimerLabel.gameObject.activeInHierarchy)
		{
			System.TimeSpan kTimeRemaining = kDaily.GetTimeRemaining();
			m_ChallengeTimerLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}",kTimeRemaining.Hours, kTimeRemaining.Minutes, kTimeRemaining.Seconds);
		}
	}
	
	private void RefreshDebugPanel()
	{
		// Visibility follows the debug flag, but the labels are filled every frame either way.
		NGUITools.SetActive(m_DebugInfoPanel.gameObject,Globals.DebugInfoEnabled());
		GameDataDailyChallenge kDaily = GameData.GetInstance().GetDailyData();
		m_DebugDateLabel.text = kDaily.GetCurrentDate().ToString("d");
		m_DebugSeedLabel.text = kDaily.GetCurrentSeed().ToString();
		
		m_DebugLocalTimeLabel.text = PTServerTime.GetDeviceDateTime().ToString();
		m_DebugSyncedTimeLabel.text = PTBackEnd.GetTime().GetCurrentSyncedLocalTime().ToString();
		m_DebugSyncedUTCLabel.text = PTBackEnd.GetTime().GetCurrentSyncedUTCTime().ToString();

	}
	
	//*******************************************************************
	// Functions
	//*******************************************************************
	public static UIScreen_DailyChallenge GetInstance()
	{
		return s_Instance;
	}
	
	public override void Init()
	{
		// set the raycast mask
		m_iRaycastMask = 65535 - (1 << UnityEngine.LayerMask.NameToLayer("NGUI - Scrolling Challenge Map"));
		
		s_Instance = this;
	}
	
	public override void Process(  float fTimeStep )
	{
		// Checked before anything else each frame, and the rest of the frame is skipped once the
		// screen switches.
		if (!GameData.GetInstance().GetDailyData().IsChallengeActive())
		{
			m_ScreenManager.ActivateScreen("OnlineChallenges", EUIScreenActivate.Normal);
			return;
		}
		
		if (m_eState == EUIScreenState.Active)
		{
			PTBackEnd.GetRewards().ProcessRewards();
		}
		
		// Do deferred display of notifications if appropriate
		if (m_bDisplayNotificationPopups && m_eState == EUIScreenState.Active)
		{
			PTBackEnd.DisplayNotificationPopups();
			m_bDisplayNotificationPopups = false;
		}
		
		// While a reload is pending but the screen is not yet Active, the fade branch does not run
		// and the quad stays transparent.
		if (m_bRefreshModel )
		{
			if (m_eState == EUIScreenState.Active)
			{
				Refresh3DModel();
				
				m_f3DModelFade = 0.0f;
		
				m_bRefreshModel = false;
			}
		}
		else
		{
			// For example, at 60 fps each frame adds about 0.033, reaching 1 after roughly 30
			// frames.
			m_f3DModelFade = UnityEngine.Mathf.Min(m_f3DModelFade + UnityEngine.Time.deltaTime * 2 ,1);
			UnityEngine.Color c = UnityEngine.Color.white;
			c = c * m_f3DModelFade;
			m_WeaponRenderQuad.color = c;
		}
		
		// A left click whose ray hits nothing on the masked layers within 1000 units leaves the
		// screen with the Back sound and clears the highlighted energy.
		if (m_eState != EUIScreenState.FadingOut)
		{
			if( UnityEngine.Input.GetMouseButtonDown(0) )
			{	
				UnityEngine.Ray ray = m_2DCam.ScreenPointToRay(UnityEngine.Input.mousePosition);
				UnityEngine.RaycastHit hit;
				hit = new UnityEngine.RaycastHit();
				bool bHit = UnityEngine.Physics.Raycast( ray, out hit, 1000, m_iRaycastMask );
				
				if( !bHit)
				{
					SoundManager.Play(SoundManager.ESound.UI_Back);
					m_ScreenManager.ActivateScreen( "OnlineChallenges", EUIScreenActivate.Normal);
					PTGlobalInfoBar.GetInstance().SetHighlightedEnergy(0);
				}
				else
				{
					UnityEngine.Debug.Log("Clicked on '" + hit.collider.gameObject.name + "'");
				}
			}
		}
		
		GameDataOnlineChallengeRewards kRewards = GameData.GetInstance().GetRewards();
		System.Collections.Generic.List<GameDataRewardTier> kDailyRewards = kRewards.GetDailyChallengeRewards();
		bool bShowRewardsButton = kDailyRewards != null && kDailyRewards.Count > 0;
		// The button's active state is only changed when the wanted visibility differs from the
		// current one.
		if (m_RewardsButton.activeSelf != bShowRewardsButton)
		{
			NGUITools.SetActive(m_RewardsButton,bShowRewardsButton);
		}
		
		RefreshTimers();
		RefreshDebugPanel();
	}
	
	public override void Enter()
	{
		if (m_2DCam == null)
		{
			// The 2D camera is found by name on the first Enter and cached for the click raycasts.
			m_2DCam = UnityEngine.GameObject.Find("Global_Camera_2D").GetComponent< UnityEngine.Camera >();
		}		
		
		m_iDateAdjust = 0;
		m_f3DModelFade = 0.0f;		
		
		m_bDisplayNotificationPopups = true;
		
		Refresh();
	}
	
	public override void Exit()
	{
		if (m_WeaponModel != null)
		{
			m_WeaponModel.SetInactive();
			m_WeaponModel = null;
		}
		m_WeaponRTT.gameObject.SetActive(false);
	}
	
	public override void ButtonPressed( string strButton )
	{
		if( strButton == "Back" || strButton == "HWBack")
		{
			m_ScreenManager.ActivateScreen("OnlineChallenges",EUIScreenActivate.Normal);
			PTGlobalInfoBar.GetInstance().SetHighlightedEnergy(0);
		}
		else if (strButton == "GotoShop")
		{
			m_ScreenManager.ActivateScreen("ShopSelect", EUIScreenActivate.DoNotAddToBackStack);
			PTGlobalInfoBar.GetInstance().SetHighlightedEnergy(0);
		}
		else if (strButton == "EnergyRefill")
		{
			Energy.DisplayRefillScreen();
		}
	}
	
	public void RewardsButtonPressed()
	{
		GameDataOnlineChallengeRewards kRewards = GameData.GetInstance().GetRewards();
		System.Collections.Generic.List<GameDataRewardTier> kDailyRewards = kRewards.GetDailyChallengeRewards();
		
		UIScreen_RewardsInfo.GetInstance().ShowRewards("DailyChallenge",kDailyRewards);
	}
	
	public void PlayButtonPressed()
	{
		// Gold is checked first, against the cost cached by the last Refresh. Energy is only
		// checked once gold suffices.
		if( m_iGoldCost > GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Gold))
		{
			PTPurchaseHelper.NotEnoughPrompt(ECurrencyType.Gold, m_iGoldCost);
		}
		else if (m_Challenge != null)
		{
			int iEnergyCost = m_Challenge.GetEnergyCost();
			
			Energy kEnergy = GameData.GetInstance().GetEnergy();
			
			
			
			if (kEnergy.GetCurrentEnergy() >= iEnergyCost)
			{
				// Records this screen as the one to return to, queues the challenge as the next
				// level and leaves the UI.
				Globals.SetFirstFrontEndScreen("DailyChallenge");					
				Globals.SetNextLevel(m_Challenge);
				m_ScreenManager.ActivateScreen( null, EUIScreenActivate.ExitUI);
			}
			else
			{
				kEnergy.PromptForEnergyRefill();
			}
		}
	}
	
	public void DateAdjustMinusPressed()
	{
		// Debug control: moves the seed back one day and rebuilds the screen.
		m_iDateAdjust--;
		Refresh();
	}
	
	public void DateAdjustPlusPressed()
	{
		m_iDateAdjust++;
		Refresh();
	}
	
	public void PostFakeScoreButtonPressed()
	{
		// Unity's int Range excludes the upper bound, so scores fall between 100 and 9999.
		int iScore = UnityEngine.Random.Range(100,10000);
		PTBackEnd.PostDailyChallengeScore(iScore);	
	}
}
