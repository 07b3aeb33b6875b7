using UnityEngine;
using System.Collections.Generic;

public class UIScreen_ChallengeDetails : UIScreen 
{
	public GameObject m_StoryPanel;
	public GameObject m_MainPanel;
	public GameObject m_RequirementPanel;
	
	public GameObject m_WindowNormal;
	public GameObject m_WindowWithLeaderboard;
	
	public UITexture m_ChallengePic;
	
	public PTLeaderboardView m_LBView;
	
	public UITexture m_StoryFace;
	public UILabel	 m_StoryText;
	
	public GameObject m_MidPanel;
	public GameObject m_TopPanel;
	public GameObject m_WeaponsPanel;
	public GameObject m_RecommendedPanel;
	public GameObject m_RequiredPanel;
	public GameObject m_RequiredPerkPanel;
	
	public GameObject m_ButtonBarPlay;
	public GameObject m_ButtonBarUpgrade;
	public GameObject m_ButtonBarBoth;
	public GameObject m_ButtonBarCheat;
	
	public UILabel m_UpgradeButtonText;
	public UILabel m_UpgradeButtonTextSmall;
	
	public UILabel m_NameLabel;
	public UISprite m_ChallengeIconFrame;
	public UISprite m_ChallengeIcon;
	public UILabel m_ReqNameLabel;
	public UISprite m_ReqChallengeIconFrame;
	public UISprite m_ReqChallengeIcon;
	public UILabel m_DetailsLabel;
	public UILabel m_BestScoreLabel;
	public UILabel m_WeaponsLabel;		
	
	public UISprite[] m_Stars;
	public UICurrencyValue m_RewardValue;
	public UILabel m_StaminaRequired;
	
	public UILabel m_RecommendedText;
	public UILabel m_RequiredText;
		
	public UILabel m_RequiredStatLabel;
	public UILabel m_RequiredStatValue;
	public UISprite m_RequiredStatSprite;
		
	public UILabel m_RequiredPerkText;
	public UISprite m_RequiredPerkIcon;

	public GameObject	m_PriorityMissionIcon;
	public UILabel		m_PriorityMissionMultiplier;

	public TweenPosition m_PanelTweener;
	
	public InGameUI m_InGameUI;
	
	private Camera m_2DCam;
	private GameDataChallenge m_Challenge;
	private int m_iRaycastMask;
	private GameDataWeaponRequirement m_WeaponReq;
	private bool m_bHasRequirement;
	
	private static UIScreen_ChallengeDetails s_Instance = null;

    private const string c_IconTypePistol = "Mission_Pistol";
    private const string c_IconTypeShotgun = "Mission_Shotgun";
    private const string c_IconTypeMachineGun = "Mission_MachineGun";
    private const string c_IconTypeRifle = "Mission_Sniper";

    private const string c_IconStory = "Map_Location_Icon_Story_UnLit";
    private const string c_IconChallenge = "Map_Location_Icon_SideMission_UnLit";

    private const float c_fMainWindowXWithStoryPanel = 130.0f;
    private const float c_fMainWindowXWithLeaderboard = -200f;

	public void Setup(GameDataChallenge chal, Vector3 vViewportPos)
	{
		m_Challenge = chal;
		
		UIRoot uiRoot = m_uiRoot.GetComponent<UIRoot>();
		float screenHeight = uiRoot.activeHeight;
		float screenWidth = screenHeight * ((float)Screen.width / (float)Screen.height);

		// Converts a viewport point (0..1, origin bottom-left) to NGUI coordinates centred on the
		// root. Example: activeHeight 640 on a 960x640 screen gives width 960, so viewport (0.75,
		// 0.25) becomes (240, -160).
		float fNGUIX = (vViewportPos.x - 0.5f) * screenWidth;
		float fNGUIY = (vViewportPos.y - 0.5f) * screenHeight;
		Vector3 vFrom = new Vector3(fNGUIX, fNGUIY);
		
		m_PanelTweener.from = vFrom;
		
		// Hidden here so UpdatePriorityMissionIcon sees a state change and writes this challenge's
		// multiplier text when it shows the icon.
		NGUITools.SetActive(m_PriorityMissionIcon, false);
	}
	
