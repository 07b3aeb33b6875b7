using System;
using UnityEngine;
using System.Collections.Generic;

// This class handles a shootable activater, which is able to activate a 
// shootable game object on demand. 
public class PTShootableActivater : RalviTorObject
{
	public GameObject m_ObjectToActivate;
	public GameObject m_EffectToSpawn;
	public GameObject m_TriggerOnSpawn;
	public bool m_SnapToGround;
	public bool m_AssignTargetIndicator;
	public float m_TargetIndicatorHeight;

	Quaternion m_qOriginalRotation;

	List<PTShootableGameObject> m_ActivatedObjects = new List<PTShootableGameObject> ();

    #region MonoBehaviour Related

    public override void Awake()
	{
        if (Gameplay.GetInstance() == null)
        {
            // Without a Gameplay instance this component removes itself at once, and base.Awake is
            // never run.
            DestroyImmediate(this);
            return;
        }

		Vector3 dir = this.transform.forward;
		// Only the horizontal heading is kept, so any pitch of the placed marker is dropped from
		// the stored rotation.
		dir.y = 0;
		dir.Normalize();

		m_qOriginalRotation.SetLookRotation(dir, new Vector3(0.0f, 1.0f, 0.0f));

		if (this.renderer != null)
		{
			// The activator is only a placement marker, so it is neither rendered nor hit in play.
			this.renderer.enabled = false;
		}

		if (this.collider != null)
		{
			this.collider.enabled = false;
		}

		if (m_SnapToGround == true)
		{
			// Snapping happens before base.Awake, so the base class already sees the final
			// position.
			AlignWithGround();
		}

		base.Awake();
	}

	// Aligns the current game object with any ground it is suspended
	// above. 
	protected void AlignWithGround()
	{
		RaycastHit _outHit = new RaycastHit();
		
		// Set up our mask to cast against: Environment (T4mObj) and say DO cast against triggers
		int iTerrainMask = LayerMask.NameToLayer("T4MObj");
		int iCastMask = (1 + (1<<iTerrainMask) );
		
		// The ray starts 1 unit above the pivot and runs 5 units, so it finds ground up to 4 units
		// below the pivot.
		bool hitGround = Physics.Raycast ( transform.position + Vector3.up * 1, -Vector3.up, 
				                           out _outHit, 5.0f, iCastMask );

		if ( hitGround == true )
		{
			// Example: a hit distance of 3 gives a shift of 2, which leaves the pivot 1 unit above
			// the hit point. A hit closer than 1 unit gives a negative value and moves it up.
			// Translate defaults to local space, so the shift is along the object's own y axis.
			float fDistance = _outHit.distance - 1.0f;
			
			// Translate us down to ground, but one world unit up so we can trigger any baddies with a drop check
			transform.Translate( new Vector3 (0, -fDistance, 0) ); 
			
			// Orient ourselves to the terrain normal
			Vector3 dirAlong = Vector3.Cross( _outHit.normal, -transform.right );
			// The forward vector lies in the ground plane and is built from the current right
			// vector, so the heading is kept while the object tilts to the slope.
			transform.LookAt( transform.position+dirAlong, _outHit.normal );
		}
	}

	public override void Update ()
	{
		base.Update();
	}
	#endregion
	
