/*
 * Flies a shootable object along a chain of waypoints and handles its death. SetSpawnedBy takes
 * the first waypoint from the spawner, and Update then moves from Idle to WaypointFollowing. While
 * following, it steers velocity toward each waypoint with limited acceleration and fires the
 * projectile at Attack waypoints in Waypoints mode. It switches to Dead when the chain ends or
 * when OnHit drains the hit points, and the Dead state destroys the object, or its parent, at
 * m_fTimeToDestroy. OnSpawn resets to Idle and scales speed and acceleration.
 */
using UnityEngine;

public class PTShootableWaypointedUFO : PTShootableGameObject {
	
	public PTWaypoint InitialWaypoint;
	public bool m_DestroyFromParent = false;
	public GameObject m_Projectile;
	public EFiringMode m_FiringMode;
	public float m_TimeDeadBeforeDestroy = 3.0f;
	public float m_Speed = 10.0f;
	public float m_AccScale = 1.0f;
	public float m_FiringTime;
	
	protected bool			m_bIsShootable       = true;
	protected EState		m_eState;
	protected float			m_fTimeToDestroy;
	protected PTWaypoint	m_CurrentWaypoint;
	
	protected Vector3		m_vTargetPos		= Vector3.zero;
	protected float			m_fSpeed			= 10.0f;
	protected float			m_fSpeedScale		= 1.0f;
	protected Vector3		m_vVel				= Vector3.zero;
	protected bool			m_bFirstUpdate      = true;
		
	public enum EFiringMode
	{
		None,
		Waypoints,
		Timed
	}
		
	protected enum EState
	{
		Idle,
		WaypointFollowing,
		Dead
	}
	
	public override void Start()
	{
		base.Start();
		m_bFirstUpdate = true;
		m_fSpeed       = m_Speed;
	}
	

	public override void SetSpawnedBy(RalviTorObject obj)
	{
		m_SpawnedBy = obj;
		PTWaypoint wp = obj.GetComponent <PTWaypoint>();
		if (wp != null)
		{
			// The spawner's waypoint becomes the first target; without one, m_CurrentWaypoint
			// stays null and Update keeps the object Idle.
			InitialWaypoint   = m_CurrentWaypoint = wp;
			m_vTargetPos	  = m_CurrentWaypoint.GetRandomPointInWaypoint();	
		}
	}
	
	public override void Update()
	{
		base.Update();
	
		switch (m_eState)
		{
		case EState.Idle:
			
			if (m_CurrentWaypoint != null)
			{
				m_eState = EState.WaypointFollowing;
			}
		
			break;
			
		case EState.WaypointFollowing:
			
			float dt = Time.deltaTime;
			Vector3 pos = transform.position;
		
			// Did we arrive at the waypoint?
			
			if (m_CurrentWaypoint.IsPointInside(pos))
			{
				if (m_FiringMode == EFiringMode.Waypoints && 
					m_CurrentWaypoint.GetEnterAction() == PTWaypoint.Action.Attack)
				{
					Fire();
				}
				
				m_CurrentWaypoint = m_CurrentWaypoint.GetNextWaypoint();
				if (m_CurrentWaypoint == null)
				{
					// At the end of the chain the spawner is told Finished and the destroy time is
					// set to now, so the Dead state removes the object on the next update.
					if (m_SpawnedBy != null)
					{
						m_SpawnedBy.Notify(this, EGameObjectEvent.Finished);
					}
					
					m_eState            = EState.Dead;
					m_fTimeToDestroy    = Time.timeSinceLevelLoad;
				}
				else
				{					
					m_vTargetPos = m_CurrentWaypoint.GetRandomPointInWaypoint();	
				}
			}
			
			if (m_CurrentWaypoint)
			{
				// Desired velocity points at the waypoint centre with length m_fSpeed; a delta of
				// (3,0,4) at speed 10 gives (6,0,8).
				Vector3 vNewPositionDelta   = m_CurrentWaypoint.transform.position - pos;
				Vector3 vTargetVector       = vNewPositionDelta;
			
				vTargetVector.Normalize();
				vTargetVector *= m_fSpeed;		
			
				// The first frame snaps to the desired velocity; later frames move toward it by
				// m_fSpeed*m_AccScale per second along the difference, so speed 10, scale 1 and dt
				// 0.02 change it by 0.2.
				if (m_bFirstUpdate)
				{
					m_vVel = vTargetVector;
					m_bFirstUpdate = false;
				}
				else
				{									
					Vector3 accelVec = vTargetVector - m_vVel;
					if (accelVec.sqrMagnitude > 0.0f)
					{
						Vector3 accelVec_n = accelVec;
						accelVec_n.Normalize();
												
						float accelMag = m_fSpeed * m_AccScale;
						m_vVel = m_vVel + accelVec_n * accelMag * dt;
					}
				}
			
				pos += m_vVel * dt;
				transform.position = pos;
			}

			break;

		case EState.Dead:
			{
				
				// Dead. Wait until the destroy time and then get rid of ourself...
				
				if (Time.timeSinceLevelLoad >= m_fTimeToDestroy)
				{
					// With m_DestroyFromParent set and a parent present, the parent and its whole
					// hierarchy are destroyed.
					if (m_DestroyFromParent && gameObject.transform.parent)
					{
						Destroy(gameObject.transform.parent.gameObject);
					}
					else
					{
						Destroy(gameObject);
					}
				}
			}
			break;
		}
	}
	
