/*
 * Runs the front-end menu scene. Start finds scene objects, registers the UI screens and decides
 * how to fade in, depending on whether the boot manager is active or scenes are still preloading.
 * Each frame, Update first waits for boot and preloading to finish, then opens the first screen,
 * processes the screen manager and cross-fades the default and blurred backgrounds while switching
 * the map on or off. Once the screen manager goes inactive, UpdateUI fades to black, deinitializes
 * and runs the loading screen. Static fields hold the single instance and cached objects so the
 * static raycast helper can test both the front-end and global UI cameras.
 */
using UnityEngine;
using System;

public class FrontEnd : MonoBehaviour
{
	static FrontEnd s_Instance;		// singleton

	static GameObject goGlobal;
	static GameObject goGlobalCamera;
	static GameObject goInfoBar;
	static GameObject frontEndRoot;
	/// <summary>
	/// Filled by GetGameObjectReferences during Start; in non-debug builds Update deactivates it
	/// every frame, so Start must have run first.
	/// </summary>
	static GameObject devMenuButton;

	// Internal vars
	protected UIScreenManager m_UIScreenManager;
	protected ScreenFader m_ScreenFade;
	protected GameObject m_UIRoot;
	protected GameObject m_MapSceneRoot;
	protected GameObject m_MapOrigin;
	protected GameObject m_MapBG;

	protected bool m_bExiting = false;			// set this to true when the scene is ending
	protected bool m_bFrontEndFadingOut = false;	// set this to true once we've started our internal fade out (as we have to wait for the UI to also fade out)

	/// <summary>
	/// Opacity from 0 to 1, stepped by UpdateBackgrounds at kBackgroundFadeRate per second; while
	/// above zero it keeps m_UIRoot active.
	/// </summary>
	protected float m_fDefaultBackgroundAlpha = 0;
	protected GameObject m_DefaultBackgroundRoot;
	protected UIPanel m_DefaultBackgroundPanel;

	/// <summary>
	/// Opacity from 0 to 1, stepped at kBlurFadeRate per second; it also decides when the blurred
	/// texture is regenerated and whether the map must stay on.
	/// </summary>
	protected float m_fBlurredBackgroundAlpha = 0;
	protected GameObject m_BlurredBackgroundRoot;
	protected UIPanel m_BlurredBackgroundPanel;
	protected GameObject m_BlurredBackgroundQuad;	// aspect adjusted separately in UpdateBackgrounds

	protected FEScreenBlur m_BlurScript;

	protected GameObject m_FrontEndCamera2D;
	/// <summary>
	/// Single-bit mask for the "NGUI - Menus 2D" layer, used by the first raycast in
	/// IsScreenPointOverUIButton.
	/// </summary>
	protected int m_iLayerMask;

	// boot manger stuff
	protected bool m_bStillBooting = false;
	/// <summary>
	/// While true, UpdateBackgrounds returns at once, and registering Global_Root and opening the
	/// first screen are left to Update.
	/// </summary>
	protected bool m_bPreloading = false;

	protected bool m_bDevMenuLoaded = false;

	protected static int s_iGlobalLayerMask = 0;
	protected static Camera s_goGlobalCamera = null;
	/// <summary>
	/// If set when the app resumes, OnApplicationPause clears it and skips ServeBootAd for that one
	/// resume.
	/// </summary>
	public static bool s_ReturningFromThirdParty = false;
	static string s_LogPrefix = "FrontEnd";
	public static void Log(string strString = "")
	{
		Debug.Log(strString);
	}

