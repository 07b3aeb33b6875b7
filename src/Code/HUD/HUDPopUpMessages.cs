/*
 * Queues short pop-up text messages and shows them one at a time on a single shared HUD label and
 * frame, which the constructor finds once under the HUD's 3D root. ShowMessage either refreshes
 * the entry at the head of the queue or adds a new one at the end. Update is called with a time
 * step and drives only the head entry through bounce-in, hold and fade-out, then removes it and
 * hides the root so the next entry starts fresh on a later call. HUDPopUpMessage holds each
 * entry's text, optional ID and countdown timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDPopUpMessages
{
	public const float				c_fPopUpFadeOutTime = 0.15f;
	public const float				c_fPopUpFadeInTime = 0.2f;

	private HUD						m_HUD;
	private GameObject				m_PopUpMessageRoot = null;
	private UIPanel					m_PopUpMessagePanel = null;
	private GameObject				m_PopUpMessageTransform = null;
	private UILabel					m_PopUpMessageLabel = null;
	private UISprite				m_PopUpMessageFrame = null;
	private List<HUDPopUpMessage>	m_PopUpMessages = new List<HUDPopUpMessage>();

	public HUDPopUpMessages( HUD hud )
	{
		m_HUD = hud;

		GameObject HUD_3DRoot = m_HUD.Get3DRoot();
		m_PopUpMessageRoot = SceneUtil.FindChildGameObject( HUD_3DRoot, "HUD_PopUpMessage", true );
		m_PopUpMessageTransform = SceneUtil.FindChildGameObject( m_PopUpMessageRoot, "HUD_Panel_PopUpMessage", true );
		m_PopUpMessagePanel = m_PopUpMessageTransform.GetComponent< UIPanel >();
		m_PopUpMessageLabel = SceneUtil.FindChildGameObject( m_PopUpMessageRoot, "Label_PopUpMessage", true ).GetComponent< UILabel >();
		m_PopUpMessageFrame = SceneUtil.FindChildGameObject( m_PopUpMessageRoot, "PopUpMessageFrame", true ).GetComponent< UISprite >();

		m_PopUpMessageRoot.SetActive( false );
	}

	/// <summary>
	/// A non-null ID equal to the head entry's ID replaces that entry's text instead of queuing
	/// another, and a null ID always adds a new entry. Only index 0 is compared, so a matching ID
	/// further back in the queue still adds a new entry.
	/// </summary>
	public void ShowMessage( string strMessage, string strMsgID = null )
	{
		bool bUpdated = false;
		if( m_PopUpMessages.Count > 0 && strMsgID != null )
		{
			bUpdated = m_PopUpMessages[ 0 ].Update( strMessage, strMsgID );
		}

		if( !bUpdated )
		{
			m_PopUpMessages.Add( new HUDPopUpMessage( strMessage, strMsgID ) );
		}
	}

	public void Update( float fTimeStep )
	{
		if( m_PopUpMessages.Count > 0 )
		{
			const float c_fPadding = 40.0f;

			HUDPopUpMessage msg = m_PopUpMessages[ 0 ];

			if( !msg.bActive )
			{
				// First time
				msg.bActive = true;
				m_PopUpMessageLabel.text = msg.strMessage;
				m_PopUpMessageRoot.SetActive( true );

				// Sizes the frame to the rendered text in the frame's own unscaled units, plus
				// padding: a printed width of 200 with a frame scale of 2 gives 200/2+40 = 140.
				m_PopUpMessageFrame.width = ( int )( m_PopUpMessageLabel.printedSize.x / m_PopUpMessageFrame.transform.localScale.x + c_fPadding );
			}
			else if( m_PopUpMessageLabel.text != msg.strMessage )
			{
				// Dynamically updated text
				m_PopUpMessageLabel.text = msg.strMessage;

				m_PopUpMessageFrame.width = ( int )( m_PopUpMessageLabel.printedSize.x / m_PopUpMessageFrame.transform.localScale.x + c_fPadding );
			}
			msg.fTimer -= fTimeStep;
			if( msg.fTimer < 0.0f )
			{
				// Remove
				m_PopUpMessages.RemoveAt( 0 );

				m_PopUpMessageRoot.SetActive( false );
			}
			else
			{
				float fScale = 1.0f;
				float fAlpha = 1.0f;
				// Fade
				if( msg.fTimer < c_fPopUpFadeOutTime )
				{
					const float fHalf = 0.5f;
					// In the last 0.15 s, alpha and size shrink together: a timer of 0.075 gives
					// alpha 0.5 and scale 0.75, heading toward half size.
					float fFade = msg.fTimer / c_fPopUpFadeOutTime;
					fAlpha = fFade;
					fScale = MathUtil.Lerp( fHalf, 1.0f, fFade );
				}
				// Scale up
				if( msg.fTimer > ( HUDPopUpMessage.c_fDuration - c_fPopUpFadeInTime ) )
				{
					// Runs for the first 0.2 s of the 1.5 s life: a timer of 1.4 gives a fade of
					// 0.5. This block comes after the fade-out block, so it would win if the two
					// ranges overlapped.
					float fFade = ( HUDPopUpMessage.c_fDuration - msg.fTimer ) / c_fPopUpFadeInTime;
					fAlpha = fFade;
					fScale = MathUtil.BounceIn( fFade );
				}

				m_PopUpMessagePanel.alpha = fAlpha;
				m_PopUpMessageTransform.transform.localScale = new Vector3( fScale, fScale, 1.0f );
			}

		}
	}
}

public class HUDPopUpMessage
{
	public const float	c_fDuration = 1.5f;

	// Dynamic text support!
	public string		strMessage;
	public string		strMessageID;

	public bool			bActive = false;
	public float		fTimer = c_fDuration;

	public HUDPopUpMessage( string strMsg, string strMsgID )
	{
		strMessage = strMsg;
		strMessageID = strMsgID;
	}

	public bool Update( string strMsg, string strMsgID )
	{
		// Merging is refused once the entry is in its final fade-out, so a late update becomes a
		// new queue entry and does not revive a vanishing one.
		if( strMsgID == strMessageID && fTimer > HUDPopUpMessages.c_fPopUpFadeOutTime )
		{
			strMessage = strMsg;
			// Resetting to 1.3 s instead of the full duration skips the bounce-in, so updated text
			// stays at full size and alpha.
			fTimer = c_fDuration - HUDPopUpMessages.c_fPopUpFadeInTime;
			return true;
		}
		return false;
	}
}