	public void Refresh()
	{
		m_ChallengeIconFrame.spriteName = m_Challenge.IsStoryMission() ? c_IconStory : c_IconChallenge;
		// The requirement panel mirrors the main panel's frame and icon, so it must be copied
		// after they are chosen.
		m_ReqChallengeIconFrame.spriteName = m_ChallengeIconFrame.spriteName;
		List<GameDataChallengeWeapon> weaponsList = m_Challenge.GetWeapons();
		// Only the first weapon's class picks the icon. A class not listed below leaves the
		// previous sprite in place. An empty list falls back to the pistol icon.
		if (weaponsList.Count > 0)
		{
			if (weaponsList[0].m_eWeaponClass == EWeaponClass.Pistol)
			{
				m_ChallengeIcon.spriteName = c_IconTypePistol;
			}
			if (weaponsList[0].m_eWeaponClass == EWeaponClass.Shotgun)
			{				
				m_ChallengeIcon.spriteName = c_IconTypeShotgun;
			}
			if (weaponsList[0].m_eWeaponClass == EWeaponClass.MachineGun)
			{				
				m_ChallengeIcon.spriteName = c_IconTypeMachineGun;
			}
			if (weaponsList[0].m_eWeaponClass == EWeaponClass.SniperRifle)
			{				
				m_ChallengeIcon.spriteName = c_IconTypeRifle;
			}
		}
		else
		{
			m_ChallengeIcon.spriteName = c_IconTypePistol;
		}
		m_ReqChallengeIcon.spriteName = m_ChallengeIcon.spriteName;
		
		// Runs before CheckWeaponRequirements, so the requirement and the panels built from it
		// come after the stats refresh.
		GameData.GetInstance().GetPlayerData().RefreshWeaponStats();
		m_WeaponReq = m_Challenge.CheckWeaponRequirements();
		m_bHasRequirement = (m_WeaponReq != null) && m_WeaponReq.IsRequired();
		
		// UpdateContents reads m_WeaponReq, so it must run after the requirement is set above.
		UpdateContents(m_Challenge);
		
		// The story face is only shown beside the main panel, and the main panel is hidden while a
		// requirement blocks play.
		bool bHasStoryFace = (m_Challenge.GetStoryText() != string.Empty) && (! m_bHasRequirement);
		bool bDisplayLeaderboard = m_Challenge.IsCompleted() && PTBackEnd.IsLoggedIn();
			
		// Can't allow the story face and leaderboard to be displayed together right now because they overlap
		if (bDisplayLeaderboard)
		{
			bHasStoryFace = false;
		}
			
		Vector3 vMainWindowTransform = m_MainPanel.transform.localPosition;
		vMainWindowTransform.x = bHasStoryFace ? c_fMainWindowXWithStoryPanel : 0.0f;
		// Prioritise placing window to the left of leaderboard
		vMainWindowTransform.x = bDisplayLeaderboard ? c_fMainWindowXWithLeaderboard : vMainWindowTransform.x;
		m_MainPanel.transform.localPosition = vMainWindowTransform;
		
		NGUITools.SetActive(m_StoryPanel,       bHasStoryFace);		
		NGUITools.SetActive(m_MainPanel,        !m_bHasRequirement);		
		NGUITools.SetActive(m_RequirementPanel,  m_bHasRequirement);
		
		NGUITools.SetActive(m_WindowNormal,           !bDisplayLeaderboard);		
		NGUITools.SetActive(m_WindowWithLeaderboard,   bDisplayLeaderboard);		
		
		if (bDisplayLeaderboard)
		{
			m_LBView.RequestData(m_Challenge.GetID());
		}
		
		if (bHasStoryFace)
		{
			UpdateStoryPanel(m_Challenge);
		}
		
		UpdatePriorityMissionIcon();

		int iEnergy = m_Challenge.GetEnergyCost();
		PTGlobalInfoBar.GetInstance().SetHighlightedEnergy(iEnergy);
	}
	
	public static UIScreen_ChallengeDetails GetInstance()
	{
		return s_Instance;
	}
		
