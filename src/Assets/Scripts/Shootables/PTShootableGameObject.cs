/*
 * Shared base for everything that can be shot. It registers with the entity manager while enabled,
 * finds perfect-hit boxes under itself, scales hit points by level and turns shots or explosions
 * into hit-point loss. The per-hit flags (perfect, head shot, aimed, kill) are set by
 * UpdateHitpointsOnHit or UpdateHitpointsOnExplosion, so callers must read them through the WasX
 * getters after a hit is processed. Subclasses override OnHit, OnExplosion and OnEndOfWave, and
 * call the protected hit-point and health-bar helpers. Two helper classes carry damage data and a
 * raycast hit that can also be built from a plain GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class PTDamageInfo
{
    public bool m_bWasAlive;
    public float m_fDamage;
    public PTShotInfo m_Shot;

    public PTDamageInfo(bool bWasAlive, float fDamage, PTShotInfo shot)
    {
        m_fDamage = fDamage;
        m_bWasAlive = bWasAlive;
        m_Shot = shot;
    }
}

/// <summary>
/// Copies the fields of a RaycastHit so a hit can outlive the physics query, or can be made up from
/// an object with no raycast at all.
/// </summary>
public class PTRaycastHit
{
    public Transform transform;
    public Collider collider;
    public Rigidbody rigidbody;
    public Vector3 point;
    public Vector3 normal;

    public PTRaycastHit(RaycastHit rh)
    {
        collider = rh.collider;
        rigidbody = rh.rigidbody;
        point = rh.point;
        normal = rh.normal;
        transform = rh.transform;
    }

    public PTRaycastHit(GameObject obj)
    {
        transform = obj.transform;
        collider = obj.collider;
        rigidbody = obj.rigidbody;
        // A synthesized hit uses the object's forward axis as the normal and its pivot as the
        // point.
        normal = transform.forward;
        point = transform.position;
    }
}

public class PTShootableGameObject : RalviTorObject 
{
    public string m_ChallengeTag = string.Empty;
    protected string m_PrevChallengeTag = string.Empty;

    public string m_DisplayName = "Target";
    public int m_Score = 100;
    /// <summary>
    /// Stays at its inspector value unless OnSpawn or OnActivate gets a nonzero score. In that case
    /// it becomes the score times m_PerfectHitScale, for example 200 × 1.5 = 300.
    /// </summary>
    public int m_PerfectHitScore = 0;

    public float m_PerfectHitScale = 1.5f;
    public float m_PerfectHitDamageMultiplier = 2f;
    /// <summary>
    /// Set by OnSpawn. Subclasses use it to decide whom to notify and which explosion rules apply.
    /// </summary>
    protected RalviTorObject m_SpawnedBy = null;

    public bool m_IsFriendly = false;
 
    protected bool m_bWasPerfectHit = false;
    protected bool m_bWasPerfectHeadShot = false;
    protected bool m_bWasAimedHit = false;
    protected bool m_bWasKillShot = false;

    public float m_CoinDropChance = 0.0f;
    public float m_BaseCoinValue;
    /// <summary>
    /// OnSpawn and OnActivate overwrite this together with the drop chance and coin value when the
    /// current challenge is a coin rush.
    /// </summary>
    public int m_MaxCoinsDropped = 1; // Default. set to 6 for coin rush.

    public int m_InitialHitPoints = 1;
    protected float m_fInitialScaledHitpoints;
    protected float m_fCurrentHitPoints;

    protected bool m_bIsRequiredTarget = false;

    /// <summary>
    /// Filled by FindPerfectHitboxes with the object and all its descendants tagged PerfectHitBox.
    /// Their colliders stay disabled outside CheckForPerfectHit.
    /// </summary>
    protected List<GameObject> m_PerfectHitBoxes = new List<GameObject>();
        
    protected bool m_bDelayDamageEffects = false;

    protected bool m_bAffectsCamLook = false;
    protected HUDHealthBar m_HealthBar = null;
    protected HUDTargetIndicator m_TargetIndicator = null;

    public int m_Level = 1;

    protected RalviTorObject m_ActivatedBy = null;

    // Use this for initialization
	public override void Start () 
    {
        m_EntityManager.AddShootable(this);
        InitHitboxes();
        // Hit points are scaled by level here and again in OnSpawn, so a spawned object uses its
        // spawn level.
        m_fInitialScaledHitpoints = GameData.GetInstance().GetEnemyData().ScaleHPForLevel(m_InitialHitPoints, m_Level);
        m_fCurrentHitPoints = m_fInitialScaledHitpoints;
	}

    public void OnEnable()
    {
        m_EntityManager.AddShootable(this);
    }

    public void OnDisable()
    {
        m_EntityManager.RemoveShootable(this);
    }

    public void InitHitboxes()
    {
        FindPerfectHitboxes(gameObject);
    }

    /// <summary>
    /// Depth-first over the whole hierarchy. A tagged object needs both a renderer and a collider
    /// to be collected, and its renderer shows only under debug rendering.
    /// </summary>
    void FindPerfectHitboxes(GameObject g)
    {
        if (g.tag == "PerfectHitBox" && g.renderer != null && g.collider != null)
        {
            m_PerfectHitBoxes.Add(g);
            g.renderer.enabled = Globals.DebugRenderingEnabled();
            g.collider.enabled = false;
        }

        int childCount = g.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            GameObject subObj = g.transform.GetChild(i).gameObject;
            FindPerfectHitboxes(subObj);
        }
    }

    /// <summary>
    /// Casts a ray from the hit point toward each perfect box's centre. Unity does not report a
    /// collider that the ray starts inside, so a miss means the shot landed within that box (or
    /// more than 100 units away). The first qualifying box in list order decides the result.
    /// </summary>
    public bool CheckForPerfectHit(PTShotInfo shot)
    {
        PTRaycastHit rh = shot.rh;

        Ray rotCheck = new Ray();
        RaycastHit hit = new RaycastHit();

        m_bWasAimedHit = shot.aimed;
        if (rh != null)
        {
            foreach (GameObject go in m_PerfectHitBoxes)
            {
                rotCheck.origin = rh.point;
                Vector3 dir = go.transform.position - rh.point;
                dir.Normalize();
                rotCheck.direction = dir;

                // The collider is enabled only for this test, because a disabled collider never
                // reports a hit.
                go.collider.enabled = true;
                bool didHit = go.collider.Raycast(rotCheck, out hit, 100);
                go.collider.enabled = false;

                if (!didHit)
                {
                    // An extended hit box only counts as perfect on the head shot box.
                    bool bIsPerfect = !shot.extHitBox || (go.name == "PerfectHeadShot");
                    if (bIsPerfect)
                    {
                        m_bWasPerfectHeadShot = false;
                        if (go.name == "PerfectHeadShot")
                        {
                            m_bWasPerfectHeadShot = true;
                        }
                        m_bWasPerfectHit = true;
                        return m_bWasPerfectHit;
                    }
                }
            }
        }
        m_bWasPerfectHeadShot = false;
        m_bWasPerfectHit = false;
        return m_bWasPerfectHit;
    }

    protected float UpdateHitpointsOnHit(PTShotInfo shot)
    {
        m_bWasKillShot = false;

        float fStartHitPoints = m_fCurrentHitPoints;

        CheckForPerfectHit(shot);

        // For example, shot damage 10 with multiplier 2 gives 20. If the weapon's head-shot
        // modifier were 1.5, the result would be 30.
        float fDamageMultiplier = m_bWasPerfectHit ? m_PerfectHitDamageMultiplier : 1;

        float fDamage = shot.damage * fDamageMultiplier;

        if (m_bWasPerfectHit)
        {
            float headShotModifier = shot.weapon.GetHeadShotDamageModifier();
            fDamage = fDamage * headShotModifier;
        }

        // Update HP
        m_fCurrentHitPoints -= fDamage;
        // Hit points are clamped at zero. The returned value is still the full computed damage,
        // which can exceed what was left.
        if (m_fCurrentHitPoints < 0)
        {
            m_fCurrentHitPoints = 0;
        }
        if (Globals.DebugRenderingEnabled())
        {
            PTRaycastHit rh = shot.rh;
            if (rh != null)
            {
                int damageTaken = (int)fDamage;
                int curHitPoints = (int)m_fCurrentHitPoints;
                m_Gameplay.GetHUD().SpawnScoreFloater(rh.point, "-" + damageTaken.ToString() + " -> " + curHitPoints.ToString() + " hp", EScoreFloaterType.HPDebug);
            }
        }

        // The bar shows while the object survives damage and hides once it is at zero. Zero-damage
        // hits leave it alone.
        if (m_HealthBar && fDamage > 0)
        {
            if (m_fCurrentHitPoints > 0)
            {
                m_HealthBar.Show();
            }
            else
            {
                m_HealthBar.Hide();
            }
        }

        // Was it a kill shot?
        if (fStartHitPoints > 0 && m_fCurrentHitPoints <= 0)
        {
            m_bWasKillShot = true;
        }

        return fDamage;
    }

    protected float UpdateHitpointsOnExplosion(PTExplosionInfo exi)
    {
        // Explosions are never perfect, head-shot or aimed hits, so those flags are cleared first.
        m_bWasPerfectHeadShot = false;
        m_bWasPerfectHit = false;
        m_bWasAimedHit = false;
        m_bWasKillShot = false;

        float fStartHitPoints = m_fCurrentHitPoints;

        // Find Damage amount
        float fDamageDone = 0;
        Vector3 vCenterPos = GetCenterPosInWorldCoords();
        float fMultiplier = CalcExplosionDamageScale(exi, vCenterPos);
        fDamageDone = fMultiplier * exi.fDamage;

        // Damage Doubler!
        if (Gameplay.GetInstance().GetPlayer().IsPerkActive(EPerk.DoubleDamage))
        {
            fDamageDone *= 2f;
        }


        if (fDamageDone > 0)
        {
            // Update HP
            m_fCurrentHitPoints -= fDamageDone;
            if (m_fCurrentHitPoints < 0)
            {
                m_fCurrentHitPoints = 0;
            }

            if (m_HealthBar)
            {
                if (m_fCurrentHitPoints > 0)
                {
                    m_HealthBar.Show();
                }
                else
                {
                    m_HealthBar.Hide();
                }
            }

            if (Globals.DebugRenderingEnabled())
            {
                int damageTaken = (int)fDamageDone;
                int curHitPoints = (int)m_fCurrentHitPoints;
                m_Gameplay.GetHUD().SpawnScoreFloater( GetCenterPosInWorldCoords(), "-" + damageTaken.ToString() + " -> " + curHitPoints.ToString() + " hp", EScoreFloaterType.HPDebug);
            }

            // Was it a kill shot?
            if (fStartHitPoints > 0 && m_fCurrentHitPoints <= 0)
            {
                m_bWasKillShot = true;
            }
        }

        // Returns the hit points actually lost. For example, 5 hp hit for 8 drops to 0 and returns
        // 5.
        float fDamageTaken = Mathf.Max(0, fStartHitPoints - m_fCurrentHitPoints);

        return fDamageTaken;
    }

    /// <summary>
    /// Full damage inside the kill radius, falling linearly to zero at the outer radius. With kill
    /// radius 2, outer radius 6 and distance 4, the scale is 1 - (4-2)/(6-2) = 0.5. Beyond the
    /// outer radius it is 0. If the radii are equal, the linear branch is never reached.
    /// </summary>
    public float CalcExplosionDamageScale(PTExplosionInfo exi, Vector3 vPos)
    {
        // Find Distance
        float fDist = ((exi.vPos - vPos).magnitude);
        // Update health based on proximity
        float fMultiplier = 0;
        if (fDist < exi.fKillRadius)
        {
            fMultiplier = 1.0f;
        }
        else if (fDist < exi.fOuterRadius)
        {
            fMultiplier = 1.0f - (fDist - exi.fKillRadius) / (exi.fOuterRadius - exi.fKillRadius);
        }
        return fMultiplier;
    }

    public virtual void OnExplosion(PTExplosionInfo exi)
    {
    }

    public override void OnDestroy()
    {
        // Removal is skipped when no Gameplay instance exists at the time of destruction.
        if (Gameplay.GetInstance() != null)
        {
            Gameplay.GetInstance().GetEntityManager().RemoveShootable(this);
        }

        base.OnDestroy();
    }

    public virtual void OnEndOfWave()
    {
    }

    public override void Update()
    {
        base.Update();
    }

    public virtual bool OnHit(PTShotInfo shot)
    {
        return false;
    }

    public virtual void SetSpawnedBy(RalviTorObject obj)
    {
        m_SpawnedBy = obj;
    }

    public virtual void SetActivatedBy(RalviTorObject obj)
    {
        m_ActivatedBy = obj;
    }

    public int GetScore()
    {
        // Reflects only the most recent hit, since m_bWasPerfectHit is overwritten on every shot
        // or explosion.
        if (m_bWasPerfectHit)
        {
            return m_PerfectHitScore;
        }
        return m_Score;
    }

    public bool WasPerfectHit()
    {
        return m_bWasPerfectHit;
    }

    public bool WasHeadShot()
    {
        return m_bWasPerfectHeadShot;
    }

    public bool WasAimedHit()
    {
        return m_bWasAimedHit;
    }

    public bool WasKillShot()
    {
        return m_bWasKillShot;
    }

    public virtual bool AffectsCameraLook()
    {
        return m_bAffectsCamLook;
    }

    public string GetChallengeTag()
    {
        return m_ChallengeTag;
    }

    /// <summary>
    /// Only one earlier tag is kept. Setting twice loses the first, and RestoreChallengeTag can
    /// undo only once because it then clears the saved value.
    /// </summary>
    public void SetChallengeTag(string strTag)
    {
        m_PrevChallengeTag = m_ChallengeTag;
        m_ChallengeTag = strTag;
    }

    public void RestoreChallengeTag()
    {
        if (m_PrevChallengeTag != null)
        {
            m_ChallengeTag = m_PrevChallengeTag;
            m_PrevChallengeTag = null;
        }
    }

    public bool IsFriendly()
    {
        return m_IsFriendly;
    }

    public virtual bool WasKillFlabulous()
    {
        return false;
    }

    public void DelayDamageEffects(bool bDelay)
    {
        m_bDelayDamageEffects = bDelay;
    }

    public virtual void OnSpawn(PTShootableSpawner spawner, PTShootableSpawner.ESpawnType eSpawnType, float fSpeed, float fKnockBack, float fFireDelay, string strAnimation, int iLevel, int iScore, int iRocketBurst, bool bRequired, bool bAffectsCamLook, int iFriendly)
    {
        SetSpawnedBy(spawner);
        m_bIsRequiredTarget = bRequired;
        m_bAffectsCamLook = bAffectsCamLook;
        m_Level = iLevel;
        // 0 keeps the inspector value, 1 makes the object friendly and any other value makes it
        // unfriendly.
        if(iFriendly!=0)
        {
            if (iFriendly == 1)
            {
                m_IsFriendly = true;
            }
            else
            {
                m_IsFriendly = false;
            }
        }

        // Instances can override Default score..
        if (iScore != 0)
        {
            m_Score = iScore;
            m_PerfectHitScore = (int)(m_Score * m_PerfectHitScale);
        }

        m_fInitialScaledHitpoints = GameData.GetInstance().GetEnemyData().ScaleHPForLevel(m_InitialHitPoints, m_Level);
        m_fCurrentHitPoints = m_fInitialScaledHitpoints;

        // Each call multiplies m_BaseCoinValue by 0.4 again, so repeated spawns of the same object
        // compound the reduction.
        bool bCoinRush = GameData.GetInstance().GetCurrentChallenge().GetCoinRush();
        if (bCoinRush)
        {
            m_CoinDropChance = 10;
            m_BaseCoinValue *= 0.4f;
            m_MaxCoinsDropped = 6;
        }
    }

    /// <summary>
    /// Unlike OnSpawn, activation does not rescale hit points, change friendliness or record a
    /// spawner. The extra parameters are left for subclasses.
    /// </summary>
    public virtual void OnActivate(PTShootableActivater activater, float fSpeed, int iLevel, int iScore, bool bDeactivate, float fDeactivateDamagePercentage, float fReload, float fHealthPercentage)
    {
        SetActivatedBy(activater);
    
        m_Level = iLevel;

        // Instances can override Default score..
        if (iScore != 0)
        {
            m_Score = iScore;
            m_PerfectHitScore = (int)(m_Score * m_PerfectHitScale);
        }

        bool bCoinRush = GameData.GetInstance().GetCurrentChallenge().GetCoinRush();
        if (bCoinRush)
        {
            m_CoinDropChance = 10;
            m_BaseCoinValue *= 0.4f;
            m_MaxCoinsDropped = 6;
        }
    }

    public virtual Vector3 GetCenterPosInWorldCoords()
    {
        // Prefers the enabled collider's bounds, then the renderer's, then the pivot. Explosion
        // distance therefore shifts once a dead object disables its collider.
        if (collider && collider.enabled)
        {
            return collider.bounds.center;
        }
        else if (renderer)
        {
            return renderer.bounds.center;
        }
        return transform.position;
    }

    /// <summary>
    /// Checks the object itself first, then walks up through its parents. It returns null at the
    /// root.
    /// </summary>
    public static PTShootableGameObject FindShootableParent(GameObject o)
    {
        PTShootableGameObject so = o.GetComponent<PTShootableGameObject>();
        if(so != null) return so;
        if (o.transform.parent == null || o.transform.parent.gameObject == null) return null;
        return FindShootableParent(o.transform.parent.gameObject);
    }

    /// <summary>
    /// Pre-order depth-first search. The object itself wins over its children, and earlier children
    /// win over later ones.
    /// </summary>
    public static PTShootableGameObject FindShootableChild(GameObject o)
    {
        PTShootableGameObject so = o.GetComponent<PTShootableGameObject>();
        if (so)
        {
            return so;
        }
        int childCount = o.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            GameObject subObj = o.transform.GetChild(i).gameObject;
            so = FindShootableChild(subObj);
            if (so)
            {
                return so;
            }
        }
        return null;
    }

    public Renderer GetRenderer()
    {
        Renderer renderer = GetComponent<Renderer>();

        if (renderer == null)
        {
            // Only direct children that are active in the hierarchy are searched, and the first
            // one with a renderer is returned.
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                GameObject go = child.gameObject;
                if (go.activeInHierarchy)
                {
                    renderer = go.GetComponent<Renderer>();
                    if (renderer != null)
                    {
                        return renderer;
                    }
                }
            }
        }
        return renderer;
    }

    protected void AllocHealthBar(GameObject attachPoint, Vector3 vOfs)
    {
        HUD hud = Gameplay.GetInstance().GetHUD();
        // At most one bar per object. It starts hidden and appears on the first damaging hit that
        // leaves the object alive.
        if (hud != null && m_HealthBar == null)
        {
            m_HealthBar = hud.SpawnHealthBar(this, attachPoint, vOfs);
            if (m_HealthBar != null)
            {
                m_HealthBar.Hide();
            }
        }
    }

    protected void FreeHealthBar()
    {
        if (m_HealthBar != null)
        {
            PTPoolManager.ReturnToPool(m_HealthBar.gameObject);
            // Nulling the field makes later calls do nothing and lets AllocHealthBar create a new
            // bar.
            m_HealthBar = null;
        }
    }

    protected void HideHealthBar()
    {
        if (m_HealthBar != null)
        {
            m_HealthBar.Hide();
        }
    }

    public float GetHealthBarValue()
    {
        // Guards against division by zero. Otherwise the result is the fraction left, for example
        // 25 / 100 = 0.25.
        if (m_fInitialScaledHitpoints <= 0)
        {
            return 0;
        }
        float val = m_fCurrentHitPoints / m_fInitialScaledHitpoints;
        return val;
    }

    public string GetHealthBarHPText()
    {
        // Rounding up keeps a living object from reading 0, so 0.2 hp shows as "1 HP".
        int hp = Mathf.CeilToInt(m_fCurrentHitPoints);
        return string.Format("{0} HP", hp);
    }

    public string GetHealthBarNameAndLevelText()
    {
        // Names starting with STR are looked up through Text.Get and the result replaces the
        // field, so the lookup normally runs only once. The result reads like "LV3 Target".
        if (m_DisplayName.StartsWith("STR"))
        {
            m_DisplayName = Text.Get(m_DisplayName);
        }
        return string.Format("LV{0} {1}", m_Level, m_DisplayName);
    }

    public int GetLevel()
    {
        return m_Level;
    }

    public float GetHP()
    {
        return m_fCurrentHitPoints;
    }

    public virtual bool IsAlive()
    {
        return m_fCurrentHitPoints > 0;
    }

    public void SpawnLoot()
    {
        // The entity manager decides what is dropped. Breakable objects call this once, at the
        // start of their death sequence.
        m_EntityManager.SpawnLoot(this);
    }

    public virtual void ActivateDeathBehaviour()
    {
        // Default behaviour is nothing
    }
}
