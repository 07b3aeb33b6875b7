/*
 * A shootable object that is destroyed after taking enough damage, or that despawns once its own
 * or its parent's animation stops playing. OnSpawn starts the animation that Update polls.
 * HandleDamageTaken runs the death sequence: it spawns loot, hides the object, wakes its effect
 * children, notifies the spawner or the game mode and sets m_fTimeToDestroy. Update destroys the
 * object once that time is reached. m_bDead is the shared flag that stops the death sequence from
 * running twice and gates all of the per-frame logic.
 */
using UnityEngine;

public class PTShootableBreakable : PTShootableGameObject 
{
    public float m_TimeDeadBeforeDestroy = 3;

    public bool m_DestroyFromParent = false;

    public bool m_DespawnWhenParentAnimEnds = false; // parent object used to control breakable's spawning and despawning.
    public bool m_Metal = false;

    public bool m_DestroyFXWhenAnimEnds = false;

    public GameObject m_RenderObject;

    /// <summary>
    /// Values above 0.5 count as shootable. Update compares this with m_bIsShootable and toggles
    /// the colliders only when the state changes.
    /// </summary>
    public float m_CurrentlyShootable = 1.0f;
    protected bool m_bIsShootable = true;
    public GameObject m_InstaKiller = null;
    protected bool m_bWasInstaKilled = false;

    public float m_RandomPitch = 0.1f;

    protected bool m_bDead = false;
    protected float m_fTimeToDestroy; // will be: timeSinceLevelLoad + m_TimeDeadBeforeDestroy, 
                                    // when distroy health points = 0, or an AnimEnd event is receive

    protected bool m_DespawnWhenAnimEnds;
    protected bool m_bOneWayAnim;
    protected string m_strAnimName;

    // Use this for initialization
    public override void Start ()
    {
        base.Start();

        // The bar sits just above the collider's top. For example, a bounds max y of 2.5 at
        // position y 1 gives an offset of 1.5 + 0.1 = 1.6.
        float height = collider.bounds.max.y - transform.position.y;
        height += 0.1f;

        AllocHealthBar(gameObject, new Vector3(0, height, 0));
	}
	
	// Update is called once per frame
	public override void Update () 
    {
        base.Update();

        if (m_DespawnWhenAnimEnds || m_DespawnWhenParentAnimEnds)
        {
            if (!m_bDead)
            {
                bool bAnythingPlaying = false;
                // The watched object is expected to have an Animation component, and when the
                // parent mode is set the object needs a parent. The despawn starts on the first
                // frame in which no animation state is enabled.
                GameObject o = (m_DespawnWhenParentAnimEnds ? transform.parent.gameObject : gameObject);
                foreach (AnimationState a in o.animation)
                {
                    bAnythingPlaying |= a.enabled;
                }
                if (!bAnythingPlaying)
                {
                    if (m_DestroyFXWhenAnimEnds)
                    {
                        // This variant runs the death visuals of HandleDamageTaken without loot or
                        // pitch changes. It reports Finished rather than Killed, and it waits
                        // m_TimeDeadBeforeDestroy before destroying.
                        DebugUtil.Assert(m_EntityManager != null, "EntityManager == null!");
                        m_bDead = true;
                        if (m_bDead)
                        {
                            collider.enabled = false;

                            if (renderer != null)
                            {
                                renderer.enabled = false;
                            }
                            if (m_RenderObject != null && m_RenderObject.renderer) m_RenderObject.renderer.enabled = false;

                            // Trigger extended world objects here
                            for (int i = 0; i < transform.childCount; i++)
                            {
                                Transform child = transform.GetChild(i);
                                GameObject go = child.gameObject;
                                if (go != null)
                                {
                                    // Hit-box children are switched off. Every other child is
                                    // switched on and triggered if it carries a PTTriggerableAnim.
                                    if (child.tag == "ExtHitBox" || child.tag == "PerfectHitBox")
                                    {
                                        go.SetActive(false);
                                    }
                                    else
                                    {
                                        go.SetActive(true);
                                        PTTriggerableAnim triggeredAnim = go.GetComponent<PTTriggerableAnim>();
                                        if (triggeredAnim != null)
                                        {
                                            triggeredAnim.Trigger();
                                        }
                                    }
                                }
                            }

                            // Disabling every state freezes the object's own animation so it does
                            // not move while its effects play out.
                            if (animation != null)
                            {
                                foreach (AnimationState a in animation)
                                {
                                    a.enabled = false;
                                }
                            }

                            m_fTimeToDestroy = Time.timeSinceLevelLoad + m_TimeDeadBeforeDestroy;
                            if (m_SpawnedBy != null)
                            {
                                m_SpawnedBy.Notify(this, EGameObjectEvent.Finished);
                            }

                            FreeHealthBar();
                        }
                    }
                    else
                    {
                        if (m_SpawnedBy != null)
                        {
                            m_SpawnedBy.Notify(this, EGameObjectEvent.Finished);
                        }
                        m_bDead = true;
                        // Because the time is already reached, the destroy block at the end of
                        // this same Update removes the object in this frame.
                        m_fTimeToDestroy = Time.timeSinceLevelLoad;  // destroy right now
                    }
                }
            }
        }

        if (!m_bDead)
        {
            bool bShootable = m_CurrentlyShootable > 0.5f;
            if (m_bIsShootable != bShootable)
            {
                m_bIsShootable = bShootable;
                collider.enabled = m_bIsShootable;
                // Trigger extended world objects here
                for (int i = 0; i < transform.childCount; i++)
                {
                    Transform child = transform.GetChild(i);
                    GameObject go = child.gameObject;
                    // Only ExtHitBox children follow the shootable state. Their renderers show
                    // only while debug rendering is on.
                    if (go != null && child.tag == "ExtHitBox")
                    {
                        go.collider.enabled = m_bIsShootable;
                        
                        if (go.renderer != null)
                        {
                            go.renderer.enabled = m_bIsShootable && Globals.DebugRenderingEnabled();
                        }
                    }
                }
            }
        }
		
        if (m_bDead && Time.timeSinceLevelLoad >= m_fTimeToDestroy)
        {
			FreeHealthBar();
			
		    // Destroying the parent also removes this object along with it.
		    if ( m_DestroyFromParent && gameObject.transform.parent )
		    {
		        Destroy(gameObject.transform.parent.gameObject);
		    }
		    else
		    {
			    Destroy(gameObject);
			}
        }
        
        
        
	}

