/*
 * Builds and drives the player's first-person camera rig: a chain of generated nodes (head,
 * look-at, zoom-look, render camera, blur camera, gun position) hung under whichever scene object
 * currently carries the camera. Each frame, Update either runs the scripted kill-cam sequence or,
 * in gameplay mode, advances any position blend, steers the look-at node toward nearby shootables,
 * and applies zoom field of view, scope rotation, wobble and recoil. SwitchTo reparents the head
 * node onto a new object, directly or through a code-driven blend parent that
 * UpdateCameraPositionBlend poses each frame. LateInit adds the head animations, and InitKillCam
 * must precede BeginKillCam, with EndKillCam returning to gameplay mode.
 */
using UnityEngine;
using System;

/// <summary>
/// Encapsulates the logic associated with player camera behavior.
/// </summary>
public class PlayerCamera
{
	/// <summary>
	/// Selects which branch of Update runs; BeginKillCam sets KillCam and EndKillCam sets Gameplay.
	/// </summary>
	protected ECameraMode m_CurrentMode;
	protected Player m_Player;
	protected Gameplay m_Gameplay;
	protected GameObject m_CamMain;			//the initial starting camera (scripted intro, etc)
	protected GameObject m_CamParent;		//the node above the primary head look node
	protected GameObject m_HeadNode;		//the node for look/idle animation
	protected GameObject m_LookAtNode;		//the node at base (unzoomed) FOV to replicate targeting in world space
	protected GameObject m_ZoomLookNode;	//the node for zoom/idle movements
	/// <summary>
	/// Render camera at the bottom of the chain; Update writes wobble and recoil pitch into its
	/// local rotation, leaving aim rotations to the parent nodes.
	/// </summary>
	protected GameObject m_Camera;
	/// <summary>
	/// Child copy of the render camera, left inactive here and handed out by GetBlurCamera.
	/// </summary>
	protected GameObject m_BlurCamera;
	/// <summary>
	/// Fixed offset under the look-at node, so it follows aim but not zoom rotation; its world
	/// position is the kill-cam shot origin.
	/// </summary>
	protected GameObject m_GunPositionObject;
	protected NightVisionEffect m_NightVision;

	//vars to handle "scripted blend" of camera position
	protected GameObject m_CameraPositionBlendParent;
	protected GameObject m_CameraPositionBlendSource;
	/// <summary>
	/// Object being blended toward; SwitchTo adopts it as the real parent if a new switch arrives
	/// while the blend parent is still in use.
	/// </summary>
	protected GameObject m_CameraPositionBlendDest;
	/// <summary>
	/// World pose of the look-at node captured when a blend starts, used as the fixed starting
	/// point of both blend kinds.
	/// </summary>
	protected Vector3 m_CameraPositionBlendSourcePos;
	protected Quaternion m_CameraPositionBlendSourceRot;
	/// <summary>
	/// Runs from 1 down to 0 over 1.5 seconds; any positive value means a procedural blend is
	/// active and IsCameraAnimating reports true.
	/// </summary>
	protected float m_fCameraPositionBlendTimer;
	
	//local effects variables
	protected Vector3 m_vCameraLookVector = new Vector3(0,0,0);
	/// <summary>
	/// Target that the smoothed look vector chases; both vectors are in the current parent's local
	/// space.
	/// </summary>
	protected Vector3 m_vCameraLookVectorTarget = new Vector3(0,0,0);
	/// <summary>
	/// Weight from 0 to 1 of the entity-driven look against plain parent forward; rises in gameplay
	/// state and falls otherwise, each at one unit per second.
	/// </summary>
	protected float m_fCameraTargettingLerp = 0f;
	protected float m_fRecoil;				//persistent recoil amount
	/// <summary>
	/// Accumulated by ApplyRecoil and decayed every Update; m_fRecoil eases toward it.
	/// </summary>
	protected float m_fTargetRecoil;
	
	/// <summary>
	/// Replaced by 45 in the constructor before any use.
	/// </summary>
	protected float m_fOriginalFoV = 50.0f;
	protected float m_fUnzoomedFoV;			//modified by resolution

	//zoom-specific vars
	protected float m_fZoomStartFoV = 50.0f;
	/// <summary>
	/// Fraction of the unzoomed FoV reached at full zoom; Zoom replaces it with the weapon's value
	/// when zoom begins.
	/// </summary>
	protected float m_fZoomedFoVScale = 0.65f;
	protected float m_fZoomOutSpeed;
	/// <summary>
	/// Zoom progress in 0..1, raised while m_bZoom is set and lowered otherwise by the weapon's
	/// zoom speeds.
	/// </summary>
	protected float m_fZoomAmount;
	/// <summary>
	/// Zoom progress at the moment zoom was enabled, so the scope rotation spreads over only the
	/// remaining range.
	/// </summary>
	protected float m_fZoomStartAmount;
	protected bool m_bZoom = false;
	/// <summary>
	/// Screen offsets from the centre as fractions of width or height (about -0.5..0.5), set by
	/// InitZoom and zeroed when zoom ends.
	/// </summary>
	protected float m_fZoomRotXScale;
	protected float m_fZoomRotYScale;
	protected float m_fZoomRotYScaleEnd;
	/// <summary>
	/// Accumulates time scaled by the weapon's drift, feeding the wobble sine waves.
	/// </summary>
	protected float m_fWobbleTimer;
	
	/// <summary>
	/// Zoom-look local rotation captured when zoom toggles; zoom rotations are built on it and
	/// unzooming eases away from it.
	/// </summary>
	protected Quaternion m_qZoomTransformSrc = Quaternion.identity;

	//look drag from mouse movement
	protected Vector2 m_vLookDrag = Vector2.zero;
	/// <summary>
	/// Accumulates while the pointer sits near a screen edge, clamped to -1..1 and decaying when it
	/// leaves.
	/// </summary>
	protected Vector2 m_vEdgeDrag = Vector2.zero; //screen edges

	//scoping
	protected float m_fScopeLookX;
	protected float m_fScopeLookY;

	//animation blending stuff
	protected Animation m_AnimBlend_Anim;
	protected AnimationState m_AnimBlend_State;
	protected float m_AnimBlend_BlendIn = 1.0f;
	protected float m_AnimBlend_BlendOut = 1.0f;

	//kill cam stuff
	protected PTShootableGameObject m_KillCamTarget;
	/// <summary>
	/// Counts down to 0 from travel + freeze + death time using the unpausable delta; every
	/// kill-cam phase is chosen from it.
	/// </summary>
	protected float m_fKillCamTimer;
	/// <summary>
	/// BeginKillCam overrides travel to 1 and death to 2, so the timer starts at 1 + 0.35 + 2 =
	/// 3.35.
	/// </summary>
	protected float m_fKillCamTravelTime = 0.65f;
	protected float m_fKillCamFreezeTime = 0.35f;
	protected float m_fKillCamDeathTime = 2.5f;
	/// <summary>
	/// Set once the impact has fired, so it fires only once per kill cam.
	/// </summary>
	protected bool m_bKillCamImpacted = false;
	/// <summary>
	/// Gun-to-aim-point distance; the tracer length override is a fraction of it.
	/// </summary>
	protected float m_fKillCamDistanceToTarget;
	/// <summary>
	/// Camera start and end positions and the aim point on the target, all in world space.
	/// </summary>
	protected Vector3 m_vKillCamSrcPos;
	protected Vector3 m_vKillCamDstPos;
	protected Vector3 m_vKillCamTargetPos;
	protected Vector3 m_vKillCamGunPos;
	protected Vector3 m_vKillCamInitialCenterPos;
	/// <summary>
	/// Target centre eased toward the live centre each frame so target motion doesn't jerk the
	/// camera.
	/// </summary>
	protected Vector3 m_vKillCamSmoothedCentrePos;
	/// <summary>
	/// Random bits: bit 0 flips the roll direction and bit 1 flips the orbit direction.
	/// </summary>
	protected uint m_uKillCamRandomFlags;
	protected PTKillCam_Bullet m_KillCam_Bullet;
	/// <summary>
	/// Once the camera sphere touches geometry it stays set, and the camera holds its last clear
	/// position for the rest of the kill cam.
	/// </summary>
	protected bool m_bKillCamHitSomething;
	protected Vector3 m_vKillCamCurrentPos;
	protected bool m_bKillCamFirstUpdate;
	
