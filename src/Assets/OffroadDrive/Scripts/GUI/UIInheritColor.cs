/*
 * When the parent's colour changes, blends BaseColor toward BaseColor times that colour; white
 * base, red parent, 0.5 gives (1, 0.5, 0.5).
 */
using UnityEngine;

public class UIInheritColor : MonoBehaviour 
{
	public UIWidget	ParentWidget;
	public Color	BaseColor = Color.white;
	public float	m_fInheritPercent = 1.0f;

    private UIWidget    m_Widget;
    Color	m_ParentCol = Color.black;

    void Start () 
	{
		m_Widget = GetComponent<UIWidget>();
	}
	
	void Update () 
	{
		if(ParentWidget)
		{
			if(m_ParentCol != ParentWidget.color)
			{
				m_ParentCol = ParentWidget.color;
				m_Widget.color = Color.Lerp(BaseColor, (BaseColor*m_ParentCol), m_fInheritPercent);
			}
		}
	}
}