	// Use this for initialization
	public override void Init()
	{
		// Keeps only layers 0 to 15 and clears the scrolling challenge map's layer, so a click on
		// the map behind this window counts as a miss. If that layer name is missing, NameToLayer
		// returns -1, the shift lands on bit 31 (outside 65535), and the mask stays 65535.
		m_iRaycastMask = 65535 & ~(1 << LayerMask.NameToLayer("NGUI - Scrolling Challenge Map"));
		s_Instance = this;
	}
	
	public override void Process(float fTimeStep)
	{
		UpdatePriorityMissionIcon();
		
		if (m_eState != EUIScreenState.FadingOut&& Input.GetMouseButtonDown(0))
		{				
			Ray cRay = m_2DCam.ScreenPointToRay(Input.mousePosition);
			
			RaycastHit cRayCastHit = new RaycastHit();
			// A click that hits nothing in the mask closes the screen, so tapping outside the
			// window returns to the map.
			bool bRayHit = Physics.Raycast(cRay, out cRayCastHit, 1000.0f, m_iRaycastMask);
			if( ! bRayHit)
			{
				SoundManager.Play(SoundManager.ESound.UI_Back);
				m_ScreenManager.ActivateScreen("ChallengeMap", EUIScreenActivate.Normal);
				// Clears the energy highlight that Refresh set, as every exit path does.
				PTGlobalInfoBar.GetInstance().SetHighlightedEnergy(0);
			}
			else
			{
				RaycastHit hit = cRayCastHit;
				Debug.Log("Clicked on '" + hit.collider.gameObject.name + "'");
			}
		}
	}

	public override void Enter() 
	{
		if(m_2DCam == null)
		{
			// Looked up once and cached. Process uses it, so Enter must run first.
			m_2DCam = GameObject.Find("Global_Camera_2D").GetComponent<Camera>();	
		}
		
		Refresh();
	}
	
	public override void Exit() 
	{
		// Drops the textures from the per-screen material copies when leaving the screen.
		m_StoryFace.material.mainTexture = null;
		m_ChallengePic.material.mainTexture = null;
	}
	
	public override void ButtonPressed(string strButton)
	{
		if(strButton == "Back"||strButton == "HWBack")
		{
			m_ScreenManager.ActivateScreen("ChallengeMap", EUIScreenActivate.Normal);
			PTGlobalInfoBar.GetInstance().SetHighlightedEnergy(0);
		}
		else if(strButton == "GotoShop")
		{
			m_ScreenManager.ActivateScreen("ShopSelect", EUIScreenActivate.DoNotAddToBackStack);
			PTGlobalInfoBar.GetInstance().SetHighlightedEnergy(0);
		}
		else if(strButton == "EnergyRefill")
		{
			Energy.DisplayRefillScreen();
		}
	}
	
	public void PlayButtonPressed()
	{
		// Recorded even when energy is too low to start.
		GameData.GetInstance().SetRecommendationIgnored(m_WeaponReq);
		int iEnergy = m_Challenge.GetEnergyCost();
		
		Energy cEnergy = GameData.GetInstance().GetEnergy();
		
		UIScreen_ChallengeMap.isDealShow = true;
		
		// Energy is only compared here, not deducted.
		if (cEnergy.GetCurrentEnergy() >= iEnergy)
		{
			if (m_Challenge.GetID().CompareTo("BarnI") == 0)
			{
				PTAnalytics.UJEvent("J_06_ClickBeginMission", null);
			}
			
			Globals.SetNextLevel(m_Challenge);
			m_ScreenManager.ActivateScreen(null, EUIScreenActivate.ExitUI);
		}
		else
		{			
			cEnergy.PromptForEnergyRefill();
		}
		
		
	}
	
	public void CheatButtonPressed()
	{
		Globals.SetNextLevel(m_Challenge);
		m_Challenge.SkipChallenge();
		UIScreen_ChallengeMap.GetInstance().RefreshChallenge(m_Challenge);
		m_ScreenManager.ActivateScreen("ChallengeMap", EUIScreenActivate.Normal);
		UIScreen_ChallengeMap.GetInstance().BeginUnlockSequence();
		// Needs at least one weapon, because index 0 is read unchecked.
		WeaponDealManager.UpdateDeals(m_Challenge.GetWeapons()[0].m_eWeaponClass);
		PTGlobalInfoBar.GetInstance().SetHighlightedEnergy(0);
	}
	
