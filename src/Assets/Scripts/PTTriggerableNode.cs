/*
 * Activates or deactivates this object on request, tracking its state from Awake so that repeated
 * calls in the same direction are ignored.
 */
using UnityEngine;

public class PTTriggerableNode : MonoBehaviour 
{
	private bool m_bTriggered;
	
	void Awake()
	{	
		m_bTriggered = gameObject.activeSelf;
	}

	public void TriggerOn()
	{
		if (!m_bTriggered)
		{		
			gameObject.SetActive(true);
			m_bTriggered = true;
		}
	}

	public void TriggerOff()
	{
		if (m_bTriggered)
		{
			gameObject.SetActive(false);
			m_bTriggered = false;
		}
	}
}
