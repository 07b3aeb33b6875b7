/*
 * Drives the player's side of gameplay from one touch or mouse button. Each Update call runs a
 * state machine over EPlayerInputState that turns presses, holds, drags and swipes into shots,
 * aimed zoom, reloads, perks, grenade throws, melee and pickups. CheckForSwipeActions can switch
 * most states to melee, GetShotPosition turns the pointer into a screen-space shot point, and
 * DealMeleeDamage picks one best melee target. CheckKillCamConditions only raises a flag, which
 * Update turns into the kill camera at the end of the same call, while PlayerAttacked tracks
 * hitpoints and death. Update reads the weapon without a null check, so OnStageStart or
 * SwitchWeapon must assign one after Reset and before Update runs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

// **********************************************************************
public class Player
{
    /// <summary>
    /// Modes of the input state machine in Update. Inactive and Reloading share one handler. The
    /// other handled modes stay in place until their own exit test passes, and they return to
    /// Inactive or move on to another mode when it does.
    /// </summary>
    private enum EPlayerInputState
    {
        Inactive,
        Reloading,
        DryFiring,
        AutomaticWeaponFire,
        DraggingCrosshair,
        Melee_Begin,
        Melee,
        ReloadSwipe,
        PickupTap,
        KillCam,
        DraggingGrenade,
    }
    /// <summary>
    /// Shot offsets are fractions of screen height added to the pointer's y. The unaimed shot uses
    /// 0 and a fully aimed shot uses 0.185. The constructor shrinks both on physically tall
    /// screens.
    /// </summary>
    private const float m_fNormalShotYOffsetInitial = 0.0f;
    private const float m_fAimedShotYOffsetInitial = 0.185f;
    /// <summary>
    /// World-space distance from the camera that a killed enemy must exceed before the kill camera
    /// may start.
    /// </summary>
    private const float c_fMinRangeForKillCamera = 3.0f;
    private float m_fAimedShotYOffset = m_fAimedShotYOffsetInitial;
    /// <summary>
    /// Seconds a zoomable weapon's press must last in DraggingCrosshair before the crosshair and
    /// zoom are set up. Until then, shots aim from the unaimed position.
    /// </summary>
    private const float m_fDelayBeforeAiming = 0.075f;
    private const float m_fDelayBeforeAimingWithScope = 0.0f;
    /// <summary>
    /// Seconds of automatic fire before the crosshair appears and the camera starts zooming with
    /// the drag.
    /// </summary>
    private const float m_fDelayBeforeAutoFire = 0.075f;
    /// <summary>
    /// Seconds a touch must stay held after a pickup tap before Update turns it into a fresh press.
    /// </summary>
    private const float c_fPickupHoldTime = 0.2f;
    /// <summary>
    /// A melee swipe must cover c_fSwipeDistance of screen height horizontally within
    /// c_fMaxTimeForSwipe seconds of the press.
    /// </summary>
    private const float c_fMaxTimeForSwipe = 0.175f;
    private const float c_fSwipeDistance = 0.2f;
    /// <summary>
    /// Base flat distance for melee hits, in world units, scaled per character by its attack range
    /// multiplier.
    /// </summary>
    private const float c_fMeleeRange = 2.5f;
    /// <summary>
    /// Counts down in real time after death. The death sound plays once when it reaches zero.
    /// </summary>
    private float m_fDeathSoundTimer = 0.5f;
    private bool m_bShootingAllowed = true;
    private Gameplay m_Gameplay = null;
    private EntityManager m_EntityManager = null;
    private PlayerCamera m_PlayerCamera = null;
    private Weapon m_Weapon = null;
    private PlayerShotRaycaster m_ShotRaycaster = null;
    private PlayerPerks m_PlayerPerks = null;
    private EPlayerInputState m_eInputState = EPlayerInputState.Inactive;
    private HUDCrosshair m_Crosshair = null;
    private EMeleeDirection m_eMeleeDirection = EMeleeDirection.Right;
    private GrenadeAimingSystem m_GrenadeAiming = null;
    /// <summary>
    /// Origin of the current press, used for camera dragging while aiming and for measuring grenade
    /// drag length. Swipes keep their own origin below, so a swipe check never moves this one.
    /// </summary>
    private Vector3 m_vMouseDownPos = new Vector3();
    private Vector3 m_vMouseSwipeDownPos = new Vector3();
    private bool m_bDead = false;
    private float m_fNormalShotYOffset = m_fNormalShotYOffsetInitial;
    /// <summary>
    /// Shared by DryFiring, AutomaticWeaponFire and DraggingCrosshair. Each entry into those states
    /// sets it to 0.
    /// </summary>
    private float m_fPreAimTimer = 0.0f;
    /// <summary>
    /// Elapsed time of the current swipe window. A value of c_fMaxTimeForSwipe or more means no
    /// swipe can start until the next press resets it to 0.
    /// </summary>
    private float m_fSwipeTimer = c_fMaxTimeForSwipe;
    private float m_fAutoFireTimer = 0.0f;
    /// <summary>
    /// Positive only while a post-pickup hold is being timed.
    /// </summary>
    private float m_fPickupHoldTimer = 0.0f;
    private bool m_bDeathSoundPlayed = false;
    private HUDPerk m_CurrentPerk = null;
    /// <summary>
    /// Set by CheckKillCamConditions and consumed once at the end of Update, so the kill camera
    /// starts after that frame's input handling.
    /// </summary>
    private bool m_bTriggerKillCam = false;
    private float m_fWeaponSpeedMultiplier = 1.0f;
    /// <summary>
    /// Last frame's shooting permission. Update compares against it to detect the frame when
    /// shooting becomes allowed.
    /// </summary>
    private bool m_bPrevShootingAllowed = false;

    // ======================================================================
    public Player(Gameplay gameplayScript)
    {
        // The grenade aiming system must exist before Reset runs, because Reset calls its Reset.
        // Reset also leaves m_Weapon null until OnStageStart or SwitchWeapon.
        m_Gameplay = gameplayScript;
        m_EntityManager = m_Gameplay.GetEntityManager();
        m_PlayerCamera = new PlayerCamera(this);
        m_ShotRaycaster = new PlayerShotRaycaster(m_Gameplay, this);
        m_GrenadeAiming = new GrenadeAimingSystem();
        m_PlayerPerks = new PlayerPerks(this);
        Reset();

        // A dpi of 0 means Unity could not report it, so the default offsets are kept.
        if (Screen.dpi != 0)
        {
            // Account for bigger screens
            float fHeightInInches = Screen.height / Screen.dpi;
            if (fHeightInInches > 2.0f)
            {
                // Screens taller than 2 inches scale the offsets down. For example, 1536 px at 264
                // dpi is about 5.82 in, giving fScale = 1 + 3.82 / 2 ≈ 2.91 and an aimed offset of
                // 0.185 / 2.91 ≈ 0.064.
                float fScale = 1.0f + (fHeightInInches - 2.0f) / 2.0f;
                m_fNormalShotYOffset = m_fNormalShotYOffsetInitial / fScale;
                m_fAimedShotYOffset = m_fAimedShotYOffsetInitial / fScale;
            }
            Debug.Log("Player constructor - dpi " + Screen.dpi + " fHeightInInches " + fHeightInInches + " AimedShotYOffset " + m_fAimedShotYOffset + " " + System.DateTime.Now.ToString());
        }
    }

    // ======================================================================
    public void LateInit()
    {
        m_PlayerCamera.LateInit();
    }

    // ======================================================================
    public void Reset()
    {
        GameObject objGame = GameObject.Find("[Game]");
        DebugUtil.Assert(objGame != null);

        // Clearing m_bPrevShootingAllowed makes the next frame with shooting allowed count as a
        // rising edge. Reset leaves m_bDead, the perks and the timers as they are.
        m_Weapon = null;
        m_eInputState = EPlayerInputState.Inactive;
        m_Crosshair = null;
        m_bPrevShootingAllowed = false;
        m_GrenadeAiming.Reset();
    }

    // ======================================================================
    public void Update(float fTimeStep)
    {
        // TouchUtil is refreshed before any handler below reads TouchUtil.GetNumTouches.
        TouchUtil.Update();
        bool bInGameplayState = m_Gameplay.IsInGameplayState();
        bool bShootingAllowed = (bInGameplayState && m_bShootingAllowed);
        bool bStageFinished = m_Gameplay.GetGameMode().IsStageFinished();
        // A reload started outside this state machine, for example by SwitchWeapon, moves an idle
        // player into Reloading. The player then returns to Inactive when the reload ends.
        if (m_Weapon.IsReloading() && m_eInputState == EPlayerInputState.Inactive)
        {
            m_eInputState = EPlayerInputState.Reloading;
        }

        // bMouseDown starts as the press edge only. The blocks below may set it from bMouseHeld to
        // treat a continuing hold as a new press.
        bool bMouseDown = Input.GetMouseButtonDown(0);
        bool bMouseHeld = Input.GetMouseButton(0);

        // The death sound uses RealTime.deltaTime instead of fTimeStep. With the default 0.5 it
        // plays once, half a second after death.
        if (m_bDead)
        {
            m_fDeathSoundTimer -= RealTime.deltaTime;
            if (m_fDeathSoundTimer <= 0 && !m_bDeathSoundPlayed)
            {
                SoundManager.Play(SoundManager.ESound.Player_Dead);
                m_bDeathSoundPlayed = true;
            }
        }

        // After a pickup tap, releasing cancels the hold. Keeping the touch down for the full
        // c_fPickupHoldTime forces bMouseDown for one frame, so the same touch can start firing.
        if (m_fPickupHoldTimer > 0.0f)
        {
            if (!bMouseHeld)
            {
                m_fPickupHoldTimer = 0.0f;
            }
            else
            {
                m_fPickupHoldTimer -= RealTime.deltaTime;
                if (m_fPickupHoldTimer <= 0.0f)
                {
                    bMouseDown = true;
                }
            }
        }

        // On the frame shooting becomes allowed, a touch that is already held counts as a press.
        // The player does not have to lift and press again.
        if (bShootingAllowed && !m_bPrevShootingAllowed)
        {
            bMouseDown = bMouseHeld;
        }
        m_bPrevShootingAllowed = bShootingAllowed;

        // When a reload finishes, a held touch fires straight away through the same bMouseDown
        // substitution.
        if (m_eInputState == EPlayerInputState.Reloading && !m_Weapon.IsReloading())
        {
            m_eInputState = EPlayerInputState.Inactive;
            bMouseDown = bMouseHeld;
        }

        switch (m_eInputState)
        {
            case EPlayerInputState.Inactive:
            case EPlayerInputState.Reloading:
                {
                    // A dead player's input is ignored in these states. Only the shared timers and
                    // camera below keep running.
                    if (m_bDead)
                    {
                        break;
                    }
                    // Checks run in priority order: reload button, perk button, pickup tap, melee
                    // swipe, then firing. Only the first one that matches acts this frame.
                    bool bReloadPressed = m_Gameplay.GetHUD().CheckForReloadPress();
                    bool bPerkPressed = m_Gameplay.GetHUD().CheckForPerkPress();
                    if (bReloadPressed)
                    {
                        if (!m_Weapon.IsReloading())
                        {
                            m_Gameplay.GetHUD().BeginReloadSwipe();
                            m_eInputState = EPlayerInputState.ReloadSwipe;
                        }
                    }
                    else if (bPerkPressed)
                    {
                        m_CurrentPerk = m_Gameplay.GetHUD().GetPerkPressed();
                        // Grenades begin a drag-to-throw. The press position becomes the drag
                        // origin that the DraggingGrenade handler measures against on release.
                        if (m_CurrentPerk.m_ePerk == EPerk.Grenades)
                        {
                            m_eInputState = EPlayerInputState.DraggingGrenade;
                            m_vMouseDownPos = Input.mousePosition;
                            m_GrenadeAiming.Init();
                            m_CurrentPerk.m_Perk.SetThrowing(true);
                        }

                        // Tap-to-activate perks spend one equipped unit and start immediately. A
                        // perk that is already active is not activated twice.
                        if (m_CurrentPerk.m_Perk.IsTapToActivate() && !IsPerkActive(m_CurrentPerk.m_ePerk))
                        {
                            m_CurrentPerk.m_Perk.DecrementEquippedQuantity();
                            m_PlayerPerks.ActivatePerk(m_CurrentPerk.m_ePerk);
                            Gameplay.GetInstance().GetHUD().UpdatePerk(m_CurrentPerk);
                            (PTAchievements.GetInstance().GetAchievement("Achievement_Gadgeteer") as Achievement_Counter).Increment(1);
                        }
                    }
                    else if (CheckForPickUpTaps())
                    {
                        // Opens the hold window that the pickup block near the top of Update
                        // counts down.
                        m_fPickupHoldTimer = c_fPickupHoldTime;
                    }
                    else if (CheckForSwipeActions(fTimeStep, true))
                    {
                        // Do nothing
                    }
                    else
                    {
                        // Firing needs no reload in progress, a fresh press not over a HUD button,
                        // and shooting allowed.
                        if (!m_Weapon.IsReloading())
                        {
                            bool bAimingLocked = GameDataPlayer.IsLockedOut(EPlayerLockouts.Aiming);
                            if (bMouseDown)
                            {
                                Vector3 vMouseDownPos = Input.mousePosition;
                                m_vMouseDownPos = vMouseDownPos;
                                if (bShootingAllowed && !m_Gameplay.GetHUD().MouseOverHUDButton(vMouseDownPos))
                                {
                                    if (m_Weapon.GetLoadedAmmo() > 0)
                                    {
                                        // Zoomable single-shot weapons go to DraggingCrosshair to
                                        // aim, unless aiming is locked out; then they fire at
                                        // once. Other single-shot weapons fire on press.
                                        if (m_Weapon.IsZoomable() && !m_Weapon.IsAutomatic())
                                        {
                                            if (bAimingLocked)
                                            {
                                                m_ShotRaycaster.Fire(m_Weapon, GetShotPosition(1.0f), 0f);
                                            }
                                            else
                                            {
                                                m_fPreAimTimer = 0.0f;
                                                m_Crosshair = null;
                                                m_eInputState = EPlayerInputState.DraggingCrosshair;
                                            }
                                        }
                                        else if (!m_Weapon.IsAutomatic())
                                        {
                                            m_ShotRaycaster.Fire(m_Weapon, GetShotPosition(1.0f), 0f);
                                        }
                                        else
                                        {
                                            // Automatic weapons fire the first shot on the press
                                            // itself. m_fAutoFireTimer starts at 0, so the next
                                            // shot waits a full GetTimeBetweenShots interval.
                                            m_ShotRaycaster.Fire(m_Weapon, GetShotPosition(1.0f), 0f);
                                            m_fAutoFireTimer = 0.0f;
                                            m_fPreAimTimer = 0.0f;
                                            m_Crosshair = null;
                                            m_Weapon.BeginAutoFireSFX();
                                            m_eInputState = EPlayerInputState.AutomaticWeaponFire;
                                        }
                                    }
                                    else
                                    {
                                        // With no loaded ammo, a press enters DryFiring, and the
                                        // dry fire is applied when the touch is released.
                                        m_fPreAimTimer = 0.0f;
                                        m_eInputState = EPlayerInputState.DryFiring;
                                    }
                                }
                            }
                        }
                    }
                    break;
                }

            case EPlayerInputState.DryFiring:
                {
                    m_fPreAimTimer += fTimeStep;
                    // Releasing the touch applies the dry fire and returns to Inactive. A swipe
                    // meanwhile can still switch to melee.
                    if (!Input.GetMouseButton(0))
                    {
                        m_Weapon.DryFired();
                        m_eInputState = EPlayerInputState.Inactive;
                    }
                    CheckForSwipeActions(fTimeStep, true);
                    break;
                }

            case EPlayerInputState.AutomaticWeaponFire:
                {
                    // Automatic fire stops on release, on death, or when shooting stops being
                    // allowed. Each case turns off the loop sound and zoom.
                    bool bEndAutoFire = (!Input.GetMouseButton(0) || m_bDead || !bShootingAllowed);
                    if (bEndAutoFire)
                    {
                        m_Weapon.EndAutoFireSFX();
                        m_eInputState = EPlayerInputState.Inactive;
                        m_PlayerCamera.Zoom(false, 0.0f);
                    }
                    else
                    {
                        float fCrosshairMixAmount = 0.0f;
                        Vector3 vShotPos;
                        // For the first m_fDelayBeforeAutoFire seconds, shots use the unaimed
                        // position with no crosshair. After that, the crosshair is added once and
                        // the camera zoom follows the drag from the press origin.
                        if (m_fPreAimTimer < m_fDelayBeforeAutoFire)
                        {
                            m_fPreAimTimer += fTimeStep;
                            vShotPos = GetShotPosition(1.0f);
                            fCrosshairMixAmount = 1.0f;
                        }
                        else
                        {
                            if (m_Crosshair == null)
                            {
                                m_Crosshair = m_Gameplay.GetHUD().AddAimingCrosshair(GetShotPosition(0.0f));
                                m_PlayerCamera.InitZoom(GetShotPosition(0.75f), GetShotPosition(0.0f));
                            }
                            // The mix is the inverse of zoom. For example, a zoom of 0.4 gives a
                            // mix of 0.6, and Zoom(true, 0.4) keeps the camera at the same level
                            // it reported.
                            fCrosshairMixAmount = MathUtil.Clamp(1.0f - m_PlayerCamera.GetZoomAmount(), 0.0f, 1.0f);
                            m_PlayerCamera.Zoom(true, 1.0f - fCrosshairMixAmount);
                            m_PlayerCamera.Drag(m_vMouseDownPos, Input.mousePosition);
                        }
                        vShotPos = GetShotPosition(fCrosshairMixAmount);
                        if (m_Crosshair != null)
                        {
                            m_Gameplay.GetHUD().UpdateCrosshair(m_Crosshair, vShotPos, fCrosshairMixAmount);
                        }

                        m_fAutoFireTimer += fTimeStep;
                        // Fires as many shots as the elapsed time allows and carries the remainder
                        // forward. With 0.1 s between shots and a 0.25 s step, two shots fire and
                        // 0.05 s remains.
                        while (m_fAutoFireTimer >= m_Weapon.GetTimeBetweenShots())
                        {
                            m_fAutoFireTimer -= m_Weapon.GetTimeBetweenShots();

                            if (m_Weapon.GetLoadedAmmo() > 0)
                            {
                                // For a mix between 0 and 1, this works out to the mix itself,
                                // clamped to that range.
                                float fZoomAmount = 1.0f - MathUtil.Clamp(1.0f - fCrosshairMixAmount, 0.0f, 1.0f);
                                m_ShotRaycaster.Fire(m_Weapon, GetShotPosition(fZoomAmount), 1.0f);
                            }
                            else
                            {
                                m_Weapon.DryFired();
                                m_Weapon.EndAutoFireSFX();
                                m_PlayerCamera.Zoom(false, 0.0f);
                                m_eInputState = EPlayerInputState.Inactive;
                            }
                        }
                        // CheckForSwipeActions has already switched the state to Melee_Begin when
                        // it returns true. Only the sound and zoom still need stopping here.
                        if (CheckForSwipeActions(fTimeStep, true))
                        {
                            m_Weapon.EndAutoFireSFX();
                            m_PlayerCamera.Zoom(false, 0.0f);
                        }
                    }
                    break;
                }

            case EPlayerInputState.DraggingCrosshair:
                {
                    bool bIsSniperRifle = (m_Weapon.m_Class == EWeaponClass.SniperRifle);
                    Vector3 vShotPos;
                    float fCrosshairMixAmount = 1.0f;
                    bool bZoomedOutFully = (m_PlayerCamera.GetZoomAmount() >= 1.0f);
                    bool bMouseUp = !Input.GetMouseButton(0);
                    // Starting from m_bDead means death, like a second finger, ends aiming without
                    // a shot.
                    bool bTwoTouchesDetected = m_bDead;
                    if (TouchUtil.GetNumTouches() > 1)
                    {
                        bTwoTouchesDetected = true;
                    }

                    // Non-sniper weapons set up the crosshair and zoom once, on the frame the
                    // timer crosses m_fDelayBeforeAiming. At 0.033 s steps, that is the third
                    // frame (0.099 s). Sniper rifles skip the crosshair and call InitZoom on every
                    // pre-aim frame.
                    if (m_fPreAimTimer < m_fDelayBeforeAiming)
                    {
                        m_fPreAimTimer += fTimeStep;
                        vShotPos = GetShotPosition(1.0f);
                        if (m_fPreAimTimer >= m_fDelayBeforeAiming || bIsSniperRifle)
                        {
                            if (bIsSniperRifle)
                            {
                                m_Crosshair = null;
                            }
                            else
                            {
                                m_Crosshair = m_Gameplay.GetHUD().AddAimingCrosshair(GetShotPosition(0.0f));
                            }
                            m_PlayerCamera.InitZoom(GetShotPosition(1.0f), GetShotPosition(0.0f));
                        }
                    }
                    else
                    {
                        // After the delay, the shot point moves with zoom. At full zoom the mix is
                        // 0, which gives the fully aimed position. Sniper rifles drive the HUD
                        // scope, and other weapons drive the crosshair.
                        fCrosshairMixAmount = MathUtil.Clamp(1.0f - m_PlayerCamera.GetZoomAmount(), 0.0f, 1.0f);
                        vShotPos = GetShotPosition(fCrosshairMixAmount);

                        if (!bTwoTouchesDetected)
                        {
                            if (bIsSniperRifle)
                            {
                                m_Gameplay.GetHUD().SetScopeTarget(vShotPos, true);
                                m_Gameplay.GetHUD().SetScopeAnim(m_PlayerCamera.GetZoomAmount(), m_Weapon.GetZoomOutSpeed(), bZoomedOutFully);
                            }
                            else
                            {
                                m_Gameplay.GetHUD().UpdateCrosshair(m_Crosshair, vShotPos, fCrosshairMixAmount);
                            }
                            m_PlayerCamera.Zoom(true, 1.0f - fCrosshairMixAmount);

                            m_PlayerCamera.Drag(m_vMouseDownPos, Input.mousePosition);
                        }
                    }
                    // Releasing a sniper rifle before zoom reaches 0.1 is turned into the no-fire
                    // exit path. It leaves aiming without shooting instead of taking a barely
                    // aimed shot.
                    if (bMouseUp && bIsSniperRifle && m_PlayerCamera.GetZoomAmount() < 0.1f)
                    {
                        bMouseUp = false; // Can't cancel sniper rifle
                        bTwoTouchesDetected = true;
                    }

                    // A release fires from the current aimed position. The two-touch or death path
                    // exits without firing. Both paths reset zoom.
                    if (bMouseUp || bTwoTouchesDetected)
                    {
                        if (!bTwoTouchesDetected)
                        {
                            m_ShotRaycaster.Fire(m_Weapon, GetShotPosition(fCrosshairMixAmount), 1.0f);
                        }
                        m_PlayerCamera.Zoom(false, 0.0f);
                        m_eInputState = EPlayerInputState.Inactive;
                    }
                    if (CheckForSwipeActions(fTimeStep, true))
                    {
                        m_PlayerCamera.Zoom(false, 0.0f);
                    }
                    break;
                }

            case EPlayerInputState.ReloadSwipe:
                {
                    bool bReload = false;
                    // The HUD runs the reload swipe gesture. A true return means it finished, and
                    // bReload tells whether it completed as a reload or was abandoned.
                    if (m_Gameplay.GetHUD().UpdateReloadSwipe(out bReload))
                    {
                        if (bReload)
                        {
                            m_Weapon.Reload(true, false, false, true);
                            m_eInputState = EPlayerInputState.Reloading;
                        }
                        else
                        {
                            m_eInputState = EPlayerInputState.Inactive;
                        }
                    }
                    break;
                }

            case EPlayerInputState.Melee_Begin:
                {
                    // Melee starts only once the weapon is free of any previous melee or reload.
                    // The swing sound and melee score entry come with the start. Damage is applied
                    // while the weapon reports its hit moment.
                    if (!m_Weapon.IsMeleeing() && !m_Weapon.IsReloading())
                    {
                        m_eInputState = EPlayerInputState.Melee;
                        m_Weapon.Melee(m_eMeleeDirection);
                        SoundManager.Play(SoundManager.ESound.Melee_Swing);
                        ScoreData.GetInstance().AddMelee();
                    }
                    else if (m_Weapon.IsMeleeing() && m_Weapon.ShouldApplyMeleeDamage())
                    {
                        DealMeleeDamage();
                    }
                    break;
                }

            case EPlayerInputState.Melee:
                {
                    // After the swing ends, the state waits for the touch to be lifted. A held
                    // finger therefore does not carry into the firing logic. A swipe during the
                    // swing can queue another melee.
                    if (!m_Weapon.IsMeleeing())
                    {
                        if (!Input.GetMouseButton(0))
                        {
                            m_eInputState = EPlayerInputState.Inactive;
                        }
                    }
                    else
                    {
                        if (m_Weapon.ShouldApplyMeleeDamage())
                        {
                            DealMeleeDamage();
                        }
                        CheckForSwipeActions(fTimeStep, true);
                    }
                    break;
                }

            case EPlayerInputState.DraggingGrenade:
                {
                    // While the touch is held and the stage is not finished, aiming keeps
                    // updating. Release, or the end of the stage, resolves the throw.
                    if (Input.GetMouseButton(0) && !bStageFinished)
                    {
                        m_GrenadeAiming.Update();
                    }
                    else
                    {
                        Vector3 vDist = (m_vMouseDownPos - Input.mousePosition);
                        // Drag length is scaled to a 640-unit screen height and must exceed 40 to
                        // throw. On a 1280 px tall screen, a 100 px drag gives 50 and throws,
                        // while 70 px gives 35 and only cancels.
                        float fDist = vDist.magnitude / Screen.height * 640.0f;

                        bool bThrew = false;
                        if (fDist > 40.0f)
                        {
                            bThrew = m_GrenadeAiming.ThrowGrenade();

                        }

                        // A unit is spent only when ThrowGrenade reports a throw. The throwing
                        // flag, current perk and aiming are cleared either way.
                        if (bThrew)
                        {
                            m_CurrentPerk.m_Perk.DecrementEquippedQuantity();
                            Gameplay.GetInstance().GetHUD().UpdatePerk(m_CurrentPerk);
                        }

                        m_eInputState = EPlayerInputState.Inactive;
                        m_CurrentPerk.m_Perk.SetThrowing(false);
                        m_CurrentPerk = null;
                        m_GrenadeAiming.Reset();
                    }
                    break;
                }

            case EPlayerInputState.KillCam:
                {
                    // Game time scale follows the kill camera each frame. Input here only checks
                    // pickups, and the state ends when the camera's kill-cam timer runs out.
                    Time.timeScale = m_PlayerCamera.GetKillCamTimeScale();

                    CheckForPickUpTaps();    // Always check for pickup taps, in case perk uses animation

                    float fKillCamTimer = m_PlayerCamera.GetKillCamTimer();
                    if (fKillCamTimer <= 0.0f)
                    {
                        KillCam_End();
                    }
                    break;
                }
        }

        // KillCam_Begin runs after the switch, so it overrides whatever state the handlers above
        // left this frame.
        if (m_bTriggerKillCam)
        {
            m_bTriggerKillCam = false;
            KillCam_Begin();
        }

        // Perks advance on Gameplay's unpausable delta time, while the camera uses fTimeStep.
        float fUnpausableDeltaTime = Gameplay.GetInstance().GetUnpausableDeltaTime();
        m_PlayerPerks.UpdatePerks(fUnpausableDeltaTime);
        m_PlayerCamera.Update(fTimeStep);
    }

    // ======================================================================
    public float GetAimAmountForTutorial()
    {
        // Reports zoom only during crosshair dragging. Automatic-fire zoom reports 0.
        if (m_eInputState == EPlayerInputState.DraggingCrosshair)
        {
            return m_PlayerCamera.GetZoomAmount();
        }
        return 0.0f;
    }

    // ======================================================================
    private bool CheckForSwipeActions(float fTimeStep, bool bCanMelee = true)
    {
        // A new press restarts the swipe origin and window. Presses over the reload slider are
        // skipped, so the reload gesture is not read as a melee swipe.
        if (Input.GetMouseButtonDown(0) && !m_Gameplay.GetHUD().MouseOverReloadSlider())
        {
            m_vMouseSwipeDownPos = Input.mousePosition;
            m_fSwipeTimer = 0;
        }

        bool bMoving = false;
        if (Input.GetMouseButton(0) || bMoving)
        {
            if (m_fSwipeTimer < c_fMaxTimeForSwipe || bMoving)
            {
                // Melee swipes need gameplay state, shooting permission, a living player, a weapon
                // that can melee, and no melee lockout.
                if (m_Gameplay.IsInGameplayState() && m_bShootingAllowed && !m_bDead && m_Weapon.CanMelee() && !GameDataPlayer.IsLockedOut(EPlayerLockouts.Melee))
                {
                    // The delta is measured in screen heights. On a 1080 px screen, 250 px right
                    // and 50 px up gives x ≈ 0.23 and y ≈ 0.05. That passes both the 0.2 distance
                    // test and the more-horizontal-than-vertical test, and produces a Right melee.
                    Vector3 vMouseDelta = Input.mousePosition - m_vMouseSwipeDownPos;
                    vMouseDelta *= (1.0f / Screen.height);

                    if (Mathf.Abs(vMouseDelta.x) > c_fSwipeDistance || bMoving)
                    {
                        if (Mathf.Abs(vMouseDelta.y) < Mathf.Abs(vMouseDelta.x) || bMoving)
                        {
                            if (!bMoving)
                            {
                                if (vMouseDelta.x > 0.0f)
                                {
                                    m_eMeleeDirection = EMeleeDirection.Right;
                                }
                                else
                                {
                                    m_eMeleeDirection = EMeleeDirection.Left;
                                }
                            }
                            else
                            {
                                if (UnityEngine.Random.Range(0, 2) == 0)
                                {
                                    m_eMeleeDirection = EMeleeDirection.Right;
                                }
                                else
                                {
                                    m_eMeleeDirection = EMeleeDirection.Left;
                                }
                            }

                            // Closing the swipe window means one swipe triggers one melee. A
                            // reload in progress is cancelled so Melee_Begin can start the swing.
                            m_eInputState = EPlayerInputState.Melee_Begin;
                            m_fSwipeTimer = c_fMaxTimeForSwipe;

                            if (m_Weapon.IsReloading())
                            {
                                m_Weapon.CancelReload();
                            }
                            return true;
                        }
                    }
                }
            }
            if (!bMoving)
            {
                // The window keeps counting while held. Once it passes c_fMaxTimeForSwipe, the
                // press can no longer become a swipe until it is released and pressed again.
                m_fSwipeTimer += fTimeStep;
            }
        }
        else
        {
            m_fSwipeTimer = c_fMaxTimeForSwipe;
        }
        return false;
    }
    // ======================================================================
    public void ResetSwipeActions()
    {
        // Closes the current swipe window, so the press now in progress cannot turn into a melee.
        m_fSwipeTimer = c_fMaxTimeForSwipe;
    }

    // ======================================================================
    private void DealMeleeDamage()
    {
        // Manual damage check
        EntityManager entityManager = Gameplay.GetInstance().GetEntityManager();
        // Picks one target among active shootables, using flat distance from the camera and how
        // directly the camera faces it.
        List<PTShootableGameObject> shootables = entityManager.GetActiveShootables();
        Vector3 vCameraPos = m_PlayerCamera.GetCamera().transform.position;
        Vector3 vCameraForward = m_PlayerCamera.GetCamera().transform.forward;

        PTShootableGameObject bestShootable = null;
        float fBestWeighting = 0.0f;


        foreach (PTShootableGameObject shootable in shootables)
        {
            // A character's m_AttackRangeMultiplier widens or narrows its reach when non-zero.
            // Otherwise the base range is used.
            float fAttackRangeMultiplier = 1.0f;
            PTShootableWaypointedCharacter character = shootable.GetComponent<PTShootableWaypointedCharacter>();
            PTShootableProjectile projectile = shootable.GetComponent<PTShootableProjectile>();

            // Only living characters and projectiles can be meleed. Other shootables are skipped.
            bool bCanHit = (character != null || projectile != null);
            if (character != null)
            {
                if (!character.IsAlive())
                {
                    bCanHit = false;    // Can't melee dead enemies
                }

                if (character.m_AttackRangeMultiplier != 0.0f)
                {
                    fAttackRangeMultiplier = character.m_AttackRangeMultiplier;
                }
            }

            if (bCanHit)
            {
                Vector3 vShootablePos = shootable.GetCenterPosInWorldCoords();
                Vector3 vOffsetToTarget = vShootablePos - vCameraPos;
                // Height is ignored, so targets above or below the camera are judged by horizontal
                // distance only.
                vOffsetToTarget.y = 0;

                if (vOffsetToTarget.magnitude < (c_fMeleeRange * fAttackRangeMultiplier))
                {
                    // The score is closeness plus facing. A target 1.0 straight ahead scores 1.5 +
                    // 1 = 3.5, and one at 0.5 but 60° off scores 2.0 + 0.5 = 2.5, so the first
                    // wins. A target reached only through a multiplier above 1 has a negative
                    // closeness and must still score above 0.
                    float fSuccessAmount = (c_fMeleeRange - vOffsetToTarget.magnitude);
                    vOffsetToTarget.Normalize();
                    float fCosAngle = Vector3.Dot(vOffsetToTarget, vCameraForward);
                    float fWeighting = fCosAngle + fSuccessAmount;
                    // A positive cosine keeps only targets in front of the camera.
                    if (fCosAngle > 0.0f && fWeighting > fBestWeighting)
                    {
                        fBestWeighting = fWeighting;
                        bestShootable = shootable;
                    }
                }
            }
        }

        if (bestShootable != null)
        {
            // Apply damage to shootable
            PTShotInfo shotInfo;
            // shotInfo is a struct local declared without new, so C# requires every field to be
            // assigned before it is passed. Damage is zeroed first, then replaced by CalcDamage.
            shotInfo.melee = true;
            shotInfo.aimed = false;
            shotInfo.extHitBox = false;
            shotInfo.weapon = m_Weapon;
            shotInfo.ray = new Ray(vCameraPos, vCameraForward);
            shotInfo.rh = null;
            shotInfo.damage = 0.0f;
            shotInfo.damage = m_Weapon.CalcDamage(shotInfo, 0);

            if (bestShootable.GetComponent<PTShootableWaypointedCharacter>() != null)
            {
                // For characters, the hit point is placed on the Spine1 child, pushed 0.15 out
                // along its normal and 0.25 along its up axis, with the normal pointed back at the
                // camera. Without that child or a collider, rh stays null.
                GameObject objSpine = SceneUtil.FindChildGameObject(bestShootable.gameObject, "Spine1", false);
                if (objSpine != null)
                {
                    PTRaycastHit rh = new PTRaycastHit(objSpine);
                    if (rh.collider != null)
                    {
                        rh.point += rh.normal * 0.15f;
                        rh.point += rh.transform.up * 0.25f;
                        rh.normal = vCameraPos - rh.point;
                        rh.normal.Normalize();
                        shotInfo.rh = rh;
                    }
                }
            }

            bestShootable.OnHit(shotInfo);

            SoundManager.Play(SoundManager.ESound.Melee_Hit);
        }
    }

    // ======================================================================
    private Vector3 GetShotPosition(float fAimAnim)
    {
        Vector3 vShotPos = Input.mousePosition;
        // An fAimAnim of 1 is the unaimed position and 0 the fully aimed one. The eased value
        // blends between them.
        float fAnimAmount = MathUtil.EaseIn(1.0f - fAimAnim);

        if (m_Weapon.GetZoomType() == EZoomType.FixedCrosshair)
        {
            // Fixed-crosshair weapons move the shot from screen centre toward the pointer.
            // Screen.width / 2 is integer division, so a 1081 px width gives 540.
            Vector3 vCenterPosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            vShotPos = Vector3.Lerp(vCenterPosition, vShotPos, fAnimAmount);
        }
        else
        {
            // Other weapons raise the pointer by a blended fraction of screen height. With offsets
            // 0 and 0.185, a blend of 0.5 on a 1080 px screen raises the shot by about 100 px.
            float fYOffset = Mathf.Lerp(m_fNormalShotYOffset, m_fAimedShotYOffset, fAnimAmount);
            vShotPos.y += fYOffset * Screen.height;
        }

        return vShotPos;
    }

    // ======================================================================
    public void SwitchCamera(GameObject cam, ECameraAnimation eCameraAnimate)
    {
        m_PlayerCamera.SwitchTo(cam, eCameraAnimate);
    }

    // ======================================================================
    public void InitAnimBlendedCamera(GameObject pathAnimObj, AnimationClip clip, float fBlendIn, float fBlendOut)
    {
        m_PlayerCamera.InitAnimBlendedCamera(pathAnimObj, clip, fBlendIn, fBlendOut);
    }

    // ======================================================================
    public void OnStageStart()
    {
        // Keeps a weapon already chosen by SwitchWeapon. Otherwise the default weapon is taken.
        // Shooting is re-enabled for the new stage.
        if (m_Weapon == null)
        {
            m_Weapon = WeaponManager.GetInstance().GetDefaultWeapon();
        }
        m_bShootingAllowed = true;
    }

    // ======================================================================
    public void OnStageEnd(bool bLevelEnd)
    {
        if (bLevelEnd)
        {
            GameData.GetInstance().GetPerkData().OnStageEnd();
        }
    }

    // ======================================================================
    public void SetShootingAllowed(bool bAllow)
    {
        m_bShootingAllowed = bAllow;
    }

    // ======================================================================
    public void SwitchWeapon(string strWeaponID, int iAmmo)
    {
        Weapon weaponCandidate = WeaponManager.GetInstance().GetWeaponByID(strWeaponID);
        DebugUtil.Assert(weaponCandidate != null, "Weapon '" + strWeaponID + "' not found. Add it to GameData.xml for this challenge!");
        if (weaponCandidate != null)
        {
            // An ammo count of 0 or less leaves the weapon's current ammo unchanged. Only a real
            // change of weapon triggers the reload.
            if (iAmmo > 0)
            {
                weaponCandidate.SetAmmo(iAmmo, 0);
            }
            if (weaponCandidate != m_Weapon)
            {
                m_Weapon = weaponCandidate;
                weaponCandidate.Reload(true, true, false, false);
            }
        }
    }

    // ======================================================================
    public void ResetWeaponEffects()
    {
        GameObject objGun = m_PlayerCamera.GetGunObject();
        // Destroys every child of the gun object, walking indices from last to first.
        for (int i = objGun.transform.childCount - 1; i >= 0; --i)
        {
            UnityEngine.Object.Destroy(objGun.transform.GetChild(i).gameObject);
        }
    }

    // ======================================================================
    public bool CheckForPickUpTaps()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // The ray is cast through Gameplay's camera, not the player camera. Only the nearest
            // collider within 1000 units is tested for a PTPickUp.
            Camera camera = m_Gameplay.GetCamera();

            Vector3 vMouseDownPos = Input.mousePosition;
            Ray ray = camera.ScreenPointToRay(vMouseDownPos);

            RaycastHit rh = new RaycastHit();
            if (Physics.Raycast(ray, out rh, 1000))
            {
                GameObject gameObject = rh.collider.gameObject;
                PTPickUp pickUp = gameObject.GetComponent<PTPickUp>();
                if (pickUp != null)
                {
                    pickUp.OnPickUp();
                    return true;
                }
            }
        }
        return false;
    }

    // ======================================================================
    public bool IsPerkActive(EPerk ePerk)
    {
        return m_PlayerPerks.IsPerkActive(ePerk);
    }

    // ======================================================================
    public GameDataPerk GetPerk(EPerk ePerk)
    {
        return m_PlayerPerks.GetPerk(ePerk);
    }

    // ======================================================================
    public bool IsAimed()
    {
        // Aimed means zoomed past 0.25 with a non-automatic weapon. IsZoomed uses the same
        // threshold for any weapon.
        return m_PlayerCamera.GetZoomAmount() > 0.25f && !m_Weapon.IsAutomatic();
    }
    public bool IsZoomed()
    {
        return m_PlayerCamera.GetZoomAmount() > 0.25f;
    }

    // ======================================================================
    public void CheckKillCamConditions(PTShootableGameObject shootable, PTShotInfo shot)
    {
        // Each early return blocks the kill camera: a stage the game mode has already ended, a
        // mode that disallows it, or the EnergyDrinks perk. A pending trigger also blocks it, so
        // only the first qualifying kill of a frame sets it up.
        if (Gameplay.GetInstance().GetGameMode().HasStageEnded())
        {
            // Don't trigger kill camera if game mode has ended the stage
            return;
        }
        if (!Gameplay.GetInstance().GetGameMode().AllowKillCam())
        {
            return;
        }
        if (IsPerkActive(EPerk.EnergyDrinks))
        {
            return;
        }

        if (!m_bTriggerKillCam)
        {
            if (shootable.WasKillShot())
            {
                bool bIsEnemy = (shootable.GetComponent<PTShootableWaypointedCharacter>() != null);
                if (bIsEnemy)
                {
                    int iNumTargets = m_Gameplay.GetGameMode().GetNumTargetsUp();
                    int iProjectiles = m_EntityManager.GetNumActiveProjectiles();
                    // Only an enemy kill qualifies. It must be the last target up with no active
                    // projectiles, or a friendly character. Every kill must also be more than
                    // c_fMinRangeForKillCamera from the camera.
                    if ((iNumTargets == 1 && iProjectiles == 0) || shootable.IsFriendly())
                    {
                        Vector3 vOffsetToKilledEnemy = shootable.GetCenterPosInWorldCoords() - m_PlayerCamera.GetCamera().transform.position;
                        float fDist = vOffsetToKilledEnemy.magnitude;
                        if (fDist > c_fMinRangeForKillCamera)
                        {
                            m_PlayerCamera.InitKillCam(shootable, shot);
                            m_bTriggerKillCam = true;
                        }
                    }
                }
            }
        }
    }

    // ======================================================================
    private void KillCam_Begin()
    {
        // Time stops until the KillCam state applies the camera's time scale. fixedDeltaTime drops
        // to a quarter of the performance setting, and zoom, crosshair and auto-fire sound are
        // cleared.
        Time.timeScale = 0f;
        Time.fixedDeltaTime = PerformanceManager.GetFixedDeltaTime() * 0.25f;

        m_eInputState = EPlayerInputState.KillCam;
        m_Crosshair = null;
        m_PlayerCamera.ResetZoom();
        m_Weapon.EndAutoFireSFX();
        m_Gameplay.GetHUD().SetKillCamMode(true);
        m_PlayerCamera.BeginKillCam();
    }

    // ======================================================================
    private void KillCam_End()
    {
        // Restores normal time and the performance fixed step, then returns input to Inactive.
        m_PlayerCamera.EndKillCam();
        m_Gameplay.GetHUD().SetKillCamMode(false);
        Time.timeScale = 1f;
        Time.fixedDeltaTime = PerformanceManager.GetFixedDeltaTime();
        m_eInputState = EPlayerInputState.Inactive;
    }

    // ======================================================================
    public bool KillCam_IsActive()
    {
        return m_eInputState == EPlayerInputState.KillCam;
    }

    // ======================================================================
    public void PlayerAttacked(PTShootableGameObject attacker, EPlayerDamageType eType)
    {
        // With cheats enabled, attacks have no effect at all.
        if (Globals.IsCheatEnabled())
        {
            return;
        }

        if (!m_bDead)
        {
            // Without a shield, each attack costs one hitpoint, plays claw or splat feedback by
            // damage type, and drops the combo. Reaching 0 or below kills the player and cancels
            // any reload.
            if (!m_PlayerPerks.IsPerkActive(EPerk.Shield))
            {
                int iHitpoints = ScoreData.GetInstance().GetHitpoints();
                --iHitpoints;
                ScoreData.GetInstance().SetHitpoints(iHitpoints);
                switch (eType)
                {
                    case EPlayerDamageType.Claw:
                        {
                            m_Gameplay.GetHUD().TriggerClawMarks();
                            SoundManager.Play(SoundManager.ESound.Player_Hit);
                            break;
                        }
                    default:
                        {
                            m_Gameplay.GetHUD().TriggerBloodSplats();
                            SoundManager.Play(SoundManager.ESound.Player_Hit_Splat);
                            break;
                        }
                }
                if (iHitpoints > 0)
                {
                    m_PlayerCamera.PlayHitAnim();
                }
                else
                {
                    m_PlayerCamera.PlayDeathAnim();
                    m_bDead = true;
                    if (m_Weapon.IsReloading())
                    {
                        m_Weapon.CancelReload();
                    }
                }

                Gameplay.GetInstance().GetComboSystem().DropCombo();
            }
            else
            {
                // With the shield active, no hitpoints are lost. Bite and claw attacks knock the
                // attacker back, and the shield takes the damage instead.
                bool bTriggerKnockback = false;
                if (eType == EPlayerDamageType.Bite || eType == EPlayerDamageType.Claw)
                {
                    bTriggerKnockback = true;
                    PTShootableWaypointedCharacter waypointed = attacker as PTShootableWaypointedCharacter;
                    waypointed.TriggerKnockback();
                }

                m_Gameplay.GetHUD().TriggerShieldImpact(attacker.transform.position, bTriggerKnockback);
                m_PlayerPerks.ApplyShieldDamage(eType);
            }
        }
    }

    // ======================================================================
    public bool IsDead()
    {
        return m_bDead;
    }

    // ======================================================================
    public float GetIntroCameraTimeLeft()
    {
        return m_PlayerCamera.GetIntroCameraTimeLeft();
    }

    // ======================================================================
    public Weapon GetWeapon()
    {
        return m_Weapon;
    }

    // ======================================================================
    public Camera GetCamera()
    {
        return m_PlayerCamera.GetCamera();
    }

    // ======================================================================
    public Camera GetBlurCamera()
    {
        return m_PlayerCamera.GetBlurCamera();
    }

    // ======================================================================
    public Camera GetActiveCamera()
    {
        return m_PlayerCamera.GetActiveCamera();
    }

    // ======================================================================
    public GameObject GetPlayerPositionObject()
    {
        return m_PlayerCamera.GetPlayerPositionObject();
    }

    // ======================================================================
    public Camera GetUnzoomedCamera()
    {
        return m_PlayerCamera.GetUnzoomedCamera();
    }

    // ======================================================================
    public float GetWeaponSpeedMultiplier()
    {
        return m_fWeaponSpeedMultiplier;
    }

    // ======================================================================
    public void SetWeaponSpeedMultiplier(float fMult)
    {
        m_fWeaponSpeedMultiplier = fMult;
    }

    // ======================================================================
    public bool IsAiming()
    {
        return m_eInputState == EPlayerInputState.DraggingCrosshair;
    }

    // ======================================================================
    public GameObject GetGunObject()
    {
        return m_PlayerCamera.GetGunObject();
    }

    // ======================================================================
    public void AddExtraLife()
    {
        GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
        ScoreData scoreData = ScoreData.GetInstance();

        // Restrict to max health
        int iMaxHealth = MathUtil.Min(playerData.GetStartingHitpoints() + 1, 6);
        int iHitpoints = MathUtil.Min(scoreData.GetHitpoints() + 1, iMaxHealth);
        scoreData.SetHitpoints(iHitpoints);
    }

    // ======================================================================
    public PlayerCamera GetPlayerCamera()
    {
        return m_PlayerCamera;
    }

    // ======================================================================
    public bool IsNightVisionEnabled()
    {
        return m_PlayerCamera.IsNightVisionEnabled();
    }
}
