/*
 * A homing rocket that steers toward a target object. Without one, it steers toward a random point
 * just in front of the player's unzoomed camera. SetTarget fixes the launch data, and Update calls
 * it once if nothing else has. Each Active frame then refreshes the aim point, turns the velocity
 * toward it at a limited rate, moves and spins the rocket, and checks whether it has reached the
 * player. Collisions and shots drain hit points and bounce the rocket along the surface normal.
 * HandleDamageTaken explodes the rocket once its hit points reach zero, then moves it to Dead and
 * awards a combo. Start allocates a health bar, and every death path frees it.
 */
using UnityEngine;

public class PTShootableRocket : PTShootableGameObject
{
	protected enum EState
	{
		Active,
		Dead
	}

	public float m_TimeDeadBeforeDestroy = 3f;

	public bool m_DestroyFromParent;

	public PTProjectileLauncher m_Launcher;

	protected EState m_eState;

	protected Vector3 m_vSpawnPos = Vector3.zero;

	protected Vector3 m_vTargetPos = Vector3.zero;

	protected Vector3 m_vTargetNormal = Vector3.zero;

	protected Vector3 m_vVel = Vector3.zero;

	protected float m_fLifeTime;

	protected float m_fLerp;

	protected float m_fTimeToDestroy;

	private AudioSource ProjectileSound;

	protected EntityManager m_EntityMgr;

	protected GameObject m_TargetObj;

	protected bool m_bLaunched;

	public float m_LaunchSpeed = 5f;

	/// <summary>
	/// This is the turn rate in radians per second, ramped from 0 to its full value over the first
	/// 0.5 s of flight.
	/// </summary>
	public float m_TurnRate = 1.25f;

	public float m_HitDistance = 1.5f;

	/// <summary>
	/// These camera-space offsets are picked once, in SetTarget, and only when there is no target
	/// object.
	/// </summary>
	protected float m_fXOfs;

	protected float m_fYOfs;

	protected float m_fSpin;

	protected float m_fFlightTime;

	public float m_fCollisionDamage = 5f;

	protected int m_iCollisionCount;

	public EPlayerDamageType m_eDamageType = EPlayerDamageType.Rocket;

	/// <summary>
	/// This subtracts the damage and clamps at 0, but returns the requested damage rather than the
	/// amount actually removed. Callers pass the current hit points so that the result is zero.
	/// </summary>
	protected float UpdateHitpointsCollision(float fDamage)
	{
		m_fCurrentHitPoints -= fDamage;
		if (m_fCurrentHitPoints < 0f)
		{
			m_fCurrentHitPoints = 0f;
		}
		return fDamage;
	}

	public override void OnAllocFromPool()
	{
	}

	public override void Start()
	{
		base.Start();
		ProjectileSound = base.gameObject.GetComponent<AudioSource>();
		if ((Object)ProjectileSound == (Object)null)
		{
			ProjectileSound = base.gameObject.AddComponent<AudioSource>();
		}
		// The health bar sits 0.1 above the top of the collider, measured from the object's pivot.
		float fHealthBarHeight = base.collider.bounds.max.y - base.transform.position.y;
		fHealthBarHeight += 0.1f;
		AllocHealthBar(base.gameObject, new Vector3(0f, fHealthBarHeight, 0f));
		m_EntityMgr = Gameplay.GetInstance().GetEntityManager();
		m_EntityMgr.IncActiveProjectiles();
	}

	public void SetTarget(GameObject obj)
	{
		m_TargetObj = obj;
		m_vSpawnPos = base.transform.position;
		// Because the offsets are fixed once, UpdateTarget keeps the aim point in the same place
		// relative to the moving camera.
		if ((Object)obj == (Object)null)
		{
			float fieldOfView = m_Gameplay.GetCamera().fieldOfView;
			float fHalfWidth = Mathf.Tan(Mathf.Deg2Rad * fieldOfView * 0.5f) * m_HitDistance;
			m_fXOfs = Random.Range(-fHalfWidth, fHalfWidth);
			m_fYOfs = Random.Range(-fHalfWidth * 0.65f, fHalfWidth * 0.65f);
		}
		UpdateTarget();
		// The starting velocity points along the rocket's current facing at launch speed.
		m_vVel = m_LaunchSpeed * base.transform.forward;
		if (!m_bLaunched)
		{
			m_bLaunched = true;
		}
		m_fSpin = Random.Range(0f, 360f);
	}

