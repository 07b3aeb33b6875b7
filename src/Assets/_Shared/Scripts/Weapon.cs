/*
 * Holds one gun's stats and ammo state and drives its reload, melee, dry-fire and firing sounds.
 * Call SetReloadAnimPrefab before Init, because Init creates the hidden reload-animation object
 * only when a prefab is set. Init also reads the store entry, adds two audio sources and derives
 * stats from the upgrades, using maxed values in endless challenge. Reload queues rounds and
 * starts a countdown. Update runs that countdown scaled by the player's weapon speed, moves the
 * queued rounds into the magazine at 82.5%, slides the model away after a cancel and hides the
 * animation object once its clips end. Melee damage is armed while IsMeleeing polls the swing
 * animation and is consumed once through ShouldApplyMeleeDamage.
 */
using UnityEngine;
using System;

public class Weapon : MonoBehaviour
{
    private const string c_AnimReload = "Reload";
    private const string c_AnimMeleeLeft = "Melee_Left";
    private const string c_AnimMeleeRight = "Melee_Right";
    
    /// <summary>
    /// The first dry fire clicks and raises the counter to 1; the next one meets the limit and
    /// triggers a reload.
    /// </summary>
    private const int c_iDryFiresBeforeReload = 1;
    
    /// <summary>
    /// Dry-fire reloads take longer by this factor; a 1.5 s pistol reload becomes 1.5 × 1.3 = 1.95
    /// s.
    /// </summary>
    private const float c_fDryFireMultiplier_Pistol     = 1.3f;
    private const float c_fDryFireMultiplier_MGun       = 1.3f;
    private const float c_fDryFireMultiplier_Sniper     = 1.1f;
    private const float c_fDryFireMultiplier_Shotgun    = 1.1f;
    
    /// <summary>
    /// This is the last 17.5% of a reload. Ammo transfers at 1 − 0.175 = 82.5%, and a cancel sets
    /// the timer to this fraction of the reload time, so the cancel slide fills exactly that
    /// window.
    /// </summary>
    private const float c_fTimerPercentToAddAmmo = 0.175f;
    
    
    // Stats
    public EWeaponClass     m_Class;
    /// <summary>
    /// CalcDamage evaluates this curve with distance divided by range, clamped to 0..1, so it must
    /// be assigned for any gun that fires.
    /// </summary>
    public AnimationCurve   m_DamageFalloff         = null;
    public int              m_InitialAmmo           = 100;
    public float            m_Inaccuracy;
    public bool             m_Automatic             = false;
    public AudioClip[]      m_SoundFire             = null;
    public AudioClip        m_SoundFireAutoLoopTail = null;
    public AudioClip        m_SoundDryFire          = null;
    public bool             m_UsesTracers           = false;
    /// <summary>
    /// Damage is multiplied by this value into m_fZoomedDamage; a damage of 40 gives 100 when
    /// aimed.
    /// </summary>
    public float            m_ZoomedDamageMultiplier= 2.5f;
    /// <summary>
    /// This scale is applied once per penetration, so with 0.5 the second object penetrated takes
    /// 25%.
    /// </summary>
    public float            m_PenetrationDamageScale= 0.5f;
    public float            m_PhysicsForceMultiplier= 1.0f;
    public float            m_RecoilStrength        = 0.4f;
    public float            m_DriftScale            = 1.0f;
    public float            m_ScopeAimSensitivityX  = 8.0f;
    public float            m_ScopeAimSensitivityY  = 12.0f;
    public float            m_ShotgunConeAngle      = 8.5f;
    public float            m_ShotgunConeAngleZoomed= 6.5f;
    
    public int              m_MeleeDamage           = 200;
    public float            m_MeleeTriggerTime      = 0.5f;
    
    // Read from StoreDataWeapon each time:
    public float            m_fTimeBetweenShots;
    public int              m_iMagazineSize;
    public float            m_fDamage;
    public float            m_fZoomedDamage;
    public float            m_fRange;

    /// <summary>
    /// Init converts this rate into m_fTimeBetweenShots; 300 shots per minute gives 60 / 300 = 0.2
    /// s.
    /// </summary>
    public int              m_AutomaticShotsPerMin  = 300;
    