    public override void OnEndOfWave()
    {
        // Friendly objects replay their spawn animation backwards from its end. Setting
        // m_DespawnWhenAnimEnds makes Update despawn them when that reverse playback stops. This
        // relies on m_strAnimName having been set by OnSpawn.
        if (m_IsFriendly && !m_DespawnWhenAnimEnds && animation != null)
        {
            m_DespawnWhenAnimEnds = true;
            AnimationState state = animation[m_strAnimName];
            state.time = state.length;
            state.speed = -1;
            animation.Play(m_strAnimName);
        }
    }

    public override bool OnHit(PTShotInfo shot)
    {
        PTRaycastHit rh = shot.rh;
        // The hit object is kept for the metal impact effect. It is null when the shot carries no
        // raycast hit.
        GameObject go = rh == null ? null : rh.collider.gameObject;

        // All hits of this type ALWAYS count for the Bottle challenges.
        if (m_ChallengeTag == "Bottle")
        {
            (PTAchievements.GetInstance().GetAchievement("Achievement_Duster") as Achievement_Counter).Increment(1);
            (PTAchievements.GetInstance().GetAchievement("Achievement_Sweeper") as Achievement_Counter).Increment(1);
            (PTAchievements.GetInstance().GetAchievement("Achievement_Cleaner") as Achievement_Counter).Increment(1);
        }

        // Aiming tutorial requirements not met, messages should display, don't do a thing
        if (m_ChallengeTag == "AimingTutorial")
        {
            // While the aim amount is below 0.9, the hit is consumed and returns true but does no
            // damage.
            if (Gameplay.GetInstance().GetPlayer().GetAimAmountForTutorial() < 0.9f)
            {
                GameModeShootingGallery gmsg = Gameplay.GetInstance().GetGameMode() as GameModeShootingGallery;
                if (gmsg != null)
                {
                    gmsg.PulseAimingTutorialMessage();
                }
                return true;
            }
        }

        float damageTaken = UpdateHitpointsOnHit(shot);
        if (damageTaken > 0)
        {
            HandleDamageTaken();

            // A hit that kills leaves m_bDead set, so only surviving objects get an impact effect.
            // The rotation points along the surface normal.
            if (!m_bDead && rh != null)
            {
                Quaternion lookOppositeRotation = Quaternion.LookRotation(rh.normal);
                if (m_Metal)
                {
                    GlobalWeaponEffects.SpawnMetalImpactEffect(rh.point, lookOppositeRotation, rh.collider.material, go);
                }
                else
                {
                    GlobalWeaponEffects.SpawnImpactEffect(rh.point, lookOppositeRotation, rh.collider.material);
                }
            }
        }
        return true;
    }

    public override void OnExplosion(PTExplosionInfo exi)
    {
        // Only spawner-created objects, or those tagged Rat or Barrel, take explosion damage.
        // Others ignore explosions entirely.
        if (m_SpawnedBy == null && GetChallengeTag() != "Rat" && GetChallengeTag() != "Barrel")
        {
            return;
        }

        float damageTaken = UpdateHitpointsOnExplosion(exi);

        if (damageTaken > 0)
        {
            HandleDamageTaken();
        }
    }