	void Start()
	{
		s_Instance = this;
		
		// Process returning true means preloading is finished, so a false result leaves Update
		// polling it every frame.
		m_bPreloading = !PreloadedSceneManager.Process();
		m_iLayerMask = 1 << LayerMask.NameToLayer("NGUI - Menus 2D");
		
		Globals.SetLevelStartedFromFrontEnd( true );

		m_ScreenFade = new ScreenFader();

		m_UIScreenManager = UIScreenManager.GetInstance();
		m_UIScreenManager.Init();
		
		m_UIRoot = SceneUtil.FindChildGameObject(SceneUtil.FindGameObject("[FrontEnd]", true), "FrontEnd_Root", true);
		DebugUtil.Assert(m_UIRoot != null, "FrontEnd_Root not found!");
		
		// add the FE's screens
		m_UIScreenManager.AddScreens(m_UIRoot, null);
		
		// Global_Root screens are registered only once preloading is done; otherwise Update adds
		// them when Process first returns true.
		if( !m_bPreloading )
		{
			GameObject go = SceneUtil.FindGameObject("Global_Root", true);
			DebugUtil.Assert(go != null, "Global_Root not found!");
			m_UIScreenManager.AddScreens(go, null);
		}

		m_MapSceneRoot = GameObject.Find("[MapScene]");
		m_MapSceneRoot.SetActive( false );
		m_MapOrigin = SceneUtil.FindChildGameObject(m_MapSceneRoot, "Origin", true);
		m_MapBG = SceneUtil.FindChildGameObject(m_MapSceneRoot, "MapBG", true);

		// sync server time
		PTServerTime.Init();

		PTServerSettings.GetInstance().DownloadIfDue();
		
		ManagePerformance();
		
		// enable the map scene camera
		m_MapSceneRoot.SetActive( true );
		
		// if the boot manager is active, then set the screen fade to be from black, but don't start and of fading
		// UNTIL the boot manager says we're done
		if( BootManager.IsActive() )
		{
			// With boot active or preloading pending, only the fade type is set, and Update calls
			// BeginFade once that wait ends; otherwise the fade starts now.
			m_ScreenFade.SetFadeType(ScreenFader.EFadeType.EFadeFromBlack);
			m_bStillBooting = true;
			Log("...waiting on BootManager.");
		}
		else if( !m_bPreloading )
		{
			m_ScreenFade.BeginFade(ScreenFader.EFadeType.EFadeFromBlack);
			Log("boot and preloading both done - starting fade up");
		}
		else
		{
			m_ScreenFade.SetFadeType(ScreenFader.EFadeType.EFadeFromBlack);
			Log("pre-loading ...");
		}

		// hide hud, incase we're coming out of battle
		SceneUtil.SetActive("[HUD]", "HUD_2DRoot", false);
		SceneUtil.SetActive("[HUD]", "HUD_3DRoot", false);
		SceneUtil.SetActive("[InGameUI]", "InGameUI_Camera", false);

		GameObject frontEnd = GameObject.Find("[FrontEnd]");
		m_DefaultBackgroundRoot = SceneUtil.FindChildGameObject(frontEnd, "Background_Default", true);
		m_DefaultBackgroundPanel = m_DefaultBackgroundRoot.GetComponent<UIPanel>();

		GameObject mapCamera = SceneUtil.FindChildGameObject(m_MapSceneRoot, "MapCamera", true);

		m_BlurredBackgroundRoot = SceneUtil.FindChildGameObject(frontEnd, "Background_ScreenBlur", true);
		m_BlurredBackgroundPanel = m_BlurredBackgroundRoot.GetComponent<UIPanel>();

		m_BlurScript = mapCamera.GetComponent<FEScreenBlur>();

		m_BlurredBackgroundQuad = SceneUtil.FindChildGameObject(m_BlurredBackgroundRoot, "ScreenBlurQuad", true);
		
		m_FrontEndCamera2D = SceneUtil.FindGameObject("FrontEnd_Camera_2D", true);
		m_FrontEndCamera2D.SetActive(false);

		// Mask for the fallback raycast through the global 2D camera.
		s_iGlobalLayerMask = 1 << LayerMask.NameToLayer("NGUI - Global 2D");
		
		
		if (Debug.isDebugBuild)
		{
			// The DevMenu_Root this scene adds is searched for in Update each frame until found,
			// then registered once.
			Application.LoadLevelAdditive("DevMenu");
		}
	
		// Must run before the first Update, which uses devMenuButton in non-debug builds.
		GetGameObjectReferences();
		
		if( !m_bPreloading )
		{	
			StartFirstScreen();
		}
	}