    public EZoomType        m_ZoomType              = EZoomType.FloatingCrosshair;
    public float            m_ZoomInSpeed           = 1.2f;
    public float            m_ZoomOutSpeed          = 2.5f;
    public float            m_ZoomScrollAmount      = 2.0f;
    public float            m_ZoomEdgeScrollAmount  = 4.0f;
    public int              m_AmmoBonusPerRound     = 25;
    public float            m_ReloadCancelMovementScale = 1.0f;
    
    // Set from StoreDataWeapon:
    public float            m_fStandardReloadTime   = 1.5f;
    public float            m_fDryFireReloadTime    = 2.25f;
    /// <summary>
    /// Set to 1 / zoom, so a zoom stat of 4 gives 0.25.
    /// </summary>
    public float            m_fZoomedFOVScale       = 1.0f;
    
    public GameDataStoreWeaponItem m_StoreDataWeapon;
    
    private string          m_strWeaponID;
    /// <summary>
    /// Reload sets this to either the standard or the dry-fire time; it is the denominator of
    /// GetReloadPercentage.
    /// </summary>
    private float           m_fReloadTime           = 1.5f;
    private GameObject      m_ReloadAnimation       = null;
    private int             m_iNumDryFires          = 0;
    
    private AudioSource     m_AudioSource           = null;
    private AudioSource     m_AudioSourceTail       = null;
    
    /// <summary>
    /// m_iUnloadedAmmo is the reserve, and it still includes the queued rounds until the transfer
    /// point in Update.
    /// </summary>
    private int             m_iLoadedAmmo           = 0;
    private int             m_iUnloadedAmmo         = 0;
    /// <summary>
    /// This counts down from m_fReloadTime; any positive value means a reload is in progress.
    /// </summary>
    private float           m_fReloadingTimer       = 0.0f;
    /// <summary>
    /// These are the rounds picked by Reload. They move from the reserve to the magazine at 82.5%,
    /// or are dropped by CancelReload.
    /// </summary>
    private int             m_iReloadingAmmo        = 0;
    private GameObject      m_ReloadingAnimObject   = null;
    /// <summary>
    /// PlayWeaponAnimation sets this speed, and Update reapplies it every frame multiplied by the
    /// player's weapon speed.
    /// </summary>
    private float           m_fCurrentAnimSpeedScale= 1.0f;
    
    private bool            m_bInfiniteAmmo         = false;
    private bool            m_bAutoFireSFX          = false;
    private bool            m_bAutoFireLoop         = false;
    
    /// <summary>
    /// The first flag is a pending hit that ShouldApplyMeleeDamage consumes. The second is a latch,
    /// so each swing arms at most one hit.
    /// </summary>
    private bool            m_bTriggerMeleeDamage   = false;
    private bool            m_bTriggeredMeleeDamage = false;
    
    private bool            m_bManualReload         = false;
    private bool            m_bReloadCancelled      = false;
    
    private bool            m_bForceMaxUpgrade      = false;
    
    /// <summary>
    /// This is the model's local position at the moment of a cancel, used as the base for the
    /// slide-out.
    /// </summary>
    private Vector3         m_vCancelledReloadObjectPos;
     
    
    public void Init(string strWeaponID)
    {
        // The ID and the endless flag must be set before ApplyWeaponUpgrades, which reads both.
        m_strWeaponID = strWeaponID;

        m_StoreDataWeapon = GameData.GetInstance().GetStoreData().GetWeapon(strWeaponID);

        m_AudioSource = gameObject.AddComponent<AudioSource>();
        m_AudioSourceTail = gameObject.AddComponent<AudioSource>();
        
        m_bForceMaxUpgrade = GameData.GetInstance().GetCurrentChallenge().GetGameMode() == EGameMode.EndlessChallenge;
        
        ApplyWeaponUpgrades();

        // The gun starts with a full reserve and an empty magazine, so it needs a reload before
        // its first shot.
        m_iUnloadedAmmo = m_InitialAmmo;
        m_iLoadedAmmo = 0;
        m_fReloadingTimer = 0.0f;

        m_fTimeBetweenShots = 60.0f / m_AutomaticShotsPerMin;
        
        if (m_ReloadAnimation != null) {
            
            // A single instance is created and kept hidden until a weapon animation activates it.
            m_ReloadingAnimObject = Instantiate(m_ReloadAnimation) as GameObject;
            if (m_ReloadingAnimObject != null) {
                m_ReloadingAnimObject.SetActive(false);
            }
            
            // Attach the correct upgrade art:
            GunModel model = m_ReloadingAnimObject.GetComponent<GunModel>();
            if (model != null) {
                if (GameData.GetInstance().GetCurrentChallenge().GetGameMode() != EGameMode.EndlessChallenge) {
                    model.ApplyCurrentUpgrades( m_StoreDataWeapon );
                }
                else {
                    // In endless challenge the art uses each upgrade's level count, matching the
                    // maxed stats; an upgrade that is absent counts as 0.
                    GameDataStoreUpgradeItem bodyUpgrade   = m_StoreDataWeapon.GetUpgrade( "Body" );
                    GameDataStoreUpgradeItem clipUpgrade   = m_StoreDataWeapon.GetUpgrade( "Clip" );
                    GameDataStoreUpgradeItem sightsUpgrade = m_StoreDataWeapon.GetUpgrade( "Sights" );

                    int iBodyLevel    = bodyUpgrade   != null ? bodyUpgrade  .GetNumLevels() : 0;
                    int iClipLevel    = clipUpgrade   != null ? clipUpgrade  .GetNumLevels() : 0;
                    int iSightsLevel  = sightsUpgrade != null ? sightsUpgrade.GetNumLevels() : 0;

                    model.ApplyUpgradeLevels( iBodyLevel, iClipLevel, iSightsLevel );
                }
            }
        }
        
    }
    
