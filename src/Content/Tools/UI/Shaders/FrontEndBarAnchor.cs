/*
 * Sets an object's x to the left edge, right edge or centre of the UIRoot's virtual width, or in
 * Width mode sets its UIWidget to that width. It recalculates when the screen size hash, mode or
 * parent changes.
 */
using UnityEngine;
[ExecuteInEditMode]
public class FrontEndBarAnchor : MonoBehaviour 
{
	
	public enum FrontEndBarAnchorMode
	{
		Left,
		Right,
		Width,
		Center,
		OffsetCenter,
	};
	
	public UIRoot m_UIRoot;
	
	public FrontEndBarAnchorMode m_Mode;
	
	private int		m_iScreenSizeHash;
	private FrontEndBarAnchorMode m_curMode;
	private Transform m_parent;
	
	// Use this for initialization
	void Start () 
	{
		Recalc();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( ScreenResizeManager.ScreenSizeHash != m_iScreenSizeHash ||
			m_Mode != m_curMode || 
			transform.parent != m_parent )
		{
			m_iScreenSizeHash = ScreenResizeManager.ScreenSizeHash;
			Recalc();
		}
	}
		
	void Recalc()
	{
		
		// Example: activeHeight 720 at 1024x768 gives a width of 960, so Left gives x = -480 and
		// Right gives 480.
		float fRealWidth = m_UIRoot.activeHeight * ((float)ScreenResizeManager.width / (float)ScreenResizeManager.height );
		
		Vector3 v3Pos = transform.localPosition;
		
		if( m_Mode == FrontEndBarAnchorMode.Left )
		{
			
			v3Pos.x = -fRealWidth * 0.5f;
		}
		else if( m_Mode == FrontEndBarAnchorMode.Right )
		{
			v3Pos.x = fRealWidth * 0.5f;
		}
		else if( m_Mode == FrontEndBarAnchorMode.Center )
		{
			v3Pos.x = 0;	
		}
		else if( m_Mode == FrontEndBarAnchorMode.Width )
		{
			UIWidget uiWidget = GetComponent<UIWidget>();
			if( uiWidget != null )
			{
				uiWidget.width = (int)fRealWidth;
			}
		}
		else if( m_Mode == FrontEndBarAnchorMode.OffsetCenter )
		{
			// OffsetCenter and Width leave the position unchanged; only the tracked mode and
			// parent are updated.
			v3Pos.x = transform.localPosition.x;
		}
			
		
		transform.localPosition = v3Pos;
		
		m_curMode = m_Mode;
		m_parent = transform.parent;
	}
}
