/*
 * Runs a pooled, animator-driven enemy or civilian character through a state machine stepped once
 * per frame in Update. The states cover spawn animations, waypoint following, attacks on the
 * player or on civilians, hit reactions, death, corpse cleanup and return to the pool. Bullet hits
 * and explosions change hitpoints and state at once through HandleDamageTaken. The visual results
 * of bullet hits (gibs, blood, ragdoll impulses) are queued and applied later in FixedUpdate.
 * Movement walks a chain of previous, current and target waypoints, and each waypoint's enter and
 * leave actions can switch the state to leaping, crawling, cowering, projectile attacks or
 * despawning. Reset restores per-life state, and each removal path calls PrepareForDespawn before
 * PTPoolManager.ReturnToPool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Implements both the collideable Zombie pawn and the waypoint-guided non-collidable invader pawn.
public class PTShootableWaypointedCharacter : PTShootableGameObject 
{
    /// <summary>
    /// Fall-out height. Outside CorpseDestroy, and unless the character is already marked for
    /// off-screen removal, Update despawns it once its y drops below this value and notifies the
    /// spawner with Despawned.
    /// </summary>
    private const float c_fZombieFallOutAltitude = -50f;
    /// <summary>
    /// Victim search radius for the player. RangeAndAngleCheck measures it as full 3D distance, and
    /// applies the 45 degree cone only while a target waypoint exists.
    /// </summary>
    const float c_fTargetPlayerRange = 4.5f;
    /// <summary>
    /// Horizontal distance to the victim at which WaypointFollowing switches to Attacking. It is
    /// scaled by m_AttackRangeMultiplier, so a multiplier of 1.5 gives 1.8.
    /// </summary>
    const float c_fAttackPlayerRange = 1.2f;
    const float c_fTargetCivilianRange = 4.5f;
    /// <summary>
    /// Civilian attack range. It is smaller than the player range and scaled by
    /// m_AttackRangeMultiplier in the same way.
    /// </summary>
    const float c_fAttackCivilianRange = 0.8f;
    /// <summary>
    /// Window in seconds after the first hit in which a kill counts for WasKillFlabulous.
    /// UpdateLookDirection also uses it as the lower bound of a random look-at duration.
    /// </summary>
    const float c_fFlabulousTime = 1.5f;
    /// <summary>
    /// The Overkill combo fires only when the post-death hit count equals this exactly, so hits
    /// beyond the fourth do not award it again.
    /// </summary>
    const int c_iHitsForOverkill = 4;
    /// <summary>
    /// A head gib is cancelled when a random value in 0..1 exceeds this, which leaves a 35% chance.
    /// An aimed perfect headshot skips the roll.
    /// </summary>
    const float c_fChanceOfHeadGib = 0.35f;
    /// <summary>
    /// Fraction of m_fInitialScaledHitpoints that one arm must accumulate before a hit on it can
    /// gib it.
    /// </summary>
    const float c_fDamageForArmGib = 0.3f;
    const float c_fChanceToBiteInsteadOfSwipe = 0.33f;
    /// <summary>
    /// Head scale reached at zero health in head-pop mode. UpdateHeadPop pops the head once the
    /// target scale reaches this value.
    /// </summary>
    const float c_fMaxHeadScale = 2.5f;

    /// <summary>
    /// WaypointFollowing and WaypointFollowingCrawl share one branch in Update. IsAlive treats only
    /// Dead and CorpseCleanup as not alive. Corpses move Dead, then CorpseCleanup, then
    /// CorpseDestroy, and are returned to the pool from CorpseDestroy.
    /// </summary>
    protected enum EState
    {
        Idle,
        WaypointFollowing,
        WaypointFollowingCrawl,
        HitReaction,
        Attacking,
        ProjectileAttacking,
        RiseFromTheGround,
        CrawlOut,
        StandUp,
        LeapingDown,
        LeapingDownRoll,
        CowerInFear,
        Dead,
        CorpseCleanup,
        CorpseDestroy,
        ForceSwipe
    }

    /// <summary>
    /// Start of the waypoint chain that Reset restores as the target. SetSpawnedBy overwrites it
    /// when the spawning object carries a PTWaypoint.
    /// </summary>
    public PTWaypoint InitialWaypoint;

    protected Animator m_Animator;
    protected CapsuleCollider m_CapsuleCollider;
    protected PTCharacterDissolver m_DissolveScript;
    protected PTGibSpawner m_GibSpawner;

    /// <summary>
    /// Only SetState changes this through the normal path. A few places in Update assign it
    /// directly so that no state-change frame is raised.
    /// </summary>
    protected EState m_eState;
    /// <summary>
    /// State that HitReaction and CowerInFear return to when they finish.
    /// </summary>
    protected EState m_ePrevState;
    /// <summary>
    /// Set by SetState and consumed at the top of the next Update. That consumption raises
    /// m_bFirstUpdateInThisState for exactly one frame and zeroes the state timer.
    /// </summary>
    protected bool m_bStateChanged;
    protected float m_fStateTimer;
    protected bool m_bFirstUpdateInThisState = false;
    /// <summary>
    /// Remaining Update calls with meshes hidden after spawn. It goes negative once the meshes are
    /// shown again.
    /// </summary>
    protected int m_iInvisibleFrameCount;

    /// <summary>
    /// Time spent in Dead before cleanup starts, also reused as a timer in CorpseCleanup and
    /// CorpseDestroy. HandleDamageTaken zeroes it whenever a corpse in Dead takes damage, which
    /// delays the dissolve.
    /// </summary>
    protected float m_fDeadTimer;
    /// <summary>
    /// Idle time accumulated at the TargetSpeed rate and compared with m_ProjectileRepeatDelay.
    /// </summary>
    protected float m_fIdleTime;
    private PTShootableSpawner.ESpawnType m_eSpawnType;

    /// <summary>
    /// Last waypoint reached. Together with m_TargetWaypoint it defines the segment whose heights
    /// UpdateCrawlingYPos blends.
    /// </summary>
    protected PTWaypoint m_PrevWaypoint = null;
    /// <summary>
    /// Waypoint whose volume the character is in. CheckWaypoints sets it to null after running its
    /// leave action.
    /// </summary>
    protected PTWaypoint m_CurrentWaypoint = null;
    /// <summary>
    /// Next waypoint to walk toward. Null means the end of the path, which can make friendly or
    /// non-required characters leave.
    /// </summary>
    protected PTWaypoint m_TargetWaypoint = null;
    /// <summary>
    /// Set by ground spawns so the current waypoint's enter action waits until CheckWaypoints first
    /// runs in Idle, following or leaping.
    /// </summary>
    protected bool m_bDelayedWaypointEnterAction;
    /// <summary>
    /// Cruising speed set from the spawn speed. While following, m_fSpeed approaches TargetSpeed
    /// times m_fWaypointSpeedScale.
    /// </summary>
    public float TargetSpeed = 0.5f;
    /// <summary>
    /// Speed that SetAnimatorValues maps to the Speed blend parameter and to animator playback
    /// speed. Attack, hit and projectile states pin it to 1 for normal playback.
    /// </summary>
    protected float m_fSpeed;
    protected bool m_bCrawling;
    /// <summary>
    /// Set to 1 on crawl-out spawns. It decays to 0 and sinks the crawl height by up to half a
    /// meter meanwhile.
    /// </summary>
    protected float m_fCrawlSpawnTimer;
    /// <summary>
    /// Speed multiplier from the last waypoint entered whose SpeedScale was positive. Waypoints
    /// with zero or negative scale keep the previous value.
    /// </summary>
    protected float m_fWaypointSpeedScale;
    /// <summary>
    /// Animator playback rate last written by SetAnimatorValues.
    /// </summary>
    public float AnimSpeedScale = 1.0f;
    /// <summary>
    /// Smoothed Direction animator parameter in -1..1, eased toward the turn demand at four times
    /// the frame time.
    /// </summary>
    protected float m_fDir;
    /// <summary>
    /// Signed horizontal angle in degrees from the facing to the target, as measured on the last
    /// following frame.
    /// </summary>
    protected float m_fAngleDiff;

    /// <summary>
    /// Fraction of the initial scaled hitpoints of accumulated damage needed before a knockback
    /// flinch. OnSpawn may replace it with the spawner's knockback value.
    /// </summary>
    public float DamagePerKnockback = 0.35f;
    /// <summary>
    /// Hit-flash intensity, set to 1 on damage and faded to 0 by UpdateDamageFlash.
    /// </summary>
    protected float m_fDamageFlashTimer;
    /// <summary>
    /// Position recorded at the end of OnSpawn. The character is snapped back to it when its meshes
    /// become visible.
    /// </summary>
    protected Vector3 m_vSpawnPos;

    /// <summary>
    /// Gain from angle in degrees to the Direction parameter. OnSpawn sets 0.025, so an angle of 40
    /// degrees or more saturates the parameter at ±1.
    /// </summary>
    public float AnimDrivenTurnRate = 0.10f;
    /// <summary>
    /// Degrees per second of code-driven yaw at full turn factor, further scaled by m_fSpeed.
    /// OnSpawn picks a value from 30 to 150 based on spawn speed.
    /// </summary>
    public float CodeDrivenTurnRate = 60.0f;

    /// <summary>
    /// Chosen on the first Attacking frame: bite (one damage point per loop) or swipe (one damage
    /// point per intact arm).
    /// </summary>
    protected bool m_bBiting;
    protected float m_fAttackTimer;
    /// <summary>
    /// Counts damage applications on the player.
    /// </summary>
    protected int m_iAttackCounter;
    protected bool m_bProjectileReleased;
    /// <summary>
    /// Scales the attack ranges, the bite lunge distance, the health-bar height and the foot
    /// shadows.
    /// </summary>
    public float m_AttackRangeMultiplier = 1.0f;
    /// <summary>
    /// Object being attacked: either the player's position object or a civilian character.
    /// </summary>
    protected GameObject m_CurrentVictim;
    protected bool m_bCurrentVictimIsPlayer;

    /// <summary>
    /// Fired in array order with a one second stagger per index when a projectile attack starts.
    /// </summary>
    public PTProjectileLauncher[] m_ProjectileLauncher;

    /// <summary>
    /// Ensures MatchTarget is issued only once per leap or attack start.
    /// </summary>
    protected bool m_bDoneMatchTarget;
    /// <summary>
    /// Set once the state's animator trigger has been raised. States wait out layer 0 transitions
    /// before raising it.
    /// </summary>
    protected bool m_bAnimStarted;
    /// <summary>
    /// Seconds the StandUp spawn holds almost still before getting up, taken from the spawner.
    /// </summary>
    protected float m_fWakeUpDelay;

    /// <summary>
    /// Look-at toggle and its blended IK weight, driven by UpdateLookDirection.
    /// </summary>
    protected bool  m_bLookAtPlayer;
    protected float m_fLookAtPlayerWeight;
    protected float m_fLookToggleTimer;

    /// <summary>
    /// One shadow per foot, created on pool allocation and freed on death or despawn.
    /// </summary>
    protected PTFootBlobShadow[] m_BlobShadows = new PTFootBlobShadow[2];

    /// <summary>
    /// Scaled idle time between re-runs of the current waypoint's enter action for characters that
    /// have launchers. OnSpawn sets it from the spawner's fire delay.
    /// </summary>
    public float m_ProjectileRepeatDelay = 3.0f;
    /// <summary>
    /// Burst count handed to every launcher when it fires.
    /// </summary>
    protected int m_iRocketBurst = 2;
    /// <summary>
    /// Tiny characters skip the bite lunge toward the camera.
    /// </summary>
    public bool Tiny = false;

    /// <summary>
    /// Previous and current looping normalized animation time. AnimTimeUpdatePassed uses the pair
    /// to detect a crossing within a single frame.
    /// </summary>
    protected float m_fPrevAnimTime;
    protected float m_fCurrAnimTime;

    /// <summary>
    /// Gore is allowed only for non-friendly characters. Without it FindRemovableBone finds no
    /// bones, and neither blood nor explosion dismemberment is spawned.
    /// </summary>
    protected bool m_bAllowGore;

    /// <summary>
    /// Once set, the character is returned to the pool the first frame its renderer is not visible.
    /// </summary>
    protected bool m_bDestroyWhenNextOffScreen;
    /// <summary>
    /// Set by the Destroy waypoint action so the off-screen check does not return the object a
    /// second time.
    /// </summary>
    protected bool m_bAlreadyDestroyed;
    /// <summary>
    /// True when the death came through Kill, which civilians suffer from an enemy attack.
    /// </summary>
    protected bool m_bWasKilledByZombie;

    /// <summary>
    /// Level time of the first hit this life. Zero means not hit yet.
    /// </summary>
    protected float m_fFirstHitTime;
    /// <summary>
    /// Hits landed on the corpse, counted toward Overkill.
    /// </summary>
    protected int m_iHitsSinceKilled;

    // ----------------------------------
    // Key information is stored here when bullets hit / explosions go off to trigger events afterwards.
    protected Queue<PTDamageInfo> m_DamageEffectQueue = new Queue<PTDamageInfo>();
    /// <summary>
    /// Damage accumulated since the last flinch. It is compared with DamagePerKnockback times the
    /// initial hitpoints and cleared when a flinch fires.
    /// </summary>
    protected float m_fKnockbackDamageCounter;


    // Sounds
    public PTZombieSoundManager m_ZombieSoundManager;

    // Shootable bone list
    protected List<GameObject> m_HiddenLimbs = new List<GameObject>();

    /// <summary>
    /// Per-part record: whether the part has been gibbed, and the total damage it took, which
    /// drives the arm gib threshold.
    /// </summary>
    protected struct DetachableBodyPart
    {
        public bool bDetached;
        public float fDamageTaken;
    };
    /// <summary>
    /// Count sizes m_aDetachableBodyParts, so the enum values double as indices into that array.
    /// </summary>
    public enum EDetachableBodyPart
    {
        LeftLeg, RightLeg, LeftArm, RightArm, Head, Count
    };
    protected DetachableBodyPart[] m_aDetachableBodyParts = new DetachableBodyPart[(int)EDetachableBodyPart.Count];

    protected List<PTEnemyAttachment> m_aAttachments = new List<PTEnemyAttachment>();

    /// <summary>
    /// Matched by GameObject name against the rigidbody that was hit. The bool marks removal as
    /// fatal: legs and head only gib on a killing hit, while arms may gib on the living character.
    /// Upper and lower bones of a limb share one detachable part but spawn different gibs.
    /// </summary>
    protected PTShootableBoneDef[] m_aShootableBones = new PTShootableBoneDef[] {
        // left leg
        new PTShootableBoneDef("LeftUpLeg",   true,    EDetachableBodyPart.LeftLeg,  EGib.LeftLeg ),
        new PTShootableBoneDef("LeftLeg",     true,    EDetachableBodyPart.LeftLeg,  EGib.LeftFoot ),
        // left arm
        new PTShootableBoneDef("LeftArm",     false,   EDetachableBodyPart.LeftArm,  EGib.LeftArm  ),
        new PTShootableBoneDef("LeftForeArm", false,   EDetachableBodyPart.LeftArm,  EGib.LeftHand ),
        // right leg
        new PTShootableBoneDef("RightUpLeg",  true,    EDetachableBodyPart.RightLeg, EGib.RightLeg ),
        new PTShootableBoneDef("RightLeg",    true,    EDetachableBodyPart.RightLeg, EGib.RightFoot ),
        // right arm
        new PTShootableBoneDef("RightArm",    false,   EDetachableBodyPart.RightArm, EGib.RightArm ),
        new PTShootableBoneDef("RightForeArm",false,   EDetachableBodyPart.RightArm, EGib.RightHand ),
        // head
        new PTShootableBoneDef("Head",        true,    EDetachableBodyPart.Head,     EGib.Head)
    };

    //the head will rapidly expand and shrink back to normal size when hit
    protected float m_fCurrHeadScale = 1.0f;
    /// <summary>
    /// Head scale being approached. In head-pop mode it is recomputed on every hit from the
    /// health-bar value.
    /// </summary>
    protected float m_fTargetHeadScale = 1.0f;
    /// <summary>
    /// Bounce phase that runs from 1 down to 0 after each hit and adds a sine swell to the head
    /// scale.
    /// </summary>
    protected float m_fHeadScaleBounce = 1.0f;
    /// <summary>
    /// Bone whose position GetCenterPosInWorldCoords returns once the character is dead.
    /// </summary>
    protected GameObject m_SpineNode;
    protected GameObject m_HeadNode;
    /// <summary>
    /// Set on a hit to a living character while the player has the HeadPop perk active. It
    /// suppresses the normal head gib in favour of the growing head.
    /// </summary>
    protected bool m_bHeadPopMode = false;

    protected int m_iProjectilesShotDown = 0;

    /// <summary>
    /// Does nothing when no sound manager component is present.
    /// </summary>
    public void PlaySound( PTZombieSoundManager.ESound Sound )
    {
        if ( m_ZombieSoundManager != null )
        {
            m_ZombieSoundManager.Play( Sound );
        }
    }

    /// <summary>
    /// Caches components and registers every child PTEnemyAttachment with this character. Reset
    /// runs last because it needs the animator, collider, rigidbody, launchers and head bone to be
    /// in place.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        m_Animator = GetComponent<Animator>();
        m_CapsuleCollider = GetComponent<CapsuleCollider>();
        m_DissolveScript = GetComponent<PTCharacterDissolver>();
        m_GibSpawner = GetComponent<PTGibSpawner>();

        m_ZombieSoundManager = GetComponent<PTZombieSoundManager>();

        m_HiddenLimbs = new List<GameObject>();

        // Get list of attachments.
        PTEnemyAttachment[] temp = GetComponentsInChildren<PTEnemyAttachment>();
        foreach (PTEnemyAttachment att in temp)
        {
            att.Init(this);
            m_aAttachments.Add(att);
        }

        Reset();
    }

    public override void Start()
    {
        if (m_Pool == null)
        {
            base.Start();
            return;
        }
        //else Start will be called by the pool manager after it sets up the pool reference. 
        //(For some reason it just doesn't set it up *before* calling OnEnable. Bizarre? Definitely...)
    }

    /// <summary>
    /// Prepares a pooled instance for a new life: it resets state, rebuilds hitboxes, registers
    /// with the entity manager, and creates a health bar anchored to the head plus two foot
    /// shadows.
    /// </summary>
    public override void OnAllocFromPool()
    {
        Reset();
        InitHitboxes();  // Have to call this because they get destroyed when this guy is despawned.
        m_EntityManager.AddShootable(this);

        GameObject headNode = SceneUtil.FindChildGameObject(gameObject, "Head", true);
        // Raises the health bar with the attack range multiplier. A multiplier of 1 gives 0.225,
        // and 1.5 gives 0.225 + 0.2 = 0.425.
        float offset = 0.225f + 0.4f * (m_AttackRangeMultiplier - 1.0f);
        AllocHealthBar(headNode, new Vector3(0.0f, offset, 0.0f));

        // Each shadow follows the hips and one foot and is scaled by m_AttackRangeMultiplier.
        // PrepareForDespawn or the Dead cleanup frees them.
        m_BlobShadows[0] = GlobalPrefabs.Instantiate("FootBlobShadow", transform.position, Quaternion.identity).GetComponent<PTFootBlobShadow>();
        m_BlobShadows[0].Init(SceneUtil.FindChildGameObject(gameObject, "Hips", true), SceneUtil.FindChildGameObject(gameObject, "RightFoot", true), m_AttackRangeMultiplier);      
        m_BlobShadows[1] = GlobalPrefabs.Instantiate("FootBlobShadow", transform.position, Quaternion.identity).GetComponent<PTFootBlobShadow>();
        m_BlobShadows[1].Init(SceneUtil.FindChildGameObject(gameObject, "Hips", true), SceneUtil.FindChildGameObject(gameObject, "LeftFoot", true), m_AttackRangeMultiplier);

        m_iProjectilesShotDown = 0;
    }

    /// <summary>
    /// Releases the health bar, restores the challenge tag and clears the shot-down counter when
    /// the instance goes back to the pool.
    /// </summary>
    public override void OnReturnToPool()
    {
        FreeHealthBar();
        RestoreChallengeTag();
        m_iProjectilesShotDown = 0;
    }

    /// <summary>
    /// Returns all per-life state to defaults. This restores physics, the animator and the
    /// collider, un-hides limbs gibbed in the previous life, resets launchers, restores head scale
    /// and re-finds the head and spine bones.
    /// </summary>
    public void Reset()
    {
        m_eState = EState.Idle;
        m_ePrevState = EState.Idle;
        m_bStateChanged = true;
        m_fStateTimer = 0.0f;
        m_bFirstUpdateInThisState = false;
        m_iInvisibleFrameCount = 0;

        m_fDeadTimer = 0.0f;
        m_fIdleTime = 0.0f;
        m_fDamageFlashTimer = 0.0f;

        m_PrevWaypoint = null;
        m_CurrentWaypoint = null;
        m_TargetWaypoint = null;
        m_bDelayedWaypointEnterAction = false;
        m_fSpeed = 0f;
        m_bCrawling = false;
        m_fCrawlSpawnTimer = 0f;
        m_fWaypointSpeedScale = 1.0f;
        m_fDir = 0.0f;
        m_fAngleDiff = 0.0f;

        m_bBiting = false;
        m_fAttackTimer = 0f;
        m_iAttackCounter = 0;
        m_bProjectileReleased = false;
        m_bDoneMatchTarget = false;
	    m_bAnimStarted = false;
        m_fWakeUpDelay = 0f;

        m_bLookAtPlayer = false;
        m_fLookAtPlayerWeight = 0f;
        m_fLookToggleTimer = 2.0f;

        m_fPrevAnimTime = 0.0f;
        // MaxValue makes the first AnimTimeUpdate store MaxValue as the previous time.
        // AnimTimeUpdatePassed then cannot fire on the first attack frame.
        m_fCurrAnimTime = float.MaxValue;

        // Friendly characters get no gibs, blood or dismemberment.
        m_bAllowGore = !IsFriendly();

        m_bDestroyWhenNextOffScreen = false;
        m_bAlreadyDestroyed = false;
        m_bWasKilledByZombie = false;

        m_CurrentVictim = null;
        m_bCurrentVictimIsPlayer = false;
        m_fFirstHitTime = 0f;
        m_iHitsSinceKilled = 0;

        // The current waypoint was nulled just above, so this always restarts the target at
        // InitialWaypoint.
        if (m_CurrentWaypoint == null)
        {
            m_TargetWaypoint = InitialWaypoint;
            m_CurrentWaypoint = null;
        }

        m_fKnockbackDamageCounter = 0.0f;

        m_DamageEffectQueue.Clear();

        for (int damageIndex = 0; damageIndex < m_aDetachableBodyParts.Length; damageIndex++)
        {
            m_aDetachableBodyParts[damageIndex].bDetached = false;
            m_aDetachableBodyParts[damageIndex].fDamageTaken = 0;
        }


        // Limbs hidden by TurnLimbOff in the previous life get their scale back and are
        // re-enabled.
        foreach (GameObject limb in m_HiddenLimbs)
        {
            limb.transform.localScale = Vector3.one;
            limb.SetActive(true);
        }

        if (m_ProjectileLauncher.Length > 0)
        {
            for (int i = 0; i < m_ProjectileLauncher.Length; ++i)
            {
                m_ProjectileLauncher[i].Reset();
            }
        }

        // Death and spawn states switch these off, so a reused instance needs them back on.
        m_Animator.enabled = true;
        m_CapsuleCollider.enabled = true;

        rigidbody.isKinematic = false;
        rigidbody.useGravity = true;
        rigidbody.velocity = Vector3.zero;

        m_bHeadPopMode = false;
        m_fCurrHeadScale = 1.0f;
        m_fTargetHeadScale = 1.0f;
        m_fHeadScaleBounce = 1.0f;

        // Head pop scales this bone, so its scale is restored here for the next life.
        m_HeadNode = SceneUtil.FindChildGameObject(gameObject, "Head", true);
        m_HeadNode.transform.localScale = Vector3.one;

        m_SpineNode = SceneUtil.FindChildGameObject(gameObject, "Spine1", true);
    }

    /// <summary>
    /// Shared teardown before every ReturnToPool call. It unregisters from the entity manager,
    /// clears the animator Reset flag that CorpseCleanup set, relinks attachments and frees any
    /// remaining foot shadows.
    /// </summary>
    private void PrepareForDespawn()
    {
        m_EntityManager.RemoveShootable(this);
        m_Animator.SetBool("Reset", false);
        foreach (PTEnemyAttachment att in m_aAttachments)
        {
            att.RelinkAndReset();
        }
        for (int i = 0; i < 2; ++i)
        {
            if (m_BlobShadows[i] != null)
            {
                m_BlobShadows[i].Free();
                m_BlobShadows[i] = null;
            }
        }
    }

    /// <summary>
    /// Records the spawner. When the spawner is itself a waypoint, the character starts inside it:
    /// that waypoint becomes initial, current and previous, and InitWaypoints later picks the next
    /// target.
    /// </summary>
    public override void SetSpawnedBy(RalviTorObject obj)
    {
        m_SpawnedBy = obj;

        PTWaypoint wp = obj.GetComponent<PTWaypoint>();
        if (wp != null)
        {
            InitialWaypoint = m_CurrentWaypoint = m_PrevWaypoint = wp;
            m_TargetWaypoint = null;
        }
    }

    /// <summary>
    /// Called from OnSpawn. When a current waypoint exists, the target becomes its successor.
    /// Otherwise the target stays at InitialWaypoint from Reset.
    /// </summary>
    private void InitWaypoints()
    {
        if (m_CurrentWaypoint)
        {
            m_TargetWaypoint = m_CurrentWaypoint.GetNextWaypoint();
        }
    }

    /// <summary>
    /// Aim point for the camera and targeting. Normally it is 1.25 above the root. While attacking
    /// it is placed 65% up the upper half of the renderer bounds, so bounds centered at 1.0 with
    /// extent 0.9 give 1.585. Once dead the spine bone position is used instead.
    /// </summary>
    public override Vector3 GetCenterPosInWorldCoords()
    {
        Vector3 vCenter = transform.position;
        vCenter.y += 1.25f;

        if (m_eState == EState.Attacking)
        {
            Bounds b = GetRenderer().bounds;
            vCenter.y = (b.center.y + b.extents.y * 0.65f);
        }

        if (!IsAlive())
        {
            return m_SpineNode.transform.position;
        }
        else
        {
            return vCenter;
        }
    }

    /// <summary>
    /// Corpses stop influencing the camera look.
    /// </summary>
    public override bool AffectsCameraLook()
    {
        return m_bAffectsCamLook && 
               m_eState != EState.Dead && 
               m_eState != EState.CorpseCleanup &&
               m_eState != EState.CorpseDestroy;
    }

    /// <summary>
    /// Applies hit damage and state changes immediately and defers gore and physics effects to
    /// FixedUpdate. It always reports the hit as handled.
    /// </summary>
    public override bool OnHit( PTShotInfo shot )
    {
	    // Captured before damage is applied, so the queued effects can tell the killing hit apart
	    // from hits on a corpse.
	    bool bWasAlive = (m_fCurrentHitPoints > 0.0f);

	    float fDamage = UpdateHitpointsOnHit( shot );

        // track damage taken for knockback.
        m_fKnockbackDamageCounter += fDamage;

	    if( bWasAlive )
	    {
		    // The perk only arms head-pop mode on a living target.
		    if( m_Gameplay.GetPlayer().IsPerkActive( EPerk.HeadPop ) )
		    {
                m_bHeadPopMode = true;
            }
	    }

	    // Runs now so that death, knockback and head growth react in the same frame. Effects that
	    // depend on the new state are read later from the queue.
	    HandleDamageTaken();

	    // Only the first hit of a life is timed, for the WasKillFlabulous window.
	    if( m_fFirstHitTime <= 0 )
	    {
		    m_fFirstHitTime = Time.timeSinceLevelLoad;
	    }

        m_DamageEffectQueue.Enqueue(new PTDamageInfo(bWasAlive, fDamage, shot));

        return true;
    }

    /// <summary>
    /// Replays one queued hit. It accumulates per-part damage, decides whether a limb gibs,
    /// switches to ragdoll on a killing hit, adds ragdoll impulses to corpses, counts Overkill
    /// hits, and spawns blood and sound.
    /// </summary>
    public void ApplyDamageEffects(PTDamageInfo dmgInfo)
    {
        bool bWasAlive = dmgInfo.m_bWasAlive;
        PTShotInfo shot = dmgInfo.m_Shot;

        PTRaycastHit rh = shot.rh;

        // The hit bone's GameObject. It is later swapped for the bone's parent when that bone is
        // gibbed, so effects and impulses attach to what remains.
        GameObject hitObj = rh == null ? null : rh.rigidbody.gameObject;

        // Store the hit bone as the body part that got shot.
        GameObject bodyPart = null;

        // Set a flash effect on the zombie.
        if (dmgInfo.m_fDamage > 0.0f && bWasAlive)
        {
            // The flash shows only for damaging hits on a living character.
            m_fDamageFlashTimer = 1.0f;
        }

        // Save flag here, because the state might change further down and we want to be sure we initially at least received damage on this hit.
        bool bChangingToState_Dead = (m_eState == EState.Dead);


        // Limb logic needs a rigidbody bone hit. Hits without one still get blood below when gore
        // is allowed.
        if (rh != null && rh.rigidbody)
        {
            PTShootableBoneDef limb = FindRemovableBone(hitObj);
            if (limb != null)
            {
                bool bRemovalIsFatal = BoneRemovalIsFatal(hitObj);

                // Fatal bones (legs, head) gib only when the character is dead at this point.
                // Non-fatal bones (arms) are always candidates, subject to the checks below.
                bool bSpawnGibAtDamagePoint = bRemovalIsFatal && bChangingToState_Dead || (!bRemovalIsFatal);

                // Damage is added before the arm threshold test, so the hit that crosses the
                // threshold gibs the arm.
                m_aDetachableBodyParts[(int)limb.m_eDetachablePart].fDamageTaken += dmgInfo.m_fDamage;

                if (bSpawnGibAtDamagePoint)
                {
                    if (limb.m_eDetachablePart == EDetachableBodyPart.Head)
                    {
                        bool bHeadShot = shot.aimed && m_bWasPerfectHeadShot;
                        if (Random.Range(0.0f, 1.0f) > c_fChanceOfHeadGib && !bHeadShot)
                        {
                            bSpawnGibAtDamagePoint = false;
                        }
                    }
                    else if (limb.m_eDetachablePart == EDetachableBodyPart.LeftArm || limb.m_eDetachablePart == EDetachableBodyPart.RightArm)
                    {
                        // With 100 initial hitpoints, an arm at 25 total damage has a ratio of
                        // 0.25 and stays attached. Another 10 damage gives 0.35, which passes 0.3
                        // and gibs it.
                        float damage = m_aDetachableBodyParts[(int)limb.m_eDetachablePart].fDamageTaken;
                        float damageRatio = damage / m_fInitialScaledHitpoints;
                        if (damageRatio < c_fDamageForArmGib )
                        {
                            bSpawnGibAtDamagePoint = false;
                        }

                    }
                }

                if (bSpawnGibAtDamagePoint)
                {

                    // Each part is marked detached and gibbed at most once per life. The limb is
                    // still hidden and the counter still incremented on every qualifying hit.
                    if (!m_aDetachableBodyParts[(int)limb.m_eDetachablePart].bDetached)
                    {
                        m_aDetachableBodyParts[(int)limb.m_eDetachablePart].bDetached = true;

                        // we don't want to spawn the head gib if the head pop mode was enabled.
                        if (limb.m_eDetachablePart != EDetachableBodyPart.Head || !m_bHeadPopMode)
                        {
                            // Detaches attachments under the bone and checks combo conditions
                            // before the gib is spawned toward the camera.
                            OnBodyPartDetached(limb.m_eDetachablePart, rh.transform.gameObject);
                            SpawnGib(limb.m_eGib, EGibSource.Shot, m_Gameplay.GetCamera().transform.position );
                        }
                    }

                    // ------------------ Achievement -----------------------

                    ((Achievement_Counter)PTAchievements.GetInstance().GetAchievement("Achievement_Zurgeon")).Increment(1);

                    // Hides the exact bone that was hit, so a forearm hit leaves the upper arm
                    // visible.
                    TurnLimbOff(rh.transform.gameObject);

                    bodyPart = hitObj;
                    hitObj = rh.transform.parent.gameObject;
                }
            }

            // A killing hit switches to the ragdoll. A hit on a corpse that is still in Dead
            // counts toward Overkill instead.
            if (bWasAlive)
            {
                if (bChangingToState_Dead)
                {
                    PTRagdollToggler ragdoller = GetComponent<PTRagdollToggler>();
                    if (ragdoller != null)
                    {
                        ragdoller.SetRagdoll(true);
                    }
                }
            }
            else if (bChangingToState_Dead)
            {
                ++m_iHitsSinceKilled;
                if (m_iHitsSinceKilled == c_iHitsForOverkill)
                {
                    if (!m_IsFriendly)
                    {
                        Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.Overkill);
                    }
                }
            }

            // Impulse for hits that leave the body in Dead and land on a rigidbody part.
            if (bChangingToState_Dead && hitObj.rigidbody)
            {
                float magnitude = 7.5f;
                if (!bWasAlive)
                {
                    magnitude *= 0.25f;
                }
                if (shot.melee)
                {
                    magnitude *= 0.5f;
                }

                // A living target hit by a non-melee weapon with multiplier 2 gets forceMag 15: 15
                // along the shot ray plus 7.5 upward. A corpse hit gets a quarter of that, and
                // melee halves it.
                float forceMag = magnitude * shot.weapon.GetPhysicsForceMultiplier() ;
                Vector3 vForce = shot.ray.direction * forceMag;
                vForce.y += forceMag * 0.5f;

                PTRagdollToggler ragdoller = GetComponent<PTRagdollToggler>();
                if (ragdoller != null)
                {
                    ragdoller.AddImpulseToAll(vForce, rh.point, 2f);
                }
            }
        }

        // Blood only appears when gore is allowed and there is a raycast hit.
        if (m_bAllowGore)
        {
            if (rh != null)
            {
                // Spawn a blood effect.
                Vector3 effectPos;
                Quaternion effectRot;
                // For a gibbed limb the effect sits on the removed bone and points away from its
                // parent. Otherwise it sits at the hit point, facing along the surface normal.
                if (bodyPart)
                {
                    effectPos = bodyPart.transform.position;
                    Vector3 forward = bodyPart.transform.position - hitObj.transform.position;
                    effectRot = new Quaternion();
                    effectRot.SetLookRotation( forward );
                }
                else
                {
                    effectRot = Quaternion.LookRotation(rh.normal);
                    effectPos = rh.point;
                }

                // The kill-shot effect and death sound play for killing hits or gibs on a living
                // character. Other hits push the effect 0.15 out along the normal and play the hit
                // sound.
                if (bWasAlive)
                {
                    if (bChangingToState_Dead || bodyPart)
                    {
                        GlobalWeaponEffects.SpawnZombieKillShotImpactEffect(effectPos, effectRot, rh.collider.material, hitObj);
                        PlaySound(PTZombieSoundManager.ESound.Zombie_Death);
                    }
                    else
                    {
                        effectPos += (rh.normal * 0.15f);
                        GlobalWeaponEffects.SpawnZombieImpactEffect(effectPos, effectRot, rh.collider.material, hitObj);
                        PlaySound(PTZombieSoundManager.ESound.Zombie_Hit);
                    }
                }
                else
                {
                    effectPos += (rh.normal * 0.15f);
                    GlobalWeaponEffects.SpawnZombieImpactEffect(effectPos, effectRot, rh.collider.material, hitObj);
                    PlaySound(PTZombieSoundManager.ESound.Zombie_Hit);
                }
            }
        }
    }

    /// <summary>
    /// True for a kill on a FatZombie-tagged character within 1.5 seconds of its first hit. A first
    /// hit at 10.0 and a kill at 11.2 qualifies.
    /// </summary>
    public override bool WasKillFlabulous()
    {
        return ( GetChallengeTag() == "FatZombie" && Time.timeSinceLevelLoad < m_fFirstHitTime + c_fFlabulousTime );
    }

    /// <summary>
    /// Picks the attack target, with the player checked before civilians and the first civilian in
    /// range winning. Friendly characters never get one. Returns whether a victim was found and
    /// always clears the previous victim first.
    /// </summary>
    public bool UpdateCurrentVictim()
    {
        m_CurrentVictim = null;
        m_bCurrentVictimIsPlayer = false;
        if (IsFriendly())
        {
            return false;
        }

        // Check for victims.
        GameObject playerTarget = m_Gameplay.GetPlayer().GetPlayerPositionObject();
        // The 45 degree facing cone applies only while there is a target waypoint. At the end of
        // the path any direction within range counts.
        if (RangeAndAngleCheck(playerTarget.transform.position, transform.position, transform.forward, c_fTargetPlayerRange, 45.0f, m_TargetWaypoint != null))
        {
            m_CurrentVictim = playerTarget;
            m_bCurrentVictimIsPlayer = true;
            return true;
        }

        // Civilian victims leave m_bCurrentVictimIsPlayer false, which selects the civilian attack
        // range and the kill path in ApplyAttackDamage.
        List<PTShootableWaypointedCharacter> Civilians = m_EntityManager.GetActiveCivilians();
        for (int curCivilian = 0; curCivilian < Civilians.Count; ++curCivilian)
        {
            PTShootableWaypointedCharacter civilian = Civilians[curCivilian];
            if (RangeAndAngleCheck(civilian.transform.position, transform.position, transform.forward, c_fTargetCivilianRange, 45.0f, m_TargetWaypoint != null))
            {
                m_CurrentVictim = civilian.gameObject;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Distance uses the full 3D offset. The optional angle test flattens both vectors to the
    /// ground plane and compares their dot product with the cosine of fAngleRange.
    /// </summary>
    public bool RangeAndAngleCheck( Vector3 vTargetPos, Vector3 vPos, Vector3 vDir, float fRange, float fAngleRange, bool bDoAngleCheck )
    {
        Vector3 offset = vTargetPos - vPos;
        if (offset.magnitude < fRange)
        {
            if( bDoAngleCheck )
            {
                Vector3 vToTarget = vTargetPos - vPos;

                // Flattening means height differences, such as a player on a ledge, do not affect
                // the angle.
                vDir.y = vToTarget.y = 0.0f;

                vDir.Normalize();
                vToTarget.Normalize();

                // For 45 degrees the threshold is about 0.707. A target straight ahead gives a dot
                // of 1 and passes, while one 60 degrees off gives 0.5 and fails.
                float fThreshold = Mathf.Cos( Mathf.Deg2Rad * fAngleRange );

                return Vector3.Dot( vDir, vToTarget ) > fThreshold;
            }
            else
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Called at the damage points of the attack animation. The player receives the damage type,
    /// while a civilian victim is killed outright.
    /// </summary>
    public void ApplyAttackDamage(EPlayerDamageType eDmgType)
    {
        if (m_CurrentVictim != null)
        {
            if (m_bCurrentVictimIsPlayer)
            {
                m_Gameplay.GetPlayer().PlayerAttacked(this, eDmgType);
                m_iAttackCounter++;
            }
            else
            {
                PTShootableWaypointedCharacter civilian = m_CurrentVictim.GetComponent<PTShootableWaypointedCharacter>();
                if (civilian != null)
                {
                    civilian.Kill();
                }
            }
        }
    }

    /// <summary>
    /// Instant death used for civilians that an enemy attack reaches. It zeroes hitpoints, runs the
    /// normal death path and switches to ragdoll.
    /// </summary>
    public void Kill()
    {
        m_bWasKilledByZombie = true;
        m_fCurrentHitPoints = 0f;
        HandleDamageTaken();
        PTRagdollToggler ragdoller = GetComponent<PTRagdollToggler>();
        if (ragdoller != null)
        {
            ragdoller.SetRagdoll(true);
        }
    }

    public bool WasKilledByZombie()
    {
        return m_bWasKilledByZombie;
    }

    /// <summary>
    /// A player victim is alive while the player is not dead, and a civilian while its IsAlive
    /// holds. Returns false without a victim.
    /// </summary>
    public bool IsVictimAlive()
    {
        if (m_CurrentVictim != null)
        {
            if (m_bCurrentVictimIsPlayer)
            {
                return !m_Gameplay.GetPlayer().IsDead();
            }
            else
            {
                PTShootableWaypointedCharacter civilian = m_CurrentVictim.GetComponent<PTShootableWaypointedCharacter>();
                if (civilian != null)
                {
                    return civilian.IsAlive();
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Only Dead and CorpseCleanup count as dead.
    /// </summary>
    public override bool IsAlive()
    {
        return m_eState != EState.Dead && m_eState != EState.CorpseCleanup;
    }

    /// <summary>
    /// Applies blast damage through the same death and knockback path as bullets. Killing blasts
    /// register co-op and combo events, tear off random limbs and throw the ragdoll away from the
    /// blast centre by the hips.
    /// </summary>
    public override void OnExplosion(PTExplosionInfo exi)
    {
        bool bWasAlive = (m_fCurrentHitPoints > 0.0f);

        // Decides how much damage this zombie took, based on how close he was to the center of the explosion.
        float fDamage = UpdateHitpointsOnExplosion(exi);

        // track damage taken for knockbacks.
        m_fKnockbackDamageCounter += fDamage;

        // Zero-damage blasts skip the damage handling, but a corpse in Dead is still pushed
        // further down.
        if (fDamage > 0)
        {
            HandleDamageTaken();

            // Set a flash effect on the zombie.
            if (bWasAlive)
            {
                m_fDamageFlashTimer = 1.0f;
            }
            
            // HandleDamageTaken has just run, so Dead here includes a blast that killed the
            // character this call.
            if (m_eState == EState.Dead)
            {
                if( bWasAlive && !IsFriendly() )
                {
                    GameData.GetInstance().GetCoopData().RegisterEvent(GameDataCoopChallengeType.ExplodeZombies);

                    //Register with the Combo System
                    Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.BlownToBits);
                }

                // Integer Random.Range excludes its upper bound, so this tears off 1 to 7 limbs.
                // The same bone can be picked more than once.
                int iLimbs = Random.Range(1, 8);
                
                if (m_bAllowGore)
                {
                    for (int ix = 0; ix < iLimbs; ix++)
                    {
                        // Shrapnel causes dismemberment.
                        int iID = Random.Range(0, m_aShootableBones.Length - 1);
                        // Bones already hidden are inactive and get skipped.
                        GameObject limb = SceneUtil.FindChildGameObject(gameObject, m_aShootableBones[iID].m_strBoneName, false);
                        if (limb != null && limb.activeInHierarchy)
                        {
                            PTShootableBoneDef limbParams = m_aShootableBones[iID];

                            // we don't want to spawn the head gib if the head pop mode was enabled.
                            if (limbParams.m_eDetachablePart != EDetachableBodyPart.Head || !m_bHeadPopMode)
                            {
                                // Explosion gibs do not go through OnBodyPartDetached, so
                                // attachments and the Disarmed, Legless and Mutilated combos are
                                // not triggered here.
                                m_aDetachableBodyParts[(int)limbParams.m_eDetachablePart].bDetached = true;
                                SpawnGib(limbParams.m_eGib, EGibSource.Explosion, exi.vPos);
                                TurnLimbOff(limb);

                                // Spawn a blood effect.
                                Vector3 effectPos = limb.transform.position;
                                Vector3 forward = limb.transform.position - limb.transform.parent.position;
                                Quaternion effectRot = new Quaternion();
                                effectRot.SetLookRotation(forward);

                                GlobalWeaponEffects.SpawnZombieImpactEffect(effectPos, effectRot, null, limb.transform.parent.gameObject);
                                PlaySound(PTZombieSoundManager.ESound.Zombie_Hit);
                            }
                        }
                    }
                }
            }
        }

        // Only a blast that killed a living character switches on the ragdoll. The push below also
        // applies to a corpse still in Dead.
        if (m_eState == EState.Dead)
        {
            if (bWasAlive)
            {
                PTRagdollToggler ragdoller = GetComponent<PTRagdollToggler>();
                if (ragdoller != null)
                {
                    ragdoller.SetRagdoll(true);
                }
            }

            GameObject hips = SceneUtil.FindChildGameObject(gameObject, "Hips", false);
            if (hips != null)
            {
                // The impulse is 5000 times the distance scale along the direction from the blast
                // centre to the hips. Hips outside the blast (scale 0) get no push.
                float fDistScale = CalcExplosionDamageScale( exi, hips.transform.position );
                if (fDistScale > 0.0f)
                {
                    Vector3 vDir = hips.transform.position - exi.vPos;
                    vDir.Normalize();
                    vDir = vDir * 5000f * fDistScale;
                    hips.rigidbody.AddForce(vDir);
                }
            }
        }
    }

    /// <summary>
    /// Central reaction to damage from hits, blasts and Kill. It updates head growth, runs the
    /// death sequence once hitpoints reach zero, or flinches after enough accumulated damage. A
    /// corpse already in Dead only has its dead timer restarted.
    /// </summary>
    public void HandleDamageTaken()
    {
        UpdateHeadPopOnDamage();

        if (m_eState != EState.Dead)
        {
            bool bWasKilled = (m_fCurrentHitPoints <= 0.0f);
            if (bWasKilled)
            {
                // A kill landed while the character was attacking the player awards CloseShave.
                if (m_eState == EState.Attacking)
                {
                    Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.CloseShave);
                }

                foreach (PTEnemyAttachment att in m_aAttachments)
                {
                    att.Detach();
                }

                // Spawner-owned characters report the kill to their spawner. Others are treated as
                // bonus objects by the game mode.
                if (m_SpawnedBy != null)
                {
                    m_SpawnedBy.Notify(this, EGameObjectEvent.Killed);
                }
                else
                {
                    Gameplay.GetInstance().GetGameMode().OnBonusObjectShot(this);
                }
                // Loot spawns after the switch to Dead.
                SetState(EState.Dead);
                SpawnLoot();

                // ------------------ Achievement -----------------------

                ((Achievement_Counter)PTAchievements.GetInstance().GetAchievement("Achievement_ZSlayer")).Increment(1);

                ((Achievement_Counter)PTAchievements.GetInstance().GetAchievement("Achievement_ZCrusher")).Increment(1);
                ((Achievement_Counter)PTAchievements.GetInstance().GetAchievement("Achievement_ZDestroyer")).Increment(1);
            }
            else if (m_eState == EState.Idle || m_eState == EState.WaypointFollowing || m_eState == EState.Attacking)
            {
                // Only flinch if you've damaged the zombie beyond a certain amount.
                float fDamageBeforeFlinch = m_fInitialScaledHitpoints * DamagePerKnockback;
                // With 200 initial hitpoints and DamagePerKnockback 0.35, the flinch fires once
                // more than 70 damage has built up, and the counter restarts at 0.
                if (m_fKnockbackDamageCounter > fDamageBeforeFlinch)
                {
                    m_fKnockbackDamageCounter = 0f;
                    TriggerKnockback();
                }
            }
        }
        else
        {
            // Keeps the corpse in Dead for another two seconds while it keeps being hit.
            m_fDeadTimer = 0.0f;
        }
    }

    /// <summary>
    /// Flinch into HitReaction, allowed only from Idle, following or attacking. Speed 1 together
    /// with the speed-only animator update sets playback to normal before the hit animation starts.
    /// </summary>
    public void TriggerKnockback()
    {
        if (m_eState == EState.Idle || m_eState == EState.WaypointFollowing || m_eState == EState.Attacking)
        {
            m_fDir = 0f;
            m_fSpeed = 1f;
            ResetAnimatorValues();
            SetAnimatorValues(true);
            SetState(EState.HitReaction);
        }
    }


    /// <summary>
    /// Returns the bone table entry whose name matches the hit object. Always null when gore is
    /// off, which disables gibbing for friendly characters.
    /// </summary>
    PTShootableBoneDef FindRemovableBone(GameObject obj)
    {
        if (m_bAllowGore)
        {
            foreach (PTShootableBoneDef def in m_aShootableBones)
            {
                if (def.m_strBoneName == obj.name)
                {
                    return def;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Unknown bone names count as fatal.
    /// </summary>
    bool BoneRemovalIsFatal(GameObject obj)
    {
        foreach (PTShootableBoneDef def in m_aShootableBones)
        {
            if (def.m_strBoneName == obj.name)
            {
                return def.m_bRemovalIsFatal;
            }
        }
        return true;
    }

    /// <summary>
    /// Fades the flash at five times the unpausable frame time, so a full flash lasts about 0.2
    /// seconds. Each frame it writes a scaled red, or green under night vision, to _HitFlash on
    /// every material of each direct child renderer.
    /// </summary>
    void UpdateDamageFlash(float fTimeStep)
    {
        if (m_fDamageFlashTimer > 0.0f)
        {
            // change start color over time;
            float fDeltaTime = Gameplay.GetInstance().GetUnpausableDeltaTime();
            m_fDamageFlashTimer = Mathf.Max(0.0f, m_fDamageFlashTimer - fDeltaTime * 5.0f);

            for (int i = 0; i < this.transform.childCount; i++)
            {
                GameObject child = transform.GetChild(i).gameObject;

                Color flashColor;
                if (m_Gameplay.GetPlayer().IsNightVisionEnabled())
                {
                    flashColor = Color.green * m_fDamageFlashTimer;
                }
                else
                {
                    flashColor = Color.red * m_fDamageFlashTimer;
                }

                Renderer rend = child.GetComponent<Renderer>();
                if (rend != null)
                {
                    // Reading Renderer.materials gives per-renderer material instances, so the
                    // flash does not change shared materials.
                    for (int i2 = 0; i2 < rend.materials.Length; i2++)
                    {
                        rend.materials[i2].SetColor("_HitFlash", flashColor);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Toggles only renderers on direct children of this object.
    /// </summary>
    void SetMeshesVisible(bool bVisible)
    {
        for (int i = 0; i < this.transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            // Enable or disable mesh renderer child of parent.
            Renderer rend = child.GetComponent<Renderer>();
            if (rend != null)
            {
                rend.enabled = bVisible;
            }
        }
    }

    /// <summary>
    /// Applies the hit effects queued by OnHit during physics steps. The queue is left alone while
    /// m_bDelayDamageEffects is set.
    /// </summary>
    public void FixedUpdate()
    {
        if (!m_bDelayDamageEffects)
        {
            while (m_DamageEffectQueue.Count > 0)
            {
                ApplyDamageEffects(m_DamageEffectQueue.Dequeue());
            }
        }
    }

    /// <summary>
    /// Per-frame driver. It handles flash and head pop, reveals the meshes after spawn, advances
    /// the state timer, runs the current state's branch, and then updates look-at and the
    /// off-screen and fall-out despawn checks.
    /// </summary>
    public override void Update()
    {
        base.Update();

        float fDeltaTime = Time.deltaTime;

        UpdateDamageFlash(fDeltaTime);
        UpdateHeadPop();

        // The zombie takes some frames to have his animator ready.
        // The invisible frame counter is used to hide that animation artifact from the player.
        if (m_iInvisibleFrameCount >= 0  )
        {
            // OnSpawn sets the count to 2, so the meshes reappear on the third Update as it goes
            // 2, 1, 0, -1. The snap restores the spawn position after any drift in between.
            m_iInvisibleFrameCount--;
            if (m_iInvisibleFrameCount < 0)
            {
                SetMeshesVisible(true);
                transform.position = m_vSpawnPos;
            }
        }

        // A pending state change turns the first-update flag on for this frame only and restarts
        // the state timer, so timer values count from the first frame spent in the state.
        m_fStateTimer += fDeltaTime;
        if (m_bStateChanged)
        {
            m_bFirstUpdateInThisState = true;
            m_bStateChanged = false;
            m_fStateTimer = 0.0f;
        }
        else
        {
            m_bFirstUpdateInThisState = false;
        }

        switch (m_eState)
        {
            case EState.Idle:
                {
                    // Idle sets animator inputs to standing still at normal playback.
                    m_fSpeed = 1.0f;
                    m_Animator.speed = 1.0f;
                    m_Animator.SetFloat("Speed", 0f);
                    m_Animator.SetFloat("Direction", 0f);
                    // idle until target is in range
                    m_fIdleTime += fDeltaTime * TargetSpeed;

                    // With TargetSpeed 0.5 and a repeat delay of 3, this fires every 6 seconds. It
                    // re-runs the current waypoint's enter action, which for an Attack waypoint
                    // starts another projectile volley.
                    if (m_fIdleTime >= m_ProjectileRepeatDelay)
                    {
                        m_fIdleTime = 0.0f;
                        if (m_ProjectileLauncher.Length > 0 && m_CurrentWaypoint != null)
                        {
                            PerformWaypointAction( m_CurrentWaypoint.GetEnterAction() );
                        }
                    }

                    CheckWaypoints();

                    PlaySound(PTZombieSoundManager.ESound.Zombie_Idle);

                    UpdateCurrentVictim();

                    // Leaves Idle as soon as there is a waypoint to walk to or a victim in reach
                    // of the search.
                    if (m_TargetWaypoint != null || m_CurrentVictim != null)
                    {
                        SetState(EState.WaypointFollowing);
                    }
                }
                break;
            case EState.WaypointFollowing:
            case EState.WaypointFollowingCrawl:
                {
                    float fTimeToAccel90Percent = 1.0f;
                    float fTargetSpeed = TargetSpeed * m_fWaypointSpeedScale;
                    if (m_fSpeed < fTargetSpeed)
                    {
                        // Speed moves toward the target at 1 unit per second, so going from 0 to
                        // 0.8 takes 0.8 seconds.
                        m_fSpeed = MathUtil.Clamp(m_fSpeed + fDeltaTime * fTimeToAccel90Percent, 0.0f, fTargetSpeed);
                    }
                    else if (m_fSpeed > fTargetSpeed)
                    {
                        m_fSpeed = MathUtil.Clamp(m_fSpeed - fDeltaTime * fTimeToAccel90Percent, fTargetSpeed, float.MaxValue);
                    }

                    bool bTargetExists = false;
                    bool bUsingWaypoint = false;

                    Vector3 vTargetPos = Vector3.zero;

                    // A victim takes priority over the waypoint path.
                    bTargetExists = UpdateCurrentVictim();
                    if (bTargetExists)
                    {
                        vTargetPos = m_CurrentVictim.transform.position;

                        if (m_bCurrentVictimIsPlayer)
                        {
                            Vector3 vPlayerForward = m_CurrentVictim.transform.forward;
                            Vector3 vPlayerCenter = m_CurrentVictim.transform.position;
                            Vector3 vThisCenter = transform.position;
                            vPlayerCenter.y = vThisCenter.y = vPlayerForward.y = 0.0f;

                            // -- Make player tougher to attack from behind.
                            float fDistAway = (vPlayerCenter - vThisCenter).magnitude;
                            // The steering point is pushed ahead of the player along the player's
                            // facing by 35% of the horizontal distance. A character 3 m away
                            // steers 1.05 m in front of the player, which favours approaching from
                            // the front.
                            vTargetPos += (vPlayerForward * (fDistAway * 0.35f));
                        }

                        float fAttackRange = m_bCurrentVictimIsPlayer ? c_fAttackPlayerRange : c_fAttackCivilianRange;
                        fAttackRange *= m_AttackRangeMultiplier;
                        Vector3 vToTargetPos = m_CurrentVictim.transform.position - transform.position;
                        vToTargetPos.y = 0.0f;
                        // Attack range uses the victim's real position, not the shifted steering
                        // point.
                        if (vToTargetPos.magnitude < fAttackRange)
                        {
                            // Close to attack stuff.
                            SetState(EState.Attacking);
                            bTargetExists = false;  // So we don't also use the waypoint code.
                        }
                    }
                    else if (m_TargetWaypoint != null)
                    {
                        vTargetPos = m_TargetWaypoint.gameObject.transform.position;
                        bUsingWaypoint = true;
                    }
                    else
                    {
                        SetState(EState.Idle);
                    }

                    if (bTargetExists || bUsingWaypoint)
                    {
                        // Turn based on angles, limited to the max that the animations turn by.
                        Vector3 vToTarget = vTargetPos - transform.position;
                        // The steering math below uses this direction. It also runs on the frame
                        // the character gives up on a victim and falls back to Idle only if no
                        // waypoint is used.
                        vToTarget.Normalize();

                        Vector3 vTargetVec = transform.forward;
                        // Rotating by a positive yaw in Unity turns the forward vector from +z
                        // toward +x, which lowers the atan2(z, x) angle. That is why both turn
                        // terms below negate the angle.
                        float fXZAngleDiff = CalcXZAngleBetweenVectors(vTargetVec, vToTarget);
                        m_fAngleDiff = fXZAngleDiff;

                        // With a gain of 0.025, an angle of 20 degrees asks for Direction -0.5,
                        // and 40 degrees or more saturates at -1.
                        float fDesiredDir = MathUtil.Clamp(AnimDrivenTurnRate * (-fXZAngleDiff), -1.0f, 1.0f);
                        m_fDir = Mathf.Lerp(m_fDir, fDesiredDir, fDeltaTime * 4.0f);

                        // code driven visual smoothing
                        float fCodeDirFactor = MathUtil.Clamp(-m_fAngleDiff * 0.05f, -1.0f, 1.0f);
                        // The factor is squared with its sign kept. At 10 degrees the factor is
                        // -0.5 and becomes -0.25, while at 20 degrees or more it is -1. Small
                        // errors therefore turn gently.
                        float fCodeDesiredDir = fCodeDirFactor * Mathf.Abs(fCodeDirFactor);

                        // Turn amount scales with m_fSpeed as well as the rate, so a slower
                        // character turns more slowly.
                        float fToRotate = (CodeDrivenTurnRate * fCodeDesiredDir) * m_fSpeed * fDeltaTime;
                        transform.Rotate(new Vector3(0f, fToRotate, 0f));

                        // Assigned directly instead of through SetState, so switching between
                        // walking, crawling and idle here does not raise a first-update frame.
                        if (m_fSpeed > 0.0f)
                        {
                            m_eState = (m_bCrawling) ? EState.WaypointFollowingCrawl : EState.WaypointFollowing;
                        }
                        else
                        {
                            m_eState = EState.Idle;
                        }
                    }

                    // Height follows the waypoint segment only while crawling with the collider
                    // off, which is the crawl-out spawn case where gravity is also off.
                    if (m_bCrawling && !m_CapsuleCollider.enabled)
                    {
                        UpdateCrawlingYPos(fDeltaTime);
                    }

                    CheckWaypoints();

                    PlaySound(PTZombieSoundManager.ESound.Zombie_Idle);

                    SetAnimatorValues();
                }
                break;
            case EState.CowerInFear:
                {
                    // Kinematic while cowering keeps physics from moving the character.
                    if (m_bFirstUpdateInThisState)
                    {
                        m_Animator.SetBool("CowerInFearOver", false);
                        m_Animator.SetBool("CowerInFear", true);
                        rigidbody.isKinematic = true;
                    }
                    else
                    {
                        m_Animator.SetBool("CowerInFear", false);

                        // Turn to face the curent waypoint3
                        if (m_CurrentWaypoint != null)
                        {
                            Vector3 vTargetVec = transform.forward;
                            
                            // Turns gradually, at a quarter of the angle per second, relative to
                            // the reverse of the current waypoint's forward.
                            Vector3 vToTarget = -m_CurrentWaypoint.transform.forward;
                            vToTarget.y = 0f;
                            vToTarget.Normalize();

                            float fXZAngleDiff = CalcXZAngleBetweenVectors(vTargetVec, vToTarget);

                            float fToRotate = fXZAngleDiff * fDeltaTime * 0.25f;
                            transform.Rotate(new Vector3(0f, fToRotate, 0f));
                        }

                        // Cowering ends only once the character is marked for off-screen removal.
                        // It then returns to its previous state with physics restored.
                        if (m_bDestroyWhenNextOffScreen)
                        {
                            m_Animator.SetBool("CowerInFearOver", true);
                            SetState(m_ePrevState);
                            rigidbody.isKinematic = false;
                        }
                    }
                }
                break;
            case EState.HitReaction:
                {
                    // The Hit flag is raised for one frame. The state is left once the animator is
                    // neither in nor heading into Base.HitReaction.
                    if (m_bFirstUpdateInThisState)
                    {
                        m_Animator.SetBool("Hit", true);
                        PlaySound(PTZombieSoundManager.ESound.Zombie_Knockback);
                    }
                    else
                    {
                        // Transition out
                        m_Animator.SetBool("Hit", false);
                        if (!IsCurrentAnimState("Base.HitReaction"))
                        {
                            SetState(m_ePrevState);
                        }
                    }
                }
                break;
            case EState.Attacking:
                {
                    // Per-attack setup. It picks bite or swipe and raises the matching trigger for
                    // one frame.
                    if (m_bFirstUpdateInThisState)
                    {
                        ResetAnimatorValues();
                        m_bDoneMatchTarget = false;

                        // Missing either arm forces a bite. Against civilians an intact character
                        // always swipes, while an armless one drops the attack and goes back to
                        // following or Idle.
                        bool bMissingArm = (m_aDetachableBodyParts[(int)EDetachableBodyPart.LeftArm].bDetached || m_aDetachableBodyParts[(int)EDetachableBodyPart.RightArm].bDetached);
                      
                        m_bBiting = (UnityEngine.Random.Range(0f, 1f) < c_fChanceToBiteInsteadOfSwipe);
                        if (bMissingArm)
                        {
                            m_bBiting = true;
                        }
                        if (!m_bCurrentVictimIsPlayer)
                        {
                            if (!bMissingArm)
                            {
                                m_bBiting = false;
                            }
                            else if (m_TargetWaypoint != null || m_CurrentVictim != null)
                            {
                                SetState(EState.WaypointFollowing);
                            }
                            else
                            {
                                SetState(EState.Idle);
                            }
                        }
                        if (m_bBiting)
                        {
                            m_Animator.SetBool("BiteAttack", true);
                            PlaySound(PTZombieSoundManager.ESound.Zombie_Bite);
                        }
                        else
                        {
                            m_Animator.SetBool("Attack", true);
                            PlaySound(PTZombieSoundManager.ESound.Zombie_Swipe);
                        }
                    }
                    else
                    {
                        m_Animator.SetBool("Attack", false);
                        m_Animator.SetBool("BiteAttack", false);

                        // When the victim dies, AttackOver is raised and physics are restored.
                        if (!IsVictimAlive())
                        {
                            m_Animator.SetBool("AttackOver", true);
                            rigidbody.isKinematic = false;
                        }
                    }

                    // Aim towards the player
                    Vector3 vTowardsPlayer = m_Gameplay.GetCamera().transform.position;

                    // Always turns toward the camera, at twice the angle per second, regardless of
                    // which victim is targeted.
                    Vector3 vTargetVec = transform.forward;

                    Vector3 vToTarget = vTowardsPlayer - transform.position;
                    vToTarget.Normalize();

                    float fXZAngleDiff = CalcXZAngleBetweenVectors(vTargetVec, vToTarget);

                    float fToRotate = -fXZAngleDiff * fDeltaTime * 2.0f;
                    transform.Rotate(new Vector3(0f, fToRotate, 0f));

                    // Cancel movement  
                    m_fSpeed = 1f;

                    // Speed 1 yields normal playback and a Speed parameter of 0.1.
                    SetAnimatorValues();

                    m_fAttackTimer += fDeltaTime;

                    // Attack player.
                    AnimTimeUpdate();

                    // Damage is tied to points in the looping attack animation, and each point
                    // fires once per loop through edge detection.
                    if (IsVictimAlive())
                    {
                        if (m_bBiting)
                        {
                            // The bite lunges toward a point 1.35 m from the camera horizontally,
                            // times the range multiplier, and 1.6 below camera height. With the
                            // camera at y 1.7 the body is eased toward y 0.1 at four times the
                            // frame time.
                            if (m_bCurrentVictimIsPlayer & !Tiny)
                            {
                                rigidbody.isKinematic = true;
                                Vector3 vCameraPos = m_Gameplay.GetCamera().transform.position;
                                Vector3 vChompPos = transform.position - vCameraPos;
                                vChompPos.y = 0f;
                                vChompPos.Normalize();
                                vChompPos = vChompPos * 1.35f * m_AttackRangeMultiplier;
                                vChompPos.y = -1.6f;
                                Vector3 vEndPosition = m_Gameplay.GetCamera().transform.position + vChompPos;
                                transform.position = Vector3.Lerp(transform.position, vEndPosition, fDeltaTime * 4.0f);
                            }
                            
                            // A bite deals one Bite hit at 45% of each loop.
                            if (AnimTimeUpdatePassed(0.45f))
                            {
                                ApplyAttackDamage(EPlayerDamageType.Bite);
                            }
                        }
                        else
                        {
                            // A swipe hits at 25% with the right arm and at 63.5% with the left,
                            // each only while that arm is attached.
                            if (AnimTimeUpdatePassed(0.25f) && !m_aDetachableBodyParts[(int)EDetachableBodyPart.RightArm].bDetached)
                            {
                                ApplyAttackDamage(EPlayerDamageType.Claw);
                            }
                            if (AnimTimeUpdatePassed(0.635f) && !m_aDetachableBodyParts[(int)EDetachableBodyPart.LeftArm].bDetached)
                            {
                                ApplyAttackDamage(EPlayerDamageType.Claw);
                            }
                        }
                    }
                }
                break;
            case EState.RiseFromTheGround:
                {
					// Burst and rise spawns use different animator flags and state names. The flag
					// is raised on the first frame only.
					string anim = ( m_eSpawnType == PTShootableSpawner.ESpawnType.BurstFromGround ) ? "SpawnAnims.BurstFromTheGround" : "SpawnAnims.RiseFromTheGround";
					string bool_var = ( m_eSpawnType == PTShootableSpawner.ESpawnType.BurstFromGround ) ? "BurstFromGround" : "RiseFromGround";
                    if (m_bFirstUpdateInThisState)
                    {
						m_Animator.SetBool( bool_var, true );
                        PlaySound(PTZombieSoundManager.ESound.Zombie_Burst);
                    }
                    else
                    {
						m_Animator.SetBool( bool_var, false );
                        PlaySound(PTZombieSoundManager.ESound.Zombie_Rise);
						// Once the animator leaves the spawn animation, the character goes to Idle
						// and regains collision and gravity.
						if (!IsCurrentAnimState(anim))
                        {
                            //Cleanup
                            ResetAnimatorValues();
                            SetState(EState.Idle);
                            m_CapsuleCollider.enabled = true;
                            rigidbody.useGravity = true;
                        }
                    }
                    SetAnimatorValues();
                }
                break;
            case EState.CrawlOut:
                {
                    // Raises the crawl spawn flag for one frame and then hands over to crawl
                    // following. The collider and gravity stay off, which drives
                    // UpdateCrawlingYPos.
                    if (m_bFirstUpdateInThisState)
                    {
                        m_Animator.SetBool("SpawnIntoCrawl", true);
                        PlaySound(PTZombieSoundManager.ESound.Zombie_Rise);
                    }
                    else
                    {
                        SetCrawling(true);
                        m_Animator.SetBool("SpawnIntoCrawl", false);
                        SetState(EState.WaypointFollowingCrawl);
                    }
                }
                break;
            case EState.StandUp:
                {
                    if (m_bFirstUpdateInThisState)
                    {
                        m_Animator.SetBool("StandUp", true);
                        PlaySound(PTZombieSoundManager.ESound.Zombie_WakeUp);
                    }
                    else if (m_fWakeUpDelay > 0.0f)
                    {
                        // While waiting to wake, a speed of 0.001 makes SetAnimatorValues set
                        // playback to 0.001, which nearly freezes the animation.
                        m_fWakeUpDelay -= fDeltaTime;
                        m_fSpeed = 0.001f;
                    }
                    else
                    {
                        m_fSpeed = TargetSpeed;
                        m_Animator.SetBool("StandUp", false);
                        // Finishes when the StandUp animation is no longer current. Collision and
                        // gravity come back as the character enters Idle.
                        if (!IsCurrentAnimState("SpawnAnims.StandUp"))
                        {
                            //Cleanup
                            ResetAnimatorValues();
                            SetState(EState.Idle);
                            m_CapsuleCollider.enabled = true;
                            rigidbody.useGravity = true;
                        }
                    }
                    SetAnimatorValues();
                }
                break;
            case EState.LeapingDown:
            case EState.LeapingDownRoll:
                {
                    // Leaps are entered only from PerformWaypointAction, and only when a target
                    // waypoint exists. The MatchTarget call below depends on that.
                    string strLeapingDir = m_eState == EState.LeapingDown ? "LeapDown" : "LeapDownRoll";
                    if (m_bFirstUpdateInThisState)
                    {
                        m_bAnimStarted = false;
                    }
                    if (!m_bAnimStarted)
                    {
                        // Waits until layer 0 is not blending, then starts the leap with collision
                        // and gravity off so root motion can carry the body.
                        if (!m_Animator.IsInTransition(0))
                        {
                            m_bDoneMatchTarget = false;

                            m_CapsuleCollider.enabled = false;
                            rigidbody.useGravity = false;

                            m_Animator.SetBool(strLeapingDir, true);
                            PlaySound(PTZombieSoundManager.ESound.Zombie_Jump);

                            m_bAnimStarted = true;
                        }
                    }
                    else
                    {
                        m_Animator.SetBool(strLeapingDir, false);
                        // Once, after the trigger transition completes, the left foot is matched
                        // to a random point in the target waypoint. Leaps match over 27–67% of the
                        // clip and rolls over 24–49%, with rotation weight 0.
                        if (!m_bDoneMatchTarget && !m_Animator.IsInTransition(0))
                        {
                            Vector3 vEnd = m_TargetWaypoint.GetRandomPointInWaypoint();
                            if (m_eState == EState.LeapingDown)
                            {
                                m_Animator.MatchTarget(vEnd, transform.rotation, AvatarTarget.LeftFoot, new MatchTargetWeightMask(new Vector3(1, 1, 1), 0.0f), 0.27f, 0.67f);
                            }
                            else
                            {
                                m_Animator.MatchTarget(vEnd, transform.rotation, AvatarTarget.LeftFoot, new MatchTargetWeightMask(new Vector3(1, 1, 1), 0.0f), 0.24f, 0.49f);
                            }
                            m_bDoneMatchTarget = true;
                        }
                        if (!IsCurrentAnimState("SpawnAnims." + strLeapingDir))
                        {
                            m_CapsuleCollider.enabled = true;
                            rigidbody.useGravity = true;

                            ResetAnimatorValues();
                            SetState(EState.Idle);
                        }
                        // The leap may land inside the target waypoint, so arrival is checked
                        // during the jump.
                        CheckWaypoints();
                    }
                }
                break;
            case EState.ProjectileAttacking:
                {
                    string strAction = "ProjectileAttack";
                    // Re-enables collision and gravity, then raises the projectile trigger once
                    // any transition ends.
                    if (m_bFirstUpdateInThisState)
                    {
                        m_bAnimStarted = false;
                        m_bProjectileReleased = false;
                        m_CapsuleCollider.enabled = true;
                        rigidbody.useGravity = true;
                    }
                    if (!m_bAnimStarted)
                    {
                        if (!m_Animator.IsInTransition(0))
                        {
                            m_Animator.SetBool(strAction, true);
                            m_bAnimStarted = true;

                            if (m_ProjectileLauncher.Length > 0)
                            {
                                for (int ix = 0; ix < m_ProjectileLauncher.Length; ++ix)
                                {
                                    // Staggers the volley: launcher 0 fires at once, launcher 1
                                    // after 1 second, launcher 2 after 2 seconds.
                                    float fDelay = ix * 1.0f;
                                    m_ProjectileLauncher[ix].Fire(this, fDelay, m_iRocketBurst);
                                }
                            }
                        }
                    }
                    else
                    {
                        m_Animator.SetBool(strAction, false);
                        // Returns to Idle once Base.ProjectileAttack is no longer current or being
                        // entered.
                        if (!IsCurrentAnimState("Base.ProjectileAttack"))
                        {
                            ResetAnimatorValues();
                            SetState(EState.Idle);
                        }
                    }
                    m_fSpeed = 1f;

                    SetAnimatorValues();
                }
                break;
            case EState.ForceSwipe:
                {
                    // Plays one scripted swipe animation and returns to Idle. This state applies
                    // no damage itself.
                    string strAction = "Attack"; ;
                    if (m_bFirstUpdateInThisState)
                    {
                        m_bAnimStarted = false;
                        m_bProjectileReleased = false;
                        m_CapsuleCollider.enabled = true;
                        rigidbody.useGravity = true;
                    }
                    if (!m_bAnimStarted)
                    {
                        if (!m_Animator.IsInTransition(0))
                        {
                            m_Animator.SetBool(strAction, true);
                            m_bAnimStarted = true;

                            PlaySound(PTZombieSoundManager.ESound.Zombie_Swipe);
                        }
                    }
                    else
                    {
                        m_Animator.SetBool(strAction, false);
                        if (!IsCurrentAnimState("Base.Attack"))
                        {
                            ResetAnimatorValues();
                            SetState(EState.Idle);
                        }
                    }
                    m_fSpeed = 1f;

                    SetAnimatorValues();
                }
                break;
            case EState.Dead:
                {
                    // Foot shadows fade as the corpse drops.
                    if (m_bFirstUpdateInThisState)
                    {
                        for (int i = 0; i < 2; ++i)
                        {
                            if (m_BlobShadows[i] != null)
                            {
                                m_BlobShadows[i].FadeOut();
                            }
                        }
                        m_fDeadTimer = 0.0f;
                    }
                    else
                    {
                        m_fDeadTimer += fDeltaTime;
                        // After two seconds without further damage, the ragdoll is frozen, the
                        // dissolve starts and the shadows are freed.
                        if (m_fDeadTimer > 2.0f)
                        {
                            PTRagdollToggler ragdoller = GetComponent<PTRagdollToggler>();
                            ragdoller.FreezeRagdoll();

                            m_fDeadTimer = 0.0f;
                            if (m_DissolveScript != null)
                            {
                                m_DissolveScript.Begin();
                            }
                            for (int i = 0; i < 2; ++i)
                            {
                                if (m_BlobShadows[i] != null)
                                {
                                    m_BlobShadows[i].Free();
                                    m_BlobShadows[i] = null;
                                }
                            }
                            SetState(EState.CorpseCleanup);
                        }
                    }
                }
                break;
            case EState.CorpseCleanup:
                {
                    m_fDeadTimer += fDeltaTime;
                    //dissolve the character away over time
                    bool bDone = false;
                    // The corpse is done when the dissolver finishes. Friendly characters without
                    // a dissolver are left to the off-screen removal instead. Others sink at 0.5
                    // m/s for one second, ending 0.5 m lower.
                    if (m_DissolveScript != null)
                    {
                        bDone = m_DissolveScript.IsFinished();
                    }
                    else if (IsFriendly())
                    {
                        // Civilians do not dissolve.
                        m_bDestroyWhenNextOffScreen = true;
                    }
                    else
                    {
                        // No dissolve? Just lower them into the ground.
                        Vector3 vTrans = new Vector3(0f, -fDeltaTime * 0.5f, 0f);
                        transform.Translate(vTrans);
                        bDone = m_fDeadTimer > 1.0f;
                    }

                    // Do final frame cleanup when the dissolve is finished.
                    bool bClearedAttachments = false;
                    // Despite the name, this is true while any attachment is still alive, and
                    // cleanup waits until none are.
                    foreach (PTEnemyAttachment att in m_aAttachments)
                    {
                        bClearedAttachments |= att.IsAlive();
                    }

                    if (bDone && !bClearedAttachments)
                    {
                        transform.position = transform.position + new Vector3(0f, -100, 0f); //need to move him away in order to make sure the projectiles he has shot wont explode immediately after he is returned to the pool, instead they can live through a whole life cicle in the wave and explode only at the end IF they havent exploded already
                        PTRagdollToggler ragdoller = GetComponent<PTRagdollToggler>();
                        ragdoller.SetRagdoll(false);
                        SetMeshesVisible(false);
                        ResetAnimatorValues();
                        // The animator Reset flag is raised here and cleared in PrepareForDespawn.
                        // Playback is stopped and any running target match is interrupted before
                        // the object is pooled.
                        m_Animator.SetBool("Reset", true);
                        if (m_Animator.isMatchingTarget)
                        {
                            m_Animator.InterruptMatchTarget(false);
                        }
                        m_Animator.speed = 0.0f;  
                        // Assigned directly, so CorpseDestroy runs no first-update frame.
                        m_eState = EState.CorpseDestroy;
                        m_fDeadTimer = 0.0f;                      
                    }
                }
                break;
            case EState.CorpseDestroy:
                {
                    // The dead timer was zeroed on entry, so the first frame only adds time and
                    // the object returns to the pool on the second Update in this state. The
                    // return skips the checks after the switch.
                    if (m_fDeadTimer > 0.0f)
                    {
                        PrepareForDespawn();
                        PTPoolManager.ReturnToPool(gameObject);
                        return;
                    }
                    else
                    {
                        m_fDeadTimer += fDeltaTime;
                    }
                }
                break;
        }

        // Runs for every state that did not return from the switch.
        UpdateLookDirection(fDeltaTime);

        // Objects marked for removal wait until their renderer is not visible, then return to the
        // pool. The fall-out check is skipped for them.
        if (m_bDestroyWhenNextOffScreen && !m_bAlreadyDestroyed)
        {
            Renderer rend = GetRenderer();
            if (!rend.isVisible)
            {
                PrepareForDespawn();
                PTPoolManager.ReturnToPool(gameObject);
            }
        }
        else if (m_eState != EState.CorpseDestroy)
        {
            // Finally check for zombies fallen through the map.
            if (transform.position.y < c_fZombieFallOutAltitude)
            {
                // A character that falls out tells its spawner it despawned rather than that it
                // was killed.
                if (m_SpawnedBy != null)
                {
                    m_SpawnedBy.Notify(this, EGameObjectEvent.Despawned);
                }
                PrepareForDespawn();
                PTPoolManager.ReturnToPool(gameObject);
            }
        }
    }

    /// <summary>
    /// Drives animator head look-at toward a point 0.6 below the camera. It toggles looking on and
    /// off at random intervals and blends the weight in at 4 per second and out at 2 per second,
    /// capped at 0.5 after smoothing.
    /// </summary>
    void UpdateLookDirection(float fTimeStep)
    {
        Vector3 vLookTarget = m_Gameplay.GetCamera().transform.position;
        Vector3 vToTarget = vLookTarget - transform.position;

        float fLookRange = 7.5f;
        float fLookRangeSqr = fLookRange * fLookRange;
        // Within 7.5 m (squared 56.25) looking is turned back on every frame, so the random off
        // periods only show beyond that range or while attacking.
        if (vToTarget.sqrMagnitude < fLookRangeSqr)
        {
            m_bLookAtPlayer = true;
            if (m_eState == EState.Attacking)
            {
                m_bLookAtPlayer = false;
            }
        }

        // Casting forces looking on with a short timer.
        if (m_eState == EState.ProjectileAttacking)
        {
            // Projectiles are worth more points, so look at them always when casting them.
            m_bLookAtPlayer = true;
            m_fLookToggleTimer = 0.5f;
        }

        if (m_bLookAtPlayer)
        {
            m_fLookAtPlayerWeight = MathUtil.Clamp(m_fLookAtPlayerWeight + fTimeStep * 4.0f, 0.0f, 1.0f);
            m_fLookToggleTimer -= fTimeStep;
            if (m_fLookToggleTimer < 0.0f)
            {
                // When a look period ends, looking stays off for 0.5 to 2 seconds.
                m_fLookToggleTimer = UnityEngine.Random.Range(0.5f, 2.0f);
                m_bLookAtPlayer = false;
            }
        }
        else
        {
            m_fLookAtPlayerWeight = MathUtil.Clamp(m_fLookAtPlayerWeight - fTimeStep * 2.0f, 0.0f, 1.0f);
            m_fLookToggleTimer -= fTimeStep;
            if (m_fLookToggleTimer < 0.0f)
            {
                // When an off period ends, looking resumes for 1.5 to 3.5 seconds.
                m_fLookToggleTimer = UnityEngine.Random.Range(c_fFlabulousTime, 3.5f);
                m_bLookAtPlayer = true;
            }
        }

        if (m_fLookAtPlayerWeight > 0.0f)
        {
            vLookTarget.y -= 0.6f;
            m_Animator.SetLookAtPosition(vLookTarget);
            m_Animator.SetLookAtWeight(0.5f * MathUtil.SmoothStep(m_fLookAtPlayerWeight));
        }
    }

    /// <summary>
    /// Advances the waypoint chain. It runs a deferred spawn enter action, runs the leave action
    /// when the character exits its current waypoint, and on reaching the target makes it current,
    /// runs its enter action and moves on to the next.
    /// </summary>
    void CheckWaypoints()
    {
        if ( (m_CurrentWaypoint != null) && m_bDelayedWaypointEnterAction)
        {
            PerformWaypointAction( m_CurrentWaypoint.GetEnterAction() );
            m_bDelayedWaypointEnterAction = false;
        }

        if (m_TargetWaypoint != null)
        {
            if (m_CurrentWaypoint != null)
            {
                // The leave action runs before the new waypoint's enter action, so the enter
                // action's state change is the one that sticks.
                if (!m_CurrentWaypoint.IsPointInside(transform.position))
                {
                    PerformWaypointAction(m_CurrentWaypoint.GetLeaveAction());
                    m_CurrentWaypoint = null;
                }
            }
            if (m_TargetWaypoint.IsPointInside(transform.position))
            {
                m_CurrentWaypoint = m_PrevWaypoint = m_TargetWaypoint;
                m_TargetWaypoint = m_TargetWaypoint.GetNextWaypoint();
                PerformWaypointAction(m_CurrentWaypoint.GetEnterAction());

                // End of the path. The character stops turning and resets speed to 1.
                if( m_TargetWaypoint == null )
		        {
			        m_fDir = 0f;
			        m_fSpeed = 1f;

                    // Friendly or non-required characters idle, mark themselves for off-screen
                    // removal and tell the spawner they finished. Cowering characters and those
                    // already marked are left alone, which keeps Finished to a single
                    // notification.
                    if( IsFriendly() || (m_bIsRequiredTarget == false) )
                    {
                        if (m_eState != EState.CowerInFear && !m_bDestroyWhenNextOffScreen)
                        {
                            SetState(EState.Idle);
                            m_bDestroyWhenNextOffScreen = true;
                            if (m_SpawnedBy != null)
                            {
                                m_SpawnedBy.Notify(this, EGameObjectEvent.Finished);
                            }
                        }
                    }
		        }
            }
        }
    }

    /// <summary>
    /// Maps a waypoint action to a state change. Every action needs a current waypoint, and the
    /// leap and crawl actions also need a next target.
    /// </summary>
    void PerformWaypointAction(PTWaypoint.Action eAction)
    {
        // Only positive speed scales replace the stored one.
        if( m_CurrentWaypoint != null && ( m_CurrentWaypoint.SpeedScale > 0 ) )
        {
            m_fWaypointSpeedScale = m_CurrentWaypoint.SpeedScale;
        }

        if (m_CurrentWaypoint != null)
        {
            switch (eAction)
            {
                case PTWaypoint.Action.LeapDown:
                    if (m_TargetWaypoint != null)
                    {
                        SetCrawling(false);
                        SetState(EState.LeapingDown);
                    }
                    break;
                case PTWaypoint.Action.LeapDownRoll:
                    if (m_TargetWaypoint != null)
                    {
                        SetCrawling(false);
                        SetState(EState.LeapingDownRoll);
                    }
                    break;
                case PTWaypoint.Action.Attack:
                    if (m_ProjectileLauncher.Length > 0) 
                    {
                        SetCrawling(false);
                        SetState(EState.ProjectileAttacking);
                    }
                    break;
                case PTWaypoint.Action.StartCrawl:
                    if (m_TargetWaypoint != null)
                    {
                        SetCrawling(true);
                        SetState(EState.WaypointFollowingCrawl);
                    }
                    break;
                case PTWaypoint.Action.EndCrawl:
                    SetCrawling(false);
                    SetState(EState.WaypointFollowing);
                    break;
                case PTWaypoint.Action.CowerInFear:
                    if (IsFriendly())
                    {
                        SetCrawling(false);
                        SetState(EState.CowerInFear);
                    }
                    break;
                // Returns the object to the pool immediately and flags it so the off-screen check
                // does not return it again.
                case PTWaypoint.Action.Destroy:
                    PrepareForDespawn();
                    PTPoolManager.ReturnToPool(gameObject);
                    m_bAlreadyDestroyed = true;
                    break;
                case PTWaypoint.Action.ForceSwipe:
                    SetCrawling(false);
                    SetState(EState.ForceSwipe);
                    break;
            }
        }
    }

    /// <summary>
    /// Setting the current state again is a no-op, so the first-update logic of a state never
    /// restarts by re-setting it. The previous state is stored for HitReaction and CowerInFear to
    /// return to.
    /// </summary>
    void SetState(EState eState)
    {
        if (m_eState != eState)
        {
            m_ePrevState = m_eState;
            m_eState = eState;
            m_bStateChanged = true;
        }
    }

    /// <summary>
    /// During a transition the destination state is tested, so a state being entered already counts
    /// as current. Names must be full paths such as "Base.HitReaction" to match nameHash.
    /// </summary>
    bool IsCurrentAnimState(string strName)
    {
        AnimatorStateInfo stateInfo;
        if (m_Animator.IsInTransition(0))
        {
            stateInfo = m_Animator.GetNextAnimatorStateInfo(0);
        }
        else
        {
            stateInfo = m_Animator.GetCurrentAnimatorStateInfo(0);
        }
        int hash = Animator.StringToHash(strName);
        bool state = (stateInfo.nameHash == hash);
        return state;
    }

    /// <summary>
    /// Signed angle from vA to vB on the ground plane, in degrees, wrapped into -180..180. With A
    /// at 170 and B at -170 the raw difference of -340 wraps to 20.
    /// </summary>
    float CalcXZAngleBetweenVectors(Vector3 vA, Vector3 vB)
    {
        float fAngleA = Mathf.Atan2(vA.z, vA.x) * Mathf.Rad2Deg;
        float fAngleB = Mathf.Atan2(vB.z, vB.x) * Mathf.Rad2Deg;

        float fAngleDiff = fAngleB - fAngleA;
        if (fAngleDiff > 180)
        {
            fAngleDiff -= 360;
        }
        if (fAngleDiff < -180)
        {
            fAngleDiff += 360;
        }
        return fAngleDiff;
    }

    /// <summary>
    /// Maps m_fSpeed to the blend parameter and playback rate. Below 1, speed 0.5 gives parameter
    /// 0.1 at half playback. Between 1 and 2, speed 1.5 gives 0.55 at normal playback. Above 2,
    /// speed 3 gives 1.0 at double playback. The pieces meet at 1 and 2.
    /// </summary>
    void SetAnimatorValues(bool bOverallSpeedOnly = false)
    {
        float fAnimSpeed = 0.0f;
        if (m_fSpeed < 1.0f)
        {
            fAnimSpeed = 0.1f;
            AnimSpeedScale = m_fSpeed;
        }
        else if (m_fSpeed > 2.0f)
        {
            fAnimSpeed = 1.0f;
            AnimSpeedScale = m_fSpeed - 1.0f;
        }
        else
        {
            fAnimSpeed = 0.1f + (m_fSpeed - 1.0f) * 0.9f;
            AnimSpeedScale = 1.0f;
        }
        m_Animator.speed = AnimSpeedScale;

        if (!bOverallSpeedOnly)
        {
            m_Animator.SetFloat("Speed", fAnimSpeed);
            m_Animator.SetFloat("Direction", m_fDir);
        }
    }

    /// <summary>
    /// Clears the one-shot state flags this class raises. BiteAttack, CowerInFear and the spawn
    /// flags other than RiseFromGround and StandUp are not touched here.
    /// </summary>
    void ResetAnimatorValues()
    {
        m_Animator.SetBool("Attack", false);
        m_Animator.SetBool("Hit", false);
        m_Animator.SetBool("RiseFromGround", false);
        m_Animator.SetBool("LeapDown", false);
        m_Animator.SetBool("LeapDownRoll", false);
        m_Animator.SetBool("StandUp", false);
        m_Animator.SetBool("Crawl", false);
    }

    /// <summary>
    /// Leaving the crawl restores collision and gravity, which crawl-out spawns had switched off.
    /// </summary>
    void SetCrawling(bool bCrawl)
    {
        if (m_bCrawling && !bCrawl)
        {
            m_CapsuleCollider.enabled = true;
            rigidbody.useGravity = true;
        }
        m_bCrawling = bCrawl;
        m_Animator.SetBool("Crawl", m_bCrawling);
    }

    /// <summary>
    /// Sets height by interpolating between the previous and target waypoint heights, holding each
    /// end height inside that waypoint's radius. With the waypoints 10 m apart, radii 1, D1 4 and
    /// D2 6, the blend point is 4 and alpha is (4-1)/8 = 0.375. Heights of 0 and 2 then give 0.75.
    /// </summary>
    public void UpdateCrawlingYPos(float fTimeStep)
    {
        if (m_PrevWaypoint != null && m_TargetWaypoint != null)
        {
            Vector3 vPrevPos = (m_PrevWaypoint.transform.position);
            Vector3 vTargetPos = (m_TargetWaypoint.transform.position);

            float fFullDist = (vPrevPos - vTargetPos).magnitude;
            float fClippedTotalDist = fFullDist - (m_PrevWaypoint.Radius + m_TargetWaypoint.Radius);

            float D1 = (transform.position - vPrevPos).magnitude;
            float D2 = (transform.position - vTargetPos).magnitude;
            float fBlendPoint = (D1 / (D1 + D2)) * fFullDist;

            float fYPosResult;
            if (fBlendPoint < m_PrevWaypoint.Radius)
            {
                // Near first waypoint, so use first waypoint's height.
                fYPosResult = m_PrevWaypoint.transform.position.y;
            }
            else if (fBlendPoint > (fFullDist - m_TargetWaypoint.Radius))
            {
                // Near second waypoint, so use second waypoint's height.
                fYPosResult = m_TargetWaypoint.transform.position.y;
            }
            else
            {
                // Blend heights based on how far away the point is from either end.
                float fBlendAlpha = (fBlendPoint - m_PrevWaypoint.Radius) / fClippedTotalDist;
                fYPosResult = Mathf.Lerp(m_PrevWaypoint.transform.position.y, m_TargetWaypoint.transform.position.y, fBlendAlpha);
            }

            // The spawn timer falls from 1 to 0 over half a second, starting the body up to 0.5 m
            // lower and easing it up.
            if (m_fCrawlSpawnTimer > 0.0f)
            {
                // Smoothstep unders the hill on spawn. Eases the transition in.
                m_fCrawlSpawnTimer = Mathf.Max(0.0f, m_fCrawlSpawnTimer - fTimeStep * 2.0f);
                fYPosResult -= Mathf.SmoothStep(0.0f, 1.0f, m_fCrawlSpawnTimer) * 0.5f;
            }

            Vector3 vPos = transform.position;
            vPos.y = fYPosResult;

            transform.position = vPos;
        }
    }

    /// <summary>
    /// Samples the looping phase (normalized time modulo 1) of the current or incoming layer 0
    /// state, keeping the previous sample for edge detection.
    /// </summary>
    protected void AnimTimeUpdate()
    {
        AnimatorStateInfo stateInfo;
        if (m_Animator.IsInTransition(0))
        {
            stateInfo = m_Animator.GetNextAnimatorStateInfo(0);
        }
        else
        {
            stateInfo = m_Animator.GetCurrentAnimatorStateInfo(0);
        }

        m_fPrevAnimTime = m_fCurrAnimTime;
        m_fCurrAnimTime = stateInfo.normalizedTime % 1.0f;
    }

    /// <summary>
    /// True only on the frame the phase crosses fTime. A wrap from 0.9 to 0.1 does not count as
    /// crossing 0.45.
    /// </summary>
    protected bool AnimTimeUpdatePassed(float fTime)
    {
        return (m_fCurrAnimTime > fTime) && (m_fPrevAnimTime <= fTime);
    }

    /// <summary>
    /// Draws lines from 1.75 above the root toward the target (red for a victim, magenta for a
    /// waypoint), a grey drop to the target, and the facing in green.
    /// </summary>
    protected void RenderDebug(Vector3 vTargetPos)
    {
        if (m_TargetWaypoint != null || m_CurrentVictim != null)
        {
            // Visualize direction and path to target.
            const float fDebugDirLen = 2.0f;
            Vector3 vForwardDir = transform.forward * fDebugDirLen;
            Vector3 vStartPos = transform.position;
            vStartPos.y += 1.75f;
            Vector3 vEndPos = vTargetPos;
            vEndPos.y = vStartPos.y;

            Debug.DrawLine(vStartPos, vEndPos, (m_CurrentVictim != null) ? Color.red : Color.magenta);
            Debug.DrawLine(vTargetPos, vEndPos, Color.grey);

            Vector3 vFwdEndPos = vStartPos + vForwardDir;
            Debug.DrawLine(vStartPos, vFwdEndPos, Color.green);
        }
    }

    /// <summary>
    /// Configures a fresh spawn from the spawner's parameters. It levels the facing, picks turn
    /// rates from speed, hides the meshes for a few frames and enters the spawn-type state. Ground
    /// spawns turn off collision and gravity and defer the waypoint enter action.
    /// </summary>
    public override void OnSpawn(PTShootableSpawner spawner, PTShootableSpawner.ESpawnType eSpawnType, float fSpeed, float fKnockBack, float fFireDelay, string strAnimation, int iLevel, int iScore, int iRocketBurst, bool bRequired, bool bAffectsCamLook, int iFriendly)
    {
        m_eSpawnType = eSpawnType;
        if (fKnockBack != c_fChanceOfHeadGib)
        {
            DamagePerKnockback = fKnockBack;
        }
        m_ProjectileRepeatDelay = fFireDelay;
        m_iRocketBurst = iRocketBurst;

        // Flatten the transform dir if it got spawned at weird direction.
        Vector3 vForward = transform.forward;
        // Only yaw is kept, so a tilted spawn transform does not tilt the character.
        vForward.y = 0.0f;
        transform.LookAt(transform.position + vForward);

        base.OnSpawn(spawner, eSpawnType, fSpeed, fKnockBack, fFireDelay, strAnimation, iLevel, iScore, iRocketBurst, bRequired, bAffectsCamLook, iFriendly);

        // Runs after the base spawn so the waypoint set by SetSpawnedBy is in place.
        InitWaypoints();

        TargetSpeed = m_fSpeed = fSpeed;
        m_Animator.speed = 1f;

        // Spawn speed 1 gives 30 degrees per second, 1.5 gives 90, and 2 or more gives 150.
        float fRateScale = MathUtil.Clamp(fSpeed - 1.0f, 0.0f, 1.0f);
        CodeDrivenTurnRate = MathUtil.Lerp(30.0f, 150.0f, fRateScale);
        AnimDrivenTurnRate = 0.025f;

        // Hide the zombie until his animator is ready.
        SetMeshesVisible(false);
        // The meshes stay hidden until Update counts this down below zero.
        m_iInvisibleFrameCount = 2;

        CapsuleCollider capsuleCollider = GetComponent<CapsuleCollider>();

		if ((eSpawnType == PTShootableSpawner.ESpawnType.RiseFromGround) ||
			(eSpawnType == PTShootableSpawner.ESpawnType.BurstFromGround))
		{
			if( eSpawnType == PTShootableSpawner.ESpawnType.RiseFromGround )
			{
			    // Rise spawns step 0.65 m back before rising. Burst spawns rise in place.
			    transform.position += transform.forward * (-0.65f); // Backup to the edge of the manhole.
			}

            SetState(EState.RiseFromTheGround);
            capsuleCollider.enabled = false;
            rigidbody.useGravity = false;
            m_bDelayedWaypointEnterAction = true;
        }
		else if (eSpawnType == PTShootableSpawner.ESpawnType.StandUp)
        {
            SetState(EState.StandUp);
            capsuleCollider.enabled = false;
            rigidbody.useGravity = false;

            // The wake-up delay comes from the spawner.
            m_fWakeUpDelay = spawner.m_WakeUpDelay;
            m_bDelayedWaypointEnterAction = true;
        }
        else if (eSpawnType == PTShootableSpawner.ESpawnType.CrawlOut)
        {
            SetState(EState.CrawlOut);
            capsuleCollider.enabled = false;
            rigidbody.useGravity = false;

            m_bDelayedWaypointEnterAction = true;

            // Starts the crawl height easing in UpdateCrawlingYPos.
            m_fCrawlSpawnTimer = 1.0f;
        }
        else if (m_CurrentWaypoint != null)
        {
            // Plain spawns at a waypoint run its enter action at once. A leap started this way
            // needs collision and gravity off before its first frame.
            PerformWaypointAction( m_CurrentWaypoint.GetEnterAction() );
            if (m_eState == EState.LeapingDown || m_eState == EState.LeapingDownRoll)
            {
                capsuleCollider.enabled = false;
                rigidbody.useGravity = false;
            }
        }

        // Recorded after any manhole offset so the reveal snap keeps it.
        m_vSpawnPos = transform.position;
    }

    /// <summary>
    /// At the end of a wave, friendly and non-required characters leave once they are off screen.
    /// </summary>
    public override void OnEndOfWave()
    {
        base.OnEndOfWave();
        if (IsFriendly() || (m_bIsRequiredTarget == false))
        {
            m_bDestroyWhenNextOffScreen = true;
        }
    }

    /// <summary>
    /// Handles a gib from a shot. It drops attachments parented under the gibbed bone and awards
    /// Disarmed, Legless or Mutilated once the matching parts are all detached.
    /// </summary>
    void OnBodyPartDetached(EDetachableBodyPart ePart, GameObject bone)
    {
        //Detach any attachements for this body part.
        foreach (PTEnemyAttachment att in m_aAttachments)
        {
            if (SceneUtil.CheckIfIsChildRecursive(bone, att.gameObject))
            {
                att.Detach();
            }
        }

        // The pair combos are checked only when the part just detached belongs to that pair.
        if (ePart == EDetachableBodyPart.LeftArm || ePart == EDetachableBodyPart.RightArm)
        {
            if (m_aDetachableBodyParts[(int)EDetachableBodyPart.LeftArm].bDetached &&
                m_aDetachableBodyParts[(int)EDetachableBodyPart.RightArm].bDetached)
            {
                Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.Disarmed);
            }
        }
        if (ePart == EDetachableBodyPart.LeftLeg || ePart == EDetachableBodyPart.RightLeg)
        {
            if (m_aDetachableBodyParts[(int)EDetachableBodyPart.LeftLeg].bDetached &&
                m_aDetachableBodyParts[(int)EDetachableBodyPart.RightLeg].bDetached)
            {
                Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.Legless);
            }
        }

        // if we took all parts
        if (m_aDetachableBodyParts[(int)EDetachableBodyPart.LeftLeg].bDetached &&
            m_aDetachableBodyParts[(int)EDetachableBodyPart.RightLeg].bDetached &&
            m_aDetachableBodyParts[(int)EDetachableBodyPart.LeftArm].bDetached &&
            m_aDetachableBodyParts[(int)EDetachableBodyPart.RightArm].bDetached &&
            m_aDetachableBodyParts[(int)EDetachableBodyPart.Head].bDetached)
        {
            // Mutilated needs every detachable part, head included, marked detached.
            Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.Mutilated);
        }
    }

    /// <summary>
    /// Skipped when no gib spawner component is present.
    /// </summary>
    protected void SpawnGib(EGib eGib, EGibSource eSrc, Vector3 vSrc)
    {
        if (m_GibSpawner != null)
        {
            m_GibSpawner.Spawn(eGib, eSrc, vSrc);
        }
    }

    /// <summary>
    /// Hides a bone and records it so Reset can restore its scale and active state next life.
    /// Pooled objects under it are returned to their pools before it is deactivated.
    /// </summary>
    protected void TurnLimbOff(GameObject limb)
    {
        m_HiddenLimbs.Add(limb);

        // Scale to nothing. Much safer than shrinking or disabling a bone, particularly
        // when other processes write over the bone positions and rotations.
        limb.transform.localScale = new Vector3(0.05f, 0.05f, -0.05f);
        // Pooled children are returned before the bone is disabled, so they go back to their pools
        // rather than stay under a hidden bone.
        FreeAttachments(limb);
        limb.SetActive(false);
    }


    /// <summary>
    /// Returns pooled objects under go, including go itself. Objects without a pool are left in
    /// place.
    /// </summary>
    protected void FreeAttachments(GameObject go)
    {
        PTPoolable[] poolables = go.GetComponentsInChildren<PTPoolable>();
        for (int ix = 0; ix < poolables.Length; ++ix)
        {
            if (poolables[ix].GetPool() != null)
            {
                PTPoolManager.ReturnToPool(poolables[ix].gameObject);
            }
        }
    }

    /// <summary>
    /// The target head scale runs from 2.5 at health-bar value 0 to 1 at value 1. A value of 0.4
    /// gives 1.9. Each hit restarts the bounce and plays the growth sound.
    /// </summary>
    protected void UpdateHeadPopOnDamage()
    {
        if (m_bHeadPopMode)
        {
            m_fTargetHeadScale = Mathf.Lerp(c_fMaxHeadScale, 1.0f, GetHealthBarValue());
            m_fHeadScaleBounce = 1.0f; // kick off bounce time
            PlaySound(PTZombieSoundManager.ESound.Zombie_Headgrow);
        }
    }

    /// <summary>
    /// Animates head growth while head-pop mode is on. The scale eases toward its target with a
    /// decaying sine swell, and the head pops once the target reaches the maximum.
    /// </summary>
    protected void UpdateHeadPop()
    {
        if (m_bHeadPopMode && m_fTargetHeadScale > 1.0f)
        {
            // The bounce falls at 3.5 per second and lasts about 0.29 seconds. The swell peaks at
            // 1.4 times the scale when the bounce is 0.5.
            m_fHeadScaleBounce = Mathf.Max(0.0f, m_fHeadScaleBounce - Time.deltaTime * 3.5f);

            float fBounceScale = 1.0f + Mathf.Sin(m_fHeadScaleBounce * Mathf.PI) * 0.4f;
            m_fCurrHeadScale = Mathf.Lerp(m_fCurrHeadScale, m_fTargetHeadScale, Time.deltaTime * 4.0f);

            float targetHeadsize = m_fCurrHeadScale * fBounceScale;

            m_HeadNode.transform.localScale = new Vector3(targetHeadsize, targetHeadsize, targetHeadsize);

            // Pop on the final value.
            if (m_fTargetHeadScale >= c_fMaxHeadScale && m_fHeadScaleBounce <= 0.5f)
            {
                // The head pops at the peak of the swell after the killing hit. It is hidden,
                // effects and sound play, and a blast with kill radius 3 and outer radius 4.5 goes
                // off at the root using the perk's damage stat.
                TurnLimbOff(m_HeadNode);
                m_bHeadPopMode = false;

                GlobalWeaponEffects.SpawnZombieHeadPopImpactEffect(m_HeadNode.transform.position, m_HeadNode.transform.rotation, m_HeadNode.transform.parent.gameObject);
                PlaySound(PTZombieSoundManager.ESound.Zombie_Headpop);
				
				      PTExplosionInfo explosion;
		          float bigHeadPopDamage = GameData.GetInstance().GetPerkStatValue(EPerk.HeadPop,EPerkStat.Damage);
              explosion.vPos = transform.position;
              explosion.fKillRadius = 3.0f;
              explosion.fOuterRadius = 4.5f;
              explosion.fDamage = bigHeadPopDamage;
              Gameplay.GetInstance().GetEntityManager().DoExplosion(explosion);
            }
			else if (m_fHeadScaleBounce <= 0.0f && !m_Gameplay.GetPlayer().IsPerkActive(EPerk.HeadPop))
            {
                // When the bounce has settled and the perk is no longer active, head-pop mode ends
                // and the enlarged scale is left as is.
                m_bHeadPopMode = false;
            }
        }
    }

    /// <summary>
    /// Counter for this life of projectiles shot down. It is cleared on pool allocation and on
    /// return.
    /// </summary>
    public void ProjectileShotDown()
    {
        m_iProjectilesShotDown++;
    }

    public int GetProjectilesShotDown()
    {
        return m_iProjectilesShotDown;
    }
 }