    public void InstaKill(GameObject obj)
    {
        // The killer and the flag are recorded even if the object is already dead, although
        // HandleDamageTaken then does nothing.
        m_bWasInstaKilled = true;
        m_InstaKiller = obj;
        m_fCurrentHitPoints = 0;
        HandleDamageTaken();
    }

    public bool WasInstaKilled()
    {
        return m_bWasInstaKilled;
    }

    public void ForceDestroy()
    {
        // No death visuals run here. m_fTimeToDestroy keeps whatever it holds (0 if never set), so
        // Update destroys the object as soon as that time is reached, often on the next frame.
        m_bDead = true;
    }

    /// <summary>
    /// Runs at most once per object, guarded by m_bDead, and only when hit points are at or below
    /// zero. Both the hit and explosion paths call it after damage.
    /// </summary>
    public void HandleDamageTaken()
    {
        if (!m_bDead && m_fCurrentHitPoints <= 0)
        {
            DebugUtil.Assert(m_EntityManager != null, "EntityManager == null!");
            m_bDead = true;
            if (m_bDead)
            {
                SpawnLoot();

                collider.enabled = false;

                if (renderer != null)
                {
                    renderer.enabled = false;
                }
                if (m_RenderObject != null && m_RenderObject.renderer) m_RenderObject.renderer.enabled = false;

                // Trigger extended world objects here
                for (int i = 0; i < transform.childCount; i++)
                {
                    Transform child = transform.GetChild(i);
                    GameObject go = child.gameObject;
                    if (go != null)
                    {
                        if (child.tag == "ExtHitBox" || child.tag == "PerfectHitBox")
                        {
                            go.SetActive(false);
                        }
                        else
                        {
                            AudioSource audioSource = go.GetComponent<AudioSource>();
                            if (audioSource != null && m_RandomPitch != 0f)
                            {
                                // With m_RandomPitch at 0.1 the pitch is picked between 0.9 and
                                // 1.1. A value of 0 leaves the pitch untouched.
                                audioSource.pitch = Random.Range(1f - m_RandomPitch, 1f + m_RandomPitch);
                            }

                            go.SetActive(true);
                            PTTriggerableAnim triggeredAnim = go.GetComponent<PTTriggerableAnim>();
                            if (triggeredAnim != null)
                            {
                                triggeredAnim.Trigger();
                            }
                        }
                    }
                }

                if (animation != null)
                {
                    foreach (AnimationState a in animation)
                    {
                        a.enabled = false;
                    }
                }

                m_fTimeToDestroy = Time.timeSinceLevelLoad + m_TimeDeadBeforeDestroy;
                // Spawned objects report the kill to their spawner. Objects without one are
                // treated as bonus objects by the current game mode.
                if (m_SpawnedBy != null)
                {
                    m_SpawnedBy.Notify(this, EGameObjectEvent.Killed);
                }
                else
                {
                    Gameplay.GetInstance().GetGameMode().OnBonusObjectShot(this);
                }

                FreeHealthBar();
            }
        }
    }

    public override bool AffectsCameraLook()
    {
        // A dead object never steers the camera, whatever the spawner requested.
        return (m_bAffectsCamLook && !m_bDead);
    }

    public override void OnSpawn(PTShootableSpawner spawner, PTShootableSpawner.ESpawnType eSpawnType, float fSpeed, float fKnockBack, float fFireDelay, string strAnimation, int iLevel, int iScore, int iRocketBurst, bool bRequired, bool bAffectsCamLook, int iFriendly)
    {
        base.OnSpawn(spawner, eSpawnType, fSpeed, fKnockBack, fFireDelay, strAnimation, iLevel, iScore, iRocketBurst, bRequired, bAffectsCamLook, iFriendly);

        if (gameObject.animation != null)
        {
            // An empty name falls back to the component's default clip, which must then exist.
            if (strAnimation != string.Empty)
            {
                gameObject.animation.Play(strAnimation);
                m_strAnimName = strAnimation;
            }
            else
            {
                gameObject.animation.Play(gameObject.animation.clip.name);
                m_strAnimName = gameObject.animation.clip.name;
            }
            m_DespawnWhenAnimEnds = true;
            // Animations whose name contains "OneWay" keep playing without triggering a despawn
            // when they stop.
            m_bOneWayAnim = m_strAnimName.Contains("OneWay");
            if (m_bOneWayAnim)
            {
                m_DespawnWhenAnimEnds = false;
            }
            // Speed up the animation
            foreach (AnimationState state in gameObject.animation)
            {
                // Every state gets the spawn speed, including any played later such as the
                // reversed end-of-wave playback before it sets speed -1.
                state.speed = fSpeed;
            }
        }
    }
}
