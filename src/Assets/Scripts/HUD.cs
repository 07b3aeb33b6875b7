/*
 * Runs the in-game heads-up display for the gameplay script passed to the constructor, which
 * supplies the player, weapon, game mode and unpausable time step. Reset(true) looks up every NGUI
 * object under the scene's "[HUD]" root and lays out the labels, so it must run before anything
 * else uses the fields, including the object pools seeded in the constructor. Each Update advances
 * one shared fade value and then refreshes score, stage, time, hearts, ammo, reload bar, claw
 * marks, perks, pop-ups, mini dialogs, crosshairs and the scope overlay. Most of these refreshes
 * compare against cached last-shown values, so labels are rewritten only on change. Reload swipes,
 * perk taps and HUD-button hits are detected here in NGUI coordinates. The swipe progress stored
 * by UpdateReloadSwipe also drives the reload slider animation in UpdateAmmoGauge.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HUD
{
	/// <summary>
	/// Source of the player, weapon, game mode and unpausable delta time used throughout.
	/// </summary>
	private Gameplay	m_GamePlay;

	// Overall
	private HUDCrosshairManager		m_CrossHairManager;
	/// <summary>
	/// Target visibility set by Show and Hide; Update moves m_fHUDFade toward it.
	/// </summary>
	private bool					m_bShowHUD;
	/// <summary>
	/// Fade from 0 to 1, changing at one unit per second of unpausable time; OnPausePressed only
	/// counts presses while it is 1.
	/// </summary>
	private float					m_fHUDFade;
	
	/// <summary>
	/// Counts down from c_fLevelIntroDuration in Time.deltaTime seconds; zero or below means no
	/// intro is playing.
	/// </summary>
	private float					m_fLevelIntroTimer;
	private const float 			c_fLevelIntroDuration = 1.75f;
	
	private const float				c_fClawMarksDuration = 2.0f;
	
	/// <summary>
	/// Latched by OnPausePressed and cleared when read by WasPausePressed.
	/// </summary>
	private bool					m_bWasPausePressed;
	
	// Shared panel background references
	private GameObject m_HUD3DRoot;
	private GameObject m_HUD2DRoot;
	private GameObject m_HUDCamera3D;	
	private GameObject m_HUDKillCam;
	
	// Level intro stuff
	private GameObject				m_LevelInfoPanel;
	private UILabel					m_LevelInfoStageNameLabel;
	
	// Score, Health, Level-values
	private int						m_iScore;
	private UILabel					m_ScoreValueLabel = null;
	private UITweener				m_ScoreValueTween = null;
	
	private GameObject				m_StageInfoPanel = null;
	
	private GameObject				m_HeartsPanel = null;
	private GameObject				m_HealthTxtLabel = null;
	private GameObject				m_StageTxtLabel = null;
	
	public const int				c_iMaxHearts = 6;			// max num of hearts we support in the UI (IAP can modify)
	/// <summary>
	/// Set by InitHearts and widened by UpdateHearts whenever hitpoints exceed it.
	/// </summary>
	private int						m_iMaxHearts = -1;			// currently active hearts amount in the UI (IAP modifies)
	/// <summary>
	/// Hitpoints last drawn; -1 forces the next UpdateHearts to rebuild the row.
	/// </summary>
	private int						m_iDisplayedHearts = -1;
	
	private UILabel					m_HealthSymbolLabel = null;
	
	private UILabel					m_StageNumber = null;
	
	private GameObject[]			m_aScoreboxes = new GameObject[2];
	private UITweener[]				m_aScoreboxTweeners = new UITweener[2];
	/// <summary>
	/// Last 1-based stage number written to the label; -1 makes the first update write it.
	/// </summary>
	private int						m_iStage = -1;
	
	private UILabel					m_TimeDigitsLabel = null;
	private TweenScale 				m_TimeDigitsTween = null;
	private TweenColor				m_TimeDigitsTweenColor = null;
	private AudioSource				m_TimeTickSound = null;
	/// <summary>
	/// Whole seconds last drawn; it starts at -1, so the first draw never plays the tick.
	/// </summary>
	private int						m_iTimeInSeconds = -1;
	
	private float					m_fOffsetHealthTextAndSymbol = 5.0f;	// offset so that text and "health symbol" are nicely centred around each other.
	private float					m_fOffsetAmmoTextAndValue    = 3.0f;
	
	// Ammo Gauge
	private GameObject				m_AmmoGauge = null;
	private UITweener				m_AmmoGaugeTween = null;		// tweens m_AmmoGauge
	private UILabel					m_LoadedAmmoLabel = null;
	private UILabel					m_TotalAmmoLabel = null;
	private GameObject				m_InfiniteAmmoLabel = null;
	private UIProgressBar			m_AmmoProgressBar = null;
	
	private GameObject				m_ReloadMessage = null;			// reload message
	private GameObject				m_ReloadSlider = null;			// reload slider (moves on reload, sits still if empty!)
	private GameObject				m_BulletBar = null;				// bullet bar (moves on reload, moves forth on ammo update);
	private UISprite				m_ReloadSliderSpring = null;	// spring on reload slider
	private int						m_iLoadedAmmo = -1;
	private int						m_iTotalAmmo = -1;
	/// <summary>
	/// Total ammo currently shown, which counts up toward m_iTotalAmmo on gains; Reset sets it to
	/// int.MaxValue so the first update snaps instead of counting.
	/// </summary>
	private int						m_iDisplayedTotalAmmo;
	/// <summary>
	/// Runs from 1 down to 0 during a count-up, at a speed scaled by m_fAmmoCounterRate.
	/// </summary>
	private float					m_fAmmoCountTimer = 0.0f;
	private float					m_fAmmoCounterRate = 1.0f;
	private int						m_iAmmoCountStart = 0;
	/// <summary>
	/// Weapon reload state as of the previous UpdateAmmoGauge call.
	/// </summary>
	private bool					m_bReloading = false;
	
	// Reload Bar
	private GameObject				m_ReloadBarRoot = null;			// HUD Panel for reload bar
	private UILabel					m_ReloadBarText = null;			// label for reload hint text
	private UITweener[]				m_ReloadBarTweeners = null;		// tweens on reload bar
	private UISprite				m_ReloadBarFill = null;			// fill sprite of reload bar
	/// <summary>
	/// True from the frame the reload bar opens until its closing tweens are started.
	/// </summary>
	private bool					m_bReloadBarActive = false;

	// Perks panel
	private GameObject				m_PerksPanel = null;		// Perk HUD Panel
	private UITweener				m_PerksPanelTween = null;	// Perk Tweener
	private GameObject				m_PerkTemplate = null;		// The perk object, which we duplicate each time we need a perk
	private List<HUDPerk>			m_Perks = new List<HUDPerk>();		// All the perks we display.
	/// <summary>
	/// Last perk hit by CheckForPerkPress; nothing here clears it afterwards.
	/// </summary>
	private HUDPerk					m_PerkPressed = null;
	
	// Reload via swipe
	private int						m_iReloadTouchId = -1;
	/// <summary>
	/// Static so rest positions outlive a HUD instance: the very first Reset(true) captures them,
	/// and later Reset(true) calls and CleanUp restore them.
	/// </summary>
	private static Vector3			s_vReloadSliderInitialPos = Vector3.zero;
	private static Vector3			s_vBulletBarInitialPos = Vector3.zero;
	/// <summary>
	/// NGUI-space limits: a swipe may start only at x under 200 and y under 100, ends when it goes
	/// above y 150, and needs 100 units of rightward travel for a full reload.
	/// </summary>
	private const float				s_fReloadSwipe_MaxStartX = 200.0f;
	private const float				s_fReloadSwipe_MaxStartY = 100.0f;
	private const float				s_fReloadSwipe_MaxSwipeY = 150.0f;
	private const float				s_fReloadSwipe_Distance = 100.0f;
	private Vector3					m_vReloadTouchStartNGUIPos;
	private bool					m_bReloadSwiping = false;
	/// <summary>
	/// Swipe progress from 0 to 1; it decays while no finger is swiping and drives the first part
	/// of the slider animation.
	/// </summary>
	private float					m_fReloadSwipeDist = 0.0f;
	/// <summary>
	/// Progress already present when the current swipe began, added on top of the new travel.
	/// </summary>
	private float					m_fInitialReloadSwipeDist = 0.0f;

	// Pause
	private UIButton				m_PauseButton = null;
	
	// Score floaters, health bars and target indicators
	private GameObject 				m_ScoreFloater = null;
	private GameObject 				m_ScoreFloater_Coin = null;
	private GameObject 				m_ScoreFloater_BadHit = null;
	private GameObject 				m_ScoreFloater_Miss = null;
	private GameObject 				m_ScoreFloater_HPDebug = null;
	private GameObject				m_ScoreFloatersTarget = null;
	
	private GameObject				m_HealthBar = null;
	private GameObject				m_HealthBarsTarget = null;
	
	private GameObject				m_TargetIndicator = null;
	private GameObject				m_TargetIndicatorsTarget = null;
	
	// Blood splats and clawmarks
	private List<HUDBloodSplat>		m_BloodSplats = new List<HUDBloodSplat>();
	
	private GameObject				m_ClawMarksRoot = null;
	private UISprite				m_ClawMarksSprite = null;
	private float					m_fClawMarksTimer = 0.0f;
	
	// 3D shield HUD element
	private GameObject				m_ShieldImpactMesh = null;
	private GameObject				m_ShieldShellMesh = null;
	private GameObject				m_ShieldTargetParent = null;
	private GameObject				m_ShieldImpactParticles = null;
	
	// Scope overlay
	private GameObject				m_ScopeOverlay = null;
	private GameObject				m_ScopeOverlayOuter = null;
	private GameObject[]			m_ScopeOverlayCrosshairs = new GameObject[4];
	/// <summary>
	/// Outer scope scale captured at setup; every zoom scale is a multiple of it.
	/// </summary>
	private Vector3					m_vScopeOverlayScale;
	/// <summary>
	/// Scope visibility from 0 to 1, lowered each frame by m_fScopeFadeOutRate; the overlay is
	/// shown while it is above 0.
	/// </summary>
	private float					m_fScopeFade = 0.0f;
	private float					m_fScopeFadeOutRate = 0.0f;
	/// <summary>
	/// Blend from 0 to 1 that pulls the four crosshairs toward the centre while aiming.
	/// </summary>
	private float					m_fScopeAimAnim = 0.0f;
	private bool					m_bScopeAiming = true;
	private bool					m_bMovingScope = false;
	
	// Scoreboxes are locked when we're transitioning, so that we can't shoot them
	private bool					m_bScoreboxesLocked = false;
	
	// Mini dialogs of crazy dang proportions
	private HUDMiniDialogs 			m_MiniDialogs;
	
	// Pop-up messages
	private HUDPopUpMessages		m_PopUpMessages;
	
	// Layer mask for hitting NGUI
	private static int				s_iHUD3DLayerMask = (1 << LayerMask.NameToLayer("NGUI - HUD 3D"));
	
	/// <summary>
	/// Static and true until the first Reset(true) finishes; it decides whether slider positions
	/// are captured or restored.
	/// </summary>
	private static bool				s_bVeryFirstTime = true;
	
	/// <summary>
	/// Reset(true) runs first because it fills the template fields handed to PTPoolManager.InitPool
	/// below; each second argument is the pool size passed for that template.
	/// </summary>
	public HUD(Gameplay gameplayScript)
	{
		Debug.Log("HUD object created! " + System.DateTime.Now.ToString());
		m_GamePlay = gameplayScript;
		
		Reset(true);
		m_CrossHairManager = new HUDCrosshairManager();
		
		// Mini dialogs
		m_MiniDialogs = new HUDMiniDialogs(this);
		
		// Pop-up messages
		m_PopUpMessages = new HUDPopUpMessages(this);
		
		// Inits object pools
		PTPoolManager.InitPool(m_ScoreFloater, 5);
		PTPoolManager.InitPool(m_ScoreFloater_Coin, 5);
		PTPoolManager.InitPool(m_ScoreFloater_BadHit, 2);
		PTPoolManager.InitPool(m_ScoreFloater_Miss, 2);
		PTPoolManager.InitPool(m_ScoreFloater_HPDebug, 5);
		PTPoolManager.InitPool(m_HealthBar, 6);
		PTPoolManager.InitPool(m_ShieldImpactMesh, 5);
		PTPoolManager.InitPool(m_ShieldImpactParticles, 5);
	}
	
	/// <summary>
	/// With bFirstTime, looks up and lays out every HUD object. Every call then hides the
	/// scoreboxes, ammo gauge, perks, claw marks, scope and reload bar, rebuilds hearts and perks,
	/// and clears the cached values that force labels to redraw.
	/// </summary>
	public void			Reset(bool bFirstTime = false)
	{
		if(bFirstTime)
		{
		
			// Each lookup below passes true to SceneUtil.FindChildGameObject, and the results are
			// dereferenced straight away, so every named object must exist under the HUD root
			// before the first Reset.
			GameObject hudRoot = GameObject.Find("[HUD]");
		
			m_HUD3DRoot = SceneUtil.FindChildGameObject(hudRoot, "HUD_3DRoot", true);
			m_HUD3DRoot.SetActive(true);
		
			m_HUD2DRoot = SceneUtil.FindChildGameObject(hudRoot, "HUD_2DRoot", true);
			m_HUD2DRoot.SetActive(true);
			
			m_HUDKillCam = SceneUtil.FindChildGameObject(hudRoot, "HUD_KillCam", true);
			// The kill-cam root starts hidden; SetKillCamMode swaps it with the two HUD roots.
			m_HUDKillCam.SetActive(false);
		
			GameObject hudCamera2D = SceneUtil.FindChildGameObject(hudRoot, "HUDCamera2D", true);
			hudCamera2D.SetActive(true);
		
			m_HUDCamera3D = SceneUtil.FindChildGameObject(hudRoot, "HUDCamera3D", true);
			m_HUDCamera3D.SetActive(true);

			// Level Intro HUD elements
			m_LevelInfoPanel = SceneUtil.FindChildGameObject(m_HUD3DRoot, "HUD_Panel_LevelInfo", true);
			m_LevelInfoPanel.SetActive(false);
			
			GameObject stageNameLabel = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Label_StageName", true);
			m_LevelInfoStageNameLabel = stageNameLabel.GetComponent<UILabel>();
			
			m_aScoreboxes[0] = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Scorebox_Panel_TopLeft", true);
			m_aScoreboxes[1] = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Scorebox_Panel_TopRight", true);
			
			// Score HUD elements
			GameObject scoreLabel = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Label_Score", true);
			scoreLabel.GetComponent<UILabel>().text = Text.Get ("STR_HUD_SCORE");
			
			// closure prior to score value offset calc
			Vector3 vScoreLabelSize = scoreLabel.GetComponent<UILabel>().CalculateBounds(scoreLabel.transform.parent).size;			
			
			// Health Panel or Stage Panel
			m_HeartsPanel = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Hearts_Panel", true);
			m_StageInfoPanel = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Stage_Info_Panel", true);			
			
			Vector3 vHealthTextLabelSize = new Vector3(0.0f, 0.0f, 0.0f);
			Vector3 vStageTextLabelSize = new Vector3(0.0f, 0.0f, 0.0f);			
			// Only the caption of the panel in use is measured, so the other size stays zero and
			// cannot widen the shared offset.
			if(GameData.GetInstance().GetCurrentChallenge().GetUsePlayerHitpoints())
			{
				Debug.Log("Hearts Panel is active");
				m_HealthTxtLabel = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Label_Health", true);
				m_HealthTxtLabel.GetComponent<UILabel>().text = Text.Get ("STR_HUD_HEALTH");
				vHealthTextLabelSize = m_HealthTxtLabel.GetComponent<UILabel>().CalculateBounds(m_HealthTxtLabel.transform.parent).size;
			}
			else
			{
				Debug.Log("Stage Panel is active");
				m_StageTxtLabel = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Stage_Info", true);
				m_StageTxtLabel.GetComponent<UILabel>().text = Text.Get ("STR_HUD_STAGE");
				vStageTextLabelSize = m_StageTxtLabel.GetComponent<UILabel>().CalculateBounds(m_StageTxtLabel.transform.parent).size;					
			}
			
			// Value labels share one column: each is placed right of its caption by the widest
			// caption width plus m_fOffsetHealthTextAndSymbol. For example, caption widths of 60
			// and 80 put both the score and the health values 85 units to the right.
			float fOffsetWidth = Math.Max(vScoreLabelSize.x, Math.Max(vHealthTextLabelSize.x, vStageTextLabelSize.x));

			GameObject scoreValueLabel = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Label_ScoreValue", true);
			m_ScoreValueLabel = scoreValueLabel.GetComponent<UILabel>();
			m_ScoreValueTween = scoreValueLabel.GetComponent<UITweener>();
			
			GameObject healthSymbol = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Label_Health_Symbol", true);
			m_HealthSymbolLabel = healthSymbol.GetComponent<UILabel>();
			
			GameObject stageNumber = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Label_StageNumber", true);
			m_StageNumber = stageNumber.GetComponent<UILabel>();
			
			scoreValueLabel.transform.localPosition = scoreLabel.transform.localPosition + new Vector3((fOffsetWidth + m_fOffsetHealthTextAndSymbol), 0.0f, 0.0f);
			if(GameData.GetInstance().GetCurrentChallenge().GetUsePlayerHitpoints())
			{
				healthSymbol.transform.localPosition = m_HealthTxtLabel.transform.localPosition + new Vector3((fOffsetWidth + m_fOffsetHealthTextAndSymbol), 0.0f, 0.0f);
			}
			else
			{
				stageNumber.transform.localPosition = m_StageTxtLabel.transform.localPosition + new Vector3((fOffsetWidth + m_fOffsetHealthTextAndSymbol), 0.0f, 0.0f);
			}
			
			// Time Left HUD elements
			GameObject timeDigits = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Label_TimeDigits", true);
			m_TimeDigitsLabel = timeDigits.GetComponent<UILabel>();
			m_TimeDigitsTween = timeDigits.GetComponent<TweenScale>();
			m_TimeDigitsTweenColor = timeDigits.GetComponent<TweenColor>();
			
			// The tick sound is the AudioSource on the top-right scorebox panel.
			m_TimeTickSound = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Scorebox_Panel_TopRight", true).GetComponent<AudioSource>();
			
			// Ammo gauge HUD elements
			m_AmmoGauge = SceneUtil.FindChildGameObject(m_HUD3DRoot, "AmmoGauge_Panel_BotLeft", true);
			m_AmmoGaugeTween = m_AmmoGauge.GetComponent<UITweener>();
			m_LoadedAmmoLabel = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Label_Ammo_Loaded", true).GetComponent<UILabel>();
			m_TotalAmmoLabel = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Label_Ammo_Total", true).GetComponent<UILabel>();
			m_InfiniteAmmoLabel = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Label_Ammo_Infinite", true);
			m_AmmoProgressBar = SceneUtil.FindChildGameObject(m_HUD3DRoot, "BulletBar", true).GetComponent<UIProgressBar>();				
			m_ReloadMessage = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Label_Ammo_Reload", true);
			
			GameObject ammoLabel = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Label_Ammo", true);			
			ammoLabel.GetComponent<UILabel>().text = Text.Get("STR_HUD_AMMO");
			Vector3 ammoLabelSize = ammoLabel.GetComponent<UILabel>().CalculateBounds(ammoLabel.transform.parent).size;
			
			// The infinite and the numeric total-ammo labels share one spot after the caption,
			// because UpdateAmmoGauge shows only one of them at a time.
			m_InfiniteAmmoLabel.transform.localPosition = ammoLabel.transform.localPosition + 
				new Vector3(ammoLabelSize.x + m_fOffsetAmmoTextAndValue, 0.0f, 0.0f);
			m_TotalAmmoLabel.transform.localPosition = ammoLabel.transform.localPosition + 
				new Vector3(ammoLabelSize.x + m_fOffsetAmmoTextAndValue, 0.0f, 0.0f);
			
			m_BulletBar = SceneUtil.FindChildGameObject(m_HUD3DRoot, "BulletBar", true);
			
			// Only the first HUD instance records the bullet bar's rest position; later instances
			// restore it, since the reload animation moves the bar away from rest.
			if(s_bVeryFirstTime)
			{
				s_vBulletBarInitialPos = m_BulletBar.transform.localPosition;
			}
			else
			{
				m_BulletBar.transform.localPosition = s_vBulletBarInitialPos;
			}
			
			m_ReloadSlider = SceneUtil.FindChildGameObject(m_HUD3DRoot, "ReloadSlider", true);
			
			if(s_bVeryFirstTime)
			{
				s_vReloadSliderInitialPos = m_ReloadSlider.transform.localPosition;
			}
			else
			{
				m_ReloadSlider.transform.localPosition = s_vReloadSliderInitialPos;
			}
			
            m_ReloadSliderSpring = SceneUtil.FindChildGameObject(m_HUD3DRoot, "ReloadSliderSpring", true).GetComponent<UISprite>();
            
			// Reload Bar HUD elements
			m_ReloadBarRoot = SceneUtil.FindChildGameObject(m_HUD3DRoot, "HUD_Panel_Reloading", true);
			m_ReloadBarText = SceneUtil.FindChildGameObject(m_ReloadBarRoot, "ReloadingText", true).GetComponent<UILabel>();
			// Every UITweener on the reload bar root is played together when the bar opens and
			// when it closes.
			m_ReloadBarTweeners = m_ReloadBarRoot.GetComponents<UITweener>();
			m_ReloadBarFill = SceneUtil.FindChildGameObject(m_ReloadBarRoot, "ReloadProgressFill", true).GetComponent<UISprite>();
			
			// Perk Panel HUD elements
			m_PerksPanel = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Perks_Panel_BotRight", true);
			m_PerksPanelTween = m_PerksPanel.GetComponent<UITweener>();
			m_PerkTemplate = SceneUtil.FindChildGameObject(m_HUD3DRoot, "PerkTemplate", true);
			
			// Pause button
			m_PauseButton = SceneUtil.FindChildGameObject(m_HUD3DRoot, "HUD_PauseButton", true).GetComponent<UIButton>();

			// Score floaters
			m_ScoreFloatersTarget = SceneUtil.FindChildGameObject(m_HUD2DRoot, "HUD_ScoreFloaters", true);
			m_ScoreFloater = SceneUtil.FindChildGameObject(m_HUD2DRoot, "HUD_ScoreFloater", true);
			m_ScoreFloater_Coin = SceneUtil.FindChildGameObject(m_HUD2DRoot, "HUD_ScoreFloater_Coin", true);
			m_ScoreFloater_BadHit = SceneUtil.FindChildGameObject(m_HUD2DRoot, "HUD_ScoreFloater_BadHit", true);
			m_ScoreFloater_Miss = SceneUtil.FindChildGameObject(m_HUD2DRoot, "HUD_ScoreFloater_Miss", true);
			m_ScoreFloater_HPDebug = SceneUtil.FindChildGameObject(m_HUD2DRoot, "HUD_ScoreFloater_HPDebug", true);
			
			// Health bar
			m_HealthBar = SceneUtil.FindChildGameObject(m_HUD2DRoot, "HUD_HealthBar", true);
			m_HealthBarsTarget = SceneUtil.FindChildGameObject(m_HUD2DRoot, "HUD_HealthBars", true);
			// The health bar and target indicator are templates cloned through the pool, so the
			// originals stay inactive.
			m_HealthBar.SetActive(false);

			// Target indicator
			m_TargetIndicator = SceneUtil.FindChildGameObject(m_HUD2DRoot, "HUD_TargetIndicator", true);
			m_TargetIndicatorsTarget = SceneUtil.FindChildGameObject(m_HUD2DRoot, "HUD_TargetIndicators", true);
			m_TargetIndicator.SetActive(false);
			
			// Claw marks
			m_ClawMarksRoot = SceneUtil.FindChildGameObject(m_HUD2DRoot, "HUD_ClawmarksAnim", true);
			m_ClawMarksSprite = SceneUtil.FindChildGameObject(m_HUD2DRoot, "HUD_Clawmarks", true).GetComponent<UISprite>();
			
			// Blood splats
			GameObject bloodRoot = SceneUtil.FindChildGameObject(m_HUD2DRoot, "HUD_BloodSplats", true);
			// Three splat objects are looked up here, and TriggerBloodSplats fires all of them.
			m_BloodSplats.Add(SceneUtil.FindChildGameObject(bloodRoot, "HUD_BloodSplat1", true).GetComponent<HUDBloodSplat>());
			m_BloodSplats.Add(SceneUtil.FindChildGameObject(bloodRoot, "HUD_BloodSplat2", true).GetComponent<HUDBloodSplat>());
			m_BloodSplats.Add(SceneUtil.FindChildGameObject(bloodRoot, "HUD_BloodSplat3", true).GetComponent<HUDBloodSplat>());
			
			// Scope overlay
			m_ScopeOverlay = SceneUtil.FindChildGameObject(m_HUD2DRoot, "HUD_SniperScope", true);
			m_ScopeOverlayOuter = SceneUtil.FindChildGameObject(m_HUD2DRoot, "SniperScope_Outer", true);
			m_ScopeOverlayCrosshairs[0] = SceneUtil.FindChildGameObject(m_HUD2DRoot, "SniperScope_Crosshair_Top", true);
			m_ScopeOverlayCrosshairs[1] = SceneUtil.FindChildGameObject(m_HUD2DRoot, "SniperScope_Crosshair_Right", true);
			m_ScopeOverlayCrosshairs[2] = SceneUtil.FindChildGameObject(m_HUD2DRoot, "SniperScope_Crosshair_Bottom", true);
			m_ScopeOverlayCrosshairs[3] = SceneUtil.FindChildGameObject(m_HUD2DRoot, "SniperScope_Crosshair_Left", true);
			m_vScopeOverlayScale = m_ScopeOverlayOuter.transform.localScale;
			
			// Shield impact
			m_ShieldImpactMesh = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Shield_Impact", true);
			m_ShieldShellMesh = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Shield_Shell", true);
			m_ShieldTargetParent = SceneUtil.FindChildGameObject(m_HUD3DRoot, "HUD_Shield", true);
			m_ShieldImpactParticles = SceneUtil.FindChildGameObject(m_HUD3DRoot, "Shield_Particles", true);
			m_ShieldShellMesh.SetActive(false);

			s_bVeryFirstTime = false;
		}
		
		// Each reset starts with the HUD fully hidden; Show fades it back in.
		m_fHUDFade = 0.0f;
		m_bShowHUD = false;
		m_bWasPausePressed = false;
		
		m_fLevelIntroTimer  = 0.0f;
		
		m_bReloadSwiping = false;
		m_fReloadSwipeDist = 0.0f;
		
		// For the two scoreboxes, top-left and top-right, the tweeners are fetched and played in
		// reverse so they start from their hidden state.
		for (int i = 0; i < 2; ++ i)
		{
			m_aScoreboxes[i].SetActive(false);
			m_aScoreboxTweeners[i] = m_aScoreboxes[i].GetComponent<UITweener>();
			m_aScoreboxTweeners[i].Play(false);
		}
		
		m_PauseButton.enabled = false;
		
		m_AmmoGauge.SetActive(false);
		m_AmmoGaugeTween.Play(false);
		m_fAmmoCountTimer = 0.0f;
		m_iAmmoCountStart = 0;
		m_iDisplayedTotalAmmo = int.MaxValue;
		
		m_PerkTemplate.SetActive(false);
		m_PerksPanel.SetActive(false);
		m_PerksPanelTween.Play(false);
		
		m_ClawMarksRoot.SetActive(false);
		m_ScopeOverlay.SetActive(false);
		
		m_ReloadBarRoot.SetActive(false);
		
		// Both rebuild from current player and perk data; InitPerks destroys earlier perk buttons
		// first.
		InitHearts();
		InitPerks();

		// A value of -1 forces UpdateScoreboxes to rewrite the score label on its next run.
		m_iScore = -1;
	}
	
	// called by gameplay on each stage start. HUD element visibility may need to be adjusted
	public void	OnStageStart()
	{
		// Exactly one of the two panels is active, and UpdateHearts only does work while the
		// hearts panel is active in the hierarchy.
		GameDataChallenge gcd = GameData.GetInstance().GetCurrentChallenge();
		
		// Health Panel (Hearts) or Stage Panel
		m_HeartsPanel.SetActive(gcd.GetUsePlayerHitpoints());
		m_StageInfoPanel.SetActive(!gcd.GetUsePlayerHitpoints());		
	}
	
	/// <summary>
	/// Removes spawned HUD clones and returns moving parts to rest; it also clears crosshairs, mini
	/// dialogs and perk buttons.
	/// </summary>
	public void CleanUp()
	{
		m_CrossHairManager.CleanUp();
		
		// Every score floater under the floater parent is destroyed.
		HUDScoreFloater[] scoreFloaters = m_ScoreFloatersTarget.GetComponentsInChildren<HUDScoreFloater>();
		for (int i = 0; i < scoreFloaters.Length; ++ i)
		{
			UnityEngine.Object.Destroy(scoreFloaters[i].gameObject);
		}
		
		HUDHealthBar[] healthBars = m_HealthBarsTarget.GetComponentsInChildren<HUDHealthBar>();
		for (int i = 0; i < healthBars.Length; ++ i)
		{
			// The template object is skipped so it survives for later SpawnHealthBar clones;
			// target indicators below follow the same rule.
			if (healthBars[i].gameObject != m_HealthBar.gameObject)
			{
				UnityEngine.Object.Destroy(healthBars[i].gameObject);
			}
		}
		
		HUDTargetIndicator[] targetIndicators = m_TargetIndicatorsTarget.GetComponentsInChildren<HUDTargetIndicator>();
		for (int i = 0; i < targetIndicators.Length; ++ i)
		{
			if (targetIndicators[i].gameObject != m_TargetIndicator.gameObject)
			{
				UnityEngine.Object.Destroy(targetIndicators[i].gameObject);
			}
		}
		
		// Puts the scope's outer ring back to its captured scale.
		if(m_ScopeOverlayOuter != null)
		{
			m_ScopeOverlayOuter.transform.localScale = m_vScopeOverlayScale;
		}
		
		for(int i = 0; i < m_BloodSplats.Count; i ++)
		{
			m_BloodSplats[i].gameObject.SetActive(false);
		}
		
		// Uses the statics recorded by the first Reset(true).
		m_ReloadSlider.transform.localPosition = s_vReloadSliderInitialPos;
		m_BulletBar.transform.localPosition = s_vBulletBarInitialPos;
	
		NGUITools.SetActive(m_ReloadBarRoot, false);
		m_bReloadBarActive = false;
		
		m_MiniDialogs.CleanUp();
		
		CleanUpPerks();
	}
	
	/// <summary>
	/// Marks the HUD as shown, and bInstant jumps the fade straight to 1. The scoreboxes, ammo
	/// gauge and perks animate in only on a change from hidden to shown.
	/// </summary>
	public void		Show(bool bInstant = false)
	{
		if(bInstant)
		{
			m_fHUDFade = 1.0f;
		}
		
		if(!m_bShowHUD) 
		{
			ShowScoreboxes(true, bInstant);
			m_TimeDigitsTweenColor.Skip();
			m_TimeDigitsTween.Skip();
		}
		m_bShowHUD = true;
	}
	
	/// <summary>
	/// Mirror of Show. A non-instant hide only plays the tweens backward; Update deactivates the
	/// objects once the fade reaches 0.
	/// </summary>
	public void		Hide(bool bInstant = false)
	{
		if(bInstant)
		{
			m_fHUDFade = 0.0f;
		}
		
		if(m_bShowHUD)
		{
			ShowScoreboxes(false, bInstant);
		}
		m_bShowHUD = false;
	}
	
	
	/// <summary>
	/// Sets the intro timer and stage caption, which UpdateLevelIntro then animates. The stage
	/// shown is ScoreData's current stage plus one, so stage index 0 reads as stage 1.
	/// </summary>
	public void		StartLevelIntro()
	{		
		Debug.Log("HUD StartLevelIntro!");
		
		m_fLevelIntroTimer = c_fLevelIntroDuration;
		
		int iStage = ScoreData.GetInstance().GetCurrentStage() + 1;
		
		m_LevelInfoStageNameLabel.text = Text.Get("STR_HUD_STAGE_SIMPLE") + " " + iStage;
	}
	
	public float	GetLevelIntroTimer()	{ 	return m_fLevelIntroTimer;	}
	
	
	/// <summary>
	/// Read-and-clear: returns true once for each press recorded by OnPausePressed.
	/// </summary>
	public bool WasPausePressed()
	{
		bool bPressed = m_bWasPausePressed;
		m_bWasPausePressed = false;
		return bPressed;
	}
	
	public bool		IsLevelIntroDone()
	{
		return m_fLevelIntroTimer <= 0.0f;
	}
	
	/// <summary>
	/// Advances the HUD by one frame. Fade, ammo gauge, perk timers and scope use the gameplay's
	/// unpausable delta time, and pop-ups and mini dialogs use Time.deltaTime; the intro and claw
	/// marks read Time.deltaTime themselves.
	/// </summary>
	public void		Update()
	{
		float fTimeStep = m_GamePlay.GetUnpausableDeltaTime();
		float fUnityTimeStep = Time.deltaTime;
		
		// A rate of 1 means a full fade in or out takes one second of unpausable time.
		float fFadeRate = 1.0f;
	
		if(m_bShowHUD)
		{
			m_fHUDFade = MathUtil.Min(m_fHUDFade + fTimeStep * fFadeRate, 1.0f);
		}
		else
		{
			m_fHUDFade = MathUtil.Max(m_fHUDFade - fTimeStep * fFadeRate, 0.0f);
			// While the HUD is hidden and fully faded, the scoreboxes are force-deactivated every
			// frame, which completes a non-instant Hide.
			if(m_fHUDFade <= 0.0f)
			{
				ShowScoreboxes(false, true);
			}
		}
		
		UpdateLevelIntro();
		UpdateScoreboxes();
		UpdateHearts();
		UpdateAmmoGauge(fTimeStep);
		UpdateReloadBar();
		UpdateClawMarks();
		UpdatePerkTimers();
		
		m_PopUpMessages.Update(fUnityTimeStep);
		m_MiniDialogs.Update(fUnityTimeStep);			// uses Unity's time (and not pausable time)
		m_CrossHairManager.Update();
		
		UpdateScopeOverlay(fTimeStep);
	}
	
	
	/// <summary>
	/// Showing activates the objects and plays their tweens forward. Hiding always plays the tweens
	/// backward but deactivates the objects only when bInstant, so a gradual hide stays visible
	/// while it animates out.
	/// </summary>
	protected void	ShowScoreboxes(bool bShow, bool bInstant)
	{
		for(int i = 0; i < 2; i ++)
		{
			if(bShow || bInstant)
			{
				m_aScoreboxes[i].SetActive(bShow);
			}
			
			m_aScoreboxTweeners[i].Play(bShow);
		}
		
		if(bShow || bInstant)
		{
			m_AmmoGauge.SetActive(bShow);
		}
		
		m_AmmoGaugeTween.Play(bShow);
		
		if(bShow || bInstant)
		{
			m_PerksPanel.SetActive(bShow);
		}
		
		m_PerksPanelTween.Play(bShow);
	}

	/// <summary>
	/// Refreshes the score, stage and time labels when their values change; it does nothing while
	/// the scoreboxes are locked.
	/// </summary>
	private void	UpdateScoreboxes()
	{	
		if(m_bScoreboxesLocked)
		{
			return;
		}
		
		ScoreData scoreData = ScoreData.GetInstance();
		
		int iScore = scoreData.GetTotalScore();
		if(iScore != m_iScore)
		{
			m_iScore = iScore;
			// The format groups thousands with the current culture's separator, so 1234567 becomes
			// 1,234,567 where that separator is a comma.
			m_ScoreValueLabel.text = string.Format("{0:#,0}", m_iScore);
			
			// Calling Reset and then Play restarts the pulse even if one is already running.
			m_ScoreValueTween.Reset();
			m_ScoreValueTween.Play(true);
		}
		
		// The game mode's stage is 0-based, and the label reads like "3 / 10".
		int iStage = (m_GamePlay.GetGameMode().GetCurrentStage() + 1);
		if(iStage != m_iStage)
		{
			int iNumStages = m_GamePlay.GetGameMode().GetNumStages();
			m_iStage = iStage;
			m_StageNumber.text = string.Format("{0} / {1}", m_iStage, iNumStages);
		}
		
		// The timer is rounded up, so 4.2 seconds left shows and counts as 5; negative timers
		// clamp to 0.
		int iTimeInSeconds = Mathf.CeilToInt(scoreData.GetStageTimer());
		if(iTimeInSeconds < 0)
		{
			iTimeInSeconds = 0;
		}
		
		if(m_iTimeInSeconds != iTimeInSeconds)
		{
			m_TimeDigitsLabel.text = scoreData.FormatTimeString(scoreData.GetStageTimer(), false);
			// Tick and pulse happen only in the last five seconds and only when the count went
			// down, so a rising timer or the first draw (cache at -1) stays silent.
			if(iTimeInSeconds <= 5 && iTimeInSeconds < m_iTimeInSeconds)
			{
				m_TimeTickSound.Play();
				m_TimeDigitsTween.Reset();
				m_TimeDigitsTween.Play(true);
				m_TimeDigitsTweenColor.Reset();
				m_TimeDigitsTweenColor.Play(true);
			}
			
			m_iTimeInSeconds = iTimeInSeconds;
		}
	}
	
	/// <summary>
	/// Animates the reload slider and bullet bar. Then, unless the scoreboxes are locked, it
	/// updates the infinite or total ammo label, the loaded count and the magazine bar.
	/// </summary>
	private void		UpdateAmmoGauge(float fTimeStep)
	{
		Weapon weapon = m_GamePlay.GetPlayer().GetWeapon();
		
		// This branch runs while the weapon reloads, for one extra call after it stops (because
		// m_bReloading lags by one call), and while any swipe progress remains.
		if(weapon.IsReloading() ||m_bReloading || m_fReloadSwipeDist > 0.0f)
		{
			const float fReloadTime = 0.17f;	// 17% of reload is the initial delay, the rest is the actual reloading
			
			if(!m_bReloadSwiping)
			{
				// With no finger swiping, the progress shrinks by 2*dt of itself each frame and
				// snaps to 0 once below 0.05.
				m_fReloadSwipeDist *= (1.0f - 2.0f * fTimeStep);
				if(m_fReloadSwipeDist < 0.05f)
				{
					m_fReloadSwipeDist = 0.0f;
				}
			}
			
			float	fReloadPercentage = weapon.GetReloadPercentage();
			// During a weapon reload, its progress fills the remaining 83% after the 17% a swipe
			// provides, so a reload at 50% maps to 0.17 + 0.5*0.83 = 0.585. Otherwise even a full
			// swipe reaches only 0.17.
			if(m_bReloading)
			{
				m_fReloadSwipeDist = 0.0f;	// kill reload swipe distance
				fReloadPercentage = fReloadTime + fReloadPercentage * (1.0f - fReloadTime);
			}
			else
			{
				fReloadPercentage = m_fReloadSwipeDist * fReloadTime;
			}
			
			float fFullPercentage = fReloadPercentage;
			
			// Folds the progress into a rise and fall: 0 to 0.5 rises and 0.5 to 1 mirrors back
			// down. SmoothStep of twice that value then peaks at 1 when the full progress is 0.5;
			// for example, full progress 0.17 gives SmoothStep(0.34), about 0.27.
			if(fReloadPercentage > 0.5f)
			{
				fReloadPercentage = 1.0f - fReloadPercentage;
			}
			fReloadPercentage = Mathf.SmoothStep(0.0f, 1.0f, fReloadPercentage * 2.0f);
			
			Vector3 vCurrReloadPos = s_vReloadSliderInitialPos;
			Vector3 vCurrBulletPos = s_vBulletBarInitialPos;
			
			const float fReloadMove = 45.0f;
			
			const float fMoveRatio = 0.25f;		// at what ratio of reload, do we stop at the end, and start moving diagonally?
			
			const float fWheelSpinMaxAngle = 120.0f;
			
			// First half: the bullet bar and slider move right by up to fReloadMove (45 units).
			// After full progress 0.25 the slider eases back, and once the folded value passes
			// fMoveRatio the bullet bar travels further right and up along a sine arc.
			if(fFullPercentage < 0.50f)
			{
				// Reaches the full 45 once the folded value hits 0.25; at 0.27 the clamp gives
				// 1.0, so the move is 45 units.
				float fRatio = fReloadMove * Mathf.Clamp(fReloadPercentage * (1.0f / fMoveRatio), 0.0f, 1.0f);
				vCurrBulletPos.x += fRatio;
				
				if(fFullPercentage > 0.25f)
				{
					// From full progress 0.25 to 0.5 this runs from 1 down to 0, so the slider
					// returns to rest as the folded value peaks.
					float fLinearTime = 1.0f - (fFullPercentage - 0.25f) * 4.0f;
					fRatio = fReloadMove * Mathf.SmoothStep(0.0f, 1.0f, fLinearTime);
				}
				
				// Spring width follows the slider offset: 40 at rest and 90 at the full 45-unit
				// move.
				m_ReloadSliderSpring.width = (int)Mathf.Lerp(40.0f, 90.0f, fRatio / fReloadMove);
				vCurrReloadPos.x += fRatio;
				
				if(fReloadPercentage > fMoveRatio)
				{
					// Runs from 0 at the fMoveRatio threshold to 1 at the folded peak, and scales
					// the extra x travel up to s_fReloadSwipe_MaxSwipeY.
					float fLinearTime = ((fReloadPercentage - fMoveRatio) / (1.0f - fMoveRatio));
					vCurrBulletPos.x += fLinearTime * s_fReloadSwipe_MaxSwipeY;
					
					const float fSmallArcMinAngle = 0.9424779f;
					const float fSmallArcMaxAngle = Mathf.PI;
					
					// The y offset is how far a sine rises from fSmallArcMinAngle toward π, scaled
					// by s_fReloadSwipe_MaxSwipeY; it is 0 when fLinearTime is 0.
					float fSmallArcAngleDiff = fSmallArcMaxAngle - fSmallArcMinAngle;
					float fSmallArcAngleTarget = fSmallArcAngleDiff * fLinearTime;
					
					// find the small arc y pos
					float fSmallArcPosY = (Mathf.Sin(fSmallArcMinAngle + fSmallArcAngleTarget) - Mathf.Sin(fSmallArcMinAngle))
						* s_fReloadSwipe_MaxSwipeY;
					
					vCurrBulletPos.y += fSmallArcPosY;
				}
			}
			else
			{
				// Second half: only the bullet bar's x moves, by -120 times one minus
				// MathUtil.BounceInSmall. The argument stays negative until full progress 0.875
				// and reaches 1 at full progress 1.
				float fRatio = 1.0f - MathUtil.BounceInSmall((fFullPercentage - 0.875f) * 8.0f);
				vCurrBulletPos.x += fRatio * -fWheelSpinMaxAngle;
			}
			
			m_ReloadSlider.transform.localPosition = vCurrReloadPos;
			m_BulletBar.transform.localPosition = vCurrBulletPos;
			
			// Spin applies only between full progress 0.17 and 0.5, at 950 degrees per unit of
			// progress. It peaks near 0.33*950, about 313.5 degrees, and drops to 0 after the
			// halfway point.
			float fSpinAngle = fFullPercentage - fReloadTime;
			if(fSpinAngle < 0.0f || fFullPercentage > 0.5f)
			{
				fSpinAngle = 0.0f;
			}
			
			m_BulletBar.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 950.0f * fSpinAngle);
			
			// Stored for the next call, which is why the reload branch lasts one call past the
			// weapon's reload.
			m_bReloading = weapon.IsReloading();
		}
	
		// Locked scoreboxes freeze the ammo labels, while the reload animation above keeps
		// running.
		if(m_bScoreboxesLocked)
		{
			return;
		}
		
		// Infinite style scoreboxes!
		bool isInfinite = weapon.HasInfiniteAmmo();
		if (isInfinite)
		{
			m_InfiniteAmmoLabel.SetActive(true);
			m_TotalAmmoLabel.gameObject.SetActive(false);
		}
		else
		{
			m_InfiniteAmmoLabel.SetActive(false);
			m_TotalAmmoLabel.gameObject.SetActive(true);
		}
			
		int iUnloadedAmmo = weapon.GetUnloadedAmmo();
		int iLoadedAmmo = weapon.GetLoadedAmmo();
		
		// Total ammo		
		int iLastTotalAmmo = m_iDisplayedTotalAmmo;
		if(iUnloadedAmmo != m_iTotalAmmo)
		{
			// Ammo that dropped, or that is below what is shown, updates at once; the int.MaxValue
			// set by Reset always lands here on the first update.
			if(iUnloadedAmmo < m_iTotalAmmo || iUnloadedAmmo < m_iDisplayedTotalAmmo)
			{
				m_iTotalAmmo = m_iDisplayedTotalAmmo = iUnloadedAmmo;
			}
			else
			{
				// Gains count up at 30 units per second: the rate is 30/diff and the timer runs
				// from 1 to 0, so a gain of 60 takes 2 seconds.
				float fDiff = iUnloadedAmmo - m_iDisplayedTotalAmmo;
				m_fAmmoCountTimer = 1.0f;
				m_fAmmoCounterRate = 1.0f/(fDiff/30.0f);
				m_iAmmoCountStart = m_iDisplayedTotalAmmo;
				m_iTotalAmmo = iUnloadedAmmo;
			}
		}
			
		if(m_fAmmoCountTimer > 0.0f)
		{
			m_fAmmoCountTimer -= fTimeStep * m_fAmmoCounterRate;
			if(m_fAmmoCountTimer <= 0.0f)
			{
				m_iDisplayedTotalAmmo = m_iTotalAmmo;
			}
			else
			{
				// Lerps from the target at timer 0 back to the start value at timer 1; with start
				// 10, target 70 and timer 0.5 it shows 40.
				float fScore = Mathf.Lerp(m_iTotalAmmo, m_iAmmoCountStart, m_fAmmoCountTimer);
				m_iDisplayedTotalAmmo = (int)fScore;
			}
		}
		
		// Compares with the value shown at the start of this call, so the label is written only
		// when it changed.
		if(iLastTotalAmmo != m_iDisplayedTotalAmmo)
		{
			m_TotalAmmoLabel.text = m_iDisplayedTotalAmmo.ToString();
		}
		
		// Loaded ammo
		if(m_iLoadedAmmo != iLoadedAmmo)
		{
			m_iLoadedAmmo = iLoadedAmmo;
			m_LoadedAmmoLabel.text = m_iLoadedAmmo.ToString();
			
			// An empty magazine with spare ammo left replaces the count with the reload message;
			// otherwise the count is shown.
			if(m_iLoadedAmmo == 0 && weapon.GetUnloadedAmmo() > 0)
			{
				m_ReloadMessage.SetActive(true);
				m_LoadedAmmoLabel.enabled = false;
			}
			else
			{
				m_ReloadMessage.SetActive(false);
				m_LoadedAmmoLabel.enabled = true;
			}
			
			// Magazine fill fraction; for example, 3 of 12 rounds sets the bar to 0.25.
			float fRemainder = (float)m_iLoadedAmmo/(float)weapon.GetMagazineSize();
			
			m_AmmoProgressBar.value = fRemainder;
		}
	}
	
	/// <summary>
	/// Shows the reload bar only while a manual reload is in progress. The bar opens with its
	/// tweens played forward; after the reload it plays them backward and deactivates the root once
	/// none of its tweeners is still enabled.
	/// </summary>
	void			UpdateReloadBar()
	{
		Weapon weapon = m_GamePlay.GetPlayer().GetWeapon();
		
		bool bWeaponIsReloading = weapon != null && weapon.IsReloading() && weapon.IsManualReload();
		
		if(bWeaponIsReloading)
		{
			if(m_ReloadBarRoot.activeInHierarchy == false)
			{
				NGUITools.SetActive(m_ReloadBarRoot, true);
				m_bReloadBarActive = true;
				// Each tweener is played, reset and played again so it restarts forward from the
				// beginning.
				for(int i = 0; i < m_ReloadBarTweeners.Length; i ++)
				{
					m_ReloadBarTweeners[i].Play(true);
					m_ReloadBarTweeners[i].Reset();
					m_ReloadBarTweeners[i].Play(true);
					
					if(m_ReloadBarTweeners[i] is TweenScale)
					{
						m_ReloadBarTweeners[i].Skip();
					}
				}
			}
			
			// A cancelled reload shows an empty bar with the cancelled text.
			if(weapon.IsReloadCancelled())
			{
				m_ReloadBarFill.fillAmount = 0.0f;
				m_ReloadBarText.text = Text.Get("STR_HUD_RELOAD_CANCELLED");
			}
			else
			{
				m_ReloadBarFill.fillAmount = weapon.GetReloadPercentage();
				m_ReloadBarText.text = Text.Get("STR_HUD_RELOADING");
			}
		}
		else
		{
			if(m_ReloadBarRoot.activeInHierarchy)
			{
				// First frame after the reload ends: start the closing tweens once.
				if(m_bReloadBarActive)
				{
					m_bReloadBarActive = false;
					for(int i = 0; i < m_ReloadBarTweeners.Length; i ++)
					{
						m_ReloadBarTweeners[i].Play(false);
					}
				}
				else
				{
					// Check to see if all our tweeners are inactive
					bool bAllTweenersInactive = false;
					// The flag becomes true if any tweener is still enabled, and the root is
					// deactivated only when none are, which lets the closing animation finish
					// first.
					for(int i = 0; i < m_ReloadBarTweeners.Length; i ++)
					{
						bAllTweenersInactive = bAllTweenersInactive || m_ReloadBarTweeners[i].enabled == true;
					}
					if(bAllTweenersInactive == false)
					{
						NGUITools.SetActive(m_ReloadBarRoot, false);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Sizes the heart row to the player's starting hitpoints and sets the displayed count to -1 so
	/// UpdateHearts redraws it.
	/// </summary>
	void		InitHearts()
	{
		int startingHitpointsLevel = GameData.GetInstance().GetPlayerData().GetStartingHitpoints();	
		m_iMaxHearts = startingHitpointsLevel;	// the player doesn't start with more than this amount - so initing max hearts to this is ok.
		m_iDisplayedHearts = -1;
		
		UpdateHeartsLayout();
	}
	
	
	/// <summary>
	/// Writes m_iMaxHearts heart markup tags into the label; a count of 0 or less leaves the label
	/// as it was.
	/// </summary>
	private void	UpdateHeartsLayout()
	{
		// update heart label
		if(m_iMaxHearts > 0)
		{
			string strHearts = string.Empty;
			for(int i = 0; i < m_iMaxHearts; i ++)
			{
				strHearts += ":Heart:";
			}
			m_HealthSymbolLabel.text = strHearts;
		}
	}
	
	/// <summary>
	/// Keeps the heart row in step with ScoreData hitpoints while the hearts panel is active. The
	/// row widens if hitpoints exceed it, then one tag per slot is written, red for each hitpoint
	/// held.
	/// </summary>
	public void		UpdateHearts()
	{
		int hitpointsLevel = ScoreData.GetInstance().GetHitpoints();
		
		if(m_HeartsPanel.activeInHierarchy)
		{
			// check if we need to recompute max hearts. This only updates if the player didn't take damage for some bloody reason at the start!
			if(hitpointsLevel > m_iMaxHearts)
			{
				m_iMaxHearts = hitpointsLevel;
				UpdateHeartsLayout();
			}			
			
			// then update hearts
			if(hitpointsLevel != m_iDisplayedHearts)
			{
				string strHearts = string.Empty;
				for(int i = 0; i < m_iMaxHearts; i ++)
				{
					// Slot i is red when i is below the hitpoints, so 3 slots with 2 hitpoints
					// give ":HEART::HEART::EMPHEART:".
					bool bRed = i <= (hitpointsLevel - 1);
					strHearts += bRed ? ":HEART:" : ":EMPHEART:";
				}
				
				m_HealthSymbolLabel.text = strHearts;
				m_iDisplayedHearts = hitpointsLevel;
			}
		}
	}
	
	/// <summary>
	/// Presses are ignored until the HUD has fully faded in.
	/// </summary>
	public void		OnPausePressed()
	{
		if(m_fHUDFade >= 1.0f)
		{
			m_bWasPausePressed = true;
		}
	}
	
	/// <summary>
	/// Plays the stage intro in Time.deltaTime seconds. About the first third of a second scales
	/// and fades in, the last third scales and fades out, and the middle holds at full size.
	/// </summary>
	private void	UpdateLevelIntro()
	{
		float fTimeStep = Time.deltaTime;
		if(m_fLevelIntroTimer > 0.0f)
		{
			UIPanel panel = m_LevelInfoPanel.GetComponent<UIPanel>();
			
			m_LevelInfoPanel.SetActive(true);
			float fScale = 1.0f;
			float fAlpha = 1.0f;
			// Fade-out: fTime is 1 with 0.333 s left and about 0.001 at 0.
			if(m_fLevelIntroTimer < 0.333f)
			{
				float fTime = 1.0f - (0.333f-m_fLevelIntroTimer) * 3.0f;
				fScale = MathUtil.BounceInSmall(fTime);
				fAlpha = fTime;
			}
			
			// Fade-in: fTime is 0 at the full duration and 3*0.333, about 1, with 1.417 s left.
			if(m_fLevelIntroTimer > 1.417f)
			{
				float fTime = 3.0f * (c_fLevelIntroDuration - m_fLevelIntroTimer);
				fScale = MathUtil.BounceIn(fTime);
				fAlpha = fTime;
			}
			
			// Scale is floored at 0.01 so the panel never collapses to zero.
			if(fScale < 0.01f)
			{
				fScale = 0.01f;
			}
		
			Vector3 vScale = new Vector3(fScale, fScale, fScale);
			m_LevelInfoPanel.transform.localScale = vScale;
			
			panel.alpha = fAlpha;
			
			m_fLevelIntroTimer = MathUtil.Max(0.0f, m_fLevelIntroTimer - fTimeStep);
			
			// The panel is hidden on the frame the timer reaches 0.
			if(m_fLevelIntroTimer <= 0.0f)
			{
				m_LevelInfoPanel.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// While m_fScopeFade is above zero, shows the scope, moves the four crosshairs with the aim
	/// blend, fades them with the scope, scales the outer ring and lowers the fade. At zero it
	/// hides the scope and clears the aim and moving state.
	/// </summary>
	private void		UpdateScopeOverlay(float fTimeStep)
	{
		if(m_fScopeFade > 0.0f)
		{
			if(m_bScopeAiming)
			{
				// The aim blend rises fully in 1/8 s and falls in 1/4 s.
				m_fScopeAimAnim = Mathf.Min(1.0f, m_fScopeAimAnim + fTimeStep * 8.0f);
			}
			else
			{
				m_fScopeAimAnim = Mathf.Max(0.0f, m_fScopeAimAnim - fTimeStep * 4.0f);
			}
			
			m_ScopeOverlay.SetActive(true);
		
			// fade out crosshairs
			Color overlayColour = m_ScopeOverlayCrosshairs[0].renderer.material.color;
			overlayColour.a = Mathf.Max(0.0f, (m_fScopeFade - 0.5f) * 2.0f);
			
			// The offset from centre shrinks as the aim blend grows; 1.25 scales how far out the
			// crosshairs sit.
			float fPos = (1.0f - MathUtil.SmoothStep(m_fScopeAimAnim)) * 1.25f;
			
			Vector3 vPos = new Vector3(0.0f, 0.0f, 0.0f);
			
			// Indices 0 to 3 follow the Top, Right, Bottom, Left lookup order: +y, -z, -y and +z.
			for(int i = 0; i < 4; i ++)
			{
				if(i == 0)
				{
					vPos.z = 0.0f;
					vPos.y = fPos;
				}
				
				if(i == 1)
				{
					vPos.z = -fPos;
					vPos.y = 0.0f;
				}
				
				if(i == 2)
				{
					vPos.z = 0.0f;
					vPos.y = -fPos;
				}
				
				if(i == 3)
				{
					vPos.z = fPos;
					vPos.y = 0.0f;
				}
				
				m_ScopeOverlayCrosshairs[i].renderer.material.color = overlayColour;
				m_ScopeOverlayCrosshairs[i].transform.localPosition = vPos;
			}
			
			// A moving scope zooms from 3.75 to 0.8 times the stored scale as the fade rises, a
			// still one from 2.5 to 1.0; Mathf.Lerp clamps at the ends.
			if(m_bMovingScope)
			{
				m_ScopeOverlayOuter.transform.localScale = m_vScopeOverlayScale * 
					Mathf.Lerp(3.75f, 0.8f, MathUtil.SmoothStep(m_fScopeFade));
			}
			else
			{
				m_ScopeOverlayOuter.transform.localScale = m_vScopeOverlayScale *
					Mathf.Lerp(2.5f, 1.0f, MathUtil.SmoothStep(m_fScopeFade));
			}
				
			// With a fade-out rate of 0 the fade holds until a later SetScopeAnim call changes the
			// rate.
			m_fScopeFade = Mathf.Max(m_fScopeFade - fTimeStep * m_fScopeFadeOutRate, 0.0f);
		}
		else
		{
			m_ScopeOverlay.SetActive(false);
			m_bMovingScope = false;
			m_bScopeAiming = false;
			m_fScopeAimAnim = 0.0f;
		}
	}
	
	/// <summary>
	/// The fade only rises here: a smaller fZoom keeps the current fade, while the rate and the
	/// aiming flag are always replaced.
	/// </summary>
	public void		SetScopeAnim(float fZoom, float fZoomOutRate, bool bAiming)
	{
		m_fScopeFade = Mathf.Max(m_fScopeFade, fZoom);
		m_fScopeFadeOutRate = fZoomOutRate;
		m_bScopeAiming = bAiming;
	}
	
	/// <summary>
	/// A moving scope snaps to the target on its first moving call, then follows with a lerp factor
	/// of 15 times the unpausable delta; a scope that is not moving recentres at zero.
	/// </summary>
	public void		SetScopeTarget(Vector3 vMouse, bool bMoving)
	{
		if(bMoving)
		{
			Vector2 sv = GetNGUICoordsCentreRelative(vMouse);
			
			if(!m_bMovingScope)
			{
				m_ScopeOverlayOuter.transform.localPosition = sv;
			}
			else
			{
				Vector3 vPos = m_ScopeOverlayOuter.transform.localPosition;
				float fTimeStep = m_GamePlay.GetUnpausableDeltaTime();
				vPos = Vector3.Lerp(vPos, sv, fTimeStep * 15.0f);
					
				m_ScopeOverlayOuter.transform.localPosition = vPos;
			}			
		}
		else
		{
			m_ScopeOverlayOuter.transform.localPosition = Vector3.zero;
		}
		
		m_bMovingScope = bMoving;
	}
	
	/// <summary>
	/// Over c_fClawMarksDuration the marks slide in from x -150 and stretch from 0.35 to 1.25 wide
	/// during the first 0.25 s, then fade out over the last second.
	/// </summary>
	private void		UpdateClawMarks()
	{
		if(m_fClawMarksTimer > 0.0f)
		{
			float fTimeStep = Time.deltaTime;
			m_fClawMarksTimer = MathUtil.Max(0.0f, m_fClawMarksTimer - fTimeStep);
			
			const float	fClawMarksInTime = 0.25f;
			
			float 	fTime = 1.0f;
			
			// Entry ramp: with 1.9 s left, fTime is (2.0 - 1.9)/0.25 = 0.4.
			if(m_fClawMarksTimer > (c_fClawMarksDuration - fClawMarksInTime))
			{
				fTime = (c_fClawMarksDuration - m_fClawMarksTimer) / fClawMarksInTime;
			}
			
			Vector3	vClawMarksScale = m_ClawMarksRoot.transform.localScale;
			Vector3 vClawMarksPos = m_ClawMarksRoot.transform.localPosition;
			
			vClawMarksScale.x = Mathf.Lerp(0.35f, 1.25f, MathUtil.EaseIn(fTime));
			vClawMarksPos.x = Mathf.Lerp(-150.0f, 0.0f, MathUtil.EaseIn(fTime));
			
			m_ClawMarksRoot.transform.localScale = vClawMarksScale;
			m_ClawMarksRoot.transform.localPosition = vClawMarksPos;
			
			// Fade out
			float fFade = 1.0f;
			if(m_fClawMarksTimer < 1.0f)
			{
				fFade = m_fClawMarksTimer;
			}
			
			// Alpha is the smaller of the entry ramp and the exit fade.
			float fFinalFade = MathUtil.Min(fFade, fTime);
			m_ClawMarksSprite.color = new Color(m_ClawMarksSprite.color.r, m_ClawMarksSprite.color.g, m_ClawMarksSprite.color.b, fFinalFade);
			
			m_ClawMarksRoot.SetActive((m_fClawMarksTimer > 0.0f));
		}
	}
	
	public void		TriggerClawMarks()
	{
		if(m_fClawMarksTimer <= 0.0f)	// no retriggering
		{
			m_fClawMarksTimer = c_fClawMarksDuration;
		}
	}
	
	/// <summary>
	/// Fires each splat looked up in Reset.
	/// </summary>
	public void		TriggerBloodSplats()
	{
		foreach(HUDBloodSplat splat in m_BloodSplats)
		{
			splat.Trigger();
		}
	}
	
	/// <summary>
	/// Places a pooled shield impact mesh and a particle burst on the HUD shield at the screen
	/// position of pos, tilted toward the hit; forceCentre puts both at the centre with no tilt.
	/// </summary>
	public void		TriggerShieldImpact(Vector3 pos, bool forceCentre)
	{
		GameObject goImpactMesh = PTPoolManager.AllocFromPool(m_ShieldImpactMesh);		
		GameObject shieldPlayerRoot = Gameplay.GetInstance().GetPlayer().GetPlayerPositionObject();
		
		goImpactMesh.transform.localRotation = m_ShieldImpactMesh.transform.localRotation;
		goImpactMesh.transform.parent = m_ShieldTargetParent.transform;
		goImpactMesh.transform.localScale = m_ShieldImpactMesh.transform.localScale;
		
		float rotation_amount_x = 80.0f;
		float rotation_amount_y = 50.0f;
		
		Vector3 posOnScreen = Gameplay.GetInstance().GetPlayer().GetCamera().WorldToScreenPoint(pos);
		
		// Screen fractions from 0 to 1 (clamped) are mapped to -0.5 to 0.5 around the centre. A
		// point at the right edge gives x 0.5, which becomes 200 times the aspect after the
		// multiplier below.
		float vertPercent = Mathf.Clamp(posOnScreen.x / Screen.width, 0.0f, 1.0f);
		float horizPercent = Mathf.Clamp(posOnScreen.y / Screen.height, 0.0f, 1.0f);
		
		posOnScreen.x = (vertPercent * 2.0f - 1.0f) * 0.5f;
		posOnScreen.y = (horizPercent * 2.0f - 1.0f) * 0.5f;
		
		if(forceCentre)
		{
			posOnScreen.x = 0;
			posOnScreen.y = 0;
			vertPercent = 0.5f;
			horizPercent = 0.5f;
		}
		
		float fViewportMultiplier = 400.0f;
		posOnScreen.x *= fViewportMultiplier * ScreenResizeManager.Aspect;
		posOnScreen.y *= fViewportMultiplier;
		
		goImpactMesh.transform.localPosition = posOnScreen;
		
		// Tilt: the x euler runs from 50 to -50 with the height fraction, and the y euler from -80
		// to 80 with the width fraction; the centre gives 0,0.
		Vector3 rotation = new Vector3(Mathf.Lerp(rotation_amount_y,-rotation_amount_y,horizPercent),
			Mathf.Lerp(-rotation_amount_x,rotation_amount_x,vertPercent), 0.0f);
		Quaternion r = goImpactMesh.transform.localRotation;
		r.eulerAngles = rotation;
		goImpactMesh.transform.localRotation = r;
		goImpactMesh.SetActive(true);
		
		GameObject goImpactParticles = PTPoolManager.AllocFromPool(m_ShieldImpactParticles);
		goImpactParticles.transform.parent = m_ShieldTargetParent.transform;
		goImpactParticles.transform.localScale = m_ShieldImpactParticles.transform.localScale;
		goImpactParticles.transform.localPosition = posOnScreen;
		AudioSource particlesSound = goImpactParticles.GetComponent<AudioSource>();
		// Pitch varies per impact between 0.8 and 1.3.
		particlesSound.pitch = UnityEngine.Random.Range(0.8f, 1.3f);
		goImpactParticles.SetActive(true);
		
	}
	
	public void 	ActivateShield()
	{
		m_ShieldShellMesh.GetComponent<ShieldShell>().Enable();
	}
	
	public void		DeactivateShield()
	{
		m_ShieldShellMesh.GetComponent<ShieldShell>().Disable();
	}
	
	/// <summary>
	/// True if a ray from the 3D HUD camera through vPos hits any collider on the HUD 3D layer
	/// within 2500 units.
	/// </summary>
	public bool		MouseOverHUDButton(Vector3 vPos)
	{
		Ray cameraRay = m_HUDCamera3D.camera.ScreenPointToRay(vPos);
		if(Physics.Raycast(cameraRay, 2500, s_iHUD3DLayerMask))
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// While locked, UpdateScoreboxes and the ammo labels stop refreshing.
	/// </summary>
	public void		LockScoreboxes(bool bLock)
	{
		m_bScoreboxesLocked = bLock;
	}
	
	// reload hit detection / cancellation
	public bool		CheckForReloadPress()
	{
		// Start sliding if we hit the spinning wheel!
		for(int i = 0; i < TouchUtil.GetNumTouches(); i ++)
		{
			// The first touch found inside the start box (NGUI x under 200, y under 100) becomes
			// the reload touch, and its start point is stored for UpdateReloadSwipe.
			TouchUtil.Touch touch = TouchUtil.GetTouch(i);
			Vector2 vSwipeStartNGUIPos = GetNGUICoords(touch.vScreenPos);
			
			if(vSwipeStartNGUIPos.x < s_fReloadSwipe_MaxStartX && vSwipeStartNGUIPos.y < s_fReloadSwipe_MaxStartY)
			{
				m_iReloadTouchId = touch.iFingerID;
				m_vReloadTouchStartNGUIPos = vSwipeStartNGUIPos;
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Applies the same start box as CheckForReloadPress to the mouse pointer.
	/// </summary>
	public bool		MouseOverReloadSlider()
	{
		Vector2 vMousePos = GetNGUICoords(Input.mousePosition);
		return vMousePos.x < s_fReloadSwipe_MaxStartX && vMousePos.y < s_fReloadSwipe_MaxStartY;
	}
	
	/// <summary>
	/// Carries over any leftover swipe progress so a quick re-swipe continues from it.
	/// </summary>
	public void		BeginReloadSwipe()
	{
		m_bReloadSwiping = true;
		m_fInitialReloadSwipeDist = m_fReloadSwipeDist;
	}
	
	/// <summary>
	/// Follows the reload finger and returns true when the swipe ends, with bReload true only for a
	/// full swipe. A swipe ends when it is complete, when it goes above y 150, or when the finger
	/// is gone.
	/// </summary>
	public bool		UpdateReloadSwipe(out bool bReload)
	{
		int iTouch = -1;
		bReload = false;
		
		// get the touch that started the swipe
		for(int i = 0; i < TouchUtil.GetNumTouches(); i ++)
		{
			if(TouchUtil.GetTouch(i).iFingerID == m_iReloadTouchId)
			{
				iTouch = i;
				break;
			}
		}
		
		// if we've found it - update the swipe state
		if(iTouch >= 0)
		{
			TouchUtil.Touch touch = TouchUtil.GetTouch(iTouch);			
			Vector2 vNGUICoords = GetNGUICoords(touch.vScreenPos);
			
			// adjust start pos (in case we've picked the start point a little after the first touch!)
			if(vNGUICoords.x < m_vReloadTouchStartNGUIPos.x)
			{
				m_vReloadTouchStartNGUIPos.x = vNGUICoords.x;
			}
			
			// apply distance (add any regression that we had on top) to the distance ratio
			float fDist = m_fInitialReloadSwipeDist * s_fReloadSwipe_Distance + 
				MathUtil.Max(0.0f, vNGUICoords.x - m_vReloadTouchStartNGUIPos.x);
			
			// Distance is leftover progress in units plus rightward travel; leftover 0.3 with 80
			// units of travel gives 110, over the 100 needed, so a reload fires.
			m_fReloadSwipeDist = MathUtil.Clamp(fDist / s_fReloadSwipe_Distance, 0.0f, 1.0f);
			
			// check if we've done a full swipe across
			if(fDist > s_fReloadSwipe_Distance)
			{
				m_bReloadSwiping = false;
				bReload = true;
				return true;
			}
			// check for vert exits - stop swipe if we've gone beyond the bottom and that
			else if(vNGUICoords.y > s_fReloadSwipe_MaxSwipeY)
			{
				m_bReloadSwiping = false;
				return true;
			}
			
			return false;
		}
		else	// if we haven't found a starting touch - this touch stopped. Terminate
		{
			m_bReloadSwiping = false;
			return true;
		}
	}
	
	/// <summary>
	/// On a left mouse press, raycasts the 3D HUD layer and records the first perk whose icon was
	/// hit and that still has quantity; a perk with none left cannot be pressed.
	/// </summary>
	public bool		CheckForPerkPress()
	{
		if(Input.GetMouseButtonDown(0))
		{
			Vector3 vPos = Input.mousePosition;
			Ray cameraRay = m_HUDCamera3D.camera.ScreenPointToRay(vPos);
			RaycastHit hit;
			
			if(Physics.Raycast(cameraRay, out hit, 2500, s_iHUD3DLayerMask))
			{
				foreach(HUDPerk p in m_Perks)
				{
					if(hit.collider.gameObject == p.m_ItemSprite.gameObject && p.m_iQty > 0)
					{
						m_PerkPressed = p;
						p.m_ButtonRoot.GetComponent<UITweener>().Reset();	// hack that we need for some reason - do we really?
						p.m_ButtonRoot.GetComponent<UITweener>().Play(true);
						return true;
					}
				}
			}
		}
	
		return false;
	}
	
	public HUDPerk	GetPerkPressed()
	{
		return m_PerkPressed;
	}
	
	/// <summary>
	/// Rebuilds the perk buttons from perk data. Enum values 0 to 6 are checked, and each perk with
	/// an equipped quantity above zero gets a clone of the template, parented beside it.
	/// </summary>
	public void		InitPerks()
	{
		CleanUpPerks();
		GameDataPerks 	perkData = GameData.GetInstance().GetPerkData();
		for(int i = 0; i < 7; i ++)
		{
			GameDataPerk cdPerk = perkData.GetPerk((EPerk)i);
			if(cdPerk != null && cdPerk.GetEquippedQuantity() > 0)
			{
				HUDPerk hudPerk = new HUDPerk();
				hudPerk.m_iQty = cdPerk.GetEquippedQuantity();
				hudPerk.m_ePerk = (EPerk)i;
				hudPerk.m_Perk = cdPerk;
				hudPerk.m_HUDButton = UnityEngine.Object.Instantiate(m_PerkTemplate) as GameObject;
				hudPerk.m_fThrowIndicatorFade = 0.0f;
				
				// So.. leftover from when we had the carousel with scaling..
				hudPerk.m_ButtonRoot = SceneUtil.FindChildGameObject(hudPerk.m_HUDButton, "Button", true);
				hudPerk.m_ItemSprite = SceneUtil.FindChildGameObject(hudPerk.m_HUDButton, "Icon", true).GetComponent<UISprite>();
				hudPerk.m_ItemQuantityLabel = SceneUtil.FindChildGameObject(hudPerk.m_HUDButton, "Quantity", true).GetComponent<UILabel>();
				hudPerk.m_TimerSprite = SceneUtil.FindChildGameObject(hudPerk.m_HUDButton, "Timer", true).GetComponent<UISprite>();
				hudPerk.m_FrameSprite = SceneUtil.FindChildGameObject(hudPerk.m_HUDButton, "Frame", true).GetComponent<UISprite>();
				hudPerk.m_ThrowIndicator = SceneUtil.FindChildGameObject(hudPerk.m_HUDButton, "ThrowIndicator", true).GetComponent<UIPanel>();
				hudPerk.m_TimerSprite.fillAmount = 0.0f;
				hudPerk.m_TimerSprite.gameObject.SetActive(false);
				hudPerk.m_FrameSprite.gameObject.SetActive(true);
				hudPerk.m_ThrowIndicator.gameObject.SetActive(false);
				hudPerk.m_ButtonRoot.GetComponent<UITweener>().Skip();
				
				Vector3 vTempScale = hudPerk.m_HUDButton.transform.localScale;
				
				hudPerk.m_ItemSprite.spriteName = cdPerk.GetIconName();
				hudPerk.m_HUDButton.transform.parent = m_PerkTemplate.transform.parent;
				hudPerk.m_HUDButton.transform.localPosition = vTempScale;	// overwritten in a moment
				hudPerk.m_HUDButton.transform.localRotation = Quaternion.identity;
				
				// line up with the template
				int zOrder = m_Perks.Count;
				
				// Buttons are laid out leftward 70 units apart from the template, so the third
				// perk sits 140 units left of it.
				float fMove = 70.0f * zOrder;
				
				hudPerk.m_HUDButton.transform.localPosition = m_PerkTemplate.transform.localPosition +
					new Vector3 (-fMove, 0.0f, 0.0f);
				
				hudPerk.m_HUDButton.transform.localScale = m_PerkTemplate.transform.localScale;
				
				UpdatePerk(hudPerk);
				
				hudPerk.m_HUDButton.SetActive(true);
				m_Perks.Add (hudPerk);
			}
		}
	}
	
	/// <summary>
	/// For each perk that is active or still shows its timer, fills the timer sprite with the time
	/// left and swaps it for the frame at 0; the perk is greyed if it also has no quantity left.
	/// The throw indicator fades in or out at 6 per second.
	/// </summary>
	public void		UpdatePerkTimers()
	{
		float fTimeStep = m_GamePlay.GetUnpausableDeltaTime();
		
		for(int i = 0; i < m_Perks.Count; i ++)
		{
			HUDPerk hp = m_Perks[i];
			
			if(hp.m_Perk.IsActive() || hp.m_TimerSprite.gameObject.activeInHierarchy)
			{
				float fTime = hp.m_Perk.GetNormalizedTimeLeft();
				hp.m_TimerSprite.fillAmount = fTime;
				
				// Greys the perk only while its timer sprite is still showing, which is the frame
				// it runs out.
				if(fTime <= 0.0f && hp.m_iQty <= 0)
				{
					if(hp.m_TimerSprite.gameObject.activeInHierarchy)
					{
						GreyOutPerk(hp, true);
					}
				}
				
				hp.m_TimerSprite.gameObject.SetActive(fTime > 0.0f);
				hp.m_FrameSprite.gameObject.SetActive(fTime <= 0.0f);
			}
			
			
			// Is it throwing?
			bool bThrowing = hp.m_Perk.IsThrowing();
			float fFade = hp.m_fThrowIndicatorFade;
			
			if(bThrowing)
			{
				hp.m_fThrowIndicatorFade = Mathf.Min(1.0f, hp.m_fThrowIndicatorFade + fTimeStep * 6.0f);
			}
			else
			{
				hp.m_fThrowIndicatorFade = Mathf.Max(0.0f, hp.m_fThrowIndicatorFade - fTimeStep * 6.0f);
			}
			
			// The indicator is updated only when its fade changed.
			if(hp.m_fThrowIndicatorFade != fFade)
			{
				hp.m_ThrowIndicator.gameObject.SetActive(hp.m_fThrowIndicatorFade > 0.0f);
				hp.m_ThrowIndicator.alpha = hp.m_fThrowIndicatorFade;
			}
		}
	}
	
	/// <summary>
	/// Refreshes the quantity and its label from perk data; the perk is greyed when it is neither
	/// active nor in stock.
	/// </summary>
	public void		UpdatePerk(HUDPerk hp)
	{
		int iQty = hp.m_Perk.GetEquippedQuantity();
		hp.m_iQty = iQty;
		hp.m_ItemQuantityLabel.text = iQty.ToString();
			
		if(!hp.m_Perk.IsActive() && iQty <= 0)
		{
			GreyOutPerk(hp, true);
		}
		else
		{
			GreyOutPerk(hp, false);
		}
	}
	
	public void		GreyOutPerk(HUDPerk hp, bool bGreyed)
	{
		hp.m_FrameSprite.color = bGreyed ? Color.gray : Color.white;
		hp.m_ItemSprite.color = bGreyed ? Color.gray : Color.white;
		hp.m_ItemQuantityLabel.color = bGreyed ? Color.gray : Color.white;
	}
	
	/// <summary>
	/// Refreshes the matching perk button; if none matches, the whole row is rebuilt, so a newly
	/// equipped perk gets a button.
	/// </summary>
	public void 	UpdatePerk 	(EPerk ePerk)
	{
		GameDataPerks 	perkData = GameData.GetInstance().GetPerkData();
		GameDataPerk cdPerk = perkData.GetPerk(ePerk);
		foreach(HUDPerk p in m_Perks)
		{
			if(p.m_Perk == cdPerk)
			{
				UpdatePerk(p);
				return;
			}
		}
		
		CleanUpPerks();
		InitPerks();
	}
	
	/// <summary>
	/// Destroys every perk button clone and empties the list.
	/// </summary>
	public void		CleanUpPerks()
	{
		foreach(HUDPerk hp in m_Perks)
		{
			UnityEngine.Object.Destroy(hp.m_HUDButton);
		}
		m_Perks.Clear();
	}

	// Grabs coords in NGUI space - requires viewport to be centre-screen-relative
	public Vector2	GetNGUICoords(Vector3 vPixelPos)
	{
		// Removes the viewport offset, then scales by the UIRoot active height over the screen
		// height. With height 640 on a 1280-pixel screen the ratio is 0.5, so (400, 200) maps to
		// (200, 100).
		vPixelPos -= ScreenResizeManager.ViewportOffset;
		
		UIRoot uiRoot = m_HUD2DRoot.GetComponent<UIRoot>();
		float fHeight = (float)uiRoot.activeHeight;
		float fScreenHeight = (float)ScreenResizeManager.height;
		float fPixelRatio = fHeight/fScreenHeight;
		
		Vector2 pos = new Vector2(vPixelPos.x * fPixelRatio,
			vPixelPos.y * fPixelRatio);

		return pos;
	}
	
	// Gets NGUI coords relative to centre-screen (so pos 0,0 is in the very middle of the screen) - useful for things that need
	// centre-screen as reference like the pause button - for example
	public Vector2	GetNGUICoordsCentreRelative(Vector3 vPixelPos)
	{
		// Shifts by half of Screen.width and Screen.height before scaling, then adds half of the
		// width ratio to x.
		vPixelPos -= ScreenResizeManager.ViewportOffset;
		vPixelPos.x -= Screen.width/2;
		vPixelPos.y -= Screen.height/2;
		
		UIRoot uiRoot = m_HUD2DRoot.GetComponent<UIRoot>();
		float fHeight = (float)uiRoot.activeHeight;
		float fScreenHeight = (float)ScreenResizeManager.height;
		float fPixelRatio = fHeight/fScreenHeight;
		
		float fPixelWidthRatio = fPixelRatio * ScreenResizeManager.Aspect;
			
		Vector2 pos = new Vector2(vPixelPos.x * fPixelRatio + (fPixelWidthRatio*0.5f),
			vPixelPos.y * fPixelRatio);

		return pos;
	}
	
	public void		AddShotTakenCrosshair(Vector2 vScreenPos)
	{
		// Crosshairs are placed in the same NGUI space as GetNGUICoords, at z 0.
		Vector2 vNGUIPos = GetNGUICoords(new Vector3(vScreenPos.x, vScreenPos.y, 0.0f));
		Vector3 vPos = new Vector3(vNGUIPos.x, vNGUIPos.y, 0.0f);
		m_CrossHairManager.AddShotTakenCrosshair(vPos);
	}
	
	public HUDCrosshair	AddAimingCrosshair(Vector2 vScreenPos)
	{
		Vector2 vNGUIPos = GetNGUICoords(new Vector3(vScreenPos.x, vScreenPos.y, 0.0f));
		Vector3 vPos = new Vector3(vNGUIPos.x, vNGUIPos.y, 0.0f);
		return m_CrossHairManager.AddAimingCrosshair(vPos);
	}
	
	// updates the target pos
	public void		UpdateCrosshair(HUDCrosshair ch, Vector3 vMouse, float fAnim)
	{
		Vector2 vPos = GetNGUICoords(vMouse);
		Vector3 vPixelPos = new Vector3(vPos.x, vPos.y, 0.0f);
		ch.UpdateState(vPixelPos, fAnim);
	}
	
	/// <summary>
	/// Clones the template that matches eType from its pool, with Normal as the fallback, and
	/// parents it under the floater root with the template's scale and rotation; the floater starts
	/// 0.2 units above vWorldPos.
	/// </summary>
	public void		SpawnScoreFloater(Vector3 vWorldPos, string strText, EScoreFloaterType eType = EScoreFloaterType.Normal)
	{
		GameObject goToClone = m_ScoreFloater;
		
		if(eType == EScoreFloaterType.Coin)
		{
			goToClone = m_ScoreFloater_Coin;
		}
		if(eType == EScoreFloaterType.BadHit)
		{
			goToClone = m_ScoreFloater_BadHit;
		}
		if(eType == EScoreFloaterType.Miss)
		{
			goToClone = m_ScoreFloater_Miss;
		}
		if(eType == EScoreFloaterType.HPDebug)
		{
			goToClone = m_ScoreFloater_HPDebug;
		}
		
		GameObject goHudObj = PTPoolManager.AllocFromPool(goToClone);
		goHudObj.transform.parent = m_ScoreFloatersTarget.transform;
		goHudObj.transform.localScale = goToClone.transform.localScale;
		goHudObj.transform.localRotation = goToClone.transform.localRotation;

		HUDScoreFloater floater = goHudObj.GetComponent<HUDScoreFloater>();
		if(floater != null)
		{
			vWorldPos.y += 0.2f;
			floater.Init(vWorldPos, strText);
		}
		goHudObj.SetActive(true);
	}
	
	/// <summary>
	/// Returns null when the pooled object has no HUDHealthBar component.
	/// </summary>
	public HUDHealthBar		SpawnHealthBar(PTShootableGameObject owner, GameObject attachPoint, Vector3 vOffset)
	{
		GameObject goHudObj = PTPoolManager.AllocFromPool(m_HealthBar);
		goHudObj.transform.parent = m_HealthBarsTarget.transform;
		goHudObj.transform.localScale = m_HealthBar.transform.localScale;
		goHudObj.transform.localRotation = m_HealthBar.transform.localRotation;

		HUDHealthBar healthBar = goHudObj.GetComponent<HUDHealthBar>();
		if(healthBar != null)
		{
			healthBar.Init(owner, attachPoint, vOffset);
		}
		return healthBar;
	}
	
	/// <summary>
	/// Works like SpawnHealthBar for target indicators, returning null when the component is
	/// missing.
	/// </summary>
	public HUDTargetIndicator		SpawnTargetIndicator(PTShootableGameObject owner, GameObject attachPoint, Vector3 vOffset)
	{
		GameObject goHudObj = PTPoolManager.AllocFromPool(m_TargetIndicator);
		goHudObj.transform.parent = m_TargetIndicatorsTarget.transform;
		goHudObj.transform.localScale = m_TargetIndicator.transform.localScale;
		goHudObj.transform.localRotation = m_TargetIndicator.transform.localRotation;

		HUDTargetIndicator targetIndicator = goHudObj.GetComponent<HUDTargetIndicator>();
		if(targetIndicator != null)
		{
			targetIndicator.Init(owner, attachPoint, vOffset);
		}
		return targetIndicator;
	}
	
	public void		ShowMiniDialog(string strText, Texture charTexture, float fDuration, float fDelay, EMiniDialogPosition ePos)
	{
		m_MiniDialogs.Show(strText, charTexture, fDuration, fDelay, ePos);
	}
	
	public bool		IsTopMiniDialogActive() { return m_MiniDialogs.IsTopMiniDialogActive(); }
	public bool		IsMiniDialogActive() { return m_MiniDialogs.IsDialogActive(); }
	
	/// <summary>
	/// Messages are shown upper-cased.
	/// </summary>
	public void		ShowPopUpMessage(string strMessage, string strMsgID = null)
	{
		m_PopUpMessages.ShowMessage(strMessage.ToUpper(), strMsgID);
	}
	
	// used for maintaining scores after we complete a game, etc. Not used for b etween-challenge transitions
	public GameObject	Get3DRoot()
	{
		return m_HUD3DRoot;
	}
	
	public GameObject	Get2DRoot()
	{
		return m_HUD2DRoot;
	}
	
	/// <summary>
	/// The kill cam replaces both HUD roots. Leaving it sets the scope to fade out at 1 per second,
	/// clears aiming and removes the crosshairs.
	/// </summary>
	public void		 	SetKillCamMode(bool bEnable)
	{
		m_HUD2DRoot.SetActive(!bEnable);
		m_HUD3DRoot.SetActive(!bEnable);
		m_HUDKillCam.SetActive(bEnable);
		
		if(!bEnable)
		{
			// SetScopeAnim never lowers the fade, so the 0 here only changes the rate and the
			// aiming flag.
			SetScopeAnim(0.0f, 1.0f, false);
			m_CrossHairManager.CleanUp();
		}
	}
}