	/// <summary>
	/// Bit mask of the Default and T4MObj layers used by the kill-cam sphere check.
	/// </summary>
	protected int m_iCameraCollisionLayerMask;
	

	//////////////////////////////////////////////////////////////////////////////

	public PlayerCamera(Player player)
	{
	    // Builds the full node chain under "Main Camera" and disables that object's own camera so
	    // only the generated one renders.
	    m_Gameplay = Gameplay.GetInstance();
		m_Player = player;

		// The scene's main camera is both the first parent and the fallback SwitchTo uses for a
		// null object.
		m_CamMain = m_CamParent = GameObject.Find("Main Camera");
		DebugUtil.Assert(m_CamParent!=null,"'Main Camera' object not found!");
		Camera cameraOrig = m_CamParent.camera;
		cameraOrig.enabled = false;

		m_fOriginalFoV = 45.0f;
		// Computed from 45 degrees rather than the field's initial value, adjusted for the current
		// window aspect.
		m_fUnzoomedFoV = CalculateUnzoomedFoV(m_fOriginalFoV);
		m_CameraPositionBlendParent = new GameObject("[PlayerCamera Code-driven lerp]");
        
		// Head node holds the hit/death animations; its trigger sphere with a kinematic rigidbody
		// can take trigger contacts without being moved by physics, and InitKillCam disables this
		// collider.
		m_HeadNode				= new GameObject("[PlayerCamera 'Head']");
		{
			m_HeadNode.transform.parent = m_CamParent.transform;
			m_HeadNode.transform.localPosition = Vector3.zero;
			m_HeadNode.transform.localRotation = Quaternion.identity;
			m_HeadNode.transform.localScale = Vector3.one;
	
			Collider c = m_HeadNode.AddComponent<SphereCollider>() as Collider;
			c.isTrigger = true;
			Rigidbody r = m_HeadNode.AddComponent<Rigidbody>();
			r.isKinematic = true;
		}

		m_LookAtNode 		= new GameObject("[PlayerCamera LookAt]");
		{
			m_LookAtNode.transform.parent = m_HeadNode.transform;
			m_LookAtNode.transform.localPosition = Vector3.zero;
			m_LookAtNode.transform.localRotation = Quaternion.identity;
			m_LookAtNode.transform.localScale = Vector3.one;
	
			// This camera is disabled with an empty culling mask so it never renders; it only
			// keeps the unzoomed FoV and clip planes, which GetUnzoomedCamera exposes.
			m_LookAtNode.AddComponent<Camera>();
			Camera cameraLook = m_LookAtNode.camera;
			cameraLook.enabled = false;
			cameraLook.fieldOfView = m_fUnzoomedFoV;
			cameraLook.nearClipPlane = cameraOrig.nearClipPlane;
			cameraLook.farClipPlane = cameraOrig.farClipPlane;
			cameraLook.cullingMask = 0; //never actually renders anything
		}

		// Zoom and kill-cam rotations go on this node, below the look-at node, so the look-at node
		// keeps the unzoomed aim direction.
		m_ZoomLookNode 		= new GameObject("[PlayerCamera ZoomLook]");
		{
			m_ZoomLookNode.transform.parent = m_LookAtNode.transform;
			m_ZoomLookNode.transform.localPosition = Vector3.zero;
			m_ZoomLookNode.transform.localRotation = Quaternion.identity;
			m_ZoomLookNode.transform.localScale = Vector3.one;
		}

		m_Camera				= new GameObject("[PlayerCamera Camera]");
		{
			m_Camera.transform.parent = m_ZoomLookNode.transform;
			m_Camera.transform.localPosition = Vector3.zero;
			m_Camera.transform.localRotation = Quaternion.identity;
			m_Camera.transform.localScale = Vector3.one;
			
			m_Camera.AddComponent(typeof(Camera));
			m_Camera.AddComponent(typeof(LowResCamera)); //added after the camera, but before the flare layer
			m_Camera.AddComponent<AudioListener>();
			m_Camera.AddComponent("FlareLayer");
			m_Camera.AddComponent(typeof(ScreenResizeCamera));
			
			Camera camera = m_Camera.camera;
			camera.fieldOfView = cameraOrig.fieldOfView;
			camera.nearClipPlane = cameraOrig.nearClipPlane;
			camera.farClipPlane = cameraOrig.farClipPlane;
            camera.cullingMask = cameraOrig.cullingMask;
            camera.enabled = true;
			// Tagging it MainCamera makes Camera.main resolve to this generated camera.
			camera.tag = "MainCamera";
			cameraOrig.enabled = false;
		}
		
		m_BlurCamera			= new GameObject("[PlayerCamera BlurCamera]");
		{
			m_BlurCamera.transform.parent = m_Camera.transform;
			m_BlurCamera.transform.localPosition = Vector3.zero;
			m_BlurCamera.transform.localRotation = Quaternion.identity;
			m_BlurCamera.transform.localScale = Vector3.one;
		
			// The blur node is deactivated before its Camera is added, and CopyFrom gives it the
			// render camera's settings.
			m_BlurCamera.SetActive(false);
				
			m_BlurCamera.AddComponent(typeof(Camera));
			Camera bCamera = m_BlurCamera.camera;
			bCamera.CopyFrom(m_Camera.camera);
		}
		
		m_GunPositionObject     = new GameObject("PlayerCamera.cs GunPosition");
        {
    		m_GunPositionObject.transform.parent = m_LookAtNode.transform;
    		// Gun origin sits right, below and ahead of the look-at node in its local space.
    		m_GunPositionObject.transform.localPosition = new Vector3(0.5f,-0.65f,0.25f);
    		m_GunPositionObject.transform.localRotation = Quaternion.identity;
    		m_GunPositionObject.transform.localScale = Vector3.one;
        }
		
        m_bZoom = false;
		m_fZoomAmount = 0.0f;
		m_fWobbleTimer = 0.0f;
		
		// Each layer index is shifted to its bit and the two bits are OR-ed into one mask.
		m_iCameraCollisionLayerMask = (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("T4MObj"));
	}
	
	/// <summary>
	/// Adds the head node's Animation with the hit and death clips that PlayHitAnim and
	/// PlayDeathAnim play, so it must run before those. Night vision is attached only when the
	/// challenge's post effect is "NightVision" and post effects are supported; the two shader
	/// keywords are always set as a pair so exactly one is on.
	/// </summary>
	public void LateInit()
	{
		//cache up the animationstates for these - purely for performance sake
		m_HeadNode.AddComponent<Animation>();
		Animation anim = m_HeadNode.GetComponent<Animation>();
		
		anim.AddClip                (AnimManager.Get(AnimManager.EAnim.Player_Hit),		"HitAnim");
		anim.AddClip                (AnimManager.Get(AnimManager.EAnim.Player_Dead), 	"DeathAnim");
		
		if(GameData.GetInstance().GetCurrentChallenge().GetPostEffect() == "NightVision" &&
		   PerformanceManager.GetInstance().GetPostFXSupport())
		{
			m_Camera.AddComponent(typeof(NightVisionEffect));
			m_NightVision = m_Camera.GetComponent<NightVisionEffect>();
			m_NightVision.m_EffectMaterial = GlobalResources.FindByName("NightVisionMaterial") as Material;
			Shader.EnableKeyword("NIGHTVISION_ON");
            Shader.DisableKeyword("NIGHTVISION_OFF");
		}
        else
        {
            Shader.EnableKeyword("NIGHTVISION_OFF");
            Shader.DisableKeyword("NIGHTVISION_ON");
        }
	}

