/*
 * A shootable, breakable entity that flies along a chain of waypoints using physics forces, plays
 * a spawn animation before blending into its main loop, and keeps a mirrored reflection object in
 * step with its main model. OnSpawn picks the animations and scales speed, and SetSpawnedBy sets
 * the starting waypoint. Update runs the state machine and computes m_vForce, which FixedUpdate
 * applies each physics step together with drag. OnHit moves the entity to Dead, where it may
 * explode and swap its child objects. Update then destroys it once m_fTimeToDestroy has passed.
 */
using UnityEngine;

public class PTShootableWaypointedBreakable : PTShootableGameObject
{
    /// <summary>
    /// Spawning waits for the spawn animation or a delay. Idle switches to WaypointFollowing as
    /// soon as a current waypoint exists. Dead waits for the destroy time.
    /// </summary>
    protected enum EState
    {
        Idle,
        Attacking,
        Spawning,
        WaypointFollowing,
        Dead
    }

    public float m_TimeDeadBeforeDestroy = 3.0f;
    public bool m_SnapToGround = true;
    public PTWaypoint InitialWaypoint;
    public float m_SpawnDelayBeforeMoving = 0.6f;
    public float m_Speed = 10.0f;
    public float m_AccMax = 2.0f;
    public float m_AccRate = 0.01f;
    public bool m_DestroyFromParent = false;
    public float m_Drag = 1.0f;

    public GameObject m_MainObject;
    public GameObject m_ReflectionObject;
    public bool m_Explosive = false;

    protected bool m_bIsShootable = true;
    protected EState m_eState;
    protected float m_fTimeToDestroy;
    protected PTWaypoint m_CurrentWaypoint;
    protected Vector3 m_vTargetPos = Vector3.zero;
    protected float m_fSpeedScale = 1.0f;
    protected Vector3 m_vVel = Vector3.zero;
    /// <summary>
    /// Steering force computed in Update and applied as acceleration in every FixedUpdate while not
    /// dead; zeroed on death so a kinematic body gets no leftover push.
    /// </summary>
    protected Vector3 m_vForce = Vector3.zero;
    protected int m_iGroundLayerMask;
    protected float m_fSpeed;
    /// <summary>
    /// Turn rate factor used in the heading Lerp; at 0.5 and 60 fps the heading moves about 0.8% of
    /// the way toward the target each frame.
    /// </summary>
    protected float m_fAcc = 0.5f;
    protected AnimationState m_MainAnim;
    protected AnimationState m_SpawnAnim;
    protected float m_fSpawnTimer;
    protected bool m_bMainAnimStarted;
    protected float m_fSpawnToMainAnimBlendTime = 0.25f;
    /// <summary>
    /// Reflection scale factor from 0 to 1, reset to 0 in OnSpawn and raised by 2 per second after
    /// spawning, so it reaches full size in 0.5 seconds.
    /// </summary>
    protected float m_fReflectionFade;
    