    public void SetReloadAnimPrefab( GameObject reloadAnim )
    {
        m_ReloadAnimation = reloadAnim;
    }
    
    public void EnableInfiniteAmmo()
    {
        m_bInfiniteAmmo = true;
        // With infinite ammo, Update never subtracts from the reserve, so this display value stays
        // unchanged while reloads still fill the magazine.
        m_iUnloadedAmmo = 9999; // bottom line display
    }
    
    public bool HasInfiniteAmmo() { return m_bInfiniteAmmo; }
    
    public void ApplyWeaponUpgrades()
    {
        GameDataStore store = GameData.GetInstance().GetStoreData();
        GameDataStoreWeaponItem weapon = store.GetWeapon( m_strWeaponID );
        
        DebugUtil.Assert( weapon != null, "StoreData weapon not found for '"+m_strWeaponID+"'" );
        
        // The upgraded stats are recalculated before they are read, so calling this again picks up
        // purchases made since Init.
        weapon.CalcUpgradedStats();
        
        // The clip stat is truncated to an int.
        m_iMagazineSize = m_bForceMaxUpgrade ? (int)weapon.GetMaxxedStat(EWeaponStat.Clip) : (int)weapon.GetUpgradedStat(EWeaponStat.Clip);
        DebugUtil.Assert( m_iMagazineSize > 0, "Magazine size is zero/undefined!" );
        
        m_fDamage = m_bForceMaxUpgrade ? weapon.GetMaxxedStat(EWeaponStat.Damage) : weapon.GetUpgradedStat(EWeaponStat.Damage);
        DebugUtil.Assert( m_fDamage > 0.0f, "Weapon damage is zero/undefined!" );
        
        m_fZoomedDamage = m_ZoomedDamageMultiplier * m_fDamage;
        
        m_fRange = m_bForceMaxUpgrade ? weapon.GetMaxxedStat(EWeaponStat.Range) : weapon.GetUpgradedStat(EWeaponStat.Range);
        DebugUtil.Assert( m_fRange > 0.0f, "Weapon range is zero/undefined!" );
        
        m_fStandardReloadTime = m_bForceMaxUpgrade ? weapon.GetMaxxedStat(EWeaponStat.Reload) : weapon.GetUpgradedStat(EWeaponStat.Reload);
        // Because the dry-fire time is derived here, both reload times follow upgrades together.
        m_fDryFireReloadTime = m_fStandardReloadTime * GetDryFireReloadMultiplier();
        DebugUtil.Assert( m_fStandardReloadTime > 0.0f, "Weapon reload time is zero/undefined!" );
        
        float fZoomAmount = m_bForceMaxUpgrade ? weapon.GetMaxxedStat(EWeaponStat.Zoom) : weapon.GetUpgradedStat(EWeaponStat.Zoom);
        DebugUtil.Assert( fZoomAmount > 0.0f, "Weapon zoom is zero/undefined!" );
        m_fZoomedFOVScale = 1.0f / fZoomAmount;
    }
    