	/// <summary>
	/// Switch the player's transformation over to the given object.
	/// </summary>
	/// <param name="obj">Parent object to move the player's HeadNode over to.</param>
	/// <param name="eCameraAnimate">How the switch is animated or blended onto the new object.</param>
	public void SwitchTo(GameObject obj, ECameraAnimation eCameraAnimate)
	{
        // Save off any temp values / objects currently being referenced / persisted
        if (m_CamParent == m_CameraPositionBlendParent)
        {
            // While a blend is in progress the blend parent is the current parent; its destination
            // is taken as the parent instead and the procedural timer stopped, so the new switch
            // starts from there.
            m_CamParent = m_CameraPositionBlendDest;
            m_CameraPositionBlendDest = null;
            m_fCameraPositionBlendTimer = 0;
        }

		if(obj == null)
		{
			// Null means return to the main camera.
			obj = m_CamMain;
		}
			
		if(obj != m_CamParent)
		{
			// Kept so the old parent can be deactivated after the head node has left it.
			GameObject objectOld = m_CamParent;
			
			//if no animations exist, just leave obj alone
			switch(eCameraAnimate)
			{
			// Animate (and any unlisted value) restarts every animation state from the start at
			// full weight and samples once so the pose is correct this frame.
			default:
			case ECameraAnimation.Animate:
				//restart any existing animations from the beginning
				if(obj.animation != null)
				{
				    foreach (AnimationState state in obj.animation)
					{
						state.enabled = true;
						state.normalizedTime = 0.0f;
						state.weight = 1.0f;
					}
					
					obj.animation.Sample();
				}

				break;
			// AnimateOrBlend restarts animations like Animate when the object has them, otherwise
			// falls back to a blend.
			case ECameraAnimation.AnimateOrBlend:
				//restart any existing animations from the beginning, else blend
				if(obj.animation == null)
				{
					// The head node goes under the blend parent rather than obj; obj is kept as
					// the blend destination.
					BeginCameraPositionBlend(m_CamParent, obj);
					obj = m_CameraPositionBlendParent;
				}
				else
				{
				    foreach (AnimationState state in obj.animation)
					{
						state.enabled = true;
						state.normalizedTime = 0.0f;
						state.weight = 1.0f;
					}
					
					obj.animation.Sample();
				}
		
				break;
			// Blend jumps enabled animations to their end so the destination sits at its final
			// pose, then blends to it.
			case ECameraAnimation.Blend:
				
                if (obj.animation != null)
				{
					foreach (AnimationState state in obj.animation)
					{
						if (true == state.enabled)
						{
							state.normalizedTime = 1.0f;
						}
					}
				}

				BeginCameraPositionBlend(m_CamParent, obj);
				obj = m_CameraPositionBlendParent;  
				break;

			// AnimBlended expects InitAnimBlendedCamera to have selected a path state, so the
			// blend follows the clip instead of the timer.
			case ECameraAnimation.AnimBlended:
				BeginCameraPositionBlend(m_CamParent, obj);
				obj = m_CameraPositionBlendParent;  
				break;
			}
	
			m_CamParent = obj;
			// Disables any camera on the new parent so the generated camera stays the only
			// renderer.
			if(m_CamParent.camera != null)
				m_CamParent.camera.enabled = false;
			m_CamParent.SetActive(true);
			
			// Head local rotation is preserved across the reparent so head animation or look isn't
			// reset; position and scale are reset to the parent's origin.
			Quaternion qTemp = m_HeadNode.transform.localRotation;
			
			m_HeadNode.transform.parent = obj.transform;
			m_HeadNode.transform.localPosition = Vector3.zero;
			m_HeadNode.transform.localRotation = qTemp;
			m_HeadNode.transform.localScale = Vector3.one;
			
			// Old parent is deactivated only after the head moved away, so the rig isn't
			// deactivated with it.
			objectOld.SetActive(false);
		}
		else
		{
			// Same parent: just ensure its camera is off and the object is active.
			if(m_CamParent.camera != null)
				m_CamParent.camera.enabled = false;
			m_CamParent.SetActive(true);
		}
	}

	/// <summary>
	/// Selects the state whose clip matches, rewinds it at full weight and disables every other
	/// state; if none matches m_AnimBlend_State stays null and a following blend falls back to the
	/// timed one. Call before SwitchTo with AnimBlended so BeginCameraPositionBlend sees the state.
	/// </summary>
	public void InitAnimBlendedCamera(GameObject pathAnimObj, AnimationClip clip, float fBlendIn, float fBlendOut)
	{
        Animation anim = pathAnimObj.GetComponent<Animation>();
		m_AnimBlend_Anim = anim;
		m_AnimBlend_State = null;
		m_AnimBlend_BlendIn = fBlendIn;
		m_AnimBlend_BlendOut = fBlendOut;
		
        foreach (AnimationState state in anim)
		{
			if (state.clip == clip)
			{
				state.normalizedTime = 0.0f;
				state.weight = 1.0f;
				state.enabled = true;
				m_AnimBlend_State = state;
			}
			else
			{
				state.enabled = false;
				state.normalizedTime = 0.0f;
				state.weight = 0.0f;
			}
		}
		
		pathAnimObj.gameObject.SetActive(true);
		pathAnimObj.animation.enabled = true;
	}

