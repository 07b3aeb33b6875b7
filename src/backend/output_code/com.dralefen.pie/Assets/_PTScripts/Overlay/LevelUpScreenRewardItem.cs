/*
 * Shows or hides one reward entry. Showing activates it, restarts each tweener forward from its
 * start, and plays the particles and any attached audio when present. Hiding deactivates it and
 * resets the tweeners.
 */
using UnityEngine;

public class LevelUpScreenRewardItem : MonoBehaviour 
{
	public UILabel 					m_Value;
	public ParticleSystem			m_Particles;
	public UITweener[]				m_aTweeners;
	
	// =================================================================================

	public void Show( bool bShow )
	{
		if( bShow )
		{
			NGUITools.SetActive( gameObject, true );
			foreach( UITweener tweener in m_aTweeners )
			{
				// Play, Reset, then Play again restarts the tween from its beginning even if it
				// was already running.
				tweener.Play( true );
				tweener.Reset();
				tweener.Play( true );
			}				
			if( m_Particles != null )
			{
				m_Particles.Play();
			}
			if( audio )
			{
				audio.Play();
			}			
		}
		else
		{
			NGUITools.SetActive( gameObject, false );
			foreach( UITweener tweener in m_aTweeners )
			{
				tweener.Play( false );
				tweener.Reset();
			}							
		}		
	}

	// =================================================================================

	public void Setup( string strValue )
	{
		m_Value.text = strValue;
	}
}
