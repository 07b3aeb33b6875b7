/*
 * Counts time from its first Update and, once more than m_TriggerDelay seconds have passed, plays
 * m_AnimClip on the target's Animation or else calls the target's Trigger, then disables itself.
 */
using UnityEngine;

public class PTTriggerInCutscene : MonoBehaviour 
{
    [HideInInspector] public GameObject			m_AnimTarget; 
    [HideInInspector] public Animation			m_Anim;
	public PTTriggerableAnim	m_TriggerableAnim;
	public AnimationClip m_AnimClip;
	public float 				m_TriggerDelay;
	
	private float				m_fTimestep;
	private bool				m_bTriggered;

	void Start()
	{
		DebugUtil.Assert(m_TriggerableAnim != null, "PTTriggerInCutscene: You haven't assigned an object with Triggerable Anim!");
		m_AnimTarget  = m_TriggerableAnim.gameObject;
		m_Anim        = m_AnimTarget.GetComponent <Animation>();
	}
	
	void Update()
	{
		m_fTimestep += Time.deltaTime;
		
		// The operands are joined with &, so all three are evaluated each frame; none has side
		// effects.
		if  ( m_TriggerableAnim != null & m_fTimestep > m_TriggerDelay & !m_bTriggered)
		{
			if (m_AnimClip != null)
			{
				m_Anim.PlayQueued(m_AnimClip.name, QueueMode.PlayNow);
				m_bTriggered = true;
			}
			else
			{
				m_TriggerableAnim.Trigger();
				m_bTriggered = true;
			}
		}
		
		if (m_bTriggered)
		{
			this.enabled = false;
			return;
		}
	}
}