	/// <summary>
	/// Takes the requested screen from Globals and redirects stale challenge screens. Without valid
	/// synced time, any name containing "Challenge" becomes ChallengeMap. An inactive
	/// DailyChallenge or CoopChallenge becomes OnlineChallenges, and null becomes MainMenu.
	/// Example: "CoopChallenge" with valid time but no active coop challenge opens
	/// OnlineChallenges.
	/// </summary>
	void StartFirstScreen()
	{
		string strCurrentFrontEndScreen = Globals.GetFirstFrontEndScreen();
		
		if (strCurrentFrontEndScreen != null && strCurrentFrontEndScreen != "ChallengeMap")
		{
			if (!PTBackEnd.IsSyncedTimeValid())
			{
				Debug.Log("IsSyncedTimeValid() returned false! - Returning to map");
				if (strCurrentFrontEndScreen.Contains("Challenge") && strCurrentFrontEndScreen != "ChallengeMap")
				{
					strCurrentFrontEndScreen = "ChallengeMap";
				}
			}
			else if (strCurrentFrontEndScreen == "DailyChallenge")
			{
				if (!GameData.GetInstance().GetDailyData().IsChallengeActive())
				{
					strCurrentFrontEndScreen = "OnlineChallenges";
				}
			}
			else if (strCurrentFrontEndScreen == "CoopChallenge")
			{
				if (!GameData.GetInstance().GetCoopData().IsChallengeActive( false ))
				{
					strCurrentFrontEndScreen = "OnlineChallenges";
				}
			}
		}
		
		if (strCurrentFrontEndScreen == null)
		{
			strCurrentFrontEndScreen = "MainMenu";
		}
		// Cleared, so a later start falls back to MainMenu unless a screen is requested again.
		Globals.SetFirstFrontEndScreen( null );

		m_UIScreenManager.ActivateScreen(strCurrentFrontEndScreen, EUIScreenActivate.SkipFadeIn );
		UIScreen NewScreen = m_UIScreenManager.FindScreenByName(strCurrentFrontEndScreen);
		
		// A zero time step keeps the alphas as they are, except for the blurred jump to 1 when
		// there is no previous screen, but it updates panel and map activation for the new screen
		// straight away.
		UpdateBackgrounds(0);
		Globals.SetHaveBeenInFE( true );
	}

	void showAnnouncement()
	{
		m_UIScreenManager.ActivateScreen("Announcement", EUIScreenActivate.Normal);
	}

	void ManagePerformance()
	{
		PerformanceManager.SetTargetFramerate(false);
	}

	public static FrontEnd GetInstance()
	{
		return s_Instance;
	}
	
	/// <summary>
	/// While booting, only the boot manager is checked and the method returns early. While
	/// preloading, Process is polled, and on completion the theme plays, the fade starts,
	/// Global_Root screens are added and the first screen opens in the same frame.
	/// </summary>
	void Update()
	{
		if( m_bStillBooting )
		{
			if( !BootManager.IsActive() )
			{
				m_bStillBooting = false;
				
				Log("BootManager done, start fade from white.");
				m_ScreenFade.BeginFade(ScreenFader.EFadeType.EFadeFromBlack);
			}
			return;
		}
		
		if( m_bPreloading )
		{
			if( PreloadedSceneManager.Process() )
			{
				Log (" ... preloading complete, start fade");
				ThemeTune.Play ("FrontEnd");
				m_ScreenFade.BeginFade( ScreenFader.EFadeType.EFadeFromBlack );
				m_bPreloading = false;
				
				GameObject go = SceneUtil.FindGameObject("Global_Root", true);
				DebugUtil.Assert(go != null, "Global_Root not found!");
				m_UIScreenManager.AddScreens(go, null);
				
				StartFirstScreen();
			}
		}

		
		if (Debug.isDebugBuild)
		{
			if (!m_bDevMenuLoaded && m_UIScreenManager.FindScreenByName("DevMenu") == null)
			{
				GameObject devMenuRoot = SceneUtil.FindGameObject("DevMenu_Root", false);
				if (devMenuRoot != null)
				{
					m_UIScreenManager.AddScreens(devMenuRoot, null);
					m_bDevMenuLoaded = true;
				}
			}
		}
		else
		{
			devMenuButton.SetActive(false);
		}

		if( !m_bPreloading )
		{
			// Store deliveries are checked only after preloading has finished.
			GameData.GetInstance().GetStoreData().CheckForDeliveries();
		}
		
		TouchUtil.Update();
		
		
		
		UpdateUI(Time.deltaTime);
	}

