/*
 * Runs one gameplay level as a per-scene singleton state machine, plus a coin-drop helper and a
 * camera image effect. Awake sets up shared systems and leaves the state in Preload. Update then
 * waits for preloading to finish, calls Initialize once, and from then on runs the Intro,
 * Gameplay, Paused and Results states. Each state change is only requested; the next Update runs
 * the old state's exit code and the new state's enter code. Exit, restart, revive and continue set
 * a flag and start a fade to black, and the scene unloads or reloads only once that fade is done.
 * LootManager turns a running coin total into coin pickups, and NightVisionEffect blits the camera
 * image through a copy of a material with a random noise offset.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

//*****************************************************************************
//
// Gameplay states
//
//*****************************************************************************

/// <summary>
/// Gameplay state manager
/// </summary>
public class Gameplay : MonoBehaviour
{

    //*****************************************************************************
    //
    // Class methods
    //
    //*****************************************************************************

    /// <summary>
    /// Init Gameplay singleton
    /// </summary>
    private void Awake() 
    {
        // Terminate if this script was loaded alongside another scene
        int iGameplayCount = FindObjectsOfType(typeof(Gameplay)).Length;
        // Each of these named root objects marks a scene that already owns the frame, such as
        // boot, loading or front end, so a Gameplay found next to one of them is an extra copy.
        bool bBooter = GameObject.Find("[Booter]") != null;
        bool bLoadingScreen = GameObject.Find("[LoadingScreen]") != null;
        bool bFrontEnd = GameObject.Find("[FrontEnd]") != null;
        if (iGameplayCount > 1 || bLoadingScreen || bFrontEnd || bBooter)
        {
            Log("Unwanted gameplay script terminated! (normal if on-demand additive load occured)");
            // Set before DestroyImmediate, because OnDestroy runs during that call and must not
            // clear s_Instance, which belongs to the live instance.
            m_bUnwantedDuplicate = true;
            // The whole GameObject is removed at once, so the rest of Awake must not run; the
            // return keeps this copy from registering itself or changing global physics and camera
            // state.
            DestroyImmediate(gameObject);
            return;
        }

        // Clears leftover UI draw calls and unused assets from the previous scene, and refreshes
        // the player's lockouts and pools, before any level object is created.
        UIDrawCall.FlushAll();
        Resources.UnloadUnusedAssets();
        GameData.GetInstance().GetPlayerData().RefreshLockouts();
        PTPoolManager.Init();

        // PhysX ignore layer collisions
        Physics.IgnoreLayerCollision(0, 16);
        // IgnoreLayerCollision is a global physics setting, so these pairs (0 with 16, 2 with 12
        // and 13) stay disabled for every later scene too.
        Physics.IgnoreLayerCollision(2, 12);
        Physics.IgnoreLayerCollision(2, 13);

        // Disable any extra cameras rendering the default layer
        Camera[] zCameras = FindObjectsOfType(typeof(Camera)) as Camera[];
        // Switches off any extra camera that would draw the Default layer a second time. The main
        // camera is kept.
        foreach (Camera zCamera in zCameras)
        {
            // NameToLayer gives the layer index n and 1 << n is its bit in the mask. Default is
            // built-in layer 0, so the test is whether bit 1 of cullingMask is set.
            if ((zCamera.cullingMask & (1 << LayerMask.NameToLayer("Default"))) > 0 && zCamera != Camera.main)
            {
                zCamera.gameObject.SetActive(false);
            }
        }

        // Debug settings when level is run directly
        if (!Globals.LevelStartedFromFrontEnd())
        {
            // These inspector overrides apply only when the scene was opened directly, not reached
            // through the front end.
            if (m_DebugCheat)
                Globals.SetCheatEnabled(true);
            if (m_DebugRendering)
                Globals.SetDebugRenderingEnabled(true);
            // A stage of 0 means no start stage was chosen yet, so m_StageToTest is used only then
            // and never overrides a checkpoint stage.
            if (ScoreData.GetStageToStartFrom() == 0)
                ScoreData.SetStageToStartFrom(m_StageToTest);
        }

        // A fresh start offers perk selection and resets the revive count. A restart from a
        // checkpoint keeps both the chosen perks and the revives used so far.
        m_bSelectPerks = !ScoreData.IsRestartingFromCheckpoint();
        if (!ScoreData.IsRestartingFromCheckpoint())
        {
            GameData.GetInstance().GetPlayerData().ResetReviveCount();
        }

        // Registered only after the duplicate check, so GetInstance never returns a copy that is
        // being destroyed.
        s_Instance = this;

		Log("Gameplay script awake! " + System.DateTime.Now.ToString());

        // Frame-rate target and shader detail are set here for the level; the Preload state below
        // waits for the preloader before Initialize runs.
        PerformanceManager.SetTargetFramerate(true);
        PerformanceManager.ApplyShaderLOD();

        // This Unity game is still running yo
        m_eGameState = EGameState.Preload;
        // Current and target both start at Preload, so UpdateStateTransitions does nothing until
        // Initialize requests a real state.
        m_eTargetGameState = EGameState.Preload;
        m_fTimeInState = 0.0f;

        // Timing stuff
        m_bIntroTutorialDone = false;

        // Create player and entity managers
        m_EntityManager = new EntityManager(this);
        // Player is built here but finished in Initialize through LateInit, after preloading, so
        // its later setup can depend on loaded assets.
        m_Player = new Player(this);
    }

    //------------------------------------------------------------------------

    /// <summary>
    /// Initializes gameplay manager
    /// </summary>
    private void Initialize() 
    {
		// Runs exactly once, from Update, once the preloader reports done. The state it requests
		// takes effect in that same Update, so the Preload branch is never entered again.
		GameData gameData = GameData.GetInstance();
		
		GameDataChallenge challenge = gameData.GetCurrentChallenge();
		// Direct-launch test path. An inspector challenge ID wins. If that ID is not found, the
		// previously current challenge is used. If there is none, the first challenge of the level
		// whose ID matches the loaded scene name is used.
		if(!Globals.HaveBeenInFE() && m_ChallengeToTest != string.Empty)
		{
			GameDataChallenge currentChallenge = challenge;
			
			// This hack allows us to test out any level/challenge combo.
			challenge = gameData.FindChallengeByID(m_ChallengeToTest, false);
			if(challenge==null)
			{
				// if the challenge is not found, use
				// the previously selected challenge 
                challenge = currentChallenge; 
				if(currentChallenge==null)
				{
					// default level to the 1st challenge 
					// for the current level if it exists
                    challenge = gameData.FindLevelByLevelID(Application.loadedLevelName).GetChallenge(0);
				}
			}
			
			// Makes the chosen challenge the next level, so it is recorded in Globals and not only
			// held in a local variable.
			Globals.SetNextLevel(challenge);
		}
		
		// From here on challenge is dereferenced without a check, so one of the lookups above must
		// have found it.
		Log("***** Starting Challenge '" + challenge.GetName() + "' ***** " + challenge.GetID() + System.DateTime.Now.ToString());
		
		//Set level name for Umeng GA Service.
		Sky_setting.levelName = challenge.GetID();

        // Initialize gameplay systems
        m_Player.LateInit();
        // HUD and InGameUI are created after Player.LateInit, and later steps in this method use
        // m_InGameUI.
        m_HUD = new HUD(this);
        m_InGameUI = new InGameUI(this);

        // Canvas quad takes custom delta times
        m_ScreenFader = new ScreenFader();
        // Seeds the real-time clock that Update uses for the unpausable delta, so the first
        // measured delta spans one frame and not the whole preload time.
        m_fLastFrameTime = Time.realtimeSinceStartup;

        // Create game mode object        
        if (challenge.GetGameMode() == EGameMode.EndlessChallenge)
            m_GameMode = GetComponent<GameModeEndlessChallenge>();
        else
            m_GameMode = GetComponent<GameModeShootingGallery>();

        // Every later call to m_GameMode assumes it is set, so a scene missing the matching
        // component stops here.
        DebugUtil.Assert(m_GameMode != null, "GameMode script (" + challenge.GetGameMode() + ") not found!");

        // Initialize prefab pools
        GlobalPrefabs.InitPools();
        // Order matters: pools first, then load and initialise weapons, then load and
        // pre-instantiate spawnables, and only then start the game mode, which can rely on all of
        // them.
        GlobalWeaponEffects.InitPools();

        // Load all of the weapons
        WeaponManager.GetInstance().LoadWeapons();

        // Initialize them
        WeaponManager.GetInstance().InitWeapons();

        // Startup spawnable prefabs and pre-instantiate assets
        SpawnablePrefabManager.GetInstance().LoadPrefabs();
        SpawnablePrefabManager.GetInstance().PreInstantiatePrefabs();

        // Initialize game mode
        m_GameMode.Initialize();

        // Tell game data that the player has started a level
        challenge.OnChallengeStarted();

        // Play the theme music
        ThemeTune.Fade(1.0f);
        // Sets the fade to full and starts the challenge's own track.
        ThemeTune.Play( challenge.GetThemeTune() );
		
		// The global info and button bars are front-end UI and are hidden for the level.
		PTGlobalInfoBar.GetInstance().Hide(true);
		PTGlobalButtonBar.GetInstance().Hide(true);	

        // show perk selection dialog?
        if (m_bSelectPerks)
            if (m_GameMode.GetCurrentStage() == 0)
            {
                // go to perk selection dialog
                gameData.GetPerkData().PreparePerks(gameData.GetCurrentChallenge());

                // Perk selection is shown only on a fresh start at stage 0. The game goes to
                // Paused (time scale 0) with m_bIntroReturningFromPerkSelect set, so the Intro
                // entered afterwards keeps its progress.
                m_InGameUI.ActivateScreen("Dialog_PerkSelect", EUIScreenActivate.SkipFadeIn);

                RequestNewState(EGameState.Paused);
                m_bIntroReturningFromPerkSelect = true;
            }
            else
                RequestNewState(EGameState.Intro);
        else RequestNewState(EGameState.Intro);

    }

    //------------------------------------------------------------------------

    private void OnApplicationQuit() 
    {
        // CleanUp reads this to skip HUD cleanup while the application is closing.
        m_bApplicationQuit = true;
    }
        
    //------------------------------------------------------------------------

    /// <summary>
    /// Cleanup and free heap memory
    /// </summary>
    /// <param name="bRestartingSameLevel">Unloading because we are restarting current level?</param>
    private void CleanUp(bool bRestartingSameLevel = false ) 
    {
        // When restarting the same level, weapons and spawnable prefabs stay loaded so the reload
        // is faster. The pools are flushed in both cases.
        Log("Restarting same level = " + bRestartingSameLevel);

        m_GameMode.CleanUp();
        // The HUD is cleaned up only when it exists and the application is not closing.
        if (m_HUD != null && !m_bApplicationQuit) //Stop crash on win
            m_HUD.CleanUp();
        m_InGameUI.Deinit();

        // Cleanup all the weapons
        WeaponManager.GetInstance().CleanUp();

        // Unload all weapons and assets if not restarting
        if (!bRestartingSameLevel)
        {
            // Only on a real exit: weapons and prefabs are unloaded and the front-end music
            // resumes.
            WeaponManager.GetInstance().FlushWeapons();
            SpawnablePrefabManager.GetInstance().FlushPrefabs();

            // Back to lobby theme
            ThemeTune.Play("FrontEnd");
        }

        // Pools are flushed last, after the mode, HUD, UI and weapons have released their objects.
        PTPoolManager.Flush();
    }
        
    //------------------------------------------------------------------------

    /// <summary>
    /// Cleanup singleton
    /// </summary>
    private void OnDestroy() 
    {
        // A duplicate destroyed in Awake must leave the live instance's s_Instance in place.
        if (!m_bUnwantedDuplicate)
        {
            Log();
            s_Instance = null;
        }
    }

    
    //*****************************************************************************
    //
    // Game logic
    //
    //*****************************************************************************

    /// <summary>
    /// Updates gameplay singleton
    /// </summary>
    private void Update() 
	{
        // Scaled time, so it is 0 while Paused sets timeScale to 0. Anything that must keep moving
        // during a pause uses GetUnpausableDeltaTime instead.
        float fDeltaTime = Time.deltaTime;

        // Preloader needs at least one update() and render() before creating a loading texture.
		if( m_eGameState == EGameState.Preload )
		{
			// Waits until the preloader finishes and the boot manager is inactive. Update returns
			// early every frame until then, so nothing below runs during preload.
			if( PreloadedSceneManager.Process() && !BootManager.IsActive() )
			{
			  	Initialize();

                // Fade in from black on first gameplay level frame
                m_ScreenFader.BeginFade( ScreenFader.EFadeType.EFadeFromBlack );
            }
            else
            {
                // Wait until the preloading is complete
                return;
            }
        }

		// ExitPaused does not restore time at once. The time scale goes back to 1 only after the
		// UI backdrop has faded fully out, so play resumes behind a clear screen.
		if( m_bUnpauseWhenFadeComplete )
		{
			if(m_InGameUI.GetUIBackdropAlpha() <= 0.0f )
			{
                Time.timeScale = 1.0f;
                m_bUnpauseWhenFadeComplete = false;
			}
		}

        // Process state transitions first
        UpdateStateTransitions();

        // Update the state
        switch (m_eGameState)
        {
            case EGameState.Intro:
                UpdateIntro(fDeltaTime);
                break;

            case EGameState.Gameplay:
                UpdateGameplay(fDeltaTime);
                break;

            case EGameState.Paused:
                UpdatePaused(fDeltaTime);
                break;

            case EGameState.Results:
                UpdateResults(fDeltaTime);
                break;

            default:
                break;
        }
		
        // Update HUD    
        m_HUD.Update();

        // Update overlay UI
        m_InGameUI.Update();

		// Toggle UI exclusive mode
		bool bEnabled = true;
        // A fully opaque backdrop hides the scene, so the gameplay camera is switched off while it
        // covers everything and back on as soon as alpha falls below 1.
        if (m_InGameUI.GetUIBackdropAlpha() >= 1.0f)
			bEnabled = false;
        Camera zCam = GetActiveCamera();
        if (zCam) 
		{
			zCam.enabled = bEnabled;
		}

        // Record time info
        m_fTimeInState += fDeltaTime;

        // Calculate time while paused etc
        float fRealTimeNow = Time.realtimeSinceStartup;
        // Real elapsed time is clamped to between 0 and 0.05 s and then smoothed by 10% per frame.
        // Example: smoothed 0.0333 and real 0.05 give 0.0333 + 0.1 × 0.0167 ≈ 0.035.
        float fRealDeltaTime = MathUtil.Clamp( (fRealTimeNow - m_fLastFrameTime), 0.0f, 0.05f);
        m_fUnpausableDeltaTime = MathUtil.Lerp(m_fUnpausableDeltaTime, fRealDeltaTime, 0.1f );
        m_fLastFrameTime = fRealTimeNow;
    }

    /// <summary>
    /// The fader is driven from OnGUI with the unpausable delta, so fades keep running while time
    /// scale is 0.
    /// </summary>
    void OnGUI()
    {
        // Only do UI rendering on re-paint only
        if (Event.current.type.Equals(EventType.repaint))
        {
            // Null checks cover OnGUI calls made before Initialize has created the fader and UI.
            if (m_ScreenFader != null)
                m_ScreenFader.UpdateAndRender( GetUnpausableDeltaTime() );
            if (m_InGameUI != null)
                m_InGameUI.DebugRender();
        }
    }
   
    //*****************************************************************************
    //
	// State code
	//
	//*****************************************************************************

    // Tell the game manager to transition on next update
    private void RequestNewState(EGameState eState)
    {
        // Only stores the target. UpdateStateTransitions applies it at the start of the next
        // Update, and the last request before then wins.
        m_eTargetGameState = eState;
    }

    //------------------------------------------------------------------------

    // Process state transitions
    private void UpdateStateTransitions()
    {
        // State change
        if (m_eTargetGameState != m_eGameState)
        {
            // With this false the block always runs, so every state change resets the timer and
            // runs both the exit and the enter code.
            bool bLimboTransition = false;

            if (!bLimboTransition)
            {
                // Reset time
                m_fTimeInState = 0.0f;

                // Run exit code for old state
                switch (m_eGameState)
                {
                    // Exit code runs while m_eGameState is still the old state and
                    // m_eTargetGameState is already the new one; ExitGameplay reads the target to
                    // decide whether to hide the HUD.
                    case EGameState.Intro:
                        ExitIntro();
                        break;

                    case EGameState.Gameplay:
                        ExitGameplay();
                        break;

                    case EGameState.Paused:
                        ExitPaused();
                        break;

                    case EGameState.Results:
                        ExitResults();
                        break;

                    default:
                        break;
                }

                // Change states
                m_eGameState = m_eTargetGameState;

                // Run enter code for new state
                switch (m_eGameState)
                {
                    // Only one transition happens per Update. A request made inside an enter
                    // handler is applied on the following frame.
                    case EGameState.Intro:
                        EnterIntro();
                        break;

                    case EGameState.Gameplay:
                        EnterGameplay();
                        break;

                    case EGameState.Paused:
                        EnterPaused();
                        break;

                    case EGameState.Results:
                        EnterResults();
                        break;

                    default:
                        break;
                }
            }
        }
    }

    //*****************************************************************************
    //
    // In level intro code
    //
    //*****************************************************************************

    private void EnterIntro()
    {
        // Intro is entered both at level start and after each tutorial or perk dialog, so these
        // flags tell a return apart from a fresh intro.
        Log();

        // Reset popup opening status if haven't just returned from UI dialog
        if (!(m_bIntroReturningFromDialog || m_bIntroReturningFromTutorial || m_bIntroReturningFromPerkSelect))
        {
            // A fresh intro, such as for a new stage, starts the tutorial check and popups from
            // scratch. A return from a dialog keeps them, so the tutorial is not shown twice.
            m_bIntroPopupStarted = false;
            m_bIntroTutorialDone = false;
        }
        // The return markers last for one entry only.
        m_bIntroReturningFromTutorial = false;
        m_bIntroReturningFromDialog = false;
        m_bIntroReturningFromPerkSelect = false;
    }

    //------------------------------------------------------------------------

    private void ExitIntro()
    {
        Log();
    }

    //------------------------------------------------------------------------

    private void UpdateIntro(float fTimeStep)
    {
        // While the tutorial is pending, it is shown only when the challenge has one, has earned
        // no stars yet, and the game is on stage 0; otherwise the tutorial step is marked done at
        // once.
        GameDataChallenge challenge = GameData.GetInstance().GetCurrentChallenge();

        // Play tutorial if required
        if (!m_bIntroTutorialDone)
        {
            bool bTutorial = (challenge.GetTutorial() != null) && (challenge.GetBestStars() == 0);
            if (bTutorial && (m_GameMode.GetCurrentStage() == 0))
			{				
                // Waits until the intro camera has under 0.05 s left and no fade is running. It
                // then opens the tutorial and pauses, and the return marker lets ResumeIntro come
                // back without reshowing it.
                if ((m_Player.GetIntroCameraTimeLeft() < 0.05f) && !m_ScreenFader.IsFading())
				{
					UIScreen_Dialog_Tutorial.GetInstance().SetTutorial(challenge.GetTutorial());
                    m_InGameUI.ActivateScreen("Dialog_Tutorial", EUIScreenActivate.Normal);
                    RequestNewState(EGameState.Paused);
                    m_bIntroTutorialDone = true;
                    m_bIntroReturningFromTutorial = true;
				}
			}
			else
			{
				m_bIntroTutorialDone = true;
			}
		}
		else
		{
            // Start the level intro popups once the intro camera is nearly done
            if (!m_InGameUI.IsActive() && !m_bIntroPopupStarted &&
                m_Player.GetIntroCameraTimeLeft() < 0.75f)
            {
                m_bIntroPopupStarted = true;
                m_HUD.StartLevelIntro();
            }
		}
		
        // In level intro popups
        if (m_bIntroPopupStarted)
        {
            // Both checks run every frame while the popups run. Gameplay is requested when the HUD
            // reports the intro done, and the HUD is shown with unlocked scoreboxes once its timer
            // is under 0.6.
            if (m_HUD.IsLevelIntroDone())
            {
                RequestNewState(EGameState.Gameplay);
            }
            if (m_HUD.GetLevelIntroTimer() < 0.6f)
            {
				m_HUD.LockScoreboxes( false );
                m_HUD.Show(false);
            }
        }

        // The game mode and player keep updating during the intro, so camera moves and stage setup
        // go on behind the popups.
        m_GameMode.UpdateGameMode(fTimeStep);
        m_Player.Update(fTimeStep);
 	}

    //*****************************************************************************
    //
    // Gameplay code
    //
    //*****************************************************************************

    void EnterGameplay()
    {
        Log();

        // Shown on every entry, including resumes from pause.
        m_HUD.Show(false);
    }

    //------------------------------------------------------------------------

    void ExitGameplay()
    {
        Log();

        // Hidden only when leaving for some state other than Paused or Results. EnterPaused hides
        // it itself, and Results keeps it.
        if (!(m_eTargetGameState == EGameState.Paused || m_eTargetGameState == EGameState.Results))
        {
            m_HUD.Hide(false);
        }

        // Achievements are saved each time gameplay is left, including every pause.
        PTAchievements.GetInstance().Save();
    }

    //------------------------------------------------------------------------

    void UpdateGameplay(float fTimeStep)
    {
        // if a modal dialog is active, dont update
        if (UIScreenManager.GetInstance().IsModalDialogActive())
            return;

		// The HUD button or Escape pauses, but only when no in-game UI screen is already open. The
		// return skips this frame's mode and player update.
		if( m_HUD.WasPausePressed() || Input.GetKeyDown(KeyCode.Escape) )
		{
			if( !m_InGameUI.IsActive() )
			{
				Log("Pause button pressed!");
                m_InGameUI.ActivateScreen("PauseMenu", EUIScreenActivate.Normal);
                RequestNewState(EGameState.Paused);
                ThemeTune.SetEnergyDrinkFX( 0.0f );
				return;
            }			
        }

        m_GameMode.UpdateGameMode(fTimeStep);

        // Stage-end handling waits while any UI screen is open. It is checked again each frame, so
        // a stage end is never lost, only delayed.
        if (m_GameMode.IsStageFinished())
		{
			// Can't move to next bit if we're doing something else
			if (!m_InGameUI.IsActive()) 
			{
                // OnStageEnd(true) marks the last stage of the challenge, won or lost, and only
                // then is the score's challenge end recorded.
                if (m_GameMode.IsLevelFinished() || m_GameMode.IsLevelFailed())
                {
                    m_Player.OnStageEnd(true);
					ScoreData.GetInstance().OnChallengeEnd();
                }
                else
                {
                    m_Player.OnStageEnd(false);
                }

                // Both a finished and a failed level go to Results, which decides between success
                // and failure screens. Otherwise the mode moves to the next stage and the intro
                // plays again.
                if( m_GameMode.IsLevelFinished() )
				{
					RequestNewState(EGameState.Results);
				}
				else if( m_GameMode.IsLevelFailed() )
				{
					RequestNewState(EGameState.Results);
				}
				else
				{
					m_GameMode.AdvanceToNextStage();
					ShowLevelIntro();
				}
			}
		}

        m_Player.Update(fTimeStep);
    }

    //------------------------------------------------------------------------

    private void GotoChallengeResults()
    {
        // Picks the per-stage or whole-challenge results screen. The state stays Results.
        GameDataChallenge challenge = GameData.GetInstance().GetCurrentChallenge();

		if (challenge.GetUseStageResults())
        {
            m_InGameUI.ActivateScreen("StageResults", EUIScreenActivate.Normal);
        }
        else
        {
            m_InGameUI.ActivateScreen("ChallengeResults", EUIScreenActivate.Normal);
        }
    }

    //------------------------------------------------------------------------

    private void GotoChallengeFailed()
    {
        // The fail screen is shown from Paused, so the restart or exit chosen there completes in
        // UpdatePaused.
        m_InGameUI.ActivateScreen("ChallengeFailed", EUIScreenActivate.Normal);
        Sky_setting.LevelFail = true;
        RequestNewState(EGameState.Paused);
    }

    //*****************************************************************************
    //
    // Pause code
    //
    //*****************************************************************************

    void EnterPaused()
    {
        Log();

        m_HUD.Hide(false);
        // Stopping scaled time freezes physics and scaled deltas. The reload loop sound is stopped
        // by hand because the time scale does not stop audio.
        Time.timeScale = 0.0f;
        
        StopRechargingSound();
        
        // Init flags
        m_bExitGame = false;
        m_bRestartLevel = false;
    }

    //------------------------------------------------------------------------

    void ExitPaused()
    {
        Log();

		// Only a real pause with time scale 0 defers the unpause to Update, until the UI backdrop
		// has faded out.
		if( Time.timeScale <= 0.0f )
		{
            m_bUnpauseWhenFadeComplete = true;
        }
    }

    //------------------------------------------------------------------------

    void UpdatePaused(float fTimeStep)
    {
        // Each pending action waits for its fade to black to finish before leaving the scene.
        if (m_bExitGame)
        {
            if (!m_ScreenFader.IsFading())
            {
				// Players with a VIP level below 3 see an ad on exit.
				if(GameData.GetInstance().VipLevel()<3){
					CustomMogo.showAds();
				}
                // Before leaving: pending coop events are flushed, weapon deals are updated from
                // the first weapon of the challenge, and the game is saved. Then the front end is
                // set as the next scene, the level is fully cleaned up, and the loading screen
                // runs.
                GameData.GetInstance().GetCoopData().FlushEvents();

				GameDataChallenge challenge = GameData.GetInstance().GetCurrentChallenge();
                WeaponDealManager.UpdateDeals( challenge.GetWeapons()[0].m_eWeaponClass );

                Log("Exiting to main menu");
                GameData.GetInstance().Save();
                Globals.SetNextScene("FrontEnd");
                CleanUp();
                Globals.RunLoadingScreen();
            }
        }
        else if( m_bRestartLevel )
		{
			if(!m_ScreenFader.IsFading())
			{
                // If we're restarting the level upon unpause from a fail state,
                // don't flush events we may have already sent
				if(!ScoreData.IsRestartingFromCheckpoint())
                	GameData.GetInstance().GetCoopData().FlushEvents();

                // Time scale is restored by hand because this reload never runs ExitPaused.
                Time.timeScale = 1.0f;

                Log("Restarting level");
                // The restart keeps weapons and prefabs loaded, then reloads the scene.
                CleanUp( true );
                ReloadLevel();
            }
        }
    }

    //*****************************************************************************
    //
    // Event Handlers
    //
    //*****************************************************************************

    /// <summary>
    /// Resume from intro popups/tutorial popup
    /// </summary>
    public void ResumeIntro()
    {
		// Player data is saved before going back to Intro from a tutorial or perk dialog.
		// EnterIntro keeps intro progress because the return marker is set.
		GameData.GetInstance().SavePlayerData();
        RequestNewState(EGameState.Intro);
    }
	
	
    //------------------------------------------------------------------------

    /// <summary>
    /// Resume gameplay
    /// </summary>
    public void ResumeGameplay()
    {
        if (m_Player != null)
        {
            // Clears swipe input made while paused, so it does not act once play resumes.
            m_Player.ResetSwipeActions();
        }

        RequestNewState( EGameState.Gameplay );
    }

    //------------------------------------------------------------------------

    /// <summary>
    /// Continue from the results dialog
    /// </summary>
    public void ResultsContinue()
    {
        // On a finished level the game exits to the menu. Otherwise the next stage starts with a
        // fresh intro.
        if (m_GameMode.IsLevelFinished())
        {
            Exit();
        }
        else
        {
            // Start the next stage
            m_GameMode.AdvanceToNextStage();
            ShowLevelIntro();
        }
    }

    //------------------------------------------------------------------------

    /// <summary>
    /// Go to the level intro state
    /// </summary>
    public void ShowLevelIntro()
    {
		// The OnLevelIntroDone() event will catch this
		// and resume gameplay in HUD
		// Go to virtual intro
		RequestNewState(EGameState.Intro); 
    }

    //------------------------------------------------------------------------

    /// <summary>
    /// Event that will cause main menu to be loaded.
    /// </summary>
    public void Exit() 
    {
        // Passing false and 0 clears any restart checkpoint, so the next run of this level starts
        // from the beginning.
        ScoreData.BeforeLevelUnloads(false, 0);

        // The exit itself happens in UpdatePaused or UpdateResults once this fade ends.
        m_ScreenFader.BeginFade( ScreenFader.EFadeType.EFadeToBlack );
        m_bExitGame = true;

        // From Gameplay the state is set straight to Paused. No exit or enter handler runs, so
        // EnterPaused cannot clear m_bExitGame, and UpdatePaused picks up the exit on the next
        // frame.
        if (m_eGameState == EGameState.Gameplay)
        {
            m_eTargetGameState = EGameState.Paused;
            m_eGameState = EGameState.Paused;
        }
    }

    public void Revive()
    {
        // Records a checkpoint at the current stage, so the reload resumes there with
        // IsRestartingFromCheckpoint true. Perk selection and the revive count reset are then
        // skipped.
        ScoreData.GetInstance().RecordRevive();
        ScoreData.BeforeLevelUnloads(true, m_GameMode.GetCurrentStage());
		
        m_ScreenFader.BeginFade(ScreenFader.EFadeType.EFadeToBlack);
        // Completes in UpdatePaused or UpdateResults, whichever state is current, once the fade
        // ends.
        m_bRestartLevel = true;
    }

    public void RestartLevel()
    {
        // A retry clears the checkpoint, unlike Revive, so the level restarts from its first stage
        // with perk selection again.
        ScoreData.GetInstance().RecordRetry();
		
        // Clear restart checkpoint
        ScoreData.BeforeLevelUnloads(false, 0);

        m_ScreenFader.BeginFade(ScreenFader.EFadeType.EFadeToBlackWithLoadingMessage);
        m_bRestartLevel = true;

        // Umeng statistic.
        Umeng.GA.StartLevel(Sky_setting.levelName);
    }

    //------------------------------------------------------------------------

    public void ContinueEndless()
    {
        // Works like Revive but without recording a revive, and fades with the loading message.
        ScoreData.BeforeLevelUnloads(true, m_GameMode.GetCurrentStage());

        m_ScreenFader.BeginFade(ScreenFader.EFadeType.EFadeToBlackWithLoadingMessage);
        m_bRestartLevel = true;
    }

    //*****************************************************************************
    //
    // Results code
    //
    //*****************************************************************************

    void EnterResults()
    {
        // A one-second pause before the results screen. A failed level gets none, so its decision
        // runs on the first Results frame.
        m_fResultsDelay = 1.0f;
        if (m_GameMode.IsLevelFailed())
        {
            m_fResultsDelay = 0.0f;
        }
    }

    //------------------------------------------------------------------------

    void ExitResults()
    {
    }

    //------------------------------------------------------------------------

    void UpdateResults(float fTimeStep)
    {
        // The player keeps updating in Results, even though scaled time may be 0.
        if (m_Player != null)
        {
            m_Player.Update(fTimeStep);
        }

        // Counted down with the unpausable delta. Example: 1.0 at about 0.033 per frame goes
        // negative after about 30 frames, and the block inside runs on that single frame.
        if (m_fResultsDelay >= 0.0f)
        {
            m_fResultsDelay -= GetUnpausableDeltaTime();

            // For showing the 'combo level' points float-up
            m_GameMode.GetComboSystem().Update(GetUnpausableDeltaTime());

            if (m_fResultsDelay < 0.0f)
            {
                GameDataChallenge challenge = GameData.GetInstance().GetCurrentChallenge();
                // Check for fail
                bool bGoalsComplete = ScoreData.GetInstance().AreChallengeGoalsComplete();
                // A level that ended without failing but with goals not met is forced to a
                // ChallengeFailed result before the outcome is read.
                if (!bGoalsComplete && (!m_GameMode.IsLevelFailed()))
                {
                    m_GameMode.SetStageEnded(EStageResult.ChallengeFailed, true);
                }

                // Success keeps the state at Results. Failure goes to Paused through
                // GotoChallengeFailed, so later exit or restart is handled by whichever state is
                // current.
                bool isLastLevelCompleted = !m_GameMode.IsLevelFailed() && bGoalsComplete;
                if (isLastLevelCompleted)
                    GotoChallengeResults();
                else
                    GotoChallengeFailed();

                // Recorded for both outcomes, together with the challenge's own end event.
                GameData.GetInstance().GetPlayerData().SetLastChallengeCompleted(challenge.GetID());

				challenge.OnChallengeEnded(isLastLevelCompleted);
            }
        }
        else if (m_bExitGame)
        {
            // Exit from the results screen. It follows the same steps as UpdatePaused's exit
            // except the VIP ad and the save.
            if (!m_ScreenFader.IsFading())
            {
                GameData.GetInstance().GetCoopData().FlushEvents();

				GameDataChallenge challenge = GameData.GetInstance().GetCurrentChallenge();
                WeaponDealManager.UpdateDeals(challenge.GetWeapons()[0].m_eWeaponClass);

                Log("Exiting to main menu");
                Globals.SetNextScene("FrontEnd");
                CleanUp();
                Globals.RunLoadingScreen();
            }
        }
        else if (m_bRestartLevel)
        {
            // A restart from a won results screen always flushes coop events.
            if (!m_ScreenFader.IsFading())
            {
                // If we're restarting the level upon unpause from a win state,
                // flush events so we don't over-count
				GameData.GetInstance().GetCoopData().FlushEvents();

                // Double safety 
                Time.timeScale = 1.0f;

                Log("Restarting level");
                CleanUp(true);
                ReloadLevel();
            }
        }
    }

    //------------------------------------------------------------------------

    /// <summary>
    /// Reload current level (loadingscreen will be displayed if cfg says so)
    /// </summary>
    private void ReloadLevel()
    {
        // The configuration decides between going through the loading screen and reloading the
        // current scene by name directly.
        if (PerformanceManager.ForceReloadOnRetry())
            Globals.RunLoadingScreen();
        else
            Application.LoadLevel(Application.loadedLevelName);
    }
    
    //*****************************************************************************
    //
    // Accessor methods
    //
    //*****************************************************************************

    public EntityManager GetEntityManager() { return m_EntityManager; }

    //------------------------------------------------------------------------

    public HUD GetHUD() { return m_HUD; }

    //------------------------------------------------------------------------

    public InGameUI GetInGameUI() { return m_InGameUI; }

    //------------------------------------------------------------------------

    public bool IsPaused()
    {
        // Derived from the current state, so during the frame after a request these still report
        // the old state.
        return (m_eGameState == EGameState.Paused);
    }

    //------------------------------------------------------------------------

    public bool IsInLevelIntro()
    {
        return (m_eGameState == EGameState.Intro);
    }

    //------------------------------------------------------------------------

    public bool IsInGameplayState()
    {
        return (m_eGameState == EGameState.Gameplay);
    }

    //------------------------------------------------------------------------

    public float GetUnpausableDeltaTime()
    {
        return m_fUnpausableDeltaTime;
    }

    //------------------------------------------------------------------------

    public Camera GetCamera()
    {
        // The camera getters delegate to the Player, which exists from Awake on.
        return m_Player.GetCamera();
    }

    //------------------------------------------------------------------------

    public Camera GetBlurCamera()
    {
        return m_Player.GetBlurCamera();
    }

    //------------------------------------------------------------------------

    public Camera GetActiveCamera()
    {
        return m_Player.GetActiveCamera();
    }

    //------------------------------------------------------------------------

    public ComboSystem GetComboSystem() 
    {
        // Valid only after Initialize, since the game mode is assigned there.
        return m_GameMode.GetComboSystem();
    }
    
    //*****************************************************************************
    //
    // Everything below this is done
    //
    //*****************************************************************************

    public static Gameplay GetInstance() { return s_Instance; }

    //------------------------------------------------------------------------

    public Player GetPlayer() { return m_Player; }

    //------------------------------------------------------------------------

    public GameMode GetGameMode() { return m_GameMode; }

    //------------------------------------------------------------------------

    public void OnStageStart() 
    {
        // Forwards the stage start to the player and then the HUD.
        m_Player.OnStageStart(); 
        m_HUD.OnStageStart();
	}

    //------------------------------------------------------------------------

    private void StopRechargingSound()
    {
        // Each link from the reload animation to its audio source is checked for null before the
        // sound is stopped.
        GameObject zReloadingAnim = GetPlayer().GetWeapon().GetReloadingAnim();
		if( zReloadingAnim != null )
		{
            MultiAudioTrigger zMultiAudioTrigger = zReloadingAnim.GetComponent<MultiAudioTrigger>();
            if (zMultiAudioTrigger != null)
            {
                AudioSource zSource = zMultiAudioTrigger.GetAudioSource();
                if (zSource != null)
                {
                    zSource.Stop();
                }
            }
        }
    }
    
    //*****************************************************************************
    //
    // Class variables
    //
    //*****************************************************************************

    public bool m_DebugRendering = false;
    /// <summary>
    /// Inspector debug options that apply only when the level is launched directly, not from the
    /// front end.
    /// </summary>
    public bool m_DebugCheat = false;
    public string m_ChallengeToTest = string.Empty;
    public int m_StageToTest = 0;

    /// <summary>
    /// Set in Awake after the duplicate check and cleared in OnDestroy by the same instance.
    /// </summary>
    private static Gameplay s_Instance = null;

    // Global application state
    private bool m_bUnwantedDuplicate = false;
    /// <summary>
    /// m_eGameState is the running state. m_eTargetGameState is the pending request and differs
    /// from it only until the next UpdateStateTransitions.
    /// </summary>
    private EGameState m_eGameState = EGameState.Preload;
    private EGameState m_eTargetGameState = EGameState.Preload;
    private float m_fTimeInState = 0.0f;
    /// <summary>
    /// Real time of the last Update, the base for the unpausable delta.
    /// </summary>
    private float m_fLastFrameTime = 0.0f;                      // Frame rate independent GUI updates
    /// <summary>
    /// Results countdown in seconds. Once it is negative, UpdateResults moves on to its exit and
    /// restart branches.
    /// </summary>
    private float m_fResultsDelay = 0.0f;
    /// <summary>
    /// Smoothed real frame time, starting at about 1/30 s. It keeps UI fades and result timings
    /// moving while time scale is 0.
    /// </summary>
    private float m_fUnpausableDeltaTime = 0.033333335f;

    private GameMode m_GameMode = null;
    private HUD m_HUD = null;
    private InGameUI m_InGameUI = null;
    private EntityManager m_EntityManager = null;
    private Player m_Player = null;

    private ScreenFader m_ScreenFader = null;
	
	/// <summary>
	/// True on a fresh start and false on a checkpoint restart; decides whether Initialize offers
	/// perk selection.
	/// </summary>
	private bool m_bSelectPerks = false;

    // ========================================================================
    // intro vars

    // Flow through
    private bool m_bIntroTutorialDone = false;
    /// <summary>
    /// Markers for returning into Intro from a dialog. EnterIntro reads them to keep intro
    /// progress, then clears them.
    /// </summary>
    private bool m_bIntroReturningFromDialog = false;
    private bool m_bIntroReturningFromTutorial = false;
    private bool m_bIntroReturningFromPerkSelect = false;

    // Timings
    private bool m_bIntroPopupStarted = false;

    // ========================================================================

    // Pause vars
    private bool m_bExitGame = false;
    /// <summary>
    /// Pending end-of-level actions, cleared on each entry to Paused and acted on once the fade to
    /// black ends.
    /// </summary>
    private bool m_bRestartLevel = false;

    // Application vars
    private bool m_bApplicationQuit = false;
	/// <summary>
	/// Set by ExitPaused and cleared by Update once the backdrop has faded out and the time scale
	/// is back to 1.
	/// </summary>
	private bool m_bUnpauseWhenFadeComplete = false;

	static string s_LogPrefix = "Gameplay";
    public static void Log(string strString = "")
    {
        // Writes to the Unity console with no prefix.
        Debug.Log(strString);
    }
}

//*****************************************************************************
//
// Loot manager
//
//*****************************************************************************

/// <summary>
/// Service class to Gameplay
/// </summary>
public class LootManager
{

    //*****************************************************************************
    //
    // Class methods
    //
    //*****************************************************************************

    /// <summary>
    /// Constructor
    /// </summary>
    public LootManager()
    {
        // The running coin total starts at zero and carries over between kills for as long as this
        // object lives.
        m_fAccumulatedCoins = 0.0f;
    }

    //------------------------------------------------------------------------

    public static void Log(string strString = "")
    {
    }

    //*****************************************************************************
    //
	// Event Handlers
	//
	//*****************************************************************************

    /// <summary>
    /// Spawn loot for a given shootable entity hit
    /// </summary>
    /// <param name="shootable"></param>
    public void SpawnLoot(PTShootableGameObject shootable)
    {
        // Coin value is built as base × enemy-level scaling × 1.25 for special agents × a VIP
        // bonus (1.05, 1.1 or 1.25 for levels 1 to 3; other levels get none) × the coin magnet
        // bonus.
        float fLootChanceMult = 1.0f;
		float fBaseCoinValue = shootable.m_BaseCoinValue;
		
		// Apply multiplier by enemy level
		fBaseCoinValue = GameData.GetInstance().GetEnemyData().ScaleCoinsForLevel( fBaseCoinValue, shootable.GetLevel() );

		// Special agent cost boost
		if (GameData.GetInstance().IsSpecialAgent())
		{
			fBaseCoinValue *= 1.25f;
		}

		if(GameData.GetInstance().VipLevel() > 0)
		{
			if(GameData.GetInstance().VipLevel() == 1)
				fBaseCoinValue *= 1.05f;
			else if(GameData.GetInstance().VipLevel() == 2)
				fBaseCoinValue *= 1.1f;
			else if(GameData.GetInstance().VipLevel() == 3)
				fBaseCoinValue *= 1.25f;
		}
		
		//Apply perk bonuses to coin drops
		bool bCoinMagnetPerkActive = Gameplay.GetInstance().GetPlayer().IsPerkActive(EPerk.CoinMagnet);
		if ( bCoinMagnetPerkActive )
        {
			// The perk stat is a percentage bonus: a stat of 50 gives (100 + 50) × 0.01 = 1.5 ×
			// the value. The perk also doubles the drop chance and the coin cap.
			float fPerkCoinBonus = (100.0f + GameData.GetInstance().GetPerkStatValue(EPerk.CoinMagnet, EPerkStat.Coins)) * 0.01f;
			
			fBaseCoinValue *= fPerkCoinBonus;
			fLootChanceMult *= 2.0f; //Twice the chance of dropping first coin
		}
		
        // Value is added on every hit, dropped or not. Hits without a drop build up a larger
        // payout for a later drop.
        m_fAccumulatedCoins += fBaseCoinValue;

		float fRand = UnityEngine.Random.Range(0.0f, 1.0f);
		// Random value in 0 to 1 against the entity's drop chance. A chance of 0.3 with coin
		// magnet gives 0.6.
		if (fRand <= shootable.m_CoinDropChance * fLootChanceMult)
		{
			int iCoinsLeft = 0;
			bool bRanOutOfMoney = false;
			List<CoinToSpawn> spawnPosList = new List<CoinToSpawn>();
			
			int iMaxCoins = shootable.m_MaxCoinsDropped;
			if (bCoinMagnetPerkActive)
			{
				iMaxCoins *= 2;
			}	

            // Spawn the amount of coins that is possible from our accumulator value
            while (iCoinsLeft < iMaxCoins && !bRanOutOfMoney)
            {
                int iValue = GetCoinValue(m_fAccumulatedCoins);
                if (iValue > 0)
                {
                    Vector3 spawnPos = shootable.GetCenterPosInWorldCoords();
                    
					// Spawn coins from the upper chest of the enemy.
					Renderer renderer = shootable.GetRenderer();
					if (renderer != null)
					{
						// Lerp from -extent to +extent at 0.75 puts the spawn half an extent above
						// the bounds center, three quarters of the way up the renderer.
						spawnPos.y = renderer.bounds.center.y + Mathf.Lerp(-renderer.bounds.extents.y, renderer.bounds.extents.y, 0.75f);
					}
					
					Vector3 landingPos = Vector3.zero;
                    // A coin is only queued, and its value only taken from the total, if a landing
                    // spot exists. On failure the total keeps its value for later drops.
                    if (PTCoinPickUp.FindCoinLandingPos(spawnPos, out landingPos))
                    {
                        spawnPosList.Add(new CoinToSpawn(spawnPos, landingPos, iValue));
                        m_fAccumulatedCoins -= iValue;
                        ++iCoinsLeft;
                    }
                    else
                    {
                        bRanOutOfMoney = true;
                    }
                }
                else
                {
                    // Out of money
                    bRanOutOfMoney = true;
                }
            }

            // Coins are queued first so each instance learns its index and the total count.
            int iIncr = 0;
            foreach (CoinToSpawn coin in spawnPosList)
            {
                string strPrefabName = GetCoinPrefabName(coin.iValue);
                PTCoinPickUp coinPickUp = GlobalPrefabs.Instantiate(strPrefabName, coin.vSpawnPos, Quaternion.identity).GetComponent<PTCoinPickUp>();
                coinPickUp.Init(coin.vLandingPos, iIncr++, spawnPosList.Count);
                Log("Dropped a coin (" + coin.iValue + ")");
            }
            Log("After drops, coin accumulator value is " + (int)m_fAccumulatedCoins);
        }
        else
        {
            Log("Coin accumulator increased to " + (int)m_fAccumulatedCoins);
        }
    }

    /// <summary>
    /// Returns the largest coin value not above the total. Example: 49.9 gives 25, and anything
    /// under 1 gives 0, which ends the drop loop.
    /// </summary>
    public int GetCoinValue(float fAccumulatorValue)
    {
        if (fAccumulatorValue >= 500.0f)
			return 500;
		else if (fAccumulatorValue >= 250.0f)
			return 250;
        else if (fAccumulatorValue >= 100.0f)
            return 100;
        else if (fAccumulatorValue >= 50.0f)
            return 50;
        else if (fAccumulatorValue >= 25.0f)
            return 25;
        else if (fAccumulatorValue >= 10.0f)
            return 10;
        else if (fAccumulatorValue >= 5.0f)
            return 5;
        else if (fAccumulatorValue >= 1.0f)
            return 1;
        else
            return 0;
    }

    /// <summary>
    /// Maps each value GetCoinValue can return above 0 to a prefab name. Any other value asserts
    /// and returns a placeholder name.
    /// </summary>
    public string GetCoinPrefabName(int iValue)
    {
        if (iValue == 1)
            return "Coin_1";
        else if (iValue == 5)
            return "Coin_5";
        else if (iValue == 10)
            return "Coin_10";
        else if (iValue == 25)
            return "Coin_25";
        else if (iValue == 50)
            return "Coin_50";
        else if (iValue == 100)
            return "Coin_100";
        else if (iValue == 500)
            return "Coin_500";
		else if (iValue == 250)
			return "Coin_250";

        DebugUtil.Assert(false, "Not a valid coin denomination!");
        return "[InvalidCoin]";
    }

    //*****************************************************************************
    //
    // Class structures
    //
    //*****************************************************************************

    /// <summary>
    /// Structure for holding spawn positions of coins
    /// </summary>
    private struct CoinToSpawn
    {
        /// <summary>
        /// Holds the spawn point, landing point and value of a queued coin until it is created.
        /// </summary>
        public CoinToSpawn(Vector3 vSpawn, Vector3 vLand, int iVal)
        {
            vSpawnPos = vSpawn;
            vLandingPos = vLand;
            iValue = iVal;
        }

        public Vector3 vSpawnPos;   
        public Vector3 vLandingPos;
        public int iValue;
    }
    
    //*****************************************************************************
    //
    // Class vars
    //
    //*****************************************************************************

    float m_fAccumulatedCoins;
}

/// <summary>
/// Full-screen effect for a camera. Unity calls OnRenderImage after the camera renders, passing the
/// rendered image and the output target.
/// </summary>
public class NightVisionEffect : MonoBehaviour 
{
	/// <summary>
	/// Shared source material set in the inspector. It is never changed itself.
	/// </summary>
	public Material m_EffectMaterial;

	/// <summary>
	/// Per-object copy that receives the changing texture and noise values.
	/// </summary>
	protected Material m_MaterialInst;

	public void Start()
	{
		// Copying in Start means the changes made each frame do not touch the shared material
		// asset.
		m_MaterialInst = new Material(m_EffectMaterial);
	}
	
	public void OnRenderImage (RenderTexture src, RenderTexture dst) 
	{
		// The material pass runs only when Globals.IsUnityPro() is true.
		if(Globals.IsUnityPro())
		{
			// z and w are fixed at 1.5 and 1.25. x and y are rerolled every frame so the noise
			// moves.
			Vector4 sNoiseOffset = new Vector4(0.0f, 0.0f, 1.5f, 1.25f);
			sNoiseOffset.x = UnityEngine.Random.Range(0.0f, 1.0f);
			// The integer Range excludes 64, so k is 0 to 63 and y = 64k / 256 = k / 4. The result
			// is a multiple of 0.25 from 0 to 15.75.
			sNoiseOffset.y = (float)64 * UnityEngine.Random.Range(0, 64) / 256;
			
			m_MaterialInst.SetTexture("_MainTex", src);
			m_MaterialInst.SetVector("_NoiseOffset", sNoiseOffset);
			// Pass 0 of the copied material draws the source into the target, using _MainTex and
			// _NoiseOffset set just above.
			Graphics.Blit(src, dst, m_MaterialInst, 0);
		}
	}
}