    public override void Start()
    {
        // Sets the bits of the Default and Water layers by shifting 1 by each layer index.
        m_iGroundLayerMask = (1 << LayerMask.NameToLayer("Default")) |
                                (1 << LayerMask.NameToLayer("Water"));

        base.Start();

        m_fSpeed = m_Speed;

        // Health bar offset is the collider top measured from the pivot plus 0.1; for example,
        // bounds max y 2.5 with position y 1 gives an offset of 1.6.
        float fTopY = (collider.bounds.max.y - transform.position.y);
        fTopY += 0.1f;
        AllocHealthBar(base.gameObject, new Vector3(0.0f, fTopY, 0.0f));
    }
    /// <summary>
    /// If the spawning object carries a PTWaypoint, that waypoint becomes both the initial and the
    /// current one, which lets the Idle state start following it.
    /// </summary>
    public override void SetSpawnedBy(RalviTorObject obj)
    {
        m_SpawnedBy = obj;

        // Get the starting waypoint
        PTWaypoint waypoint = obj.GetComponent<PTWaypoint>();
        if (waypoint != null)
        {
            InitialWaypoint = m_CurrentWaypoint = waypoint;
            m_vTargetPos = m_CurrentWaypoint.GetRandomPointInWaypoint();
        }
    }
    public override void Update()
    {
        base.Update();

        if (!m_bMainAnimStarted)
        {
            bool bClearMainAnimStarted = false;
            if (m_SpawnAnim == null)
                bClearMainAnimStarted = true;
            else
                bClearMainAnimStarted = !m_SpawnAnim.enabled;

            if (bClearMainAnimStarted)
            {
                if (m_eState != EState.Dead)
                    m_eState = EState.Idle;
                StartMainAnim(true);
                m_bMainAnimStarted = true;
            }
        }

        switch (m_eState)
        {
            case EState.Spawning:
                m_fSpawnTimer += Time.deltaTime;
                // With the default delay of 0.6, the entity starts moving after 0.6 seconds even
                // if the spawn animation is still playing.
                if (m_bMainAnimStarted || m_fSpawnTimer > m_SpawnDelayBeforeMoving)
                {
                    m_eState = EState.Idle;
                }
                break;
            case EState.Idle:
                if (m_CurrentWaypoint != null)
                {
                    m_eState = EState.WaypointFollowing;
                }
                break;
            // Desired velocity points at the waypoint at m_fSpeed, and the force direction is
            // desired minus current velocity. Its strength is (|difference| / speed) * AccRate,
            // clamped to 0..1, times AccMax. For example, speed 10 from rest gives |difference|
            // 10, so 1 * 0.01 = 0.01, and 2 * 0.01 = 0.02, which is then multiplied by mass.
            case EState.WaypointFollowing:
                {
                    // Full speed
                    Vector3 vPos = this.transform.position;
                    Vector3 vDiff = m_CurrentWaypoint.transform.position - vPos;
                    Vector3 vForwardDir = vDiff;
                    vForwardDir.Normalize();
                    vForwardDir *= m_fSpeed;

                    Vector3 vAccVec;
                    vAccVec = vForwardDir;
                    m_vVel = this.rigidbody.velocity;
                    vAccVec -= m_vVel;

                    Vector3 vForceDir = vAccVec;
                    vForceDir.Normalize();

                    float fAccLen = vAccVec.magnitude;
                    float realFullAcc = (fAccLen / m_fSpeed) * m_AccRate;
                    float fAcc = m_AccMax * MathUtil.Clamp(realFullAcc, 0, 1.0f);

                    m_vForce = vForceDir * fAcc;
                    m_vForce *= this.rigidbody.mass;

                    // turn
                    Vector3 dir;
                    dir = this.transform.forward;
                    dir.y = 0.0f;
                    dir.Normalize();

                    vForwardDir.y = 0.0f;
                    vForwardDir.Normalize();

                    dir = Vector3.Lerp(dir, vForwardDir, Time.deltaTime * m_fAcc);
                    float angleInRadians = Mathf.Atan2(dir.x, dir.z);
                    this.transform.localRotation = Quaternion.Euler(0,angleInRadians * Mathf.Rad2Deg,0);
                    
                    // Arrival is tested against the waypoint volume, not an exact point. At the
                    // end of the chain the spawner is told Finished, and the destroy time is set
                    // to now, so the Dead case destroys the entity on the next frame.
                    if (m_CurrentWaypoint.IsPointInside(vPos))
                    {
                        m_CurrentWaypoint = m_CurrentWaypoint.GetNextWaypoint();

                        if (m_CurrentWaypoint == null)
                        {
                            // This is the end of the spline. 
                            if (m_SpawnedBy != null)
                            {
                                m_SpawnedBy.Notify(this, EGameObjectEvent.Finished);
                            }

                            m_eState = EState.Dead;
                            m_fTimeToDestroy = Time.timeSinceLevelLoad;
                        }
                        else
                        {
                            // new way point
                            m_vTargetPos = m_CurrentWaypoint.GetRandomPointInWaypoint();
                        }
                    }
                }
                break;
            case EState.Dead:
                // The parent is destroyed instead when m_DestroyFromParent is set and a parent
                // exists, which removes the whole hierarchy.
                if (Time.timeSinceLevelLoad >= m_fTimeToDestroy)
                {
                    FreeHealthBar();

                    if (m_DestroyFromParent && gameObject.transform.parent)
                        Destroy(gameObject.transform.parent.gameObject);
                    else
                        Destroy(gameObject);
                }
                break;
            default:
                break;
        }

        // Mirrors the main model: the Z rotation and the Y position are negated, and the X and Y
        // scale are flipped. The Y position is clamped so the reflection never sits above the main
        // object; a main y of 2 gives -2, while a main y of -1 gives 1, which is clamped to -1.
        if (m_ReflectionObject && m_eState != EState.Dead)
        {
            if (m_eState != EState.Spawning)
            {
                // The compound assignment raises the field first and Min then caps it; for
                // example, 0 plus a 0.016-second frame gives 0.032.
                m_fReflectionFade = Mathf.Min(1.0f, m_fReflectionFade += Time.deltaTime * 2.0f);
                if (m_fReflectionFade > 0.0f)
                {
                    m_ReflectionObject.renderer.enabled = true;
                }
            }
            
            Vector3 vRot = m_MainObject.transform.localRotation.eulerAngles;
            vRot.z = -vRot.z;
            m_ReflectionObject.transform.localRotation = Quaternion.Euler(vRot);

            Vector3 vPos = m_MainObject.transform.localPosition;
            vPos.y = -vPos.y;
            if (vPos.y > m_MainObject.transform.localPosition.y)
            {
                vPos.y = m_MainObject.transform.localPosition.y;
            }
            m_ReflectionObject.transform.localPosition = vPos;

            Vector3 vScale = m_MainObject.transform.localScale;
            vScale.x = -vScale.x;
            vScale.y = -vScale.y;
            m_ReflectionObject.transform.localScale = m_fReflectionFade * vScale;
        }
    }
    /// <summary>
    /// Drag is removed as a direct velocity change of fixedDeltaTime * m_Drag per step, which is 2%
    /// at 0.02 and 1. The steering force is then added as an acceleration.
    /// </summary>
    public void FixedUpdate()
    {
        if (m_eState != EState.Dead)
        {
            // apply a drag force so the bird slow down when doing nothing. 
            Vector3 vVel = rigidbody.velocity;
            float fDrag = Time.fixedDeltaTime * m_Drag;
            Vector3 vDragForce = -(vVel * fDrag);
            rigidbody.AddForce(vDragForce, ForceMode.VelocityChange);
            rigidbody.AddForce(m_vForce, ForceMode.Acceleration);
        }
    }
    public override void OnEndOfWave()
    {
        if (m_IsFriendly)
        {
        }
    }

