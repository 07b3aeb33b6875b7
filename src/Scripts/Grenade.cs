using UnityEngine;

public class Grenade : PTPoolable
{
	public AudioSource	m_BounceAudioSource;
	public AudioSource	m_BoomAudioSource;
	public float		m_DetonationTimeAfterImpact		= 0.8f;	//time before grenade is detonated after it has hit anything
	public float		m_DetonationTime				= 4.0f;	//time before grenade is detonated automatically

	bool	m_bFirstCollision;
	float	m_fCleanupTimer;
	float	m_fDetonationTimer;

	public override void OnAllocFromPool()
	{
		m_fDetonationTimer	= m_DetonationTime;
		m_fCleanupTimer		= 0.0f;
		m_bFirstCollision	= true;
	}
	
	/// <summary>
	/// Undoes detonation and impact changes so a reused grenade starts visible, collidable,
	/// dynamic, drag-free and at rest.
	/// </summary>
	public override void OnReturnToPool()
	{
		for ( int iChildIndex = 0; iChildIndex < transform.childCount; ++iChildIndex )
		{
			GameObject obj = transform.GetChild( iChildIndex ).gameObject;
			obj.SetActive( false );
		}
		
		rigidbody.drag			= 0.0f;
		rigidbody.angularDrag	= 0.0f;
		rigidbody.isKinematic	= false;
		rigidbody.velocity		= Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		
		renderer.enabled = true;
		collider.enabled = true;
	}

	void Update()
	{
		if ( m_fDetonationTimer > 0.0f )
		{
			m_fDetonationTimer = Mathf.Max( 0.0f, m_fDetonationTimer - Time.deltaTime );
			// The timer clamps at zero and is not refilled here, so detonation runs once per
			// allocation.
			if ( m_fDetonationTimer <= 0.0f )
			{
				collider.enabled	= false;
				rigidbody.isKinematic	= true;
				transform.rotation		= Quaternion.identity;
				renderer.enabled		= false;
				
				for ( int iChildIndex = 0; iChildIndex < transform.childCount; ++iChildIndex )
				{
					GameObject obj = transform.GetChild( iChildIndex ).gameObject;
					obj.SetActive( true );
					
					if ( obj.particleSystem != null )
					{
						obj.particleSystem.Play();
					}
				}

				m_BoomAudioSource.Play();
				
				PTExplosionInfo sExplosionInfo;
				sExplosionInfo.vPos			= transform.position;
				sExplosionInfo.fKillRadius	= 5.0f;
				sExplosionInfo.fOuterRadius = 7.5f;
				sExplosionInfo.fDamage		= GameData.GetInstance().GetPerkStatValue( EPerk.Grenades, EPerkStat.Damage );
				Gameplay.GetInstance().GetEntityManager().DoExplosion( sExplosionInfo );
				
				m_fCleanupTimer = 4.0f;
			}
		}
		
		if ( m_fCleanupTimer > 0.0f )
		{
			m_fCleanupTimer = Mathf.Max( 0.0f, m_fCleanupTimer - Time.deltaTime );
			if ( m_fCleanupTimer <= 0.0f )
			{
				PTPoolManager.ReturnToPool( gameObject );
			}
		}
	}
	
	public void Throw( Vector3 vFrom, Vector3 vAt )
	{
		transform.position = vFrom;
		
		// using kinematics to solve
		// c = position difference
		// v = velocity
		// g = gravity
		// GOAL: find min initial velocity magnitude to get to reach a certain height
		// - using x0=0, we have to solve, fixing x to differenceX
		// -> gravity = d^2x / (dt*dt), dx/dt = velocity
		// x = 0.5 * g * t^2 + v_0*t
		// position that has to be zero:
		// x0 = 0.5 * g * t^2 + v_0*t - differenceX[const] = 0
		// -> 0 = g * t * t + 2*v_0*t -2 * differenceX
		// -> t_1/2 = (-2 * vel +- sqrt(4 * vel * vel - 4 * g * -2 * differenceX)) / 2 * g
		// including the 0.5 we now have:
		// -> t = (-vel +- sqrt(vel * vel - 2 * g * differenceX)) / g
		// as we don't want to cross [0~differenceX] two times, 
		// what a quadratic square form really means geometrically, we want to
		// have only one root, so: (vel * vel - 2 * g * differenceX) = 0
		// -> the initial y velocity has to be >= sqrt(2 * g* differenceX)
		// velocity = c / t becomes minimal at max t, 
		// max t is at a maximum height / the highest position
		float differenceY = vAt.y - vFrom.y;
		float g	= Physics.gravity.y;
		Vector3 vDifference = vAt - vFrom;
		float differenceX = vDifference.magnitude;
		// differenceX is the straight-line distance, not the horizontal one; a 20 unit throw arcs
		// at least 2 units high.
		float minHeight = differenceX * 0.1f;
	
		// A target more than half the default arc height above the start gets its apex 0.25 above
		// the target instead, e.g. start y 0, distance 10, target y 2 gives minHeight 2.25.
		if ( vAt.y > vFrom.y + minHeight * 0.5f )
		{
			minHeight = vAt.y - vFrom.y + 0.25f;
		}
		
		// solve for vy
		float vy = Mathf.Sqrt( -2.0f * g * minHeight );
		
		// calculate tt, but don't square root yet
		float tt = -(vy * vy + 2.0f * g * (differenceY - minHeight));
		
		DebugUtil.Assert( tt < 0.0f, "Velocity calc failed, can't hit target, initial y-speed is too low!" );
		
		// this is like sqrt(tt)
		float tt_neg			= -Mathf.Sqrt( -tt );
		
		// -> t in seconds when x is passed
		float timePassedInSec	= ( tt_neg - vy ) / g;
		
		// impulse that is needed:
		Vector3 vNeededImpulse	= vAt - vFrom;
		// Horizontal speed is the flattened offset over the flight time; the vertical part is then
		// replaced by vy.
		vNeededImpulse.y		= 0.0f;//'flatten' point
		vNeededImpulse			/= timePassedInSec;//time
		vNeededImpulse.y		= vy;//add y
	
		// now use it as impulse
		rigidbody.AddForce( vNeededImpulse, ForceMode.Impulse );
		rigidbody.AddTorque( new Vector3(
						Random.Range(-50.0f, 50.0f),
						Random.Range(-50.0f, 50.0f),
						Random.Range(-50.0f, 50.0f) ) );
	}
	
	void OnCollisionEnter( Collision collision )
	{
		if ( m_bFirstCollision )
		{
			m_bFirstCollision = false;
			
			if ( m_BounceAudioSource != null )
			{
				m_BounceAudioSource.gameObject.SetActive( true );
				m_BounceAudioSource.Play();
			}
			
			rigidbody.drag			= 0.75f;
			rigidbody.angularDrag	= 4.0f;
			
			// Impact only shortens the fuse, e.g. 0.5 s left stays 0.5 s.
			if ( m_fDetonationTimer > m_DetonationTimeAfterImpact )
			{
				m_fDetonationTimer = m_DetonationTimeAfterImpact;
			}
		}
	}
}
