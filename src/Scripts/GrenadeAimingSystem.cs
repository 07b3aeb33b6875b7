using UnityEngine;

public class GrenadeAimingSystem
{
	public	bool		m_bHasTarget;
	public	Vector3		m_vTarget		= new Vector3();

	public	void	Init()
	{
	}
	
	public	void	Reset()
	{
	}
	
	public	void	Update()
	{
	}

	public	void	UpdateTarget()
	{
		EntityManager	entityManager	= Gameplay.GetInstance().GetEntityManager();
		Camera			gameCamera		= Gameplay.GetInstance().GetCamera();

		PTShootableGameObject	closestShootable	= null;
		float					fMinDistanceAbs		= float.MaxValue;
		float					fMinDistanceRel		= float.MaxValue;
		bool					bTargetedPlayer		= false;
		
		// Pick radius in pixels: 175 at a screen height of 640, 87.5 at 1280.
		float fMaxDistanceAbs = 175.0f / Screen.height * 640;//note that, because we assume fixed screen height, we need to scale that distance a bit further
		Vector3 mousePos = Input.mousePosition;
		
		foreach ( PTShootableGameObject travShootable in entityManager.GetActiveShootables() )
		{
			Renderer shootableRenderer	= travShootable.GetRenderer();
			bool affectsCamLook = travShootable.AffectsCameraLook();
			
			if ( shootableRenderer != null && affectsCamLook )
			{
				// get largest rendering bounds of shootable, will be distributed over
				// x, z distance, and y height
				float fRenderBoundsDist = 5.0f * Mathf.Max( shootableRenderer.bounds.extents.x,  shootableRenderer.bounds.extents.z );
				// the shootable position is simply the center
				Vector3 vRayCenterPos = travShootable.GetCenterPosInWorldCoords();
				
				Vector3 vRayUpperPos	= vRayCenterPos;
				Vector3 vRayLowerPos	= vRayCenterPos;
				
				vRayUpperPos.y = shootableRenderer.bounds.center.y + ( shootableRenderer.bounds.extents.y );
				vRayLowerPos.y = shootableRenderer.bounds.center.y - ( shootableRenderer.bounds.extents.y );
				
				Vector3 vRayLRDir	= vRayLowerPos + gameCamera.transform.right * 0.1f; //direction is cameraSide only
				
				// From here vRayCenterPos holds the screen position of the bounds top, not the
				// center.
				vRayCenterPos	= gameCamera.WorldToScreenPoint( vRayUpperPos );
				vRayLowerPos	= gameCamera.WorldToScreenPoint( vRayLowerPos );
				
				// screen-space offset of a small step along the camera's right axis
				vRayLRDir			 = gameCamera.WorldToScreenPoint( vRayLRDir ) - vRayLowerPos;
				float fDistLowerLR	 = vRayLRDir.x;
				
				// Both ends share the midpoint x so the box is centered horizontally on the
				// shootable.
				vRayCenterPos.x = vRayLowerPos.x = (vRayCenterPos.x + vRayLowerPos.x) / 2.0f;
				
				Vector2 vMinRenderBounds	= new Vector2( vRayCenterPos.x - fRenderBoundsDist * fDistLowerLR,	vRayLowerPos.y );
				Vector2 vMaxRenderBounds 	= new Vector2( vRayLowerPos.x + fRenderBoundsDist * fDistLowerLR,	vRayCenterPos.y );
				
				// only take those in sight, and those that actually hit
				bool	bIsOffscreen	= ( vMaxRenderBounds.x < 0.0f || vMinRenderBounds.x > Screen.width || vMaxRenderBounds.y < 0.0f || vMinRenderBounds.y > Screen.height );
				if ( bIsOffscreen == false )
				{
					if ( mousePos.x > vMinRenderBounds.x && mousePos.x < vMaxRenderBounds.x && mousePos.y > vMinRenderBounds.y && mousePos.y < vMaxRenderBounds.y )
					{
						// a direct hit takes the target closest to the camera
						if ( affectsCamLook || !bTargetedPlayer )//if affects look, allow overwrite, if not don't and don't allow setting at all later
						{
							// Screen z is depth in front of the camera, so points behind it are
							// skipped and the nearest direct hit wins.
							if ( vRayCenterPos.z > 0.0f && vRayCenterPos.z < fMinDistanceAbs )
							{
								fMinDistanceAbs	= vRayCenterPos.z;
								// -1 marks a direct hit; the near-miss branch requires a
								// non-negative value, so later near misses can't replace it.
								fMinDistanceRel	= -1.0f;
								closestShootable	= travShootable;
								bTargetedPlayer	|= affectsCamLook;
							}
						}
					}
					else if ( fMinDistanceRel >= 0.0f )//a direct hit can't be overwritten, but if we have something else, consider it
					{
						// determine absolute distance to bounds border,
						// so if we do not find a total hit, among those where
						// they are, find the one closest to mouse aim position:
						float fDistOnX	= (mousePos.x < vMinRenderBounds.x)
									? vMinRenderBounds.x - mousePos.x
									: 0.0f;
						
						if ( mousePos.x > vMaxRenderBounds.x ) fDistOnX	= mousePos.x - vMaxRenderBounds.x;
						
						float fDistOnY	= ( mousePos.y < vMinRenderBounds.y )
									? vMinRenderBounds.y - mousePos.y
									: 0.0f;
						if ( mousePos.y > vMaxRenderBounds.y ) fDistOnY	= mousePos.y - vMaxRenderBounds.y;
						
						// closer than the best so far and within the max radius:
						float	fDist	= Mathf.Sqrt( fDistOnX * fDistOnX + fDistOnY * fDistOnY );
						// Distance from the mouse to the box edge, zero on an axis where the mouse
						// is inside, e.g. 30 px left and 40 px below gives 50.
						bool	bIsNear	= fDist < fMinDistanceRel && fDist < fMaxDistanceAbs;
						
						if ( bIsNear )
						{
							if ( affectsCamLook || !bTargetedPlayer )
							{
								fMinDistanceRel	= fDist;
								closestShootable	= travShootable;
								bTargetedPlayer	|= affectsCamLook;
							}
						}
					}
				}
			}
		}
		
		if ( closestShootable != null )
		{
			m_vTarget = closestShootable.GetCenterPosInWorldCoords();
			m_bHasTarget = true;
		}
		else
		{
			//throw at mouse-aiming position, at a distance depending on the screen height of the mouse
			Ray ray = gameCamera.ScreenPointToRay( mousePos );
			
			Vector3 vThrowWithConstantY = ray.direction;
			vThrowWithConstantY.y = 0;
			vThrowWithConstantY.Normalize();
			
			// Distance along the flattened view direction goes from 3.5 at the screen bottom to 15
			// at the top, 9.25 at mid height.
			float fYFractionalPart = mousePos.y / Screen.height;
			m_vTarget = ray.origin + vThrowWithConstantY * Mathf.Lerp( 3.5f, 15.0f, fYFractionalPart );
			
			m_bHasTarget = true;
		}
		
	}

	public bool ThrowGrenade()
	{
		UpdateTarget();
		
		if ( m_bHasTarget == false )
		{
			return false;
		}
		
		// hand position offsets relative to the camera
		Camera gameCamera = Gameplay.GetInstance().GetCamera();
		// World-space hand offset: 0.15 right and 0.25 forward of the camera, 0.2 down.
		Vector3 vFrom = gameCamera.gameObject.transform.position + gameCamera.gameObject.transform.right * 0.15f + gameCamera.gameObject.transform.forward * 0.25f + new Vector3( 0.0f, -0.2f, 0.0f );
		
		GameObject grenadeGO = GlobalPrefabs.Instantiate( "Grenade", vFrom, Quaternion.identity );
		
		Grenade grenade = grenadeGO.GetComponent<Grenade>();
		grenade.Throw( vFrom, m_vTarget );
		
		return true;
	}
}