	#region Activation/Deactivation methods
	// Activate the target indicated by this particular activator. 
	public GameObject Activate ( float fDurationScale, string strActivateObject, int iSpawnLevel, 
	                             int iScore, bool bDeactivate,
	                             float fDeactivateDamagePercentage, float fReload, float fHealthPercentage )
	{
		DebugUtil.Assert ( m_ObjectToActivate != null || strActivateObject != string.Empty, 
				           "Spawn: the object to spawn is not specified!" );

		GameObject _targetObject = null;

		if ( m_ObjectToActivate ) 
		{
			_targetObject = m_ObjectToActivate;
		}

		// A named object takes priority over m_ObjectToActivate when both are set.
		if ( strActivateObject != string.Empty )
		{
			_targetObject = SceneUtil.FindGameObject( strActivateObject, false ); 

			DebugUtil.Assert ( _targetObject != null, 
				               "Can't find activatable object '" + strActivateObject + "'" );
		}

		if ( _targetObject )
		{
			Vector3 dest = this.transform.position;
			PTWaypoint waypoint = this.gameObject.GetComponent<PTWaypoint> ();

			if ( waypoint != null )
			{
				// The random waypoint point is used only for the spawned effect; the target object
				// is not moved here.
				dest = waypoint.GetRandomPointInWaypoint ();
			}

			PTShootableGameObject shootable = PTShootableGameObject.FindShootableChild( _targetObject );

			if (shootable != null)
			{
				shootable.OnActivate(this, fDurationScale, iSpawnLevel, iScore, bDeactivate, fDeactivateDamagePercentage, fReload, fHealthPercentage);

				// Only shootables are tracked; a target without one never blocks
				// CanActivateTarget.
				m_ActivatedObjects.Add ( shootable );

				if ( m_AssignTargetIndicator == true )
				{
					PTTargetIndicator component = shootable.gameObject.AddComponent<PTTargetIndicator>();
					component.m_Height = this.m_TargetIndicatorHeight;
				}
			}
			
			if ( m_EffectToSpawn )
			{
				PTPoolManager.AllocFromPool( m_EffectToSpawn, dest, this.transform.rotation );//spawn at requested destination
			}

			if ( m_TriggerOnSpawn )
			{
				m_TriggerOnSpawn.SendMessage( "Activate" );
			}

			if ( shootable != null )
			{
				return shootable.gameObject;
			}

			// With no shootable child the raw target is returned; null is returned only when no
			// target was found.
			return _targetObject;
		}

		return null;
	}

	// Returns true if a target is currently activated by this activater. 
	public bool IsTargetUp ( bool bIncludeFriendlies = true )
	{
		if ( bIncludeFriendlies == true )
		{
			return m_ActivatedObjects.Count > 0;
		}
		else
		{
			for ( int i = 0; i < m_ActivatedObjects.Count; i++ )
			{
				PTShootableGameObject activated_object = m_ActivatedObjects[i];

				if ( activated_object.IsFriendly () == false )
				{
					return true;
				}
			}

			return false;
		}
	}

	public bool CanActivateTarget ()
	{
		return m_ActivatedObjects.Count == 0;
	}

	// Listen to any changes on the objects that this 
	// activates. 
	public override void Notify ( RalviTorObject sender, EGameObjectEvent eEvent )
	{
		if (eEvent == EGameObjectEvent.Finished || eEvent == EGameObjectEvent.Killed || 
			eEvent == EGameObjectEvent.Despawned || eEvent == EGameObjectEvent.Deactivated )
		{
			PTShootableGameObject sgo = sender as PTShootableGameObject;

			// Removal happens before the null check; removing a sender that isn't in the list does
			// nothing.
			m_ActivatedObjects.Remove ( sgo );

			if ( sgo != null )
			{
				GameMode gm = Gameplay.GetInstance().GetGameMode();
				
				if ( gm != null )
				{
					// Killed and Deactivated count as hits, while Finished and Despawned count as
					// misses, and only Despawned is flagged as a perfect despawn.
					if (eEvent == EGameObjectEvent.Killed || eEvent == EGameObjectEvent.Deactivated )
					{
						gm.OnTargetHit( sgo );
					}
					else
					{
						bool isPerfectDespawn = ( eEvent == EGameObjectEvent.Despawned );
						gm.OnTargetMissed( sgo, isPerfectDespawn );
					}
				}
			}
		}
	}
	#endregion	
}

// Class that represents a shootable rope game object. These are
// objects that cannot support the player's weight, and potentially
// lead to the object they're attached to falling ( as in the case
// of hanging bombs for example. )
public class PTShootableRope : PTShootableGameObject
{	
	public float m_TimeDeadBeforeDestroy = 3.0f;
	public bool m_DestroyFromParent = false;
	public float m_CurrentlyShootable = 1.0f;

