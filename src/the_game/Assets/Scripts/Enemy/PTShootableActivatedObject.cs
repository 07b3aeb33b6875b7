/*
 * Drives a shootable target through a state machine of activation, attack, reload, deactivation
 * and death. Awake picks the animation clips by name fragment, and Update plays each state's clip
 * and moves on when that clip stops, launching projectiles once per attack cycle. OnActivate moves
 * a resting Deactivated target into Activated. OnHit applies damage at once, may report to the
 * activater and switch to Deactivated or Dead, and queues a damage record that FixedUpdate later
 * turns into impulses and impact effects. SetState only marks a change; the next Update consumes
 * it, zeroes the state timer and treats that frame as the first in the new state.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

//
// A shootable activated target
//
public class PTShootableActivatedObject : PTShootableGameObject
{
    /// <summary>
    /// Reset puts every target in Deactivated; IsAlive and AffectsCameraLook treat both Dead and
    /// Deactivated as inactive.
    /// </summary>
    protected enum EState
    {
        Activated,
        Deactivated,
        Attacking,
        Reloading,
        Stunned,
        Dead
    }

    /// <summary>
    /// The health bar offset is the collider's top minus the pivot height plus 0.1; for example, a
    /// bounds top at 3.2 and a pivot at 1.0 give an offset of 2.3.
    /// </summary>
    public override void Start()
    {
        base.Start();

        // Auto-allocate a health bar.
        float heightOfHealthBar = collider.bounds.max.y - transform.position.y;

        // Just a bit extra so its always above them.
        heightOfHealthBar += 0.1f;
        AllocHealthBar(gameObject, new Vector3(0,heightOfHealthBar,0));
    }

    /// <summary>
    /// Each clip on the Animation component is checked against all four fragments, so the last clip
    /// whose name contains a fragment wins that role, and one name holding two fragments fills both
    /// roles. Reset then puts the target at rest with hitpoints scaled for m_Level.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        m_Anim = animation;
        foreach (AnimationState state in m_Anim)
        {
            if (state.clip.name.Contains("_Activate"))
                m_AnimClipActivate = state.clip;

            if (state.clip.name.Contains("_Deactivate"))
                m_AnimClipDeactivate = state.clip;

            if (state.clip.name.Contains("_Attack"))
                m_AnimClipAttack = state.clip;

            if (state.clip.name.Contains("_Reload"))
                m_AnimClipReload = state.clip;
        }
        Reset();
    }

    public override void Update()
    {
        base.Update();

        // Allocate a healthbar if we don't have one.
        if(m_HealthBar == null) {
            // Uses the same height rule as Start whenever no bar is held.
            float heightOfHealthBar = collider.bounds.max.y - transform.position.y;

            // Just a bit extra so its always above them.
            heightOfHealthBar += 0.1f;
            AllocHealthBar(gameObject, new Vector3(0,heightOfHealthBar,0));
        }

        float fTimeStep = Time.deltaTime;

        UpdateDamageFlash(fTimeStep);

        // The timer advances before the change check, so on the first frame of a new state it is
        // zeroed and counts from the next frame.
        m_fStateTimer += fTimeStep;
        if (m_bStateChanged)
        {
            m_bFirstUpdateInThisState = true;
            m_bStateChanged = false;
            m_fStateTimer = 0;
        }
        else
        {
            m_bFirstUpdateInThisState = false;
        }

        // True while any clip is enabled. States wait for this to be false before starting their
        // own clip, so they do not cut into one still running, such as a queued deactivate.
        bool bAnythingPlaying = false;
        foreach (AnimationState state in animation)
        {
            bAnythingPlaying = bAnythingPlaying || state.enabled;
        }
       

        if(m_eState == EState.Activated)
        {
            if (m_bFirstUpdateInThisState)
            {
                m_bAnimStarted = false;
            }

            // This happens in two phases: once nothing plays, start the activate clip at the
            // activation speed; once that clip has stopped, move to Attacking.
            if (!m_bAnimStarted)
            {
                if (!bAnythingPlaying)
                {

                    PlayAnim(
                        m_AnimClipActivate.name,
                        m_fSpeed);
                    m_bAnimStarted = true;
                }
            }
            else
            {
                if (!m_Anim.IsPlaying(m_AnimClipActivate.name))
                {
                    SetState(EState.Attacking);
                }
            }
        }
        else if(m_eState == EState.Deactivated)
        {
            if (m_bFirstUpdateInThisState)
            {
                m_bAnimStarted = false;
            }

            // Nothing plays when the previous state was also Deactivated, which is the case on the
            // first Update after Reset, since Reset sets both to Deactivated.
            if (!m_bAnimStarted
                && m_ePrevState != EState.Deactivated
                && !bAnythingPlaying)
            {
                // Coming out of Attacking, the reload clip plays at triple speed and the
                // deactivate clip is queued to start once it completes. From any other state, only
                // the deactivate clip is queued.
                if (m_ePrevState == EState.Attacking)
                {
                    PlayAnim(
                    m_AnimClipReload.name,
                    3.0f);

                    m_Anim.PlayQueued(
                        m_AnimClipDeactivate.name,
                        QueueMode.CompleteOthers);

                    m_bAnimStarted = true;
                }
                else
                {
                    m_Anim.PlayQueued(
                        m_AnimClipDeactivate.name,
                        QueueMode.CompleteOthers);
                }

                m_bAnimStarted = true;
            }
        }
        else if(m_eState == EState.Attacking)
        {
            if (m_bFirstUpdateInThisState)
            {
                // Each entry into Attacking rearms the launch and restarts the reload countdown.
                m_bAnimStarted = false;
                m_bProjectileReleased = false;
                m_fReloadTimer = 0.0f;
            }

            if (!m_bAnimStarted)
            {
                if (!bAnythingPlaying)
                {
                    PlayAnim(
                        m_AnimClipAttack.name,
                        m_fSpeed);
                    m_bAnimStarted = true;
                }
            }
            else
            {
                // Projectiles are launched after the attack clip ends, not when it starts.
                if (!m_Anim.IsPlaying(m_AnimClipAttack.name))
                {
                    if (m_ProjectileLauncher.Length > 0 && !m_bProjectileReleased)
                    {
                        for (int i = 0; i < m_ProjectileLauncher.Length; i++)
                        {
                            // Launchers fire staggered: launcher i waits i times the base delay
                            // divided by the speed. With a base of 0.5 at speed 2, three launchers
                            // wait 0, 0.25 and 0.5 seconds.
                            float projectileDelay = i * m_fBaseRocketDelay / m_fSpeed;
                            PTProjectileLauncher firedLauncher = m_ProjectileLauncher[i];
                            firedLauncher.Fire(this, projectileDelay, m_iRocketBurst);
                            m_iProjectilesUp++;

                            // The state is rechecked after each Fire call; once it is Deactivated
                            // or Dead, the remaining launchers are skipped, but the release is
                            // still marked done.
                            if(m_eState == EState.Deactivated || m_eState == EState.Dead) {
                                break;
                            }
                        }
                        m_bProjectileReleased = true;
                    }
                    // The reload countdown only advances after projectiles have been released in
                    // this attack cycle.
                    if(m_bProjectileReleased) {
                        m_fReloadTimer += fTimeStep;
                    }
                    // A fresh random offset is drawn on every check, so with m_fReload 2 the
                    // switch to Reloading happens once the timer passes somewhere between 1.5 and
                    // 2.5.
                    if (m_fReloadTimer > m_fReload + UnityEngine.Random.Range(-0.5f, 0.5f))
                    {
                        SetState(EState.Reloading);
                        m_fReloadTimer = 0.0f;
                    }
                }
            }
        }
        else if(m_eState == EState.Reloading)
        {
            if (m_bFirstUpdateInThisState)
            {
                m_bAnimStarted = false;
            }

            if (!m_bAnimStarted)
            {
                if (!bAnythingPlaying)
                {
                    // Reload plays at the activation speed. When it stops, the state goes back to
                    // Attacking, which starts the next attack cycle.
                    PlayAnim(
                        m_AnimClipReload.name,
                        m_fSpeed);
                    m_bAnimStarted = true;
                }
            }
            else
            {
                if (!m_Anim.IsPlaying(m_AnimClipReload.name))
                {
                     SetState(EState.Attacking);
                }
            }
        }
        else if(m_eState == EState.Dead)
        {
            if(m_bFirstUpdateInThisState)
            {
                // Entering Dead turns gravity on so the body falls. After that the timer just
                // cycles back to zero every 2 seconds.
                m_fDeadTimer = 0.0f;
                rigidbody.useGravity = true;
            }
            else
            {
                m_fDeadTimer+= fTimeStep;

                if(m_fDeadTimer > 2.0f)
                {
                    m_fDeadTimer = 0.0f;
                }
            }
        }
    }

    /// <summary>
    /// Drains queued hits in arrival order. While m_bDelayDamageEffects is set, hits stay queued
    /// for a later physics step.
    /// </summary>
    public void FixedUpdate() {
        if(!m_bDelayDamageEffects) {
            while(m_DamageEffectQueue.Count > 0) {
                ApplyDamageEffects(m_DamageEffectQueue.Dequeue());
            }
        }
    }

    /// <summary>
    /// Rewinds the clip and sets its speed before playing, so a clip replayed after finishing
    /// starts from the beginning. Animation.Play in its default mode stops other clips on the same
    /// layer.
    /// </summary>
    public void PlayAnim(string animName, float speed)
    {
        AnimationState state = animation[animName];
        state.time = 0.0f;
        state.speed = speed;
        animation.Play(animName);
    }

    /// <summary>
    /// Acts only when the state differs, so setting the current state again neither zeroes the
    /// timer nor replays the entry logic.
    /// </summary>
    private void SetState(EState eState)
    {
        if(m_eState != eState)
        {
            m_ePrevState = m_eState;
            m_eState = eState;
            m_bStateChanged = true;
        }
    }

    public void Reset()
    {
        m_eState = EState.Deactivated;
        m_ePrevState = EState.Deactivated;
        // A pending change makes the next Update treat Deactivated as freshly entered, which
        // clears m_bAnimStarted.
        m_bStateChanged = true;
        m_fStateTimer = 0.0f;
        m_bFirstUpdateInThisState = false;
        m_iInvisibleFrameCount = 0;
        m_fDeadTimer = 0.0f;
        m_fReloadTimer = 0.0f;
        m_fDamageFlashTimer = 0;
        m_fDeactivateDamagePercentage = 0;
        m_fKnockbackDamageCounter = 0;
        m_bAnimStarted = false;
        m_iProjectilesUp = 0;
        m_DamageEffectQueue.Clear();
        rigidbody.isKinematic = false;
        rigidbody.useGravity = false;
        rigidbody.velocity = Vector3.zero;
        if (m_ProjectileLauncher.Length > 0)
        {
            for (int i = 0; i < m_ProjectileLauncher.Length; i++)
            {
                m_ProjectileLauncher[i].Reset();
            }
        }
      
        // Maximum hitpoints come from the enemy data scaled for m_Level; OnActivate later takes a
        // fraction of this.
        m_fInitialScaledHitpoints = GameData.GetInstance().GetEnemyData().ScaleHPForLevel(m_InitialHitPoints, m_Level);
        m_fCurrentHitPoints = m_fInitialScaledHitpoints;
    }

    public override void OnActivate(
        PTShootableActivater activater, 
        float fSpeed,
        int iLevel,
        int iScore,
        bool bDeactivate,
        float fDeactivateDamagePercentage,
        float fReload,
        float fHealthPercentage) {
        base.OnActivate(activater, fSpeed, iLevel, iScore, bDeactivate, fDeactivateDamagePercentage, fReload, fHealthPercentage);

        // Only a target at rest is switched to Activated. Targets in other states keep their state
        // but still take the new settings below.
        if (m_eState == EState.Deactivated)
        {
            SetState(EState.Activated);
        }

        // With 0, the OnHit check can only pass when hitpoints are below zero, and by then
        // HandleDamageTaken has already set Dead.
        if(bDeactivate){
            m_fDeactivateDamagePercentage = fDeactivateDamagePercentage;
        }else{
            m_fDeactivateDamagePercentage = 0;
        }

        // Every clip gets the same speed, and m_fSpeed keeps it for the clips that Update starts.
        // With no clips, m_fSpeed keeps its old value.
        foreach (AnimationState state in animation) 
		{
		    m_fSpeed = state.speed = fSpeed;
		} 

        m_fReload = fReload;
        // For example, 200 scaled hitpoints at 0.5 gives 100.
        m_fCurrentHitPoints = m_fInitialScaledHitpoints * fHealthPercentage;
    }

    public override bool AffectsCameraLook()
    {
        return m_bAffectsCamLook
               && m_eState != EState.Dead
               && m_eState != EState.Deactivated;
    }

    public override bool OnHit(PTShotInfo shot)
    {
        // Hits on a deactivated target are ignored but still reported as handled.
        if(m_eState != EState.Deactivated)
        {
            bool wasAlive = m_fCurrentHitPoints > 0;
            float damageTaken = UpdateHitpointsOnHit(shot);
            HandleDamageTaken();

            // Visual and physics responses are deferred to FixedUpdate. wasAlive is taken before
            // damage, so the effects can tell a killing hit from a hit on a corpse.
            m_DamageEffectQueue.Enqueue(new PTDamageInfo(wasAlive, damageTaken, shot));    

            // The target deactivates when remaining health falls below the threshold fraction;
            // with threshold 0.3 and 200 maximum, that is once health drops under 60. The
            // activater is told before the state changes, and loot drops.
            if(m_eState != EState.Dead && m_fCurrentHitPoints / m_fInitialScaledHitpoints < m_fDeactivateDamagePercentage)
            {
                m_ActivatedBy.Notify(this, EGameObjectEvent.Deactivated);
                SetState(EState.Deactivated);
                SpawnLoot();
            }
        }
        return true;
    }

    /// <summary>
    /// On the killing hit, this disables all clips and reports the kill to the activater, or, with
    /// none, to the game mode as a bonus object. It then sets Dead, drops loot and frees the bar.
    /// Further hits on a dead target only zero the dead timer.
    /// </summary>
    public void HandleDamageTaken() {
        if (m_eState != EState.Dead) {
            bool died = m_fCurrentHitPoints <= 0;

            if (died)
            {
                //stop animators
                if (animation != null)
                {
                    foreach (AnimationState state in animation)
                    {
                        state.enabled = false;
                    }
                }

                if (m_ActivatedBy != null)
                {
                    m_ActivatedBy.Notify(this, EGameObjectEvent.Killed);
                }
                else
                {
                    Gameplay.GetInstance().GetGameMode().OnBonusObjectShot(this);
                }

                SetState(EState.Dead);
                SpawnLoot();

                // Free the healthbar.
                FreeHealthBar();
            }
        } else {
            m_fDeadTimer = 0.0f;
        }
    }

    /// <summary>
    /// Runs from FixedUpdate, so died and deactivated reflect the state at that step, not at the
    /// moment of the hit.
    /// </summary>
    public void ApplyDamageEffects(PTDamageInfo dmgInfo) {
       bool wasAlive = dmgInfo.m_bWasAlive;
       PTShotInfo shot = dmgInfo.m_Shot;

       PTRaycastHit hit = shot.rh;
       GameObject hitGO = hit == null ? null : hit.rigidbody.gameObject;
       GameObject knockBackSource = null;
       bool deactivated = m_eState == EState.Deactivated;

        // The flash starts only for damage dealt to a living, active target.
        if(dmgInfo.m_fDamage > 0 && wasAlive && !deactivated)
        {
            m_fDamageFlashTimer = 1.0f;
        }

        bool died = m_eState == EState.Dead;

        if (hit != null
            && hit.rigidbody
            && died
            && hitGO.rigidbody
            )
        {
            // Impulse scale is 7.5, quartered if the target was already dead when hit and halved
            // for melee. A melee hit on a corpse therefore gets 0.9375 times the weapon
            // multiplier, plus an upward push of half the magnitude.
            float forceScale = 7.5f;
            if(!wasAlive) {
            	forceScale *= 0.25f;
            }
            if(shot.melee) {
            	forceScale *= 0.5f;
            }
            float forceMagnitude = forceScale * shot.weapon.GetPhysicsForceMultiplier();
            Vector3 knockBackForce = shot.ray.direction * forceMagnitude;
            knockBackForce.y += forceMagnitude * 0.5f;

            Vector3 knockOutCenter = hitGO.collider.bounds.center;
            float distance = (knockOutCenter - shot.rh.point).magnitude;
            float radius = 2.0f;

            // Falloff is linear over 2 units from the collider centre: a hit point 0.5 away gives
            // scale 0.75, and 2 or more gives no force. Multiplying by mass makes the velocity
            // change the same for any mass.
            if(distance < radius) {
                float scale = (radius - distance) / radius;
                hitGO.rigidbody.AddForce(knockBackForce * hitGO.rigidbody.mass * scale, ForceMode.Impulse);
            }
        }

        //spawn hit particle effects
        if(hit != null) {
            Vector3 forward;
            Quaternion rot;            

            if(knockBackSource) {
                forward = knockBackSource.transform.position;
                Vector3 vecFromSource = knockBackSource.transform.position - hitGO.transform.position;
                rot = new Quaternion();
                rot.SetLookRotation(vecFromSource);
            } else {
                rot = Quaternion.LookRotation(hit.normal);
                forward = hit.point;
            }

            // When the target was alive at the hit and is dead now, the effect spawns at the hit
            // point. Otherwise it is pushed 0.15 units out along the surface normal.
            if(wasAlive && (died || knockBackSource)) {
                GlobalWeaponEffects.SpawnMetalImpactEffect(forward, rot, hit.collider.material, hitGO);
            } else {
                forward += hit.normal * 0.15f;
                GlobalWeaponEffects.SpawnMetalImpactEffect(forward, rot, hit.collider.material, hitGO);
            }
        }
    }

    /// <summary>
    /// The flash fades by unpausable delta time at 5 per second, so a full flash of 1.0 lasts 0.2
    /// seconds even while paused. Its colour is green under night vision and red otherwise, scaled
    /// by the timer and written to _HitFlash on every material of each direct child's renderer.
    /// </summary>
    private void UpdateDamageFlash(float fTimeStep) {
        if(m_fDamageFlashTimer > 0.0f) {
            float fUnpausedDeltaTime = Gameplay.GetInstance().GetUnpausableDeltaTime();
            m_fDamageFlashTimer = Mathf.Max(0, m_fDamageFlashTimer - (fUnpausedDeltaTime * 5f));

            for(int i = 0; i < transform.childCount; i++) {
                GameObject child = transform.GetChild(i).gameObject;

                Color flashColor = new Color();

                if(m_Gameplay.GetPlayer().IsNightVisionEnabled()) {
                   flashColor = Color.green * m_fDamageFlashTimer;
                } else {
                   flashColor = Color.red * m_fDamageFlashTimer;
                }

                Renderer renderer = child.GetComponent<Renderer>();

                if(renderer != null) {
                    for(int j = 0; j < renderer.materials.Length; j++) {
                        Material mat = renderer.materials[j];
                        mat.SetColor("_HitFlash", flashColor);
                    }
                }
            }
        }
    }

    public override bool IsAlive()
    {
        return m_eState != EState.Dead &&
               m_eState != EState.Deactivated;
    }

    /// <summary>
    /// Activation speed, used for the activate, attack and reload clips and to compress launcher
    /// delays.
    /// </summary>
    protected float m_fSpeed;
    protected float m_fReload;
    protected EState m_eState;
    protected EState m_ePrevState;
    /// <summary>
    /// Set by SetState and Reset, cleared by the next Update.
    /// </summary>
    protected bool m_bStateChanged;
    protected float m_fStateTimer;
    protected bool m_bFirstUpdateInThisState;
    protected int m_iInvisibleFrameCount;
    protected float m_fDeadTimer;
    /// <summary>
    /// Filled by OnHit, drained by FixedUpdate, cleared by Reset.
    /// </summary>
    protected Queue<PTDamageInfo> m_DamageEffectQueue = new Queue<PTDamageInfo>();
    public float AnimSpeedScale = 1.0f;
    protected float m_fReloadTimer;
    protected float m_fKnockbackDamageCounter;
    protected float m_fDamageFlashTimer;
    /// <summary>
    /// Fraction of the scaled maximum health below which a hit deactivates the target; 0 turns
    /// deactivation off.
    /// </summary>
    protected float m_fDeactivateDamagePercentage;
    public PTProjectileLauncher[] m_ProjectileLauncher;
    protected bool m_bProjectileReleased;
    protected int m_iProjectilesUp;
    public float m_fBaseRocketDelay = 0.5f;
    public float m_ProjectileRepeatDelay = 3.0f;
    /// <summary>
    /// Passed to every launcher's Fire call.
    /// </summary>
    protected int m_iRocketBurst = 1;

    protected Animation m_Anim;

    protected AnimationClip m_AnimClipActivate;
    protected AnimationClip m_AnimClipDeactivate;
    protected AnimationClip m_AnimClipAttack;
    protected AnimationClip m_AnimClipReload;

    protected List<string> m_strAnimNames;
    /// <summary>
    /// Reset on each state entry; set once that state's clip has been started.
    /// </summary>
    protected bool m_bAnimStarted;
}