	public void Update(float fTimeStep)
	{
	    switch (m_CurrentMode)
	    {
        case ECameraMode.KillCam:
            {
                float zoomedAmount = 0.0f;
                // Counts with Gameplay's unpausable delta rather than fTimeStep.
                m_fKillCamTimer -= m_Gameplay.GetUnpausableDeltaTime();
                float cameraZoomLerp = 1.0f;
                // Travel phase (timer above death + freeze): cameraZoomLerp rises 0..1; with
                // BeginKillCam's values, timer 2.85 gives 1 - (2.85 - 2.35) / 1 = 0.5.
                if (m_fKillCamTimer > (m_fKillCamDeathTime + m_fKillCamFreezeTime))
                {
                    cameraZoomLerp = 1.0f - (m_fKillCamTimer - (m_fKillCamDeathTime + m_fKillCamFreezeTime))/m_fKillCamTravelTime;
                }
                else
                {
                    // First frame at or below death time fires the impact, releases the target's
                    // delayed damage effects and clears the tracer override.
                    if (m_fKillCamTimer <= m_fKillCamDeathTime && m_bKillCamImpacted == false)
                    {
                        //impact the zombie and start spawning blood
                        if (m_KillCam_Bullet != null)
                        {
                            m_KillCam_Bullet.OnImpact();
                        }
                        m_bKillCamImpacted = true;
                        m_KillCamTarget.DelayDamageEffects(false);
                        
                        //shorten the tracer distance
                        PTTracer.SetTracerDistanceOverride(-1.0f);
                    }
                    // Freeze and death phases: zoom goes from 0 at timer 2.35 to 1 at timer 0;
                    // timer 1.175 gives 0.5.
                    zoomedAmount = 1.0f - m_fKillCamTimer / (m_fKillCamDeathTime + m_fKillCamFreezeTime);
                }
                zoomedAmount = Mathf.SmoothStep(0.0f, 1.0f, zoomedAmount);

                //move zoom node to zoom in on the enemy
                float zoomedTransformPositionLerp = zoomedAmount;
                cameraZoomLerp = MathUtil.EaseIn(cameraZoomLerp);

                //make the tracer reach the enemy
                float tracerLerp = 0.0f;
                // Tracer progress matches the camera during travel, holds 1 through the freeze,
                // and exceeds 1 during death so the bullet carries on past the target.
                if (m_fKillCamTimer > (m_fKillCamDeathTime + m_fKillCamFreezeTime))
                {
                    tracerLerp = 1.0f - (m_fKillCamTimer - (m_fKillCamDeathTime + m_fKillCamFreezeTime))/m_fKillCamTravelTime;
                }
                else if (m_fKillCamTimer < m_fKillCamDeathTime)
                {
                    //at this point he has already been hit - want to animate rapidly
                    tracerLerp = 1.0f - (m_fKillCamTimer - m_fKillCamDeathTime)/m_fKillCamTravelTime;
                }
                else
                {
                    tracerLerp = 1.0f;
                }
                if (tracerLerp < 1.0f)
                {
                    tracerLerp = MathUtil.EaseIn(tracerLerp);
                    if (m_bKillCamImpacted == false) //need to not be at the blood zombie's position yet
                    {
                        // Before impact the tracer is drawn only to its current fraction of the
                        // gun-to-target distance.
                        PTTracer.SetTracerDistanceOverride(tracerLerp * m_fKillCamDistanceToTarget);
                    }
                }
                else
                {
                    // Values at or above 1 become 1 + (t - 1)²; death-phase timer 1.5 gives t =
                    // 1.5 and then 1.25.
                    tracerLerp = 1.0f + (tracerLerp-1f)*(tracerLerp-1f); //overshoot the enemy a bit more
                }

                if (m_KillCam_Bullet != null)
                {
                    // Linear gun-to-aim placement, beyond the aim point once tracerLerp exceeds 1.
                    m_KillCam_Bullet.transform.position = m_vKillCamGunPos*(1.0f-tracerLerp) + m_vKillCamTargetPos*tracerLerp;
                }
                

                //move the camera towards the enemy while orbiting slightly
                Vector3 vCameraTranslationOffsetXZ = Vector3.Lerp(m_vKillCamSrcPos, m_vKillCamDstPos, cameraZoomLerp);
                // Camera rises up to 1.25 units with zoom and orbits the aim point by up to 15
                // degrees, side chosen by bit 1.
                vCameraTranslationOffsetXZ.y += zoomedAmount * 1.25f;
                vCameraTranslationOffsetXZ -= m_vKillCamTargetPos;

                if ((m_uKillCamRandomFlags&0x2) != 0) //rotate left orright
                {
                    zoomedAmount = -zoomedAmount;
                }
                Quaternion qOrbitRotateXZ = Quaternion.Euler(0.0f, zoomedAmount * 15f, 0.0f);
                vCameraTranslationOffsetXZ = qOrbitRotateXZ*vCameraTranslationOffsetXZ;
                
                 Vector3 vCameraTranslationOffset = vCameraTranslationOffsetXZ + m_vKillCamTargetPos;
                
                //move the center pos smoothly
                Vector3 enemyCenterPos = m_KillCamTarget.GetCenterPosInWorldCoords();
                // Eases 10 × delta of the way toward the live centre each frame.
                m_vKillCamSmoothedCentrePos = Vector3.Lerp(m_vKillCamSmoothedCentrePos, enemyCenterPos, m_Gameplay.GetUnpausableDeltaTime()*10.0f);

                // Only horizontal target drift counts, and half of it shifts both camera and look
                // base so the midpoint stays still during rotation.
                Vector3 vEnemyMoveOffset = m_vKillCamSmoothedCentrePos - m_vKillCamInitialCenterPos;
                vEnemyMoveOffset.y = 0.0f;

                // FoV goes from 65 at the start of travel to the unzoomed value as cameraZoomLerp
                // reaches 1.
                m_Camera.camera.fieldOfView = Mathf.Lerp(65f, m_fUnzoomedFoV, cameraZoomLerp);

                Vector3 vCameraHeadPos = m_vKillCamTargetPos;

                Vector3 vHalfMoveOffset = vEnemyMoveOffset*0.5f;  //by this much so rotations etc keep the half way point static

                vCameraHeadPos += vHalfMoveOffset;
                vCameraTranslationOffset += vHalfMoveOffset;

                // A 0.5-radius sphere test at the new position; the first frame always records its
                // position, later frames after any hit reuse the last recorded one.
                bool bCollisionProblems = Physics.CheckSphere(vCameraTranslationOffset, 0.5f, m_iCameraCollisionLayerMask);
                if (bCollisionProblems)
                {
                    m_bKillCamHitSomething = true;
                }
                if (m_bKillCamHitSomething && m_bKillCamFirstUpdate == false)
                {
                    vCameraTranslationOffset = m_vKillCamCurrentPos;
                }
                else
                {
                    m_bKillCamFirstUpdate = false;
                    m_vKillCamCurrentPos = vCameraTranslationOffset;
                }                

				//the actual look target moves from the base pos towards the centre pos as the zoom progresses
	            Vector3 vLookTarget = Vector3.Lerp(vCameraHeadPos, enemyCenterPos, zoomedTransformPositionLerp);

                //rotate to lookat target position
                m_ZoomLookNode.transform.position = vCameraTranslationOffset;
                m_ZoomLookNode.transform.LookAt(vLookTarget);

                // Roll is (tumble - 0.5) × 35 degrees around the node's forward, crossing zero at
                // tumble 0.5; bit 0 flips its sign.
                float tumble = MathUtil.EaseIn(1f - m_fKillCamTimer/(m_fKillCamTravelTime+m_fKillCamDeathTime));
                float roll = (-0.5f+tumble)*35f;
                if ((m_uKillCamRandomFlags&0x1) != 0) //roll on left or right axis
                {
                    roll = -roll;
                }
                m_ZoomLookNode.transform.Rotate (m_ZoomLookNode.transform.forward, roll, Space.World);

                // Clamped so callers never see a negative timer; GetKillCamTimeScale then returns
                // 1.
                if (m_fKillCamTimer < 0f)
                {
                    m_fKillCamTimer = 0f;
                }
            }
            break;
        case ECameraMode.Gameplay:

	    // Procedural or animation blend is advanced before the look target reads the parent's
	    // pose.
	    UpdateCameraPositionBlend(fTimeStep);
		
		Weapon weapon = m_Player.GetWeapon();
		
		m_fWobbleTimer += fTimeStep * weapon.m_DriftScale;

		// Look, zoom, wobble and recoil pitch are applied only in gameplay state or during the
		// level intro.
		if(m_Gameplay.IsInGameplayState() || m_Gameplay.IsInLevelIntro())
		{	
			UpdateCameraTarget(fTimeStep);
			
			if(m_bZoom)
			{
				// Zoom-in step is speed × weapon multiplier × time: speed 2, multiplier 1 and step
				// 0.1 add 0.2, capped at 1.
				m_fZoomAmount = MathUtil.Min(1f, (m_fZoomAmount+fTimeStep*weapon.GetZoomInSpeed() * m_Player.GetWeaponSpeedMultiplier()));
			}
			else
			{				
				m_fZoomAmount = MathUtil.Max(0f, (m_fZoomAmount-fTimeStep*weapon.GetZoomOutSpeed() * m_Player.GetWeaponSpeedMultiplier()));
			}
			
			float zoomedAmount = MathUtil.SmoothStep(m_fZoomAmount);
	
			//set fieldOfView up
			m_fUnzoomedFoV = CalculateUnzoomedFoV(m_fOriginalFoV);
			float zoomedFoV = m_fZoomedFoVScale * m_fUnzoomedFoV;
			// Unzoomed 50 with scale 0.65 gives 32.5 at full zoom, eased by the smoothed zoom
			// amount.
			float fov = Mathf.Lerp(m_fUnzoomedFoV, zoomedFoV, zoomedAmount);
	
			m_Camera.camera.fieldOfView = fov;
			m_Camera.camera.aspect = ScreenResizeManager.Aspect;		
			
			if (m_bZoom)
			{
				//calculate the new start horizontal fovs based on the starting fov
				float originalHFov = MathUtil.HorizFOVfromVertFOV(m_fZoomStartFoV, m_Camera.camera.aspect);
	
				float rotX = 0f;
				float rotY = 0f;
				// Fraction of the remaining zoom range covered: start 0.4 and current 0.7 give 0.3
				// / 0.6 = 0.5.
				var fZoomLerpAmount = (m_fZoomAmount-m_fZoomStartAmount)/(1f-m_fZoomStartAmount);
				var fNewLerpAmount = MathUtil.SmoothStep(fZoomLerpAmount);
				if (m_Player.GetWeapon().GetZoomType() == EZoomType.FixedCrosshair)
				{
					// Fixed crosshair: the angles that bring the stored screen point to centre at
					// the starting FoV, plus scope look, are slerped in from identity.
					rotX = AngleFromScreenPos(originalHFov, m_fZoomRotXScale);
					rotY = AngleFromScreenPos(m_fZoomStartFoV, m_fZoomRotYScale);
					
					rotX += m_fScopeLookX;
					rotY += m_fScopeLookY;
					
					Quaternion newRot = Quaternion.Euler(-rotY, rotX, 0);
					newRot = m_qZoomTransformSrc * Quaternion.Slerp(Quaternion.identity, newRot, fNewLerpAmount);
	
					m_ZoomLookNode.transform.localRotation = newRot;
				}
				else
				{
					// Other zoom types: the image plane is put at a depth where the screen height
					// is 1; the source direction points at the gun's screen point at the start FoV
					// and the destination at the current FoV with Y moving toward its end value,
					// so rotating by source × inverse(destination) keeps that point under the view
					// as FoV narrows.
					var zoomDepth = (0.5f) / Mathf.Tan(0.5f * m_fZoomStartFoV * Mathf.Deg2Rad);
					var sourcePointVec = new Vector3(m_fZoomRotXScale * m_Camera.camera.aspect, m_fZoomRotYScale, zoomDepth);
					var sourceRot = Quaternion.LookRotation(sourcePointVec);
	
					var destRotVal = Mathf.Lerp(m_fZoomRotYScale, m_fZoomRotYScaleEnd, MathUtil.EaseIn(fZoomLerpAmount));
					var destZoomDepth = (0.5f) / Mathf.Tan(0.5f * fov * Mathf.Deg2Rad);
					var destPointVec= new Vector3(m_fZoomRotXScale * m_Camera.camera.aspect, destRotVal, destZoomDepth);
					var destRot = Quaternion.LookRotation(destPointVec);
					
					//e.g. player rotates mouse 0,200 and we want it to rotate 0.2,0.3 then we have to rotate -0.2,-0.3
					var destRotInv = Quaternion.Inverse(destRot);
					
					var dragRotY = Quaternion.Euler(0, m_vLookDrag.x, 0);
					var dragRotX = Quaternion.Euler(-m_vLookDrag.y, 0, 0);
					var finalLook = m_qZoomTransformSrc * dragRotX * dragRotY * sourceRot * destRotInv;
					var finalForwardVector = finalLook*new Vector3(0,0,1);
					// Rebuilding from the forward vector alone uses world up and drops any roll
					// the composed rotation picked up.
					finalLook.SetLookRotation(finalForwardVector);
					m_ZoomLookNode.transform.localRotation = finalLook;
				}
			}
			else
			{
				// Unzoomed: the rotation eases from the captured one back to identity as
				// zoomedAmount falls to 0.
				var transitionRotation = Quaternion.Slerp(Quaternion.identity, m_qZoomTransformSrc, zoomedAmount);
				m_ZoomLookNode.transform.localRotation = transitionRotation;	
			}
			
			var wobScale = 0.15f * weapon.m_DriftScale; //this is a terrible term, it literally means wobble wobble
			var wobbleWobbleScale2 = 0.065f * weapon.m_DriftScale;
			
			// Each axis sums two sines at different rates, and zoomedAmount scales all of them so
			// there is no wobble unzoomed.
			float wobbleAmountX = zoomedAmount * ((Mathf.Sin(m_fWobbleTimer * 2.4f)+Mathf.Sin(m_fWobbleTimer * 0.9f))*wobScale);
			float wobbleAmountY = zoomedAmount * ((Mathf.Sin(m_fWobbleTimer * 3.2f)+Mathf.Sin(m_fWobbleTimer * 0.7f))*wobScale);
			float wobbleAmountZ = zoomedAmount * ((Mathf.Sin(m_fWobbleTimer * 2.7f)+Mathf.Sin(m_fWobbleTimer * 1.1f))*wobbleWobbleScale2);

			// Negative X pitch tilts the view up, scaled by FoV / 50.6 so a narrower zoomed FoV
			// gets a smaller angular kick.
			var pitchCompensate = -m_fRecoil * 1.50f * m_Camera.camera.fieldOfView/50.6f;
						
			var finalTransform = Quaternion.Euler(wobbleAmountY + pitchCompensate, wobbleAmountX, wobbleAmountZ);
			m_Camera.transform.localRotation = finalTransform;
		}
	    
	        break;
	    }
		
		//drift toward target, then up, then decay
		m_fRecoil = MathUtil.Lerp(m_fRecoil, m_fTargetRecoil, fTimeStep*20f);
		m_fTargetRecoil *= 1f-(fTimeStep*3f);
	}
	
