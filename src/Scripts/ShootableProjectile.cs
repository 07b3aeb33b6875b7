/*
 * Flies a projectile from where it spawns to a random point just in front of the player's camera,
 * along a sine-shaped arc, and damages the player if it comes within hit distance. Start fixes the
 * start and end points, the flight time and the arc height, and adds one to the entity manager's
 * active projectile count. Each Active Update moves the projectile along the arc and then checks
 * for a player hit. On a player hit or an overshoot, Update removes the projectile from the count
 * and destroys it at once. When the projectile is shot, it goes through ActivateDeathBehaviour
 * instead, and Update destroys it after m_TimeDeadBeforeDestroy seconds.
 */
using UnityEngine;

public class PTShootableProjectile : PTShootableGameObject
{
	protected enum EState
	{
		Active,
		Dead
	}

	public PTWaypoint InitialWaypoint;

	public bool m_DestroyFromParent;

	public bool m_AwardComboAction;

	public float m_TimeDeadBeforeDestroy = 3f;

	public EComboAction m_ShotDownComboAction = EComboAction.Count;

	public float m_Speed = 10f;

	public float m_HitDistance = 1.5f;

	/// <summary>
	/// The arc peak is half the straight flight distance times this value, so 8 units at 0.5 gives
	/// a 2-unit peak.
	/// </summary>
	public float m_ArcHeightScale = 0.5f;

	public PTProjectileLauncher m_Launcher;

	public EPlayerDamageType m_eDamageType = EPlayerDamageType.Spit;

	protected EState m_eState;

	protected Vector3 m_vSpawnPos = Vector3.zero;

	protected Vector3 m_vTargetPos = Vector3.zero;

	protected Vector3 m_vVel = Vector3.zero;

	protected float m_fLifeTime;

	/// <summary>
	/// This is 0 at the spawn point and 1 at the target, and it keeps growing past 1 until the
	/// projectile is removed at 1.2.
	/// </summary>
	protected float m_fLerp;

	protected float m_fTimeToDestroy;

	protected float m_fArcHeight;

	private AudioSource ProjectileSound;

	protected EntityManager m_EntityMgr;

	public override void Start()
	{
		base.Start();
		ProjectileSound = base.gameObject.GetComponent<AudioSource>();
		if ((Object)ProjectileSound == (Object)null)
		{
			ProjectileSound = base.gameObject.AddComponent<AudioSource>();
		}
		Camera camera = Gameplay.GetInstance().GetPlayer().GetCamera();
		m_vSpawnPos = base.transform.position;
		m_vTargetPos = camera.transform.position;
		Vector3 forward = camera.transform.forward;
		m_vTargetPos += m_HitDistance * forward;
		float fieldOfView = m_Gameplay.GetCamera().fieldOfView;
		// This is half the view width at the hit distance. For example, a 60° FOV and 1.5 give
		// tan(30°)·1.5 ≈ 0.87, so x lands in ±0.87 and y in about ±0.56.
		float fHalfWidth = Mathf.Tan(Mathf.Deg2Rad * fieldOfView * 0.5f) * m_HitDistance;
		float fXOfs = Random.Range(-fHalfWidth, fHalfWidth);
		m_vTargetPos += camera.transform.right * fXOfs;
		float fYOfs = Random.Range(-fHalfWidth * 0.65f, fHalfWidth * 0.65f);
		m_vTargetPos += camera.transform.up * fYOfs;
		m_vVel = m_vTargetPos - base.transform.position;
		float magnitude = m_vVel.magnitude;
		// Flight time is distance divided by speed, so 20 units at 10 takes 2 seconds; m_fLerp
		// reaches 1 after this long.
		m_fLifeTime = magnitude / m_Speed;
		m_vVel.Normalize();
		m_vVel *= m_Speed;
		m_fArcHeight = 0.5f * magnitude * m_ArcHeightScale;
		m_EntityMgr = Gameplay.GetInstance().GetEntityManager();
		m_EntityMgr.IncActiveProjectiles();
	}