	public void UpgradeButtonPressed()
	{
		if (m_WeaponReq != null)
		{
			if (Sky_setting.levelName == "BarnII") 
			{
				Sky_setting.FirstUpWeapon = true;
			}
			
			m_WeaponReq.JumpToUpgrade(m_ScreenManager);
			
			PTGlobalInfoBar.GetInstance().SetHighlightedEnergy(0);
		}
	}
	

	
	private void UpdatePriorityMissionIcon()
	{	
		bool bActive = m_Challenge.IsPriorityMission() && GameData.GetInstance().GetCoopData().IsChallengeActive(false);
		
		// This runs every frame from Process, so it writes only when the visibility changes. The
		// multiplier text is set only on the hidden-to-shown change.
		if (m_PriorityMissionIcon.activeSelf != bActive)
		{
			NGUITools.SetActive(m_PriorityMissionIcon, bActive);
			if (bActive)
			{
				m_PriorityMissionMultiplier.text = string.Format("x{0}", m_Challenge.GetPriorityMissionMultiplier());	
			}			
		}		
	}	
	
	private void UpdateStoryPanel(GameDataChallenge chal)
	{
		// Works on a copy so the shared material isn't changed. Each refresh allocates a new
		// Material.
		Material storyMat = new Material(m_StoryFace.material);
		storyMat.mainTexture = UIScreenManager.GetDialogCharacterTexture( chal.GetStoryCharacter(), false );
		m_StoryFace.material = storyMat;
			
		m_StoryText.text = chal.GetStoryText();		
	}
	
