/*
 * At Start, switches on every listed on-node and then switches off every listed off-node, so a
 * node in both lists ends inactive.
 */
using UnityEngine;

public class PTTurnOnOff : MonoBehaviour 
{
	[HideInInspector] public GameObject			m_TargetNode;  
	public PTTriggerableNode[]	m_TriggerOnNodes;
	public PTTriggerableNode[]	m_TriggerOffNodes;
	
	void Start()
	{
		// Turn on nodes
		for (int i = 0; i < m_TriggerOnNodes.Length; ++i)
		{ 
			m_TriggerOnNodes[i].TriggerOn();
		}

		// Turn off nodes
		for (int i = 0; i < m_TriggerOffNodes.Length; ++i)
		{ 
			m_TriggerOffNodes[i].TriggerOff();
		}
	}
}
