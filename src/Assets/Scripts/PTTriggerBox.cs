/*
 * Fires a one-shot trigger when the main camera, or a chosen kind of live shootable, is strictly
 * inside the attached box collider. Start caches the collider and disables it, so containment is
 * tested by hand in Update rather than through physics events. On trigger it may fail the stage,
 * plays audio and starts an animation. Update then disables this component once the audio has
 * finished.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
public class PTTriggerBox : MonoBehaviour
{
	public PTTriggerObject m_TriggerObject;
	public PTTriggerAction m_TriggerAction;
	public PTTriggerableAnim m_TriggerableAnim;
	public AnimationClip m_AnimClip;
	public AudioSource m_AudioToPlay;
	
	public string m_FailureMessageTextID = "STR_FAILURE_ZOMBIEGOTPAST";
	public float m_FailureDelay = 1.0f;
	
	private BoxCollider	 		m_BoxColl;
	private AudioSource 		m_AudioSrc;
	private bool 				m_bTriggered;
	private EntityManager 		m_EntityMgr;
	private GameObject	  		m_AnimTarget; 
	private Animation	  		m_Anim;

	void Start()
	{
		m_BoxColl   = collider as BoxCollider;
		// An explicit m_AudioToPlay takes precedence over this object's own AudioSource.
		m_AudioSrc  = m_AudioToPlay != null ? m_AudioToPlay : audio;

		// Get the entity manager
		m_EntityMgr = Gameplay.GetInstance().GetEntityManager();
		if (m_TriggerableAnim != null)
		{
			m_AnimTarget  = m_TriggerableAnim.gameObject;
			m_Anim        = m_AnimTarget.GetComponent <Animation>();
		}

		if (m_BoxColl)
		{
			m_BoxColl.enabled = false;
		}
	}
		
	void Update() 
	{
		if (m_bTriggered)
		{
			// After triggering, the component stays enabled only while its audio plays, then turns
			// itself off.
			if (m_AudioSrc == null || !m_AudioSrc.isPlaying)
			{
				enabled = false;
			}
			return;
		}
		
		// If the main camera has entered the box...
		if (m_TriggerObject == PTTriggerObject.MainCamera)
		{
			Vector3 camPos = Gameplay.GetInstance().GetPlayer().GetCamera().transform.position;
			if (WorldPosInTriggerBox(camPos) == true)
			{
				m_bTriggered = true;
				OnTrigger();
			}
		}
		// Loop through all our entities to see if a shootable has triggered us
		else
		{
			// Only trigger things in gameplay state
			if (!Gameplay.GetInstance().IsInGameplayState())
			{
				return;
			}
			
			// Shootables are checked in list order, and the m_bTriggered check below lets only the
			// first one found inside fire the trigger.
			List < PTShootableGameObject > activeShootables = m_EntityMgr.GetActiveShootables();
			for (int i = 0; i < activeShootables.Count; ++i)
			{
				PTShootableGameObject shootable = activeShootables[i];
				
				// Ignore things that no one cares about as far as we are concerned
				if (shootable.GetType() == typeof (PTShootableBreakable)   ||
					shootable.GetType() == typeof (PTShootableRigidBody)) 
				{
					continue;
				}
				
				// Breakables and rigid bodies were skipped by exact type, so their subclasses
				// still reach this switch.
				bool bCareAboutThisTrigger = false;
				
				switch (m_TriggerObject)
				{
				case PTTriggerObject.EnemyCharacter:
				{
					PTShootableWaypointedCharacter character = shootable as PTShootableWaypointedCharacter;
					bCareAboutThisTrigger |= (character != null && character.IsAlive() && !character.IsFriendly());
					break;
				}
				case PTTriggerObject.FriendlyCharacter:
				{
					PTShootableWaypointedCharacter character = shootable as PTShootableWaypointedCharacter;
					bCareAboutThisTrigger |= (character != null && character.IsAlive() && character.IsFriendly());
					break;
				}
				case PTTriggerObject.WaypointedBreakable:
				{
					PTShootableWaypointedBreakable shootBreakable = shootable as PTShootableWaypointedBreakable;
					bCareAboutThisTrigger |= (shootBreakable != null);
					break;
				}
				default:
					break;
				}
				
				// Find out if this thing has entered our trigger box
				if (bCareAboutThisTrigger && m_bTriggered == false)
				{					
					Vector3 shootableCenter = shootable.GetCenterPosInWorldCoords();
					if (WorldPosInTriggerBox(shootableCenter) == true)
					{
						m_bTriggered = true;
						OnTrigger();
					}
				}
			}
		}
	}
	
	bool WorldPosInTriggerBox(Vector3 vWorldPos)
	{
		// The point is moved into the collider's local space and offset by its centre, so the
		// box's rotation and scale are honoured; points exactly on a face count as outside.
		Vector3 vLocal	= m_BoxColl.transform.InverseTransformPoint(vWorldPos);
		vLocal			-= m_BoxColl.center;
		Vector3 vExtents = m_BoxColl.size * 0.5f;
		bool bInside	= (vLocal.x < vExtents.x && vLocal.x > -vExtents.x &&
							vLocal.y < vExtents.y && vLocal.y > -vExtents.y &&
							vLocal.z < vExtents.z && vLocal.z > -vExtents.z);	
		return bInside;
	}
		
	void OnTrigger()
	{
		Debug.Log("PTTriggerBox '" + name + "' triggered!");
		if (m_TriggerAction == PTTriggerAction.FailMission) 
		{
			GameModeShootingGallery gm = Gameplay.GetInstance().GetGameMode() as GameModeShootingGallery;
			// For FailMission, no audio or animation runs unless the game mode is a shooting
			// gallery that accepts the stage failure; m_bTriggered stays set either way.
			if (gm == null || !gm.TriggerStageFailed(m_FailureMessageTextID, m_FailureDelay))
			{
				return;
			}
		}
		
		if (m_AudioSrc != null)
		{
			m_AudioSrc.Play();
		}
		
		if (m_TriggerAction == PTTriggerAction.TriggerAnim)
		{
			if (m_TriggerableAnim != null)
			{
				if (m_AnimClip != null)
				{
					// A named clip plays on the target's Animation component fetched in Start;
					// without a clip, the target's own Trigger restarts its animations.
					m_Anim.PlayQueued(m_AnimClip.name, QueueMode.PlayNow);
				}
				else
				{
					m_TriggerableAnim.Trigger();
				}
			}
		}
	}
}