	void OnGUI()
	{
		// Fading is advanced only on Repaint events, and not at all while the boot manager is
		// active, which is instead told that a front-end render happened.
		if( Event.current.type.Equals(EventType.Repaint) )
		{
			if( BootManager.IsActive() )
			{
				BootManager.FrontEndRenderHasOccurred();
				return;
			}
			
			m_ScreenFade.UpdateAndRender(Time.deltaTime);
			
		}
	}
	
	/// <summary>
	/// Exit sequence: the screen manager becomes inactive and m_bExiting is set. After any current
	/// fade ends, a fade to black begins. When that fade has also ended, the screens are
	/// deinitialized, weapons are flushed and the loading screen runs.
	/// </summary>
	void UpdateUI( float fTimeStep )
	{
		UpdateBackgrounds(fTimeStep);
		

		// update UI screen manager
		if( m_UIScreenManager.IsActive() )
		{
			m_UIScreenManager.Process(fTimeStep);
			
			// has the screen ended?
			if( !m_UIScreenManager.IsActive() )
			{
				m_bExiting = true;
			}
		}

		// waiting to finish at the end...
		if( m_bExiting && !m_ScreenFade.IsFading() )
		{
			// start the fade once we're done with everything else
			if( !m_bFrontEndFadingOut )
			{
				m_ScreenFade.BeginFade( ScreenFader.EFadeType.EFadeToBlack );
				m_bFrontEndFadingOut = true;
			}
			else	// we're now done with the fade, clean up and move on
			{
				m_UIScreenManager.Deinit();

				// flush the weapon lookup
				WeaponManager.GetInstance().FlushWeapons();

				Globals.RunLoadingScreen();
			}
		}
		
		
		// The UI root stays active while screens run, while fading out, or while either background
		// is still partly visible.
		m_UIRoot.SetActive( m_UIScreenManager.IsActive() || m_bFrontEndFadingOut || m_fBlurredBackgroundAlpha>0 || m_fDefaultBackgroundAlpha>0 );
		
		
	}
	
	
	/// <summary>
	/// The map is wanted when the current, next or previous screen uses the Map background. The
	/// default background fades in only when the current screen is Default and the next one is
	/// absent or also Default. Example: a 0.1 s step adds 0.2 to the default alpha, so a full
	/// default fade takes 0.5 s and a blur fade 0.25 s.
	/// </summary>
	void UpdateBackgrounds( float fTimeStep=0 )
	{
		
		const float kBlurFadeRate = 4.0f;
		
		bool bAnyoneWantsMap = false;
		
		
		if( m_bPreloading )
		{
			return;
		}
			
		UIScreen CurScreen = null;
		UIScreen NextScreen = null;
		UIScreen PrevScreen = null;
		
		CurScreen  = m_UIScreenManager.GetCurrentScreen();
		NextScreen = m_UIScreenManager.GetNextScreen();
		PrevScreen = m_UIScreenManager.GetPrevScreen();
		
		
		// if we want the map, show the map.
		// (this will use the blurred background or not depending on individual screen settings)
		if( CurScreen != null && CurScreen.BackgroundType == EUIBackground.Map ||
		    NextScreen != null && NextScreen.BackgroundType == EUIBackground.Map ||
		    PrevScreen != null && PrevScreen.BackgroundType == EUIBackground.Map )
		{
			bAnyoneWantsMap = true;
		}
		
		
		// see if we want the default background
		bool bWantsDefault_FadeIn = false;
		if( CurScreen != null && CurScreen.BackgroundType == EUIBackground.Default )
		{
			if( NextScreen == null || NextScreen.BackgroundType == EUIBackground.Default )
			{
				bWantsDefault_FadeIn = true;
			}
		}
		
		const float kBackgroundFadeRate = 2.0f;
		
		
		// With neither a current nor a next screen, the default alpha is frozen at its present
		// value.
		if( CurScreen != null || NextScreen != null )
		{
			// Default background
			if( bWantsDefault_FadeIn )
			{
				m_fDefaultBackgroundAlpha = Mathf.Min( m_fDefaultBackgroundAlpha + fTimeStep*kBackgroundFadeRate, 1.0f);
			}
			else
			{
				m_fDefaultBackgroundAlpha = Mathf.Max( m_fDefaultBackgroundAlpha - fTimeStep*kBackgroundFadeRate, 0);
			}
		}		
		
		m_DefaultBackgroundRoot.SetActive( m_fDefaultBackgroundAlpha > 0 );
		m_DefaultBackgroundPanel.alpha = m_fDefaultBackgroundAlpha;
		
		
		// see if we want the blurred background
		bool bWantsBlurred = false;
		// Blur is wanted when the current screen is Blurred or BlurredMap and the next screen is
		// absent or also blurred, or, between screens, when the previous one was blurred.
		if( (CurScreen != null )  &&		// cur
			(CurScreen.BackgroundType == EUIBackground.Blurred || CurScreen.BackgroundType == EUIBackground.BlurredMap ) && 
			(NextScreen == null || NextScreen.BackgroundType == EUIBackground.Blurred || NextScreen.BackgroundType == EUIBackground.BlurredMap) )
		{
			// fade in
			if( m_fBlurredBackgroundAlpha == 0 )
			{
				// The blurred texture is regenerated only when fading in from fully transparent.
				m_BlurScript.UpdateBlurredTexture();
			}
			
			bWantsBlurred = true;
		}
		else if( (CurScreen == null) &&
				 (PrevScreen != null) &&
				 ( PrevScreen.BackgroundType == EUIBackground.Blurred || PrevScreen.BackgroundType == EUIBackground.BlurredMap ) )
		{
			if( m_fBlurredBackgroundAlpha == 0 )
			{
				m_BlurScript.UpdateBlurredTexture();
			}
			
			bWantsBlurred = true;
		}
		
		// With no previous screen the alpha jumps straight to 1. The fade-out runs only while a
		// current screen exists, so the blur holds during screen changes.
		if( bWantsBlurred )
		{
			if( m_UIScreenManager.GetPrevScreen() == null )
			{
				// if we want to fade in from scratch, skip the gammut and use the first frame
				m_fBlurredBackgroundAlpha = 1.0f;
			}
			m_fBlurredBackgroundAlpha = Mathf.Min( m_fBlurredBackgroundAlpha + fTimeStep*kBlurFadeRate, 1.0f );
		}
		else if( CurScreen != null )
		{
			// only fade out once we've gone back to a non-blurred screen
			m_fBlurredBackgroundAlpha = Mathf.Max( m_fBlurredBackgroundAlpha - fTimeStep*kBlurFadeRate, 0.0f );
		}

		
		// if the render textures have been lost, then we need to repaint the map
		if( m_fBlurredBackgroundAlpha > 0 && m_BlurScript.RenderTargetsLost() )
		{
			// The map pieces are re-enabled and NGUI draw calls rebuilt before the blur script
			// handles the lost render targets.
			NGUITools.SetActive( m_MapBG, true );
			NGUITools.SetActive( m_MapOrigin, true );
			UIPanel.RebuildAllDrawCallsNow();
			m_BlurScript.DealWithLostRenderTargets();
		}

		
		m_BlurredBackgroundRoot.SetActive( m_fBlurredBackgroundAlpha > 0 );
		m_BlurredBackgroundPanel.alpha = m_fBlurredBackgroundAlpha;
		
		
		
		// make sure aspect ratio is correct
		if( m_fBlurredBackgroundAlpha > 0 )
		{
			// Example: at 1920x1080 the quad's x scale becomes about 1.78, leaving y and z
			// unchanged.
			float fCorrectAspectRatio =  (float)ScreenResizeManager.width / (float)ScreenResizeManager.height;
			
			Vector3 v3LocalScale = m_BlurredBackgroundQuad.transform.localScale;
			v3LocalScale.x = fCorrectAspectRatio;
			m_BlurredBackgroundQuad.transform.localScale = v3LocalScale;
		}


		
		// do we need to keep the map turned on?
		if( m_fBlurredBackgroundAlpha < 1 && m_fDefaultBackgroundAlpha < 1 )
		{
			// if we don't completely cover the screen...
			if( CurScreen == null || CurScreen.BackgroundType != EUIBackground.None )
			{
				// ...we still need the map
				bAnyoneWantsMap = true;
			}
		}
		
		
		// The map is also kept on while neither background is fully opaque and the current screen
		// is absent or not of type None; SetActive is called only when the state differs.
		if( m_MapBG.activeInHierarchy != bAnyoneWantsMap || m_MapOrigin.activeInHierarchy != bAnyoneWantsMap )
		{
			m_MapBG.SetActive( bAnyoneWantsMap );
			m_MapOrigin.SetActive( bAnyoneWantsMap );
		}
	}