    /// <summary>
    /// Returns false once dead, so later shots are ignored. A surviving hit spawns an impact effect
    /// aligned to the surface normal and pushes the body along the shot ray by an impulse of 5 *
    /// mass.
    /// </summary>
    public override bool OnHit(PTShotInfo shot)
    {
        PTRaycastHit rh = shot.rh;
        if (m_eState == EState.Dead)
        {
            return false;
        }

        UpdateHitpointsOnHit(shot);

        if (m_fCurrentHitPoints <= 0.0f)
        {
            m_eState = EState.Dead;
        }

        if (m_eState != EState.Dead)
        {
            DebugUtil.Assert(m_EntityManager != null, "EntityManager == null!");

            Quaternion qNorm = Quaternion.LookRotation(rh.normal);
            GlobalWeaponEffects.SpawnImpactEffect(rh.point, qNorm, rh.collider.material);

            rigidbody.AddForce(shot.ray.direction * (this.rigidbody.mass * 5.0f), ForceMode.Impulse);
        }
        else
        {
            // Explosion before destroying the bird. 
            if (m_Explosive)
            {
                PTExplosionInfo explInfo;
                explInfo.vPos = transform.position;
                explInfo.fKillRadius = 5.0f;
                explInfo.fOuterRadius = 7.5f;
                // Explosion damage is five times the initial hit points, scaled for the entity's
                // level; the kill radius is 5 and the outer radius is 7.5.
                explInfo.fDamage = GameData.GetInstance().GetEnemyData().ScaleHPForLevel(5.0f * m_InitialHitPoints, m_Level);
                Gameplay.GetInstance().GetEntityManager().DoExplosion(explInfo);
            }

            // we're dead. 
            if (rigidbody)
            {
                m_vForce = Vector3.zero;
                // Making the body kinematic and disabling the collider freezes the physics and
                // stops further hits while the death display plays.
                rigidbody.isKinematic = true;
            }
            if (collider) { collider.enabled = false; }

            // Toggle display of the sub objects. 
            for (int i = 0; i < transform.childCount; ++i)
            {
                Transform child = transform.GetChild(i);
                GameObject obj = child.gameObject;

                bool bTurnOn = !obj.activeInHierarchy;
                obj.SetActive(bTurnOn);
                if (bTurnOn)
                {
                    PTTriggerableAnim trig = obj.GetComponent<PTTriggerableAnim>();
                    if (trig != null)
                    {
                        trig.Trigger();
                    }
                }
            }

            // Achievement that tracks kills of all the duck things
            if (m_ChallengeTag == "Duck")
            {
                (PTAchievements.GetInstance().GetAchievement("Achievement_DucksDemise") as Achievement_Counter).Increment(1);
            }

            // Destruction is delayed by m_TimeDeadBeforeDestroy, 3 seconds by default, so the
            // death display can play out.
            m_fTimeToDestroy = Time.timeSinceLevelLoad + m_TimeDeadBeforeDestroy;
            if (m_SpawnedBy != null)
            {
                m_SpawnedBy.Notify(this, EGameObjectEvent.Despawned);
            }

            // Update the tracking stats.
            Gameplay.GetInstance().GetGameMode().OnBonusObjectShot(this);
        }

        return true;
    }