	protected GameObject m_RopeA;
	protected GameObject m_RopeB;
	protected GameObject m_Root;
	protected HingeJoint m_JointA;
	protected HingeJoint m_JointB;
	protected bool m_bDead;
	protected float m_fTimeToDestroy;
	protected List <GameObject> m_Children = new List<GameObject> ();
	protected bool m_bHealthBarSpawned = false;
	protected bool m_bIsShootable = true;
	public override void Start ()
	{
		base.Start ();
		
		for( int iChildIndex = 0; iChildIndex < transform.childCount; iChildIndex++ )
		{
			Transform child_transform = transform.GetChild(iChildIndex);
			GameObject child_game_object = child_transform.gameObject;
			
			// Children are found by their exact names. A RopeB child with a collider is required,
			// because the health bar offset reads it right below.
			if( child_game_object.name == "Root" )
			{
				m_Root = child_game_object;
			}
			
			if( child_game_object.name == "RopeA" )
			{
				m_RopeA = child_game_object;
				m_JointA = child_game_object.GetComponent<HingeJoint>();
			}
			
			if( child_game_object.name == "RopeB" )
			{
				m_RopeB = child_game_object;
				m_JointB = child_game_object.GetComponent<HingeJoint>();
			}
			
			//Any child with a rigidbody is a physical child
			if ( child_game_object.rigidbody != null )
			{
				m_Children.Add(child_game_object);
			}
		}
		
		//Offset the health bar by the extent of the lower rope's bounds so it isn't clipped into the object
		float fMin = m_RopeB.collider.bounds.max.y - m_RopeB.transform.position.y;
		fMin += 0.1f;
		AllocHealthBar(gameObject, new Vector3(0,fMin,0));
	}
	
	public override void Update ()
	{
		base.Update ();
		
		//Update the healthbar
		if ( m_HealthBar == null )
		{
			float fMin = m_RopeB.collider.bounds.max.y - m_RopeB.transform.position.y;
			fMin += 0.1f;
			AllocHealthBar(gameObject, new Vector3(0,fMin,0) );
		}
		
		if ( m_bDead == false )
		{
			// Update shootable state
			bool bIsShootable = m_CurrentlyShootable > 0.5f;
			if ( m_bIsShootable != bIsShootable )
			{
				m_bIsShootable = bIsShootable;

				// Turn parent's collider on or off
				collider.enabled = m_bIsShootable;

				// Turn children's colliders and visual on or off. Don't mess w/ perfect hit box state
				for( int iChildIndex = 0; iChildIndex < transform.childCount; iChildIndex++ )
				{
					Transform child_transform = transform.GetChild(iChildIndex);
					GameObject child = child_transform.gameObject;

					if ( child != null && child_transform.tag == "ExtHitBox" )
					{
						child.collider.enabled = m_bIsShootable;

						if ( child.renderer != null )
						{
							// Hit box renderers are shown only while debug rendering is on.
							child.renderer.enabled = m_bIsShootable && Globals.DebugRenderingEnabled();
						}
					}
				}
			}
		}
	}

	public override bool OnHit ( PTShotInfo shot )
	{
        PTRaycastHit rh = shot.rh;

		// If not dead, take damage
		float fDamage = UpdateHitpointsOnHit( shot );

		if ( fDamage > 0 )
		{
			// Fling ropes around if they're hit by bullets
			const float fForceAmount = 7.5f;
			// Example: with a multiplier of 1 the push is 7.5 along the shot plus 3.75 upward,
			// applied to children within 2 units of the hit.
			float fMagForce = fForceAmount * shot.weapon.GetPhysicsForceMultiplier();

			Vector3 force = shot.ray.direction * fMagForce;
			force.y += (fMagForce * 0.5f );

			AddImpulseToAll ( force, shot.rh.point, 2 );
			HandleDamageTaken();
			
			// If did immediate, direct damage, add an impact effect
			if ( m_bDead == false )
			{
				Quaternion q = Quaternion.LookRotation(rh.normal);
				GlobalWeaponEffects.SpawnImpactEffect( rh.point, q, rh.collider.material );
			}
		}

		// Reports the hit as handled even when no damage was taken.
		return true;
	}