	public void UpdateContents(GameDataChallenge chal)
	{
		NGUITools.SetActive(m_ButtonBarCheat,Globals.DebugInfoEnabled());
		
		bool bIsPerk = false;
		
		if (m_WeaponReq == null)
		{
			m_MidPanel.transform.localPosition = Vector3.zero;
			
			NGUITools.SetActive(m_MidPanel,         true);		
			NGUITools.SetActive(m_TopPanel,         true);
			NGUITools.SetActive(m_WeaponsPanel,     true);
			NGUITools.SetActive(m_RecommendedPanel, false);
			NGUITools.SetActive(m_RequiredPanel,    false);
			NGUITools.SetActive(m_RequiredPerkPanel,false);
			
			NGUITools.SetActive(m_ButtonBarPlay,    true);
			NGUITools.SetActive(m_ButtonBarUpgrade, false);
			NGUITools.SetActive(m_ButtonBarBoth,    false);
		}
		else if (m_WeaponReq.IsRequired())
		{
			NGUITools.SetActive(m_MidPanel,         true);		
			NGUITools.SetActive(m_TopPanel,         false);
			NGUITools.SetActive(m_WeaponsPanel,     false);
			NGUITools.SetActive(m_RecommendedPanel, false);
			
			if (m_WeaponReq.IsPerk())
			{
				bIsPerk = true;
				NGUITools.SetActive(m_RequiredPanel,    		false);
				NGUITools.SetActive(m_RequiredPerkPanel,		true);
				
				GameDataStorePerkItem perk = m_WeaponReq.GetStorePerk();
				m_RequiredPerkText.text =  string.Format(Text.Get("STR_REQUIRED_GADGET"), m_WeaponReq.GetReqdPerkLevel(), perk.GetName());
				m_RequiredPerkIcon.spriteName = perk.GetIconName();
			}
			else
			{
				NGUITools.SetActive(m_RequiredPanel,    		true);
				NGUITools.SetActive(m_RequiredPerkPanel,		false);
			
				m_RequiredText.text =  string.Format(Text.Get("STR_REQUIRED_WEAPON"), GameDataChallenge.GetWeaponClassName(m_WeaponReq.GetClass()));
			
				m_RequiredStatLabel.text = m_WeaponReq.GetStatName();
				m_RequiredStatValue.text = m_WeaponReq.GetStatValueString();
				m_RequiredStatSprite.spriteName = m_WeaponReq.GetStatIcon();
			}
			
			// With the unlock cheat, both Play and Upgrade are offered despite the requirement.
			if (! GameData.GetInstance().GetUnlockCheat())
			{
				NGUITools.SetActive(m_ButtonBarPlay,    false);
				NGUITools.SetActive(m_ButtonBarUpgrade, true);
				NGUITools.SetActive(m_ButtonBarBoth,    false);
			}
			else
			{
				NGUITools.SetActive(m_ButtonBarPlay,    false);
				NGUITools.SetActive(m_ButtonBarUpgrade, false);
				NGUITools.SetActive(m_ButtonBarBoth,    true);
			}
						
			// The required layout drops the mid panel by 65. The other two layouts reset it to
			// zero, so every branch must set it.
			m_MidPanel.transform.localPosition = new Vector3(0.0f, -65.0f, 0.0f);
			
		}
		else
		{
			m_MidPanel.transform.localPosition = Vector3.zero;
			
			NGUITools.SetActive(m_MidPanel,         true);		
			NGUITools.SetActive(m_TopPanel,         true);
			NGUITools.SetActive(m_WeaponsPanel,     false);
			NGUITools.SetActive(m_RecommendedPanel, true);
			NGUITools.SetActive(m_RequiredPanel,    false);
			NGUITools.SetActive(m_RequiredPerkPanel,false);
						
			NGUITools.SetActive(m_ButtonBarPlay,    false);
			NGUITools.SetActive(m_ButtonBarUpgrade, false);
			NGUITools.SetActive(m_ButtonBarBoth,    true);
			m_RecommendedText.text = m_WeaponReq.GetRecommendationText();
		}
		
		// Update the upgrade buttons
		if (! bIsPerk)
		{
			m_UpgradeButtonText.text = Text.Get("STR_UPGRADE_WEAPON");
			m_UpgradeButtonTextSmall.text = Text.Get("STR_UPGRADE_WEAPON_SHORT");
		}
		else
		{
			m_UpgradeButtonText.text = Text.Get("STR_UPGRADE_GADGET");
			m_UpgradeButtonTextSmall.text = Text.Get("STR_UPGRADE_GADGET_SHORT");
		}
		
		
		string strCapsTitle =   m_Challenge.GetSceneOrChallengeString((false)) + m_Challenge.GetName().ToUpper();
		m_NameLabel.text = strCapsTitle;
		m_ReqNameLabel.text = strCapsTitle;
		List<GameDataChallengeGoal> lstGoals = m_Challenge.GetGoals();
		string strGoals = string.Empty;
		
		int iIndex = 0;
		foreach (GameDataChallengeGoal goal in lstGoals)
		{
			ChallengeGoal cGoal = ChallengeGoal.Create(null, goal, 1);
			
			string strGoalText = cGoal.GetLongDescription();
			
			// Goals are separated by a blank line, with none before the first or after the last.
			if (iIndex > 0)
			{
				strGoals += "\n\n";
			}
			strGoals += strGoalText;
			++iIndex;
		}
		m_DetailsLabel.text = strGoals;
		
		m_WeaponsLabel.text = m_Challenge.GetWeaponClassesString().ToUpper();
		
		Material newMat = new Material(m_ChallengePic.material);
		newMat.mainTexture = UIScreenManager.GetChallengeInfoImage(chal.GetChallengePic());
		m_ChallengePic.material = newMat;

	
		// m_Stars needs at least 3 entries. Example: best stars 2 fills stars 0 and 1.
		for(int i=0;i<3;++i)
		{
			bool bFilled = m_Challenge.GetBestStars() > i;
			m_Stars[i].spriteName = bFilled ? "Star_Filled" : "Star_Empty";
		}
	
		m_RewardValue.SetValue(ECurrencyType.Cash, m_Challenge.GetAvailableReward());
	
		int iBestScore = m_Challenge.GetBestScore();
		// A best score of zero or less shows "-". Otherwise it gets group separators, for example
		// 12345 gives "12,345" under the current culture.
		if(iBestScore > 0)
		{
			m_BestScoreLabel.text = string.Format("{0:#,0}", iBestScore);
		}
		else
		{
			m_BestScoreLabel.text =  "-";
		}
		m_StaminaRequired.text = string.Format(":NRG:x{0}",
			m_Challenge.GetEnergyCost());
	}

}