	float AngleFromScreenPos(float fFoV, float fNormalizedScreenPos)
	{
		// Depth of an image plane with height 1 at this FoV; atan(offset / depth) is the angle to
		// the point. FoV 90 gives depth 0.5, and offset 0.25 gives about 26.6 degrees.
		var zoomDepth = (0.5f) / Mathf.Tan(0.5f * fFoV * Mathf.Deg2Rad);
		var angle = Mathf.Atan(fNormalizedScreenPos/zoomDepth);
		angle *= Mathf.Rad2Deg;
		return angle;
	}

	public void BeginKillCam()
	{
	    // Requires InitKillCam first for the target, aim point and hit point.
	    m_fKillCamTravelTime = 1.0f;
	    m_fKillCamDeathTime = 2.0f;
	    m_fKillCamTimer = m_fKillCamTravelTime + m_fKillCamFreezeTime + m_fKillCamDeathTime;
	    m_bKillCamImpacted = false;
	    
	    m_CurrentMode = ECameraMode.KillCam;
	    
	    m_vKillCamGunPos = m_GunPositionObject.transform.position;
	    m_vKillCamSrcPos = m_ZoomLookNode.transform.position;
	    // Destination starts at the hit point pulled 35% toward the target centre, then backs off
	    // 3 units along the camera-to-aim direction.
	    m_vKillCamDstPos = Vector3.Lerp(m_vKillCamDstPos, m_KillCamTarget.GetCenterPosInWorldCoords(), 0.35f);
	    Vector3 vDstPosMinusSrcPos = m_vKillCamTargetPos - m_vKillCamSrcPos;
	    float distanceToTarget = vDstPosMinusSrcPos.magnitude;
	    Vector3 vDirectionToTarget = vDstPosMinusSrcPos.normalized;
	    float rewindStopDistance = 3.0f;
	    m_vKillCamDstPos = m_vKillCamDstPos - vDirectionToTarget * rewindStopDistance;
	    
	    m_vKillCamInitialCenterPos = m_KillCamTarget.GetCenterPosInWorldCoords();
	    m_vKillCamSmoothedCentrePos = m_vKillCamInitialCenterPos;
	    
	    m_fKillCamDistanceToTarget = (m_vKillCamTargetPos - m_vKillCamGunPos).magnitude;
	    
	    // If the camera is already within 3 units, it starts 0.5 behind the destination and the
	    // heights largely swap: source Y 0 and destination Y 1 become 0.7 and 0.3.
	    if (distanceToTarget <= rewindStopDistance)
	    {
	        m_vKillCamSrcPos = m_vKillCamDstPos - vDirectionToTarget * 0.5f;
	        
	        float temp = Mathf.Lerp(m_vKillCamDstPos.y, m_vKillCamSrcPos.y, 0.3f);
	        m_vKillCamDstPos.y = Mathf.Lerp(m_vKillCamSrcPos.y, m_vKillCamDstPos.y, 0.3f);
	        m_vKillCamSrcPos.y = temp;
	    }

        //look at the target, then kick up a bit of an angle by rotating the looknode
        m_ZoomLookNode.transform.LookAt(m_KillCamTarget.GetCenterPosInWorldCoords());
        m_ZoomLookNode.transform.Rotate (m_ZoomLookNode.transform.forward, 5.0f);
	    
        // Tracer weapons start with the tracer hidden until Update lengthens it; other weapons
        // spawn a bullet object aimed from gun to aim point.
        if (m_Player.GetWeapon().UsesTracers() == true)
        {
            PTTracer.SetTracerDistanceOverride(0.0f);  //completely hide the tracer, at first
            m_KillCam_Bullet = null;
        }
        else
        {
            m_KillCam_Bullet = GlobalPrefabs.Instantiate("KillCam_Bullet", m_vKillCamGunPos, 
                                                         Quaternion.LookRotation(m_vKillCamTargetPos - m_vKillCamGunPos)).GetComponent<PTKillCam_Bullet>();
        }
        
        // Clears the collision hold so the first Update records a fresh position.
        m_bKillCamHitSomething = false;
        m_bKillCamFirstUpdate = true;
        
        SoundManager.Play(SoundManager.ESound.KillCam_Whoosh);
	}
	