    protected float GetDryFireReloadMultiplier()
    {
        // Any other class falls back to the pistol multiplier.
        switch( m_Class )
        {
        case EWeaponClass.Pistol:       return c_fDryFireMultiplier_Pistol;
        case EWeaponClass.Shotgun:      return c_fDryFireMultiplier_Shotgun;
        case EWeaponClass.MachineGun:   return c_fDryFireMultiplier_MGun;
        case EWeaponClass.SniperRifle:  return c_fDryFireMultiplier_Sniper;
        }
        
        return c_fDryFireMultiplier_Pistol;
    }
    
    public void Update()
    {
        float fWeaponSpeedMult = Gameplay.GetInstance().GetPlayer().GetWeaponSpeedMultiplier();
        
        if (m_fReloadingTimer > 0.0f)
        {
            // The weapon speed multiplier shortens reloads; at 2, a 2 s reload ends after 1 s of
            // real time.
            m_fReloadingTimer -= Time.deltaTime * fWeaponSpeedMult;
            
            if ( m_bReloadCancelled == false && m_iReloadingAmmo > 0 )
            {
                // With a 2 s reload, the transfer happens once the timer reaches 0.35 s or less,
                // and it happens only once because the queued count is then zeroed.
                if ( GetReloadPercentage() >= 0.825f )
                {
                    if ( !m_bInfiniteAmmo ) {
                          m_iUnloadedAmmo -= m_iReloadingAmmo;
                    }
                    
                    m_iLoadedAmmo += m_iReloadingAmmo;
                    m_iReloadingAmmo = 0;
                }
            }
            
            if ( m_bReloadCancelled && m_ReloadingAnimObject != null ) {
          
                // The blend is 0 at the cancel point, where the percentage is 0.825, and reaches 1
                // as the timer runs out, where the percentage is 1.
                float fBlend = (c_fTimerPercentToAddAmmo - (1.0f-GetReloadPercentage())) / c_fTimerPercentToAddAmmo;
                
                float fCurve = Mathf.SmoothStep( 0, 1, fBlend );
                Vector3 finalPos = m_vCancelledReloadObjectPos;
                     // Eased by SmoothStep, the model moves 0.25 right and 0.15 down, scaled, away
                     // from where it froze.
                     finalPos.x += fCurve * 0.25f * m_ReloadCancelMovementScale;
                     finalPos.y += fCurve * -0.15f * m_ReloadCancelMovementScale;
                
                m_ReloadingAnimObject.transform.localPosition = finalPos;
            }
            
            if (m_fReloadingTimer < 0.0f )
            {
                // Clamping to zero ends the reload for IsReloading and makes GetReloadPercentage
                // return 1.
                m_fReloadingTimer = 0.0f;
                if ( m_bReloadCancelled ) {
                    
                    // After a cancel, the frozen clip jumps to its end pose.
                    SkipToEndOfActiveAnim();
                }

                m_bReloadCancelled = false;
            }
        }
        
        if (m_ReloadingAnimObject != null && m_ReloadingAnimObject.activeInHierarchy)
        {
            bool bShouldDisable = false;
            foreach (AnimationState state in m_ReloadingAnimObject.animation) 
            {
                // A clip counts as playing while it is enabled and not past its end. Reapplying
                // its speed here lets weapon-speed changes take effect mid-animation.
                if ( state.enabled == true && state.normalizedTime <= 1.0f ) {
                    
                    state.speed = m_fCurrentAnimSpeedScale * fWeaponSpeedMult;
                    bShouldDisable = true;
                }
            }
            
            if ( bShouldDisable == false ) {
                m_ReloadingAnimObject.SetActive( false );
            }
        }
        
        if (m_bAutoFireSFX) {
            UpdateAutoFireSFX();
        }
    }
    
    public float GetReloadPercentage()
    {
        // This runs from 0 at the start of a reload to 1 when it ends, and it also reads 1
        // whenever no reload is running.
        return 1.0f - m_fReloadingTimer / m_fReloadTime;
    }
    
    public bool IsManualReload()
    {
        return m_bManualReload;
    }
    
    public bool IsReloading()
    {
        return (m_fReloadingTimer > 0.0f);
    }
    
    public bool IsReloadCancelled()
    {
        return m_bReloadCancelled;
    }
    