	public override void OnExplosion ( PTExplosionInfo exi )
	{
		// Explosions are ignored unless the rope was spawned by something or carries the Rat or
		// Barrel challenge tag.
		if ( m_SpawnedBy == null && GetChallengeTag() != "Rat" && GetChallengeTag() != "Barrel" )
		{
			return;
		}

		// If not dead, take damage
		float fDamage = UpdateHitpointsOnExplosion( exi );

		if ( fDamage > 0 )
		{
			HandleDamageTaken();
		}
	}

	private void TurnAllChildrenOn ( GameObject g )
	{
		g.SetActive( true );

		int cChildren = g.transform.childCount;
		for ( int i = 0; i < cChildren; i++ )
		{
			GameObject childitem = g.transform.GetChild( i ).gameObject;

			TurnAllChildrenOn( childitem );
		}
	}
	
	public void HandleDamageTaken()
	{
		// Have I gone over the limit of my life?
		if ( m_bDead == false && m_fCurrentHitPoints <= 0 )
		{
			DebugUtil.Assert ( !(m_EntityManager == null), "EntityManager == null!" );

			m_bDead = true;

			if ( m_bDead == true )
			{
				SpawnLoot();
				
				// Disable collider and root mesh
				collider.enabled = false;
				
				if ( this.renderer != null )
				{
					this.renderer.enabled = false;
				}
				
				// Turn on any children, turn off our ext and accent hit boxes
				for( int iChildIndex = 0; iChildIndex < transform.childCount; iChildIndex++ )
				{
					Transform child_transform = transform.GetChild(iChildIndex);
					GameObject child = child_transform.gameObject;

					if ( child != null )
					{
						if ( child_transform.tag == "ExtHitBox" || child_transform.tag == "PerfectHitBox" )
						{
							child.SetActive( false );
						}
						else
						{
							TurnAllChildrenOn( child );

							PTTriggerableAnim anim = child.GetComponent<PTTriggerableAnim>();

							if ( anim != null )
							{
								anim.Trigger();
							}
						}
					}
				}
				
				// A near-zero break force makes RopeB's hinge give way almost immediately, so
				// whatever hangs from it falls.
				m_JointB.breakForce = 0.001f;
				
				//Need to stop the hanging bomb animation or will blink on and off forever
				if ( transform.parent.GetComponent<PTHangingBomb>() != null )
				{
					transform.parent.GetComponent<PTHangingBomb>().StopBomb();
				}
				
				//Need to stop the parent rope animation or will blink on and off forever
				if ( animation != null )
				{
					foreach ( AnimationState state in animation )
					{
						state.enabled = false;
					}
				}
				
				// Set up time to destroy the object
				m_fTimeToDestroy = Time.timeSinceLevelLoad + m_TimeDeadBeforeDestroy;
				
				// Notify that this was a bonus object shot
				Gameplay.GetInstance().GetGameMode().OnBonusObjectShot( this );
				
				//Free the health bar
				FreeHealthBar();
			}
		}
	}
	
	public void AddImpulseToAll( Vector3 vForce, Vector3 vOrigin, float fRange )
	{
		foreach( GameObject node in m_Children )
		{
			// Every tracked child must also have a collider, since its bounds center is read here.
			Vector3 v = node.collider.bounds.center;
			
			float fDistance = (v - vOrigin).magnitude; 
			if ( fDistance < fRange )
			{
				float fPushAmount = (fRange - fDistance) / fRange;
				node.rigidbody.AddForce( vForce * node.rigidbody.mass * fPushAmount, ForceMode.Impulse );
			}
		}
	}
}