	/// <summary>
	/// Raycasts up to 2500 units through the front-end 2D camera on the menus layer. On a miss it
	/// finds Global_Camera_2D once, caches it in a static field and raycasts on the global layer.
	/// Needs s_Instance to have been set by Start.
	/// </summary>
	static public bool IsScreenPointOverUIButton( Vector3 vPos )
	{
		Ray ray = s_Instance.m_FrontEndCamera2D.camera.ScreenPointToRay(vPos);
		if (Physics.Raycast(ray, 2500f, s_Instance.m_iLayerMask))
		{
			return true;
		}
		
		// fallback to the global layer, if one exists
		if( s_goGlobalCamera == null )
		{
			GameObject go = SceneUtil.FindGameObject("[Global]", false);
			if( go != null )
			{
				s_goGlobalCamera = SceneUtil.FindChildGameObject(go, "Global_Camera_2D", false).GetComponent<Camera>();
			}
		}
		
		if( s_goGlobalCamera != null )
		{
			ray = s_goGlobalCamera.camera.ScreenPointToRay(vPos);
			if (Physics.Raycast(ray, 2500f, s_iGlobalLayerMask))
			{
				return true;
			}
		}
		
		
		return false;
	}
	
	
	public float GetBlurredBackgroundAlpha()
	{
		return m_fBlurredBackgroundAlpha;
	}
	
	
	public bool IsFullScreenFadeActive()
	{
		return m_ScreenFade.IsFading();
	}
	
	// Performance OPTIMIZATION using static vars to cache all these Gameobject Referneces
	private void GetGameObjectReferences()
	{
		// The camera and info bar are reset to null first, so they stay null when [Global] is
		// absent.
		goGlobal = SceneUtil.FindGameObject("[Global]", false);
		goGlobalCamera = null;
		goInfoBar = null;
		
		if (goGlobal != null)
		{
			goGlobalCamera = SceneUtil.FindChildGameObject(goGlobal, "Global_Camera_2D", false);
			goInfoBar = SceneUtil.FindChildGameObject(goGlobal, "GlobalInfoBar", false);
		}
		
		frontEndRoot = SceneUtil.FindGameObject("FrontEnd_Root", true);
		devMenuButton = SceneUtil.FindChildGameObject(frontEndRoot, "FrontEnd_MainMenu_DevMenu", true);
	}
	
	// When our app is resumed!
	void OnApplicationPause(bool pauseStatus)
	{
		// A false pauseStatus means the app is resuming.
		if (!pauseStatus)
		{
			if (!s_ReturningFromThirdParty)
			{
				ServeBootAd();
			}
			else
			{
				s_ReturningFromThirdParty = false;
			}
		}
	}
	
	void ServeBootAd()
	{
	}
}
