/*
 * Turns a screen-space shot into physics raycasts and applies the results. Fire records the shot
 * and adds recoil and crosshair feedback. It then casts one ray, nine shotgun pellets, or a ray
 * jittered by inaccuracy, and counts a miss when no ray reports a hit. FireShot walks the hits
 * along a ray nearest first, damaging shootable objects with penetration and stopping at enemy
 * shields or plain geometry. When no enemy was struck, it falls back to an extended hit box, and
 * it also spawns impact and tracer effects. HitDistanceComparer supplies the nearest-first order.
 */
using UnityEngine;
using System.Collections;


public class PlayerShotRaycaster
{
	private Gameplay					m_Gameplay;
	private PlayerCamera				m_PlayerCamera;
	private Player						m_Player;

	/// <summary>
	/// These layer indices are looked up once per instance; FireShot ignores hits on the enemy
	/// physics box, pickup and NGUI layers.
	/// </summary>
	private int							m_iEnemyPhysicsBoxColliderLayer = LayerMask.NameToLayer("EnemyPhysicsBox");
	private int                         m_iPickupColliderLayer = LayerMask.NameToLayer("TappablePickup");
	
	private int							m_iNGUILayer = LayerMask.NameToLayer("NGUI - Global 2D");

	public PlayerShotRaycaster ( Gameplay gp, Player plr )
	{
		m_Player = plr;
		m_PlayerCamera = plr.GetPlayerCamera();
		m_Gameplay = gp;
	}
	