    public void CancelReload()
    {
        // A cancel is possible only before the transfer point, while rounds are still queued.
        if ( m_iReloadingAmmo > 0 )
        {
            m_fReloadingTimer = c_fTimerPercentToAddAmmo * m_fReloadTime;
            m_bReloadCancelled = true;
        
            // Rounds already in the magazine are discarded, and the queued rounds stay in the
            // reserve.
            m_iLoadedAmmo = 0;
            m_iReloadingAmmo = 0;
            
            if ( m_ReloadingAnimObject.animation != null )
            {
                // Disabling the Animation component freezes the clip so that the slide in Update
                // can move the model.
                m_ReloadingAnimObject.animation.enabled = false;
                m_vCancelledReloadObjectPos = m_ReloadingAnimObject.transform.localPosition;
            }
        }
    }
    
    public void ShotFired()
    {
        m_iLoadedAmmo--;
        
        // Firing on an empty magazine never drives the count below zero.
        if (m_iLoadedAmmo < 0) {
            m_iLoadedAmmo = 0;
        }
        
        // While the automatic loop runs, it supplies the sound, so single shots play none.
        if (m_bAutoFireLoop == false) {
            
            UpdatePosition();

            if (m_AudioSource!=null && m_SoundFire!=null) {
                if ( m_Automatic ) {
                    // This rate-matched pitch lets automatic shots line up with the fire interval.
                    m_AudioSource.pitch = CalcAutoFirePitch();
                }
                m_AudioSource.clip = m_SoundFire[UnityEngine.Random.Range(0,m_SoundFire.Length)];
                m_AudioSource.Play();
            }
            
            if (m_AudioSourceTail!=null && m_SoundFireAutoLoopTail!=null) {
                m_AudioSourceTail.PlayOneShot(m_SoundFireAutoLoopTail);
            }
        }
    }
    
    public void DryFired()
    {
        if (m_iNumDryFires >= c_iDryFiresBeforeReload) 
        {
            // When the game mode forces manual reloads, the counter still resets, so dry fires
            // then alternate between a click and silence.
            if ( !Gameplay.GetInstance().GetGameMode().ForceManualReload() ) 
            {
                // This is flagged as manual even though a dry fire started it; ScoreData records
                // it as an auto reload.
                Reload( true, false, true, true );
            }

            m_iNumDryFires = 0;
        }
        else 
        {
            if ( m_AudioSource != null && m_SoundDryFire != null ) 
            {
                UpdatePosition();
                m_AudioSource.PlayOneShot(m_SoundDryFire);
            }
            
            ++m_iNumDryFires;
        }
    }
    
    public bool IsFullyLoaded()
    {
        return m_iLoadedAmmo == m_iMagazineSize;
    }
    
    public bool CanReload()
    {
        return IsReloading()==false && m_iUnloadedAmmo>0 && m_iLoadedAmmo<m_iMagazineSize;
    }
    
    public bool Reload( bool bWithSFX, bool bEvenIfFull = false, bool bByDryFire = false, bool bManual = false )
    {
        // A call made during a reload changes nothing and returns whether rounds are still queued.
        if ( m_fReloadingTimer <= 0.0f )
        {
            m_bManualReload = false;
                
            int iMissingAmmo = m_iMagazineSize - m_iLoadedAmmo;
            // The amount queued is the smaller of the gap and the reserve: with a magazine of 8, 3
            // loaded and 2 in reserve, it is 2.
            int iNumReload = m_iUnloadedAmmo > iMissingAmmo ? iMissingAmmo : m_iUnloadedAmmo;
            
            // bEvenIfFull runs the timer and animation with nothing to load; the method then
            // returns false.
            if ( bEvenIfFull || iNumReload > 0 )
            {
                {
                    m_bManualReload = bManual;
                    
                    if ( bWithSFX && m_AudioSource != null ) {
                        UpdatePosition();
                    }
                
                    if ( bByDryFire )
                    {
                        m_fReloadTime = m_fDryFireReloadTime;
                        DebugUtil.Assert( !bEvenIfFull, "Weapon.Reload() ERROR unexpected params" );
                        
                        ScoreData.GetInstance().RecordAutoReload();
                    }
                    else
                    {
                        m_fReloadTime = m_fStandardReloadTime;
                        if ( !bEvenIfFull ) {
                            ScoreData.GetInstance().RecordManualReload();
                        }
                    }
                    
                    // m_fReloadTime is chosen before the animation plays, because
                    // PlayWeaponAnimation derives the clip speed from it.
                    m_fReloadingTimer = m_fReloadTime;
                    m_iReloadingAmmo = iNumReload;
                    
                    if ( bWithSFX )
                    {
                        PlayReloadAnimation();
                    }
                }
            }
        }
        
        return m_iReloadingAmmo > 0;
    }
    