	public override void Update()
	{
		base.Update();
		switch (m_eState)
		{
		case EState.Active:
		{
			float deltaTime = Time.deltaTime;
			Vector3 position = base.transform.position;
			if ((Object)ProjectileSound.clip != (Object)null && !ProjectileSound.isPlaying)
			{
				ProjectileSound.Play();
			}
			m_fLerp += deltaTime / m_fLifeTime;
			position = m_vSpawnPos + (m_vTargetPos - m_vSpawnPos) * m_fLerp;
			// The arc uses sine over [0.5, π−0.5]. After subtracting sin(0.5) ≈ 0.479 and
			// rescaling, it is 0 at both ends and 1 at m_fLerp 0.5. Past 1 it turns negative, so
			// the projectile dips below the straight line while it overshoots.
			float fArcStartAngle = 0.5f;
			float fSinArcStart = Mathf.Sin(fArcStartAngle);
			float fArcFraction = Mathf.Sin(MathUtil.Lerp(fArcStartAngle, Mathf.PI - fArcStartAngle, m_fLerp)) - fSinArcStart;
			fArcFraction *= 1f / (1f - fSinArcStart);
			position.y += fArcFraction * m_fArcHeight;
			base.transform.position = position;
			bool bHitPlayer = false;
			Camera camera = Gameplay.GetInstance().GetPlayer().GetCamera();
			Vector3 vToCamera = camera.transform.position - base.transform.position;
			float fHitDistance = m_HitDistance;
			// The Shield perk doubles the distance at which the projectile counts as hitting the
			// player.
			if (Gameplay.GetInstance().GetPlayer().IsPerkActive(EPerk.Shield))
			{
				fHitDistance = m_HitDistance * 2f;
			}
			if (vToCamera.magnitude < fHitDistance)
			{
				bHitPlayer = true;
				Gameplay.GetInstance().GetPlayer().PlayerAttacked(this, m_eDamageType);
			}
			// The 1.2 limit lets a miss fly 20% past the target before it is removed. This path
			// removes the projectile from the count itself because ActivateDeathBehaviour is not
			// run here.
			if (m_fLerp > 1.2f || bHitPlayer)
			{
				m_EntityMgr.DecActiveProjectiles();
				Object.Destroy(base.gameObject);
			}
			break;
		}
		case EState.Dead:
			if (Time.timeSinceLevelLoad >= m_fTimeToDestroy)
			{
				// With m_DestroyFromParent set and a parent present, the whole parent object is
				// destroyed instead of this one.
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
		// The Dead check stops a second shot from running the death path again, which would remove
		// the projectile from the active count twice.
		if (m_eState != EState.Dead)
		{
			UpdateHitpointsOnHit(shot);
			ActivateDeathBehaviour();
			int iShotDownCount = 0;
			if (m_Launcher)
			{
				if (m_Launcher.m_Character)
				{
					// The character's count is read before ProjectileShotDown adds this one. The
					// combo countdown becomes 0 once that earlier count has reached
					// s_MaxShotCount, and stays -1 otherwise.
					iShotDownCount = m_Launcher.m_Character.GetProjectilesShotDown();
					m_Launcher.m_Character.ProjectileShotDown();
				}
			}
			int iCountdownValue = -1;
			if (iShotDownCount >= PTProjectileLauncher.s_MaxShotCount)
			{
				iCountdownValue = 0;
			}
			if (m_AwardComboAction)
			{
				Gameplay.GetInstance().GetComboSystem().AddComboAction(m_ShotDownComboAction, iCountdownValue);
			}
			return true;
		}
		return false;
	}

	public override bool AffectsCameraLook()
	{
		return m_bAffectsCamLook && m_eState != EState.Dead;
	}

	public override void ActivateDeathBehaviour()
	{
		m_EntityMgr.DecActiveProjectiles();
		m_eState = EState.Dead;
		if ((bool)(Object)base.collider)
		{
			base.collider.enabled = false;
		}
		if (ProjectileSound.isPlaying)
		{
			ProjectileSound.Stop();
		}
		for (int i = 0; i < base.transform.childCount; i++)
		{
			Transform child = base.transform.GetChild(i);
			GameObject gameObject = child.gameObject;
			// This flips each child's active state, hiding the children that were shown and
			// showing the ones that were hidden.
			gameObject.SetActive(!gameObject.activeInHierarchy);
		}
		m_fTimeToDestroy = Time.timeSinceLevelLoad + m_TimeDeadBeforeDestroy;
	}
}