	protected void Fire()
	{
		if (m_Projectile != null)
		{
			Object.Instantiate(m_Projectile, transform.position, transform.rotation);
		}
	}
	
	public override bool OnHit(PTShotInfo shot)
	{
		PTRaycastHit rh = shot.rh;
		
		// Hits on a dead object are ignored and return false; hits on a live one return true.
		if (m_eState != EState.Dead)
		{
			UpdateHitpointsOnHit(shot);
			if (m_fCurrentHitPoints <= 0)
			{
				m_eState = EState.Dead;
			}
			
			if (m_eState != EState.Dead)
			{
				DebugUtil.Assert(m_EntityManager != null, "EntityManager == null!");
				Quaternion dir = Quaternion.LookRotation(rh.normal);
				GlobalWeaponEffects.SpawnImpactEffect(rh.point, dir, rh.collider.material);
			}
			else
			{
				if (collider)
				{
					collider.enabled = false;
				}
				
				// On death each child's active state is flipped, and children that become active
				// have their triggerable animations started.
				for (int i = 0; i < transform.childCount; ++i)
				{
					Transform child      = transform.GetChild(i);
					GameObject childObj = child.gameObject;
					bool bVisibilityState = !childObj.activeInHierarchy;
					childObj.SetActive(bVisibilityState);				
					if (bVisibilityState)
					{
						PTTriggerableAnim triggerableAnim = childObj.GetComponent <PTTriggerableAnim>();
						if (triggerableAnim != null)
						{
							triggerableAnim.Trigger();
						}
					}
				}
								
				// Killed objects stay for m_TimeDeadBeforeDestroy seconds before the Dead state
				// destroys them.
				m_fTimeToDestroy = Time.timeSinceLevelLoad + m_TimeDeadBeforeDestroy;
				
				if (m_SpawnedBy != null)
				{
					m_SpawnedBy.Notify(this, EGameObjectEvent.Killed);
				}
			}

			return true;
		}
		
		return false;
	}
	
	public override bool AffectsCameraLook()
	{
		return m_bAffectsCamLook == true && m_eState != EState.Dead;
	}
	
	public override void OnSpawn(PTShootableSpawner spawner, PTShootableSpawner.ESpawnType eSpawnType, float fSpeed, float fKnockBack, float fFireDelay, string strAnimation, int iLevel, int iScore, int iRocketBurst, bool bRequired, bool bAffectsCamLook, int iFriendly)
	{
		base.OnSpawn(spawner, eSpawnType, fSpeed, fKnockBack, fFireDelay, strAnimation, iLevel, iScore, iRocketBurst, bRequired, bAffectsCamLook, iFriendly);
		
		m_eState			= EState.Idle;
		m_fSpeedScale		= fSpeed;
		// m_Speed and m_AccScale are scaled in place, so another OnSpawn on the same instance
		// multiplies again: base 10 at 1.5 gives 15, then 22.5.
		m_Speed				*= m_fSpeedScale;
		m_AccScale			*= fSpeed;
		m_fSpeed			= m_Speed;
	}
}