	public void EndKillCam()
	{
	    // Puts the zoom-look node back at identity local pose so gameplay rotations start clean,
	    // clears the tracer override, despawns any bullet, and restores the head collider that
	    // InitKillCam disabled.
	    m_CurrentMode = ECameraMode.Gameplay;
	    m_ZoomLookNode.transform.localPosition = Vector3.zero;
	    m_ZoomLookNode.transform.localRotation = Quaternion.identity;
	    m_KillCamTarget = null;
	    
	    PTTracer.SetTracerDistanceOverride(-1.0f);
	    
        if (m_KillCam_Bullet != null)
        {
            m_KillCam_Bullet.Despawn();
            m_KillCam_Bullet = null;
        }

		//re-enable the head collider
		m_HeadNode.collider.enabled = true;
	}
	
	public void InitKillCam(PTShootableGameObject shootable, PTShotInfo shot)
	{
	    //set the shootable, which in turn will set up particles for when the intro is over
	    m_KillCamTarget = shootable;
	    m_KillCamTarget.DelayDamageEffects(true);
	    
	    //get a position which is some of the way between the hit point and the zombie's looking/centre pos
	    m_vKillCamTargetPos = Vector3.Lerp(shot.rh.point, shot.rh.collider.bounds.center, 0.33f);
	    m_vKillCamDstPos = shot.rh.point;
	    
	    // Integer range excludes the top, giving 0..255; only bits 0 and 1 are read.
	    m_uKillCamRandomFlags = (uint)UnityEngine.Random.Range(0, 0x100);

	    //disable the interference from the head col node
		m_HeadNode.collider.enabled = false;
	}
	
	public float GetKillCamTimer()
	{
	    return m_fKillCamTimer;
	}
	
	public float GetKillCamTimeScale()
	{
	    // 0 until the timer reaches death time, then rising to 1 at 0; death time 2 and timer 0.5
	    // give 0.75.
	    if (m_fKillCamTimer > m_fKillCamDeathTime)
	    {
	        return 0f;
	    }
        return (1.0f - m_fKillCamTimer / m_fKillCamDeathTime);
    }
	//////////////////////////////////////////////////////////////////////////////
	
	/// <summary>
	/// Reset's camera look vectors to whatever we're looking at right now
	/// </summary>
	protected void InitCameraTarget()
	{
		// Zero weight makes the next UpdateCameraTarget snap both look vectors to the current
		// frame instead of smoothing.
		m_fCameraTargettingLerp = 0.0f;
	}

	/// <summary>
	/// Updates a virtual camera 'target'
	/// </summary>
	/// <param name="fTimeStep">Time in seconds since the last update</param>
	protected void UpdateCameraTarget(float fTimeStep)
	{
		// While the parent animates or blends, entities are ignored and the look falls back to
		// forward.
		bool bCameraAnimating = IsCameraAnimating();

		//camera looks at nearby enemies
		var activeTransforms = m_Gameplay.GetEntityManager().GetActiveShootables();
		Vector3 lookVec = new Vector3(0,0,0);
		int entityCountWithWithInfluence = 0;

		if(!bCameraAnimating)
		{
			//camera looks at entities
			for(int transformIt=0; transformIt<activeTransforms.Count; transformIt++)
			{
				PTShootableGameObject go = activeTransforms[transformIt];
				if(go.AffectsCameraLook() == true)
				{
					entityCountWithWithInfluence++;
					
					//weight by distance
					Vector3 newVec = go.GetCenterPosInWorldCoords() - m_CamParent.transform.position;
					float distVal = newVec.magnitude;
					
					float minDist = 0.5f;
					float distMod = 1.0f;
					if(distVal < 10.0f)
					{
						distMod = 1.0f + ((10.0f-distVal) * minDist);
					}
					
					newVec.Normalize(); //may be redundant
					lookVec += newVec * distMod;
				}
			}
		}
		
		//camera look defaults to forward if no entities have influence
		if(entityCountWithWithInfluence == 0)
		{
			// No contributing entity: forward of the look-at node while zoomed, otherwise the
			// parent's forward.
			if (m_bZoom)
			{
				lookVec = m_LookAtNode.transform.forward;
			}
			else
			{
				lookVec = m_CamParent.transform.forward;
			}
		}
		
		//normalize this at all times
		lookVec.Normalize();

		var srcCameraLook = lookVec;
		var camForward = m_CamParent.transform.forward;
		var worldMatrix = m_CamParent.transform.localToWorldMatrix;
		var invWorldMatrix = worldMatrix.inverse;
		
		//convert into object space
		srcCameraLook.Normalize();
		// Converted into the parent's local space so the smoothed vectors stay valid while the
		// parent moves.
		srcCameraLook = invWorldMatrix.MultiplyVector(srcCameraLook);
		camForward = invWorldMatrix.MultiplyVector(camForward);
		// Horizontal part becomes the bisector of look and forward, then the original height is
		// restored: looking right (1,0,0) with forward (0,0,1) gives 45 degrees.
		var yVal = srcCameraLook.y;
		srcCameraLook += camForward; //'reflect' the camera lookvec
		srcCameraLook.y = 0;
		srcCameraLook.Normalize();
		srcCameraLook.y = yVal;
		srcCameraLook.Normalize();
		
		// At zero weight both vectors snap; otherwise two smoothing stages follow.
		if(m_fCameraTargettingLerp <= 0.0f)
		{
			m_vCameraLookVector = camForward;
			m_vCameraLookVectorTarget = srcCameraLook;
		}
		else
		{
			//lerp between target and source based on camera speed (VERY funky movement here)
			float invZoomAmount = 1.0f - MathUtil.Clamp(m_fZoomAmount, 0.0f, 1.0f);
			// Both stages scale by (1 - zoom), so the look freezes at full zoom; step 0.02
			// unzoomed moves the target 3% and the look 2.5%.
			m_vCameraLookVectorTarget = Vector3.Lerp(m_vCameraLookVectorTarget, srcCameraLook, fTimeStep*1.5f*invZoomAmount);
			m_vCameraLookVector = Vector3.Lerp(m_vCameraLookVector, m_vCameraLookVectorTarget, fTimeStep*1.25f*invZoomAmount);
		}
		
		//lock to the current state of the game
		if(m_Gameplay.IsInGameplayState())
		{
			// Weight rises to 1 over a second in gameplay state and falls back during the intro.
			m_fCameraTargettingLerp = MathUtil.Min(1.0f, m_fCameraTargettingLerp + fTimeStep);
		}
		else
		{
			m_fCameraTargettingLerp = MathUtil.Max(0.0f, m_fCameraTargettingLerp - fTimeStep);
		}
				
		
		Vector3 finalLookVal = Vector3.Lerp(camForward, m_vCameraLookVector, MathUtil.SmoothStep(m_fCameraTargettingLerp));
		
		//camForward is in localspace, so we need it to convert to worldspace
		Vector3 lookVal = m_CamParent.transform.position + worldMatrix.MultiplyVector(finalLookVal);

		m_LookAtNode.transform.LookAt(lookVal);
	}

