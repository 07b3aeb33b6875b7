/*
 * Hides the kill label and the listed widgets at start. Each frame it polls the global kill count
 * and reveals them, with thousands separators, once the count differs from the last value.
 */
using UnityEngine;

public class PTBackEndKillCountDisplay : MonoBehaviour
{
	// Members - Public
	public UIWidget[]			m_aWidgetsToHide;
	public UILabel				m_Label;

	
	// Members - Protected
	protected long				m_iGlobalKillCount;

	
	// Methods
	void Start()
	{
		m_Label.enabled = false;
		
		foreach(UIWidget aWidget in m_aWidgetsToHide)
		{
			aWidget.enabled = false;
		}
	}
	
	void Update()
	{
		long iNewGlobalKillCount = PTBackEnd.GetStats().GetGlobalZombieKillCount();
		
		// The stored count starts at zero, so the widgets stay hidden until a nonzero count
		// arrives.
		if(iNewGlobalKillCount != m_iGlobalKillCount)
		{
			m_iGlobalKillCount  = iNewGlobalKillCount;
			m_Label.text        = string.Format("{0:#,0}", m_iGlobalKillCount);
			
			m_Label.enabled     = true;
			
			foreach(UIWidget aWidget in m_aWidgetsToHide)
			{
				aWidget.enabled = true;
			}
		}
	}
	
}
