/*
 * Places an object relative to its UIRoot's centre using fractional anchors, where 0 is the left
 * or bottom edge and 1 the right or top. It recalculates at Start and whenever the screen size
 * hash or an anchor changes, including in the editor.
 */
using UnityEngine;
[ExecuteInEditMode]
public class FrontEndAnchor : MonoBehaviour 
{
	public UIRoot m_UIRoot;
	public float m_XAnchor;
	public float m_YAnchor;
	
	int  m_iScreenSizeHash;
	 
	float m_fXAnchorPrev = -1;
	float m_fYAnchorPrev = -1;
	
	// Use this for initialization
	void Start () 
	{
		if( m_UIRoot == null )
		{
			FindUIRoot( gameObject );
		}
		
		DebugUtil.Assert( m_UIRoot != null, "UIAnchor has no UIRoot parent!" );
		
		Recalc();
	}
	
	
	/// <summary>
	/// Walks up the parents to the first UIRoot, leaving it null if none is found.
	/// </summary>
	void FindUIRoot(GameObject child)
	{
		UIRoot root = child.GetComponent<UIRoot>();
		
		if( root != null )
		{
			m_UIRoot = root;
		}
		else
		{
			if( child.transform.parent != null )
			{
				FindUIRoot( child.transform.parent.gameObject);
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( ScreenResizeManager.ScreenSizeHash != m_iScreenSizeHash ||
		    m_XAnchor != m_fXAnchorPrev ||
			m_YAnchor != m_fYAnchorPrev)
		{
			m_iScreenSizeHash = ScreenResizeManager.ScreenSizeHash;
			Recalc();
		}
	}
	
	public void Recalc()
	{
		float realHeight = m_UIRoot.activeHeight;
		// Example: activeHeight 720 at 1920x1080 gives a width of 1280, so an x anchor of 0.75
		// gives x = 320.
		float realWidth = realHeight * ((float)ScreenResizeManager.width / (float)ScreenResizeManager.height);
		
		Vector3 v3Pos = Vector3.zero;
		v3Pos.x = realWidth * (m_XAnchor - 0.5f);
		v3Pos.y = realHeight * (m_YAnchor - 0.5f);
		transform.localPosition = v3Pos;
		
		m_fXAnchorPrev = m_XAnchor;
		m_fYAnchorPrev = m_YAnchor;
	}
}