    protected void PlayReloadAnimation()
    {
        PlayWeaponAnimation( c_AnimReload );
        
        if ( m_ReloadingAnimObject ) {
            // Sample applies the first pose at once instead of waiting for the next animation
            // update.
            m_ReloadingAnimObject.animation.Sample();
        }
    }
    
    protected void PlayWeaponAnimation( string strNameSubString )
    {
        if (m_ReloadingAnimObject)
        {
            GameObject cameraObj = Gameplay.GetInstance().GetPlayer().GetCamera().gameObject;
            
            // The model is attached to the player's camera at its origin, so it renders as a
            // first-person view.
            m_ReloadingAnimObject.transform.parent = cameraObj.transform;
            m_ReloadingAnimObject.transform.localPosition = Vector3.zero;
            m_ReloadingAnimObject.transform.localRotation = Quaternion.identity;
            
            m_ReloadingAnimObject.animation.enabled = false;
            m_ReloadingAnimObject.SetActive(true);
            
            if (m_ReloadingAnimObject.animation != null)
            {
                int i = 0;

                foreach (AnimationState state in m_ReloadingAnimObject.animation) 
                {
                    // Only clips whose name contains the substring are enabled; all others get
                    // zero weight and are switched off.
                    if (state.clip.name.Contains(strNameSubString))
                    {
                        float fDenom = m_fReloadTime + 0.1f; // leftover of 0.1 at the end
                        // The reload clip is stretched to the reload time plus 0.1 s. A 2 s clip
                        // with a 1.5 s reload plays at 2 / 1.6 = 1.25, while melee clips play at
                        // normal speed.
                        float fScale = strNameSubString==c_AnimReload ? state.length / fDenom : 1f;
                        
                        m_fCurrentAnimSpeedScale = fScale;
                        state.normalizedTime = 0.0f;
                        state.speed = fScale;
                        state.weight = 1.0f;
                        state.enabled = true;
                    }
                    else 
                    {
                        state.weight = 0.0f;
                        state.enabled = false;
                    }
                    ++i;
                }
                
                m_ReloadingAnimObject.animation.enabled = true;
            }
        }
    }
    
    protected void SkipToEndOfActiveAnim()
    {
        if ( m_ReloadingAnimObject && m_ReloadingAnimObject.animation != null ) 
        {
            foreach (AnimationState state in m_ReloadingAnimObject.animation) 
            {
                if (state.enabled )
                {
                    state.normalizedTime = 1.0f;
                }
            }
            
            m_ReloadingAnimObject.animation.Sample();
        }
    }
    
    protected bool IsWeaponAnimPlaying( string strNameSubString )
    {
        if (m_ReloadingAnimObject && m_ReloadingAnimObject.animation != null)
        {
            int i = 0;
            foreach (AnimationState state in m_ReloadingAnimObject.animation) 
            {
                if (state.clip.name.Contains(strNameSubString))
                {
                    // Polling for a melee clip has a side effect: once the clip passes
                    // m_MeleeTriggerTime (normalized, so 0.5 is halfway), damage is armed. Damage
                    // is armed only while something keeps calling this.
                    if ( strNameSubString==c_AnimMeleeLeft || strNameSubString==c_AnimMeleeRight ) {
                        if ( state.normalizedTime > m_MeleeTriggerTime && m_bTriggeredMeleeDamage == false ) {
                            m_bTriggeredMeleeDamage = true;
                            m_bTriggerMeleeDamage = true;
                        }
                    }
                    
                    // The first clip whose name matches decides the result.
                    return state.enabled;
                }
                i++;
            }
        }
        return false;
    }
    
    public void Melee( EMeleeDirection eDir )
    {
        // Both flags are reset so the new swing can arm its own hit.
        m_bTriggerMeleeDamage = false;
        m_bTriggeredMeleeDamage = false;
        
        if ( eDir == EMeleeDirection.Left ) {
            PlayWeaponAnimation( c_AnimMeleeLeft );
        }
        else {
            PlayWeaponAnimation( c_AnimMeleeRight );
        }
    }
    
    public bool CanMelee()
    {
        return true;
    }
    
    public bool ShouldApplyMeleeDamage()
    {
        // The flag is consumed here, so each armed hit reports true exactly once.
        if ( m_bTriggerMeleeDamage ) {
            m_bTriggerMeleeDamage = false;
            return true;
        }
        return false;
    }
    
