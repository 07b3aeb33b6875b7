/*
 * Makes a physics object react to gunfire and explosions by pushing its Rigidbody. A shot also
 * runs HandleDamageTaken, which plays child sounds, raises achievement counters by challenge tag
 * and, on the first hit only, turns on the object's shot-down visuals and notifies the game mode.
 * m_bFirstShot records that first hit and also serves as the IsAlive result.
 */
using UnityEngine;

public class PTShootableRigidBody : PTShootableGameObject
{
	public GameObject m_MeshSwapObj;

	public PTObjectDissolver m_Dissolver;

	public float m_UpwardForceMultiplier = 1f;

	/// <summary>
	/// This stays true until the first call to HandleDamageTaken, and IsAlive reports it.
	/// </summary>
	protected bool m_bFirstShot = true;

	public float m_RandomPitch = 0.1f;

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		base.Update();
	}

	public override bool OnHit(PTShotInfo shot)
	{
		PTRaycastHit rh = shot.rh;
		Rigidbody component = GetComponent<Rigidbody>();
		if (component)
		{
			float fNormalForce = 500f;
			float fDirectionForce = 250f;
			float fUpwardForce = 75f * m_UpwardForceMultiplier;
			// The push has three parts: the share of the ray into the surface times 500, 75 upward
			// times the multiplier, and 250 along the ray. For a head-on shot the dot is 1, which
			// gives 750 into the surface plus 75 up, before the weapon's multiplier.
			float value = Vector3.Dot(shot.ray.direction, -rh.normal);
			Vector3 vForce = -rh.normal * value * fNormalForce;
			vForce.y += fUpwardForce;
			vForce += fDirectionForce * shot.ray.direction;
			vForce *= shot.weapon.GetPhysicsForceMultiplier();
			component.WakeUp();
			component.AddForceAtPosition(vForce, rh.point);
		}
		else
		{
			Debug.Log("PTShootableRigidBody - no rigidbody component!");
		}
		// The generic impact effect spawns only when no child sound was played.
		bool result = HandleDamageTaken();
		if (!result)
		{
			DebugUtil.Assert(m_EntityManager != null, "EntityManager == null!");
			Quaternion rotation = Quaternion.LookRotation(rh.normal);
			GlobalWeaponEffects.SpawnImpactEffect(rh.point, rotation, rh.collider.material);
		}
		return true;
	}

	public override bool IsAlive()
	{
		return m_bFirstShot;
	}

	public override void OnExplosion(PTExplosionInfo exi)
	{
		// Hit points are set to 1 before every explosion, and force is applied only when
		// UpdateHitpointsOnExplosion returns a positive value.
		m_fCurrentHitPoints = 1f;
		if (UpdateHitpointsOnExplosion(exi) > 0f)
		{
			Rigidbody component = GetComponent<Rigidbody>();
			if (component)
			{
				Vector3 vDirection = (base.transform.position - exi.vPos).normalized;
				float fDamageScale = CalcExplosionDamageScale(exi, base.transform.position);
				// At a damage scale of 1 the push is 500 away from the blast, plus 150 upward
				// times m_UpwardForceMultiplier.
				float fForce = 500f * fDamageScale;
				float fUpwardForce = 150f * m_UpwardForceMultiplier;
				Vector3 vForce = fForce * vDirection;
				vForce.y += fUpwardForce;
				component.WakeUp();
				Vector3 position = base.renderer.bounds.center;
				// The force acts 0.1 below the renderer's bounds centre rather than at the
				// Rigidbody's centre of mass, which can add spin.
				position.y -= 0.1f;
				component.AddForceAtPosition(vForce, position);
			}
		}
	}

	public bool HandleDamageTaken()
	{
		if (m_ChallengeTag == "Duckling")
		{
			((Achievement_Counter)PTAchievements.GetInstance().GetAchievement("Achievement_DucksDemise")).Increment(1);
		}
		if (m_ChallengeTag == "Bucket" || m_ChallengeTag == "TinCan" || m_ChallengeTag == "Duckling")
		{
			((Achievement_Counter)PTAchievements.GetInstance().GetAchievement("Achievement_Duster")).Increment(1);
			((Achievement_Counter)PTAchievements.GetInstance().GetAchievement("Achievement_Sweeper")).Increment(1);
			((Achievement_Counter)PTAchievements.GetInstance().GetAchievement("Achievement_Cleaner")).Increment(1);
		}
		bool result = false;
		for (int i = 0; i < base.transform.childCount; i++)
		{
			Transform child = base.transform.GetChild(i);
			GameObject gameObject = child.gameObject;
			if (!(gameObject != null))
			{
				continue;
			}
			AudioSource component = gameObject.GetComponent<AudioSource>();
			// Children without an AudioSource are skipped. If m_RandomPitch is 0, no sound plays
			// at all and the result stays false. A value of 0.1 gives a pitch between 0.9 and 1.1.
			if (!(component != null) || !(m_RandomPitch != 0f))
			{
				continue;
			}
			component.pitch = Random.Range(1f - m_RandomPitch, 1f + m_RandomPitch);
			gameObject.SetActive(true);
			component.Play();
			result = true;
		}
		if (m_bFirstShot)
		{
			if ((Object)m_MeshSwapObj != (Object)null)
			{
				// The renderer is hidden only when a mesh swap object is assigned.
				base.renderer.enabled = false;
			}
			if ((Object)m_Dissolver != (Object)null)
			{
				m_Dissolver.enabled = true;
				m_Dissolver.Begin();
			}
			// Clearing the flag here keeps the game mode notification and the child activation to
			// one run per object.
			m_bFirstShot = false;
			Gameplay.GetInstance().GetGameMode().OnBonusObjectShot(this);
			int childCount = base.transform.childCount;
			for (int j = 0; j < childCount; j++)
			{
				GameObject gameObject = base.transform.GetChild(j).gameObject;
				if (!gameObject.activeInHierarchy)
				{
					gameObject.SetActive(true);
				}
			}
		}
		return result;
	}
}