	/// <summary>
	/// Adds the current weapon's recoil strength to the camera recoil
	/// </summary>
	public void ApplyRecoil()
	{
		// Only the target rises here; Update eases m_fRecoil toward it and decays it.
		m_fTargetRecoil += m_Player.GetWeapon().GetRecoilStrength();
	}

	public void PlayHitAnim()
	{
		// Needs the clip added by LateInit.
		m_HeadNode.animation.Play("HitAnim");
	}

	public void PlayDeathAnim()
	{
		m_HeadNode.animation.Play("DeathAnim");
	}

	public GameObject GetGunObject()
	{
		return m_GunPositionObject;
	}

	/// <summary>
	/// Transition the camera position/orientation from source to destination
	/// </summary>
	/// <param name="src">Source camera</param>
	/// <param name="dst">Destination camera</param>
	public void BeginCameraPositionBlend(GameObject src, GameObject dst)
	{
		// Source pose is the look-at node's current world pose, so the blend starts exactly where
		// the view is now.
		m_CameraPositionBlendSourcePos = m_LookAtNode.transform.position;
		m_CameraPositionBlendSourceRot = m_LookAtNode.transform.rotation;
		m_CameraPositionBlendDest = dst;

		// Any special blend should take precidence over a primitive blend request
		if (null == m_AnimBlend_State)
		{
		    // Without a selected path state a 1.5-second procedural blend starts; with one the
		    // timer is zeroed and the clip drives the blend.
		    m_fCameraPositionBlendTimer = 1.0f;
		}
		else
		{
		    m_fCameraPositionBlendTimer = 0;
		}
	    
		// Resets and refreshes the look, then poses the blend parent with a zero step so it is
		// placed before the head node is parented to it.
		InitCameraTarget();
		UpdateCameraTarget(0.0f);	
		UpdateCameraPositionBlend(0.0f);
	}

    /// <summary>
    /// Handles the interpolation of camera attributes
    /// </summary>
    /// <param name="fTimeStep">Time in seconds since the last update</param>
    public void UpdateCameraPositionBlend(float fTimeStep) 
	{
		// animation 
		if(null != m_AnimBlend_State)
		{
			// Clip time elapsed; a disabled state counts as finished so the blend ends at the
			// destination.
			float fClipLength = m_AnimBlend_State.clip.length;
			float fClipTimeElapsed = m_AnimBlend_State.normalizedTime * fClipLength;
			if(!m_AnimBlend_State.enabled)
			{
				fClipTimeElapsed = fClipLength;
			}
			
			// Within the blend-in seconds the pose moves from the source pose to the path object,
			// smoothstepped.
			if(fClipTimeElapsed < m_AnimBlend_BlendIn)
			{
				float fBlendT = Mathf.SmoothStep(0.0f, 1.0f, fClipTimeElapsed/m_AnimBlend_BlendIn);
				Vector3 vSrc = m_CameraPositionBlendSourcePos;
				Quaternion qSrc = m_CameraPositionBlendSourceRot;
				
				m_CameraPositionBlendParent.transform.position = Vector3.Lerp(vSrc, m_AnimBlend_Anim.transform.position, fBlendT);
				m_CameraPositionBlendParent.transform.rotation = Quaternion.Slerp(qSrc, m_AnimBlend_Anim.transform.rotation, fBlendT);
			}
			else if(fClipTimeElapsed > (fClipLength-m_AnimBlend_BlendOut))
			{
				// Within the final blend-out seconds it moves from the path back to the
				// destination: clip 5, blend-out 1, elapsed 4.5 gives 0.5 before smoothstep.
				float fBlendT = Mathf.SmoothStep(0.0f, 1.0f, (fClipLength-fClipTimeElapsed)/m_AnimBlend_BlendOut);
				Vector3 vDst = m_CameraPositionBlendDest.transform.position;
				Quaternion qDst = m_CameraPositionBlendDest.transform.rotation;
				
				m_CameraPositionBlendParent.transform.position = Vector3.Lerp(vDst, m_AnimBlend_Anim.transform.position, fBlendT);
				m_CameraPositionBlendParent.transform.rotation = Quaternion.Slerp(qDst, m_AnimBlend_Anim.transform.rotation, fBlendT);
			}
			else
			{
				m_CameraPositionBlendParent.transform.position = m_AnimBlend_Anim.transform.position;
				m_CameraPositionBlendParent.transform.rotation = m_AnimBlend_Anim.transform.rotation;				
			}
			
			// Once the clip stops, the state is rewound and released so later blends use the
			// timer.
			if(!m_AnimBlend_State.enabled)
			{
				m_AnimBlend_State.normalizedTime = 0.0f;
				m_AnimBlend_State = null;
				m_AnimBlend_Anim = null;
			}			
		}
		
		// procedural
		// linear interpolation over time
		if(m_fCameraPositionBlendTimer > 0.0f)
		{
	        // Timer falls by step / 1.5, so 1 to 0 takes 1.5 seconds; its smoothstep weights the
	        // source, moving the parent from source to the destination's live pose.
	        float fCameraPositionBlendLength = 1.5f;
			m_fCameraPositionBlendTimer = MathUtil.Max(0.0f, m_fCameraPositionBlendTimer - fTimeStep/fCameraPositionBlendLength);
	
			float fLerp = MathUtil.SmoothStep(m_fCameraPositionBlendTimer);
			
			m_CameraPositionBlendParent.transform.position = Vector3.Lerp(m_CameraPositionBlendDest.transform.position, m_CameraPositionBlendSourcePos, fLerp);
			m_CameraPositionBlendParent.transform.rotation = Quaternion.Slerp(m_CameraPositionBlendDest.transform.rotation, m_CameraPositionBlendSourceRot, fLerp);
		}
    }	
	
	public float GetIntroCameraTimeLeft()
	{
		var fRetVal = 0.0f;

       	// Remaining time of the first enabled state on the current parent's Animation, or 0 if
       	// none.
       	Animation anim = m_CamParent.GetComponent<Animation>();
		if(anim != null)
		{
		    foreach (AnimationState state in anim)
			{
				if(state.enabled)
				{
					fRetVal = state.length-state.time;
					break;
				}
			}
		}

		return fRetVal;
	}
	
	private bool IsCameraAnimating()
	{
		bool bRetVal = false;
		
       	// True when any parent animation state is enabled or either blend kind is active.
       	Animation anim = m_CamParent.GetComponent<Animation>();
		if(anim != null)
		{
		    foreach (AnimationState state in anim)
			{
				if(state.enabled)
				{
					bRetVal = true;
					break;
				}
			}
		}
		
		//active blend?
		if(m_fCameraPositionBlendTimer > 0.0f || null != m_AnimBlend_Anim)
		{
			bRetVal = true;
		}
		
		return bRetVal;
	}

	//X is screen width in pixel units
	//Y is screen height in pixel units
	//Z is gun size in approximated pixel units
	public void InitZoom(Vector3 vPixelPosStart, Vector3 vPixelPosEnd)
	{
	    // Pixel coordinates become offsets from screen centre as fractions: x 960 on a 1280-wide
	    // screen gives 0.25. Drag state is cleared for the new zoom.
	    m_fZoomRotXScale = (vPixelPosStart.x / ScreenResizeManager.width) - 0.5f;
		m_fZoomRotYScale = (vPixelPosStart.y / ScreenResizeManager.height) - 0.5f;
		m_fZoomRotYScaleEnd = (vPixelPosEnd.y / ScreenResizeManager.height) - 0.5f;
		
		m_vLookDrag = Vector2.zero;
		m_vEdgeDrag = Vector2.zero;
	}