    public bool IsMeleeing()
    {
        return IsWeaponAnimPlaying( c_AnimMeleeLeft ) || IsWeaponAnimPlaying( c_AnimMeleeRight );
    }
    
    public int GetTotalAmmo()
    {
        return m_iLoadedAmmo + m_iUnloadedAmmo;
    }
    
    public int GetLoadedAmmo()
    {
        return m_iLoadedAmmo;
    }
    
    public int GetUnloadedAmmo()
    {
        // Queued rounds are excluded: with a reserve of 20 and 5 queued, this shows 15 until the
        // transfer.
        return m_iUnloadedAmmo - m_iReloadingAmmo;
    }
    
    public void SetAmmo( int iUnloadedAmmo, int iLoadedAmmo )
    {
        m_iUnloadedAmmo = iUnloadedAmmo;
        
        // A negative loaded count means "fill from the reserve". With SetAmmo(50, -1) and a
        // magazine of 12, the reserve becomes 38 and the loaded count grows by 12.
        if (iLoadedAmmo < 0) 
        {
            int iEstimate = MathUtil.Min(iUnloadedAmmo, m_iMagazineSize); 
             
            m_iUnloadedAmmo -= iEstimate;
            m_iLoadedAmmo += iEstimate;
        }
        else 
        {
            m_iLoadedAmmo = iLoadedAmmo;
        }
    }
    
    public float CalcDamage( PTShotInfo shot, int iNumPenetrations = 0 )
    {
        float fDamage = 0.0f;
        
        if (shot.melee == true) {
            // Melee damage skips zoom, penetration and falloff, but the perk below still doubles
            // it.
            fDamage = GameData.GetInstance().GetPlayerData().ScaleMeleeDamage( m_MeleeDamage );
        }
        else 
        {
            if ( shot.aimed == true ) {
                fDamage = m_fZoomedDamage;
            } else {
                fDamage = m_fDamage;
            }
            
            // Reduce damage by previous penetration hits
            for (int i=0; i<iNumPenetrations; ++i) {
                fDamage *= m_PenetrationDamageScale;
            }
            
            //Reduce damage a bit over distance
            float fDist = (shot.rh.point - shot.ray.origin).magnitude; // approx shotemitter pos
            // With a range of 50, a hit at 25 samples the curve at 0.5, and hits beyond the range
            // sample it at 1.
            float fRatio = Mathf.Clamp( fDist/m_fRange, 0.0f, 1.0f );
            float fDamageMult = Mathf.Clamp( m_DamageFalloff.Evaluate( fRatio ), 0.0f, 1.0f );
            fDamage *= fDamageMult;
        }
        
        // Double Damage perk
        if (Gameplay.GetInstance().GetPlayer().IsPerkActive(EPerk.DoubleDamage)) {
            fDamage *= 2.0f;
        }
        
        return fDamage;
    }
    
    public string GetWeaponID()
    {
        return m_strWeaponID;
    }
    
    public void AddAmmo( int iBonusAmmo )
    {
        m_iUnloadedAmmo += iBonusAmmo;
    }
    
    public bool IsZoomable()
    {
        return m_ZoomType != EZoomType.NoZoom;
    }
    
    public EZoomType GetZoomType()
    {
         return m_ZoomType;
    }
    
    public float GetPhysicsForceMultiplier()
    {
         return m_PhysicsForceMultiplier;
    }

    public float GetZoomInSpeed()
    {
        return m_ZoomInSpeed;
    }
    
    public float GetZoomOutSpeed()
    {
        return m_ZoomOutSpeed;
    }
    
    public float GetZoomedFOVScale()
    {
        return m_fZoomedFOVScale;
    }
    
    public bool IsAutomatic()
    {
        return m_Automatic;
    }
    
    public float GetTimeBetweenShots()
    {
        return m_fTimeBetweenShots;
    }
    
    public float GetInaccuracy()
    {
        return m_Inaccuracy;
    }
    
    public int GetAmmoBonusPerRound()
    {
        return m_AmmoBonusPerRound;
    }
    
    public string GetDisplayName()
    {
        if ( m_StoreDataWeapon != null ) {
            return m_StoreDataWeapon.GetName();
        }
        return "[Invalid Weapon]";
    }
    
    public float GetRecoilStrength()
    {
        return m_RecoilStrength;
    }
    
    public bool UsesTracers()
    {
        return m_UsesTracers;
    }
    
