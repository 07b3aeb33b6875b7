/*
 * Cycles one UILabel through up to three texts, fading each in, holding it, then fading it out
 * before moving to the next. Init supplies the texts and starts the cycle, and Update does nothing
 * until Init has run. Timing uses RealTime.deltaTime. After the last available text the cycle
 * returns to the first, so it keeps looping while the component updates.
 */
using UnityEngine;

public class NewFeatureChangingText : MonoBehaviour
{
	protected enum EDisplayState
	{
		Initialising,
		Label1FadeIn,
		Label1Display,
		Label1FadeOut,
		Label2FadeIn,
		Label2Display,
		Label2FadeOut,
		Label3FadeIn,
		Label3Display,
		Label3FadeOut
	};
	
	public float m_fTextDisplayTime = 2.0f;
	public float m_fTextFadeTime = 0.5f;
	
	private UILabel 				m_Label;
	protected float					m_fTime;
	protected EDisplayState         m_State;
	private string 					m_Label1;
	private string 					m_Label2;
	private string 					m_Label3;
	/// <summary>
	/// Set by Init; Update skips all work while this is false.
	/// </summary>
	protected bool					m_initialised = false;
	protected bool					m_ready = false;
	
	public void Init( string text1, string text2, string text3 )
	{
		m_Label1 = text1;
		m_Label2 = text2;
		m_Label3 = text3;
		// Empty strings become null so the fade-out states treat them as absent. For example,
		// Init("A", "", "C") only ever shows A: with Label2 null, Label1FadeOut goes straight back
		// to Label1FadeIn and C is never reached.
		if(m_Label1 == string.Empty)
			m_Label1 = null;
		if(m_Label2 == string.Empty)
			m_Label2 = null;
		if(m_Label3 == string.Empty)
			m_Label3 = null;
		
		m_Label = gameObject.GetComponent<UILabel>();
		m_State = EDisplayState.Label1FadeIn;
		m_Label.text = Text.Get(m_Label1);
		m_initialised = true;
	}
	
	private void Update()
	{
		if( m_initialised )
		{
			// Alpha is edited on a copy of the colour and written back only in the fade states;
			// the display states leave the colour alone.
			Color col = m_Label.color;
			
			m_fTime += RealTime.deltaTime;
			switch( m_State )
			{
			case EDisplayState.Label1FadeIn:
				// Alpha rises linearly with elapsed time, so with a 0.5 s fade it is 0.5 at 0.25
				// s. On the frame the fade time is passed, alpha is pinned to 1 and the timer
				// restarts, so any overshoot is dropped rather than carried into the hold.
				col.a = m_fTime / m_fTextFadeTime;
				if( m_fTime >= m_fTextFadeTime )
				{
					m_State = EDisplayState.Label1Display;
					col.a = 1.0f;
					m_fTime = 0.0f;
				}
				m_Label.color = col;
				break;
			case EDisplayState.Label2FadeIn:
				col.a = m_fTime / m_fTextFadeTime;
				if( m_fTime >= m_fTextFadeTime )
				{
					m_State = EDisplayState.Label2Display;
					col.a = 1.0f;
					m_fTime = 0.0f;
				}
				m_Label.color = col;
				break;
			case EDisplayState.Label3FadeIn:
				col.a = m_fTime / m_fTextFadeTime;
				if( m_fTime >= m_fTextFadeTime )
				{
					m_State = EDisplayState.Label3Display;
					col.a = 1.0f;
					m_fTime = 0.0f;
				}
				m_Label.color = col;
				break;
			case EDisplayState.Label1Display:
				if( m_fTime >= m_fTextDisplayTime )
				{
					m_State = EDisplayState.Label1FadeOut;
					m_fTime = 0.0f;
				}
				break;
			case EDisplayState.Label2Display:
				if( m_fTime >= m_fTextDisplayTime )
				{
					m_State = EDisplayState.Label2FadeOut;
					m_fTime = 0.0f;
				}
				break;
			case EDisplayState.Label3Display:
				if( m_fTime >= m_fTextDisplayTime )
				{
					m_State = EDisplayState.Label3FadeOut;
					m_fTime = 0.0f;
				}
				break;
			case EDisplayState.Label1FadeOut:
				// Fade-out mirrors the fade-in. When it completes, the next text is set while
				// alpha is 0, so the change of text is not visible.
				col.a = 1.0f - (m_fTime / m_fTextFadeTime);
				if( m_fTime >= m_fTextFadeTime )
				{
					if( m_Label2 != null )
					{
						m_State = EDisplayState.Label2FadeIn;
						m_Label.text = Text.Get(m_Label2);
					}
					else
					{
						m_State = EDisplayState.Label1FadeIn;
						m_Label.text = Text.Get(m_Label1);
					}
					col.a = 0.0f;
					m_fTime = 0.0f;
				}
				m_Label.color = col;
				break;
			case EDisplayState.Label2FadeOut:
				col.a = 1.0f - (m_fTime / m_fTextFadeTime);
				if( m_fTime >= m_fTextFadeTime )
				{
					if( m_Label3 != null )
					{
						m_State = EDisplayState.Label3FadeIn;
						m_Label.text = Text.Get(m_Label3);
					}
					else
					{
						m_State = EDisplayState.Label1FadeIn;
						m_Label.text = Text.Get(m_Label1);
					}
					col.a = 0.0f;
					m_fTime = 0.0f;
				}
				m_Label.color = col;
				break;
			case EDisplayState.Label3FadeOut:
				col.a = 1.0f - (m_fTime / m_fTextFadeTime);
				if( m_fTime >= m_fTextFadeTime )
				{
					m_State = EDisplayState.Label1FadeIn;
					m_Label.text = Text.Get(m_Label1);
					col.a = 0.0f;
					m_fTime = 0.0f;
				}
				m_Label.color = col;
				break;
			}
		}
	}
}
