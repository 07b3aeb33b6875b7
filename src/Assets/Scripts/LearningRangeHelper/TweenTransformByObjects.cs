/*
 * A transform tween whose endpoints come from two scene objects, re-read on every update so the
 * tween follows them if they move. A null object leaves the previously set endpoint in place.
 */
using UnityEngine;

public class TweenTransformByObjects : TweenTransform 
{
	public GameObject m_ObjFrom;
	public GameObject m_ObjTo;

// Accessors
	public GameObject GetTo() 
	{
		return m_ObjTo; 
	}
	
	public GameObject GetFrom() 
	{
		return m_ObjFrom; 
	}

	public void SetTo( GameObject obj ) 
	{
		m_ObjTo = obj; 
	}
	
	public void SetFrom( GameObject obj ) 
	{
		m_ObjFrom = obj; 
	}

	public void SetTime( float fTime ) 
	{
		duration = fTime; 
	}

	protected override void OnUpdate( float factor, bool isFinished ) 
	{ 
		if ( m_ObjFrom != null )
		{
			from = m_ObjFrom.transform;
		}
		if ( m_ObjTo != null )
		{
			to = m_ObjTo.transform;
		}

		base.OnUpdate( factor, isFinished );
	}
}
