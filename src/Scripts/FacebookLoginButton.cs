/*
 * Drives a label that swaps between two localized texts, fading each one in, holding it and fading
 * it out, and shows Facebook login results in a modal message box. Update runs a state machine
 * whose timer restarts at every state change. The text changes only at the end of a fade-out, when
 * alpha is zero. The two login callbacks take a success flag, and only a first-time success grants
 * currency.
 */
using UnityEngine;

public class FacebookLoginButton : MonoBehaviour 
{
    public UILabel	m_Label;

    public float	m_fTextDisplayTime = 2.0f;
    public float	m_fTextFadeTime = 0.5f;

    public string	m_Label0;
    public string	m_Label1;
    public string	m_Label2;

    /// <summary>
    /// Seconds spent in the current state. It resets to zero on each transition, so any overshoot
    /// from a long frame is dropped.
    /// </summary>
    protected float	m_fTime = 0;

    /// <summary>
    /// Only the Label1 and Label2 states move the cycle along. Update treats Label0 like
    /// Label1FadeIn, and Initialising does nothing there.
    /// </summary>
    protected enum	EDisplayState
    {
        Initialising, Label0, Label1FadeIn, Label1Display, Label1FadeOut, Label2FadeIn, Label2Display, Label2FadeOut
    }

    protected EDisplayState m_State;
        
	void Start () 
    {
        // Starts at the first fade-in, so Label1 appears first and its alpha is driven up from
        // zero.
        m_State = EDisplayState.Label1FadeIn;

		if( m_Label == null )
		{
			m_Label = GetComponent<UILabel>();
		}

		if( m_Label != null )
		{
			m_Label.text = Text.Get( m_Label1 );
		}
	}

	void OnEnable()
	{
		// When the dialogue becomes active, it gets disabled again to force this object to be reset
		gameObject.SetActive( false );
	}
	
	void Update () 
	{
		// First up, if the label is null, try and find it for manual creation of the object.
		if( m_Label == null ) 
		{
			m_Label = GetComponent<UILabel>();
		}
		
		// If it's still null, we can't do anything (other than wonder why this script has been added to its object)
		if( m_Label == null )
		{
			return;
		}

        Color col = m_Label.color;

        // Real frame time keeps the cycle running while the game's time scale is zero.
        m_fTime += RealTime.deltaTime;

        switch (m_State)
        {
			case EDisplayState.Label0:
			case EDisplayState.Label1FadeIn:
                // Alpha rises in a straight line with the timer: with m_fTextFadeTime at 0.5,
                // alpha is 0.5 after 0.25 seconds. Once the fade time is reached, alpha is set to
                // exactly 1. A fade time of zero finishes in a single frame.
                col.a = m_fTime / m_fTextFadeTime;
                if (m_fTime >= m_fTextFadeTime)
                {
                    m_State = EDisplayState.Label1Display;
                    col.a = 1.0f;
                    m_fTime = 0.0f;
                }

                m_Label.color = col;
                break;

            case EDisplayState.Label2FadeIn:
                col.a = m_fTime / m_fTextFadeTime;
                if (m_fTime >= m_fTextFadeTime)
                {
                    m_State = EDisplayState.Label2Display;
                    col.a = 1.0f;
                    m_fTime = 0.0f;
                }

                m_Label.color = col;
                break;

            // The hold states only wait; they leave the colour alone, so alpha stays at 1.
            case EDisplayState.Label1Display:
                if (m_fTime >= m_fTextDisplayTime)
                {
                    m_State = EDisplayState.Label1FadeOut;
                    m_fTime = 0.0f;
                }
                break;

            case EDisplayState.Label2Display:
                if (m_fTime >= m_fTextDisplayTime)
                {
                    m_State = EDisplayState.Label2FadeOut;
                    m_fTime = 0.0f;
                }
                break;

            case EDisplayState.Label1FadeOut:
                // Alpha falls from 1 to 0 over the fade time. Label2's text is put in only when
                // the label is fully transparent, so the swap can't be seen.
                col.a = 1.0f - (m_fTime / m_fTextFadeTime);
                if (m_fTime >= m_fTextFadeTime)
                {
                    m_State = EDisplayState.Label2FadeIn;
                    m_Label.text = Text.Get(m_Label2);
                    col.a = 0.0f;
                    m_fTime = 0.0f;
                }
                m_Label.color = col;
                break;

            case EDisplayState.Label2FadeOut:
                col.a = 1.0f - (m_fTime / m_fTextFadeTime);
                if (m_fTime >= m_fTextFadeTime)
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
	
	//
	public void FBLoggedInNormal( bool bSuccess )
	{
		// A successful normal login shows nothing; only a failure opens the message box.
		if( ! bSuccess )
		{
			// login failure, show a message for a bit so that the user can see
			string strHeading = Text.Get( "STR_EH" ).ToUpper();
			string strMessage = Text.Get( "STR_DIDNTLOGINFACEBOOK" );

			UIScreen_Dialog_MessageBoxMedium dlg = UIScreen_Dialog_MessageBoxMedium.GetInstance();
			dlg.Setup( strHeading, strMessage, true, true, null, null );

			UIScreenManager UIMan = UIScreenManager.GetInstance();
			UIMan.ActivateScreen( "Dialog_MessageBoxMedium", EUIScreenActivate.ActivateModalDialog );
		}
	}
	
	//
	public void FBLoggedInFirstTime( bool bSuccess )
	{
		if( bSuccess )
		{
			// login success
			string strHeading = Text.Get( "STR_THANKS" ).ToUpper();
			// The amount in the message and the amount added on the next line are both 5, so
			// change them together.
			string strMessage = string.Format( Text.Get( "STR_FACEBOOKLOGIN_THANKS" ), Text.Currency( 5, ECurrencyType.Gold, true ) );

			GameData.GetInstance().GetPlayerData().AddCurrency( ECurrencyType.Gold, 5, false );

			UIScreen_Dialog_MessageBoxMedium dlg = UIScreen_Dialog_MessageBoxMedium.GetInstance();
			dlg.Setup( strHeading, strMessage, true, true, null, null );

			UIScreenManager UIMan = UIScreenManager.GetInstance();
			UIMan.ActivateScreen( "Dialog_MessageBoxMedium", EUIScreenActivate.ActivateModalDialog );
		}
		else
		{
			// login failure, show a message for a bit so that the user can see
			string strHeading = Text.Get( "STR_EH" ).ToUpper();
			string strMessage = Text.Get( "STR_DIDNTLOGINFACEBOOK" );

			// This failure path shows the same box as a failed normal login.
			UIScreen_Dialog_MessageBoxMedium dlg = UIScreen_Dialog_MessageBoxMedium.GetInstance();
			dlg.Setup( strHeading, strMessage, true, true, null, null );

			UIScreenManager UIMan = UIScreenManager.GetInstance();
			UIMan.ActivateScreen( "Dialog_MessageBoxMedium", EUIScreenActivate.ActivateModalDialog );
		}
	}
}