    public float GetRange()
    {
        return m_fRange;
    }
    
    public int GetMagazineSize()
    {
        return m_iMagazineSize;
    }
    
    public float GetShotgunConeAngle( float fZoomAmount )
    {
        // The angle interpolates from unzoomed to zoomed, so 0.5 gives 7.5 with the defaults;
        // Mathf.Lerp clamps the amount to 0..1.
        return Mathf.Lerp( m_ShotgunConeAngle, m_ShotgunConeAngleZoomed, fZoomAmount );
    }
    
    public float GetComboExtendModifier()
    {
        return m_StoreDataWeapon.GetWeaponModValue(EWeaponModStatType.ComboExtend);
    }
    
    public float GetHeadShotDamageModifier()
    {
        return m_StoreDataWeapon.GetWeaponModValue(EWeaponModStatType.HeadShotDamage);
    }
    
    protected void UpdatePosition()
    {
        Gameplay game = Gameplay.GetInstance();
        if (game!=null) {
            Player player = game.GetPlayer();
            if (player!=null) {
                GameObject gunObj = player.GetGunObject();
                // The audio sources sit on this object, so moving it to the gun makes sounds play
                // from the gun.
                gameObject.transform.position = gunObj.transform.position;
                gameObject.transform.rotation = gunObj.transform.rotation;
            }
        }
    }
    
    public void BeginAutoFireSFX()
    {
        // The flag makes Update call UpdateAutoFireSFX every frame until EndAutoFireSFX clears it.
        m_bAutoFireSFX = true;
        BeginAutoFireLoop();
    }

    protected void BeginAutoFireLoop()
    {
        if (m_bAutoFireLoop == false && CanUseAutoFireLoop() == true ) 
        {
            m_bAutoFireLoop = true;

            m_AudioSource.clip = m_SoundFire[UnityEngine.Random.Range(0,m_SoundFire.Length)];
            m_AudioSource.pitch = CalcAutoFirePitch();
            m_AudioSource.Play();
        }
    }
    
    public void EndAutoFireSFX()
    {
        // The tail plays only if the loop was actually running.
        EndAutoFireLoop();
        m_bAutoFireSFX = false;
    }
    
    public void EndAutoFireLoop()
    {
        if (m_bAutoFireLoop == true) 
        {
            m_bAutoFireLoop = false;

            m_AudioSourceTail.clip = m_SoundFireAutoLoopTail;
            m_AudioSourceTail.Play();
        }
    }
    
    public void UpdateAutoFireSFX()
    {
        // The loop stops and restarts as the EnergyDrinks perk toggles; while the loop is off,
        // ShotFired plays single shots.
        if (m_bAutoFireLoop && !CanUseAutoFireLoop()) {
            EndAutoFireLoop();
        }
        
        if (m_bAutoFireLoop == false && CanUseAutoFireLoop()) {
            BeginAutoFireLoop();
        }
        
        UpdateAutoFireLoop();
    }
    
    protected void UpdateAutoFireLoop() 
    {
        if (m_bAutoFireLoop == true) 
        {
            // When a clip finishes, a new random clip is chained, so the loop is a series of clips
            // rather than one looping clip.
            if ( m_AudioSource.isPlaying== false ) {
                m_AudioSource.clip = m_SoundFire[UnityEngine.Random.Range(0,m_SoundFire.Length)];
            }
            m_AudioSource.pitch = CalcAutoFirePitch();
            
            if ( m_AudioSource.isPlaying == false ) {
                m_AudioSource.Play();
            }
        }
    }
    
    protected float CalcAutoFirePitch()
    {
        float fShotDiv = m_fTimeBetweenShots;
          // Pitch is the clip length divided by the fire interval: a 0.3 s clip at 0.2 s per shot
          // gives 1.5. The length comes from a clip picked at random here, which need not be the
          // one assigned.
          float fPitch = m_SoundFire[UnityEngine.Random.Range(0,m_SoundFire.Length)].length / fShotDiv;
        
        return fPitch;
    }
    
    protected bool CanUseAutoFireLoop()
    {
        // The loop is unavailable while the EnergyDrinks perk is active.
        bool bEnergizedPerk = Gameplay.GetInstance().GetPlayer().IsPerkActive( EPerk.EnergyDrinks );
        
        return !bEnergizedPerk;
    }
    
    public GameObject GetReloadingAnim()
    {
        return m_ReloadingAnimObject;
    }
}