    public override bool AffectsCameraLook()
    {
        // A dead entity no longer affects the camera look, regardless of the flag.
        return m_bAffectsCamLook && !(m_eState == EState.Dead);
    }

    public override void OnSpawn(PTShootableSpawner spawner,
        PTShootableSpawner.ESpawnType eSpawnType,
        float fSpeed,
        float fKnockBack,
        float fFireDelay,
        string strAnimation,
        int iLevel,
        int iScore,
        int iRocketBurst,
        bool bRequired,
        bool bAffectsCamLook,
        int iFriendly)
	{
		base.OnSpawn(spawner, eSpawnType, fSpeed, fKnockBack, fFireDelay, strAnimation, iLevel, iScore, iRocketBurst, bRequired, bAffectsCamLook, iFriendly);

        if (m_MainObject != null)
        {
            int index = 0;
            // The first animation state found on the main object is taken as the main loop and the
            // second as the spawn animation; any further states are ignored.
            foreach (AnimationState animState in m_MainObject.animation)
            {
                if (index == 0)
                    m_MainAnim = animState;
                if (index == 1)
                    m_SpawnAnim = animState;
                index++;
            }
        }

        // Every spawn type except JustSpawn plays the spawn animation first; JustSpawn starts the
        // main loop directly in Idle.
        if (eSpawnType != PTShootableSpawner.ESpawnType.JustSpawn)
        {
            m_eState = EState.Spawning;
            StartSpawnAnim();
        }
        else
        {
            m_eState = EState.Idle;
            StartMainAnim();
        }

        if (m_ReflectionObject != null)
        {
            m_fReflectionFade = 0.0f;
            // The reflection starts hidden and at zero scale, and Update fades it in after
            // spawning ends.
            m_ReflectionObject.renderer.enabled = false;
        }

        m_fSpeedScale = fSpeed;
        // The public fields are multiplied in place, so every call scales them again; a speed of
        // 1.5 turns 10 into 15 and 2 into 3.
        m_Speed *= m_fSpeedScale;
        m_AccMax *= m_fSpeedScale;
        m_fSpeed = m_Speed;
    }

    public void StartSpawnAnim()
    {
        if (m_SpawnAnim)
        {
            m_MainObject.animation.Play(m_SpawnAnim.name);
        }
    }

    public void StartMainAnim(bool bBlend = false)
    {
        if (m_MainAnim)
        {
            if (bBlend)
            {
                m_MainObject.animation.Blend(m_MainAnim.name, 1.0f, m_fSpawnToMainAnimBlendTime);
            }
            else
            {
                m_MainObject.animation.Play(m_MainAnim.name);
            }
            // Playback speed is randomised between 0.8 and 1.2 and multiplied by the speed scale,
            // so instances drift out of sync and a faster spawn also animates faster.
            m_MainAnim.speed = Random.Range(0.8f, 1.2f) * m_fSpeedScale;
            m_bMainAnimStarted = true;
        }
    }
}
