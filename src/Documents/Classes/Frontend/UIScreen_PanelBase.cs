using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A screen that shows a row of panels made from one prefab (the shop screens). Start makes the panel list
/// match m_NumPanels; a subclass fills the panels in InitPanels each time the screen comes in.
/// </summary>
public class UIScreen_PanelBase : UIScreen
{
	public GameObject	m_PanelPrefab;
	public UIGrid		m_Grid;
	public int			m_NumPanels = 0;

	protected List<GameObject> m_PanelList = new List<GameObject>();

	public virtual void InitPanels()
	{
	}

	public void Start()
	{
		Transform parent = (m_Grid != null) ? m_Grid.transform : transform;
		// Grows or shrinks the list to exactly m_NumPanels, so calling this again from Enter does
		// no work once the count matches. New panels start hidden.
		while (m_PanelList.Count < m_NumPanels)
		{
			GameObject panel = (GameObject)Instantiate(m_PanelPrefab);
			panel.name = "Panel" + m_PanelList.Count;
			panel.transform.parent = parent;
			panel.transform.localPosition = Vector3.zero;
			panel.transform.localScale = Vector3.one;
			NGUITools.SetActive(panel, false);
			m_PanelList.Add(panel);
		}
		while (m_PanelList.Count > m_NumPanels)
		{
			// Removes from the end, so the remaining panels keep their index-based names.
			Destroy(m_PanelList[m_PanelList.Count - 1]);
			m_PanelList.RemoveAt(m_PanelList.Count - 1);
		}
		if (m_Grid != null)
		{
			m_Grid.Reposition();
		}
	}

	public override void Enter()
	{
		Start();
		InitPanels();
		if (m_Grid != null)
		{
			m_Grid.Reposition();
		}
	}
}