	public void Zoom(bool bEnable, float fZoom)
	{
		if(bEnable == true)
		{
			// Acts only on the edge into zoom: records start progress, weapon FoV scale and
			// zoom-out speed, and captures the current rotation and FoV as the zoom base.
			if(m_bZoom == false)
			{
				m_fZoomStartAmount = m_fZoomAmount;
				m_fZoomedFoVScale = m_Player.GetWeapon().GetZoomedFOVScale();
				
				m_fZoomOutSpeed = m_Player.GetWeapon().GetZoomOutSpeed();
				m_bZoom = true;
				
				m_qZoomTransformSrc = m_ZoomLookNode.transform.localRotation;
				m_fZoomStartFoV = m_Camera.camera.fieldOfView;
			}
		}
		else
		{
			// On the edge out of zoom, scope and screen offsets are cleared and the current
			// rotation captured so Update eases from it back to identity.
			if(m_bZoom)
			{
				m_fScopeLookY = 0;
				m_fScopeLookX = 0;

				m_fZoomRotYScale = 0; //HAS to be, else we get invalid results
				m_fZoomRotXScale = 0; //HAS to be, else we get invalid results
				m_qZoomTransformSrc = m_ZoomLookNode.transform.localRotation;
				m_fZoomStartFoV = m_fUnzoomedFoV;
				m_bZoom = false;
			}
		}
	}

	public void ResetZoom()
	{
		// Drops zoom at once with progress 0, leaving m_qZoomTransformSrc as it was.
		m_bZoom = false;
		m_fZoomAmount = 0f;
		m_fScopeLookY = 0;
		m_fScopeLookX = 0;
		
		m_fZoomRotYScale = 0; //HAS to be, else we get invalid results
		m_fZoomRotXScale = 0; //HAS to be, else we get invalid results
		m_fZoomStartFoV = m_fUnzoomedFoV;
	}
	
	public void Drag(Vector3 vMouseDownPos, Vector3 vMousePos)
	{
		Weapon pWeapon = m_Player.GetWeapon();
		float fTimeStep = Gameplay.GetInstance().GetUnpausableDeltaTime();
		
		
		// Both positions are mapped to -1..1 across the screen; the drag vector is their
		// difference times the weapon's scroll amount.
		vMouseDownPos.x = Mathf.Clamp(((vMouseDownPos.x/ScreenResizeManager.width)*2.0f)-1.0f, -1.0f, 1.0f);
		vMouseDownPos.y = Mathf.Clamp(((vMouseDownPos.y/ScreenResizeManager.height)*2.0f)-1.0f, -1.0f, 1.0f);
		
		vMousePos.x = Mathf.Clamp(((vMousePos.x/ScreenResizeManager.width)*2.0f)-1.0f, -1.0f, 1.0f);
		vMousePos.y = Mathf.Clamp(((vMousePos.y/ScreenResizeManager.height)*2.0f)-1.0f, -1.0f, 1.0f);		
		
		float fZoomDragAmount = pWeapon.m_ZoomScrollAmount;
		float fZoomEdgeDragAmount = pWeapon.m_ZoomEdgeScrollAmount;

		Vector2 v = new Vector2();
		v.x = (vMousePos.x - vMouseDownPos.x) * fZoomDragAmount;
		v.y = (vMousePos.y - vMouseDownPos.y) * fZoomDragAmount;
		
		//screen borders
		float fDeadZone = 0.075f;
		float fEdgeThreshold = 0.15f;
		float fYOffsetLookAt = 0.15f;

		// Edge strength ramps 0..1 from 0.225 inside an edge over 0.15: x = 0.85 gives (0.85 -
		// 0.775) / 0.15 = 0.5, and the outer 0.075 is full strength.
		float fDeadEdge = fDeadZone + fEdgeThreshold;
		float fAntiDeadEdge = 1.0f - fDeadEdge;

		float fHorizontal = 0.0f;
		float fVertical = 0.0f;

		if (vMousePos.x > 1.0f - fDeadEdge)
		{
			fHorizontal = Mathf.Min(1.0f, (vMousePos.x - fAntiDeadEdge) / fEdgeThreshold);
		}
		if (vMousePos.x < -1.0f + fDeadEdge)
		{
			fHorizontal = -Mathf.Min(1.0f, (-vMousePos.x - fAntiDeadEdge) / fEdgeThreshold);
		}
		if (vMousePos.y < -1.0f + fDeadEdge)
		{
			fVertical = -Mathf.Min(1.0f, (-vMousePos.y - fAntiDeadEdge) / fEdgeThreshold);
		}

		// Top-edge check uses Y shifted up by 0.15, so its region starts at 0.625; the bottom
		// check ran before the shift.
		vMousePos.y += fYOffsetLookAt;
		if (vMousePos.y > 1.0f - fDeadEdge)
		{
			fVertical = Mathf.Min(1.0f, (vMousePos.y - fAntiDeadEdge)/fEdgeThreshold);
		}

		if (fHorizontal == 0.0f)
		{
			// Away from an edge the accumulated drag shrinks by 25% of the time step per frame;
			// near one it grows by strength × time step, clamped to -1..1.
			m_vEdgeDrag.x = m_vEdgeDrag.x * (1.0f - (fTimeStep * 0.25f));
		}  
		else
		{
			m_vEdgeDrag.x = Mathf.Clamp(m_vEdgeDrag.x + (fHorizontal * fTimeStep), -1.0f, 1.0f);
		}

		if (fVertical == 0.0f)
		{
			m_vEdgeDrag.y = m_vEdgeDrag.y * (1.0f - (fTimeStep * 0.25f));
		}
		else
		{
			m_vEdgeDrag.y = Mathf.Clamp(m_vEdgeDrag.y + (fVertical * fTimeStep), -1.0f, 1.0f);
		}
		
		v += (m_vEdgeDrag * fZoomEdgeDragAmount);
		// Look drag eases 5 × delta toward the combined mouse and edge offset.
		m_vLookDrag = Vector2.Lerp(m_vLookDrag, v, fTimeStep * 5.0f);
	}
	
	public void SetScopeLook(float fXAngle, float fYAngle)
	{
		// Degrees, applied only in fixed-crosshair zoom and cleared when zoom ends.
		m_fScopeLookX = fXAngle;
		m_fScopeLookY = fYAngle;		
	}

	public float GetZoomAmount()
	{
		return m_fZoomAmount;
	}

	/// <summary>
	/// Calculates the initial FoV so that narrower screens keep the view of a 1.5 aspect ratio
	/// </summary>
	/// <param name="fOriginalFoV">FoV in degrees</param>
	/// <returns>FoV in degrees as a function of window aspect ratio</returns>
	private float CalculateUnzoomedFoV(float fOriginalFoV)
	{
		// Aspect at or above 1.5 keeps the given FoV; narrower windows convert it to the
		// horizontal FoV at 1.5 and back to a vertical FoV at the real aspect, keeping the 1.5
		// view's horizontal extent.
		float aspect = (float)ScreenResizeManager.width / (float) ScreenResizeManager.height;

		float WidescreenAspect		= 1.5f;

		if(aspect < WidescreenAspect)
		{
			float originalHFoV = MathUtil.HorizFOVfromVertFOV(fOriginalFoV, WidescreenAspect);
			float newFov = MathUtil.HorizFOVfromVertFOV(originalHFoV, 1.0f/(aspect));
			return newFov;
		}

		return fOriginalFoV;
	}
	
	public GameObject GetPlayerPositionObject()
	{
		// The look-at node carries the player's aim direction without zoom rotation.
		return m_LookAtNode;
	}
	
	public Camera GetCamera()
	{
		return m_Camera.camera;
	}
	
	public Camera GetBlurCamera()
	{
		return m_BlurCamera.camera;
	}
	
	public Camera GetActiveCamera()
	{
		// Delegates to LowResCamera; null if that component is absent.
		LowResCamera cam = m_Camera.GetComponent<LowResCamera>();
		if(cam != null)
		{
			return cam.GetActiveCamera();
		}
		return null;
	}
	
	public Camera GetUnzoomedCamera()
	{
		// Never renders; it only holds the unzoomed FoV for projection.
		return m_LookAtNode.camera;
	}
	
	public bool IsNightVisionEnabled()
	{
		// True only when LateInit added night vision and the effect component is currently
		// enabled.
		return m_NightVision != null && m_NightVision.enabled;
	}
}
