using UnityEngine;

[ExecuteInEditMode]
public class FrontEndBarAnchorBetween : MonoBehaviour 
{
	
	public GameObject m_LeftAnchor;
	public GameObject m_RightAnchor;
	
	float m_fX0 = -1;
	float m_fX1 = -1;
	
	// Use this for initialization
	void Start () 
	{
		if( m_LeftAnchor != null && m_RightAnchor != null )
		{
			Recalc( m_LeftAnchor.transform.position.x, m_RightAnchor.transform.position.x );
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( m_LeftAnchor != null && m_RightAnchor != null )
		{
			float x0 = m_LeftAnchor.transform.position.x;
			float x1 = m_RightAnchor.transform.position.x;
			if( x0 != m_fX0 || x1 != m_fX1 )
			{
				Recalc(x0,x1);
			}
		}
	}
	
	/// <summary>
	/// Puts this object's world x at the anchors' midpoint, e.g. anchors at 100 and 300 give 200. Y
	/// and z are untouched.
	/// </summary>
	void Recalc( float fX0, float fX1)
	{
		// Stored first so Update recalcs only when an anchor moves.
		m_fX0 = fX0;
		m_fX1 = fX1;
		
		float fX = (m_fX0+m_fX1) * 0.5f;
		
		Vector3 v3Pos = transform.position;
		
		v3Pos.x = fX;
		
		transform.position = v3Pos;
		
		// round to nearest pixel so that the UI doesn't try to break across pixels
		v3Pos = transform.localPosition;
		// After rounding, the result can differ from the exact midpoint by up to half a local
		// unit.
		v3Pos.x = Mathf.Round(v3Pos.x);
		transform.localPosition = v3Pos;
		
	}
}