	public void Fire(Weapon weapon, Vector3 vPixelPos, float fInaccuracyScale = 0.0f )
	{
		Camera mainCamera = Camera.main;

		if( mainCamera == null)
			return;

		m_Gameplay.GetHUD().AddShotTakenCrosshair( vPixelPos );
		m_PlayerCamera.ApplyRecoil();
		weapon.ShotFired();

		ScoreData.GetInstance().AddShotsTaken( 1 );
		if( m_Player.IsAimed() )
		{
			ScoreData.GetInstance().AddAimedShot( );
		}

		Ray ray = mainCamera.ScreenPointToRay( vPixelPos );

		if( weapon.m_Class == EWeaponClass.Shotgun )
		{
			// The ray direction is the pellets' centre axis; crossing world up with it gives a
			// horizontal side vector, and crossing back gives an up vector perpendicular to the
			// ray.
			Vector3 vRight = ray.direction;
			Vector3 vUp = new Vector3(0.0f,1.0f,0.0f);
			Vector3 vForward = Vector3.Cross( vUp , vRight );
			vUp = Vector3.Cross( vRight, vForward );


			int iNumPellets = 9;
			float[] fTable =
			{
				0.9f,
				0.1f,
				1.0f,
				0.5f,
				0.8f,
				0.4f,
				0.95f,
				0.6f,
				1.0f,
			};

			float fConeRadians = weapon.GetShotgunConeAngle(m_PlayerCamera.GetZoomAmount());
			float fStartRadians		= Random.Range( 0.0f, 2.0f * Mathf.PI ) ;
			float fTanHalfConeRadians = Mathf.Tan( Mathf.Deg2Rad * fConeRadians * 0.5f );

			bool bHit = false;

			for( int iIter = 0; iIter < iNumPellets; ++iIter )
			{
				// Pellets sit 2π/9 (40°) apart around the axis, starting from a random angle so
				// the pattern turns with each shot.
				float fRadians = fStartRadians + ((float)iIter / (float)iNumPellets) * Mathf.PI * 2.0f ;

				// Scale by table
				float fConeSize = fTanHalfConeRadians* fTable[ iIter ];

				// Each pellet's offset is the tangent of half the cone angle times its table
				// entry, with the up component halved, so the pattern is an ellipse half as tall
				// as it is wide; fCosine holds the sine and fSine the cosine, and the sum is
				// normalized.
				float fCosine = Mathf.Sin( fRadians );
				float fSine = Mathf.Cos( fRadians );
				Vector3 vTargetDirection = vRight + (fCosine * fConeSize * 0.5f * vUp) + fSine * fConeSize * vForward;
				vTargetDirection.Normalize();
				ray.direction = vTargetDirection;

				// Pellet results are OR-ed, so the volley counts at most one miss, and only when
				// no pellet reports a hit.
				bHit |= FireShot( weapon, ray );
			}

			if (!bHit)
			{
				ScoreData.GetInstance().AddShotsMissed( 1 );
			}
		}
		else
		{
			// Camera space hit position
			// + inaccuracy
			if( fInaccuracyScale > 0.0f )
			{
				float fInaccuracy = weapon.GetInaccuracy();

				// Screen height over the vertical field of view gives pixels per degree; e.g. 1080
				// px and 60° with an inaccuracy of 2 allow up to 36 px of offset, at a random
				// radius and direction.
				float fInaccuracyPixels = Screen.height / mainCamera.fieldOfView * fInaccuracy;
				float fInaccuracyPercent = UnityEngine.Random.Range(0.0f, fInaccuracyPixels );
				float fInaccuracyDirection = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI );
						
				vPixelPos.x += Mathf.Sin( fInaccuracyDirection ) * fInaccuracyPercent;
				vPixelPos.y += Mathf.Cos( fInaccuracyDirection ) * fInaccuracyPercent;

				ray = mainCamera.ScreenPointToRay( vPixelPos );
			}

			bool bHit = FireShot( weapon, ray );
			if (!bHit)
			{
				ScoreData.GetInstance().AddShotsMissed( 1 );
			}
		}
	}

    public bool FireShot( Weapon weapon, Ray ray )
	{
		PTShotInfo shotInfo;
		shotInfo.weapon = weapon;
		shotInfo.ray = ray;
		shotInfo.aimed = m_Player.IsAimed();
		shotInfo.extHitBox = false;
		shotInfo.melee = false;
		shotInfo.damage = 0.0f;

		// RaycastAll returns hits in no set order, so they are sorted nearest first; the stop and
		// penetration logic below depends on that order.
		RaycastHit[] aHits = Physics.RaycastAll( ray, weapon.GetRange() );
		System.Array.Sort ( aHits, new HitDistanceComparer() );

		bool bHitShield = false;
		// bHitShield acts as a stop flag, so once it is set every further hit is ignored. The
		// method returns true only when an enemy's OnHit returned true or an extended hit box was
		// found.
		bool bPlayedHitSound = true;
		bool bExtHitFound = false;
		bool bGeneralHit = false;
		bool bEnemyHit = false;
		RaycastHit extHitPos = new RaycastHit();
		RaycastHit generalHitPos = new RaycastHit();
		bool bCrosshairHit = false;
		Vector3 vCrosshairHitPos = Vector3.zero;
		int iNumPenetrations = 0;

		PTShootableGameObject previousShootableObj = null;

		foreach( RaycastHit hit in aHits )
		{
			if( hit.collider.gameObject.layer == m_iNGUILayer )
				continue;

			if (!bHitShield)
			{
				GameObject go = hit.collider.gameObject;

				// Disabled colliders, enemy physics boxes and pickups neither block nor take the
				// shot.
				if( hit.collider.enabled &&
				   (go.layer != m_iEnemyPhysicsBoxColliderLayer) &&
				   (go.layer != m_iPickupColliderLayer) )
				{
					PTShootableGameObject shootableObj = PTShootableGameObject.FindShootableParent( go );

					// An enemy shield stops the shot and is treated as a plain impact point.
					if(go.tag == "EnemyShield")
					{
						generalHitPos = hit;
						bHitShield = true;
						bGeneralHit = true;
					}
					else if (go.tag == "ExtHitBox")
					{
						// Only the first extended hit box is kept, and only before any
						// penetration; it is used after the loop if no enemy was hit.
						if (iNumPenetrations == 0 && !bExtHitFound)
						{
							extHitPos = hit;
							bExtHitFound = true;
						}
					}
					else if( shootableObj != null )
					{
						if (shootableObj != previousShootableObj)
						{
							shotInfo.rh = new PTRaycastHit(hit);
							// Damage depends on how many objects the shot has already passed
							// through. Zero or less damage stops the shot without a hit, while an
							// OnHit that returns false lets it carry on.
							shotInfo.damage = weapon.CalcDamage(shotInfo, iNumPenetrations);
							if ( shotInfo.damage > 0.0f )
							{
								if ( shootableObj.OnHit( shotInfo ) )
								{
									bEnemyHit = true;
									m_Player.CheckKillCamConditions( shootableObj, shotInfo );

									// Weapons with a penetration damage scale carry on to the next
									// object with a higher penetration count; other weapons stop
									// at the first enemy struck.
									if (weapon.m_PenetrationDamageScale > 0.0f)
									{
										iNumPenetrations += 1;
									}
									else
									{
										bHitShield = true;
									}
								}
							}
							else
							{
								bHitShield = true;
							}

							// Avoid checking further colliders of the same object
							// This could happen previously:
							// - One bullet unneccesarily hits two colliders in the same object if they overlap.
							previousShootableObj = shootableObj;
						}
					}
					else
					{
						// Item has no shootable, Probably not an enemy, just use its collider
						if (!bEnemyHit)
						{
							generalHitPos = hit;
							bGeneralHit = true;
						}
						bHitShield = true;
					}

					// Once any enemy or general hit has been seen, each later processed hit moves
					// the crosshair point, so it ends at the last one.
					if (bEnemyHit || bGeneralHit)
					{
						bCrosshairHit = true;
						vCrosshairHitPos = hit.point;
					}
				}
			}
		}

		// Weapon hit the shield but missed the enemy. Create impact effect.
		if (!bEnemyHit)
		{
			if (bExtHitFound)
			{
				PTShootableGameObject shootableObj = PTShootableGameObject.FindShootableParent( extHitPos.collider.gameObject );
				if ( shootableObj)
				{
					// The real collider is taken from the extended box's parent. A ray 5 units
					// long, from the hit point toward the hit transform's position, finds a point
					// on it to use as the hit.
					GameObject realHit = extHitPos.collider.gameObject.transform.parent.gameObject;
                                        Ray realHitRay = new Ray();
                                        Vector3 direction = (extHitPos.transform.position - extHitPos.point).normalized;
					realHitRay.origin = extHitPos.point;
					realHitRay.direction = direction;

					float rayLength = 5.0f;

					RaycastHit realHitRaycastHit = new RaycastHit();
					// The flag is set before CalcDamage and OnHit receive the shot info.
					shotInfo.extHitBox = true;

                    if( realHit.collider.Raycast(realHitRay, out realHitRaycastHit, rayLength) )
					{
						shotInfo.rh = new PTRaycastHit(realHitRaycastHit);
						shotInfo.damage = weapon.CalcDamage(shotInfo, iNumPenetrations);
						if ( shotInfo.damage > 0.0f )
						{
							shootableObj.OnHit( shotInfo );
						}
						bCrosshairHit = true;
						vCrosshairHitPos = realHitRaycastHit.point;
						
						m_Player.CheckKillCamConditions( shootableObj, shotInfo );
					}
					else
					{
						Debug.Log("Player: Warning - Hit ExtHitBox but didn't find fake hit point!");
					}
				}
			}
			else if (bGeneralHit)
			{
				// The impact effect faces along the surface normal and is passed the collider's
				// physic material.
				Quaternion rotation = Quaternion.LookRotation( generalHitPos.normal );
				GlobalWeaponEffects.SpawnImpactEffect ( generalHitPos.point, rotation, generalHitPos.collider.material );
			}
			else
			{
				// missed!
			}
			
			// Without an enemy hit or an extended hit box, the shot reports no hit, and Fire
			// counts that as a miss.
			if (!bExtHitFound)
				bPlayedHitSound = false;
		}

		if (weapon.UsesTracers())
		{
			Vector3 tracerOrigin = m_PlayerCamera.GetGunObject().transform.position;

			if ( bCrosshairHit )
			{
				GlobalWeaponEffects.SpawnTracer ( tracerOrigin, vCrosshairHitPos );
			}
			else
			{
				// With no hit point, the tracer ends 50 units along the ray; for shotgun pellets
				// this is the direction set for that pellet.
				GlobalWeaponEffects.SpawnTracer ( tracerOrigin, tracerOrigin+50.0f*ray.direction );
			}
		}
		
		return bPlayedHitSound;
	}
}

internal class HitDistanceComparer : System.Collections.IComparer
{
	public HitDistanceComparer()
	{}

	/// <summary>
	/// Orders hits by ascending distance, and equal distances compare as 0. The non-generic
	/// interface passes each RaycastHit boxed, and the casts unbox it.
	/// </summary>
	int System.Collections.IComparer.Compare(object a, object b)
	{
		RaycastHit hitA = (RaycastHit)a;
		RaycastHit hitB = (RaycastHit)b;

		if( hitA.distance > hitB.distance )
		return 1;
		if( hitA.distance < hitB.distance )
		return -1;
		return 0;
	}
}