	private void UpdateTarget()
	{
		if ((Object)m_TargetObj != (Object)null)
		{
			m_vTargetPos = m_TargetObj.transform.position;
			m_vTargetNormal = m_TargetObj.transform.up;
			return;
		}
		Camera unzoomedCamera = Gameplay.GetInstance().GetPlayer().GetUnzoomedCamera();
		// In camera mode the spawn position is refreshed on every call.
		m_vSpawnPos = base.transform.position;
		m_vTargetPos = unzoomedCamera.transform.position;
		m_vTargetNormal = unzoomedCamera.transform.forward;
		Vector3 forward = unzoomedCamera.transform.forward;
		m_vTargetPos += m_HitDistance * forward;
		m_vTargetPos += unzoomedCamera.transform.right * m_fXOfs;
		m_vTargetPos += unzoomedCamera.transform.up * m_fYOfs;
	}

	private void OnCollisionEnter(Collision col)
	{
		ContactPoint contactPoint = col.contacts[0];
		Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, contactPoint.normal);
		Vector3 point = contactPoint.point;
		string text = ((Object)col.gameObject).name;
		// Hitting another object named Projectile_Rocket(Clone), or any name containing Zombie
		// except Zombie_Rocket, drains all hit points so HandleDamageTaken explodes the rocket.
		if (!text.Contains("Zombie_Rocket") && (text == "Projectile_Rocket(Clone)" || text.Contains("Zombie")))
		{
			UpdateHitpointsCollision(m_fCurrentHitPoints);
			HandleDamageTaken();
		}
		m_iCollisionCount++;
		// The 11th collision of any kind also explodes the rocket.
		if (m_iCollisionCount > 10)
		{
			UpdateHitpointsCollision(m_fCurrentHitPoints);
			HandleDamageTaken();
		}
		float magnitude = m_vVel.magnitude;
		base.transform.rotation = rotation;
		// The bounce keeps the speed but sends it along the contact normal, with the rocket turned
		// to face that normal.
		m_vVel = contactPoint.normal * magnitude;
		GlobalWeaponEffects.SpawnMetalImpactEffect(point, rotation, base.collider.material, base.gameObject);
	}

	public override void Update()
	{
		// A rocket that was never given a target homes on the player's camera.
		if (!m_bLaunched)
		{
			SetTarget(null);
		}
		base.Update();
		m_fSpin += Time.deltaTime * 500f;
		m_fFlightTime += Time.deltaTime;
		switch (m_eState)
		{
		case EState.Active:
		{
			UpdateTarget();
			if ((Object)ProjectileSound.clip != (Object)null && !ProjectileSound.isPlaying)
			{
				ProjectileSound.Play();
			}
			// The turn ramp reaches full strength after 0.5 s. For example, at 0.25 s of flight
			// the rocket turns at half rate.
			float fTurnRamp = Mathf.Clamp(m_fFlightTime * 2f, 0f, 1f);
			float fTurnRate = m_TurnRate * fTurnRamp;
			float deltaTime = Time.deltaTime;
			Vector3 position = base.transform.position;
			float magnitude = (position - m_vTargetPos).magnitude;
			// The rocket steers toward a point out along the target's normal by half the current
			// distance. For example, at 10 units away it aims 5 units in front of the target, and
			// this converges on the target as the rocket closes in. In camera mode it therefore
			// comes in from in front of the view.
			Vector3 to = m_vTargetPos + (m_vTargetNormal * magnitude * 0.5f);
			Vector3 vToTarget = to - position;
			vToTarget.Normalize();
			Quaternion to2 = Quaternion.LookRotation(m_vVel);
			Quaternion to3 = Quaternion.LookRotation(vToTarget);
			if (vToTarget.sqrMagnitude > 0f && m_vVel.magnitude > 0f)
			{
				Vector3 normalized = m_vVel.normalized;
				float fCosAngle = Vector3.Dot(normalized, vToTarget);
				// When the vectors are already aligned the cosine is at least 1, and Acos would
				// give zero or NaN, so the turn is skipped.
				if (fCosAngle < 1f)
				{
					float fAngle = Mathf.Acos(fCosAngle);
					if (fAngle != 0f)
					{
						// The Slerp fraction is turn rate × dt ÷ angle, so the heading turns about
						// fTurnRate·dt radians. For example, 1.25·0.02 ÷ 0.5 gives 0.05. Unity
						// clamps fractions above 1 to the full target heading.
						Quaternion quaternion = Quaternion.Slerp(to2, to3, fTurnRate * deltaTime / fAngle);
						float magnitude2 = m_vVel.magnitude;
						m_vVel = quaternion * Vector3.forward * magnitude2;
						if (!float.IsNaN(base.transform.rotation.x))
						{
							base.transform.rotation = quaternion;
						}
						// The roll is applied after the new heading is set and grows by 500° a
						// second, but only on frames where a turn happened.
						base.transform.Rotate(0f, 0f, m_fSpin, Space.Self);
					}
				}
			}
			position += m_vVel * deltaTime;
			if (!float.IsNaN(base.transform.position.x))
			{
				base.transform.position = position;
			}
			// Player hits are checked only in camera mode, and the Shield perk doubles the reach.
			// Here m_fTimeToDestroy is not set, so the Dead branch destroys the rocket on a
			// following update.
			if ((Object)m_TargetObj == (Object)null)
			{
				Camera camera = Gameplay.GetInstance().GetPlayer().GetCamera();
				Vector3 vToCamera = camera.transform.position - base.transform.position;
				float fHitDistance = m_HitDistance;
				if (Gameplay.GetInstance().GetPlayer().IsPerkActive(EPerk.Shield))
				{
					fHitDistance = m_HitDistance * 2f;
				}
				if (vToCamera.magnitude < fHitDistance)
				{
					m_EntityMgr.DecActiveProjectiles();
					m_eState = EState.Dead;
					Gameplay.GetInstance().GetPlayer().PlayerAttacked(this, m_eDamageType);
					FreeHealthBar();
				}
			}
			// After 15 s of flight the rocket drains its hit points and explodes on its own.
			if (m_fFlightTime > 15f)
			{
				UpdateHitpointsCollision(m_fCurrentHitPoints);
				HandleDamageTaken();
			}
			break;
		}
		case EState.Dead:
			if (Time.timeSinceLevelLoad >= m_fTimeToDestroy)
			{
				if (m_DestroyFromParent && (bool)(Object)base.gameObject.transform.parent)
				{
					Object.Destroy(base.gameObject.transform.parent.gameObject);
				}
				else
				{
					Object.Destroy(base.gameObject);
				}
			}
			break;
		}
	}

	public override bool OnHit(PTShotInfo shot)
	{
		PTRaycastHit rh = shot.rh;
		GameObject gameObject = ((rh == null) ? null : rh.rigidbody.gameObject);
		float fDamageTaken = UpdateHitpointsOnHit(shot);
		if (fDamageTaken > 0f)
		{
			HandleDamageTaken();
			// If the rocket survives the shot, it deflects along the hit normal.
			if (m_eState != EState.Dead)
			{
				Quaternion quaternion = Quaternion.LookRotation(rh.normal);
				GlobalWeaponEffects.SpawnMetalImpactEffect(rh.point, quaternion, rh.collider.material, gameObject);
				base.transform.rotation = quaternion;
				float magnitude = m_vVel.magnitude;
				m_vVel = rh.normal * magnitude;
				return true;
			}
		}
		return true;
	}

	public void HandleDamageTaken()
	{
		if (m_eState != EState.Dead && m_fCurrentHitPoints <= 0f)
		{
			PTExplosionInfo pTExplosionInfo = default(PTExplosionInfo);
			pTExplosionInfo.vPos = base.transform.position;
			pTExplosionInfo.fKillRadius = 5f;
			pTExplosionInfo.fOuterRadius = 7.5f;
			// The blast damage is five times the rocket's starting hit points, scaled for its
			// level.
			pTExplosionInfo.fDamage = GameData.GetInstance().GetEnemyData().ScaleHPForLevel(5f * m_InitialHitPoints, m_Level);
			Gameplay.GetInstance().GetEntityManager().DoExplosion(pTExplosionInfo);
			DebugUtil.Assert(m_EntityManager != null, "EntityManager == null!");
			ActivateDeathBehaviour();
			int iShotDownCount = 0;
			if (m_Launcher && m_Launcher.m_Character)
			{
				m_Launcher.m_Character.ProjectileShotDown();
				// Here the count is read after this shot-down is added. The countdown becomes 0
				// once the count reaches s_MaxShotCount, and stays -1 otherwise.
				iShotDownCount = m_Launcher.m_Character.GetProjectilesShotDown();
			}
			int iCountdownValue = -1;
			if (iShotDownCount >= PTProjectileLauncher.s_MaxShotCount)
			{
				iCountdownValue = 0;
			}
			Gameplay.GetInstance().GetComboSystem().AddComboAction(EComboAction.Rocket, iCountdownValue);
		}
	}

	public override bool AffectsCameraLook()
	{
		return m_bAffectsCamLook && m_eState != EState.Dead;
	}

	public override void ActivateDeathBehaviour()
	{
		m_EntityMgr.DecActiveProjectiles();
		m_eState = EState.Dead;
		if (ProjectileSound.isPlaying)
		{
			ProjectileSound.Stop();
		}
		if ((bool)(Object)base.collider)
		{
			base.collider.enabled = false;
		}
		for (int i = 0; i < base.transform.childCount; i++)
		{
			Transform child = base.transform.GetChild(i);
			GameObject gameObject = child.gameObject;
			// The child named SmokeTrail is left as it is while all other children flip their
			// active state.
			if (gameObject.name != "SmokeTrail")
			{
				gameObject.SetActive(!gameObject.activeInHierarchy);
			}
		}
		m_fTimeToDestroy = Time.timeSinceLevelLoad + m_TimeDeadBeforeDestroy;
		FreeHealthBar();
	}
}
