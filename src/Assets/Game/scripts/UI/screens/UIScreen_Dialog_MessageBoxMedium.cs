using UnityEngine;

// The HW Hardware Back Button is being implemented with what is best for the button right now.
// If the button is represented as "XButton", the "QuitButton" would be an exact copy of that button but with a different name.
// Similarly, if it's "OkButton", then "RetryButton" would be an exact copy.
 
public class UIScreen_Dialog_MessageBoxMedium : UIScreen
{
	public enum EButtonStyle
	{
		Invalid,
		XOk,
		QuitRetry
	}
	
	/// <summary>
	/// Set only by Init. GetInstance returns null until Init has run.
	/// </summary>
	static UIScreen_Dialog_MessageBoxMedium s_Instance = null;
	
	private EButtonStyle m_Style;
	
	private bool  m_CloseOnOk = true;
	private bool  m_CloseOnCloseButton = true;
	
	private SimpleCallback m_OkCallback;		 // callback for when ok button is pressed
	private SimpleCallback m_XCallback;			 // callback for when x button is pressed
	
	private UnityEngine.GameObject closeButton;
	
	public override void Init()
	{
		s_Instance = this;
	}
	
	public static UIScreen_Dialog_MessageBoxMedium GetInstance()
	{
		return s_Instance;
	}
	
	// Note: callbacks are optional
	public void Setup(string strTitle, string strMessage, bool bOkButton, bool bCloseButton, SimpleCallback okCallback = null, SimpleCallback closeCallback = null)
	{
		DebugUtil.Assert( (m_eState == EUIScreenState.Inactive), "UIScreen_PopUpDialog_MessageBoxMedium already active!" );		// sanity check
		UpdateText(strTitle, strMessage);

		// Setup always resets to XOk so a QuitRetry style left from an earlier use doesn't carry
		// over. It must run before SetOkButton and SetCloseButton, because they pick which object
		// to toggle from m_Style.
		SetButtonStyle(EButtonStyle.XOk);
		SetOkButton(bOkButton, okCallback);
		SetCloseButton(bCloseButton, closeCallback);
	}

	public override void Process (float fTimeStep)
	{
	}

	public override void Enter()
	{
	}

	public override void Exit()
	{
	}
	
	public void SetButtonStyle(EButtonStyle eStyle)
	{
		m_Style = eStyle;
		
		UnityEngine.GameObject okButton = SceneUtil.FindChildGameObject(m_screenRoot, "OkButton", true);
		UnityEngine.GameObject xButton = SceneUtil.FindChildGameObject(m_screenRoot, "XButton", true);
		UnityEngine.GameObject retryButton = SceneUtil.FindChildGameObject(m_screenRoot, "RetryButton", true);
		UnityEngine.GameObject quitButton = SceneUtil.FindChildGameObject(m_screenRoot, "QuitButton", true);
		
		switch(m_Style)
		{
		// Invalid shows the same buttons as XOk.
		case EButtonStyle.Invalid:
		case EButtonStyle.XOk:
			okButton.SetActive(true);
			xButton.SetActive(true);
			retryButton.SetActive(false);
			quitButton.SetActive(false);
			break;
		case EButtonStyle.QuitRetry:
			okButton.SetActive(false);
			xButton.SetActive(false);
			retryButton.SetActive(true);
			quitButton.SetActive(true);
			break;
		}
	}
	
	public void SetOkButton(bool bOkButton, SimpleCallback okButtonCallback = null, bool closeOnOk = true)
	{
		// Only XOk uses OkButton. Any other style, Invalid included, toggles RetryButton.
		UnityEngine.GameObject okButton = (m_Style == EButtonStyle.XOk) ? SceneUtil.FindChildGameObject(m_screenRoot, "OkButton", true) : SceneUtil.FindChildGameObject(m_screenRoot, "RetryButton", true);
		if (bOkButton)
		{
			okButton.SetActive(true);
			m_CloseOnOk = closeOnOk;
		}
		else
		{
			okButton.SetActive(false);
			// A hidden Ok button never closes the dialog, even when reached through HWBack.
			m_CloseOnOk = false;
		}
		
		m_OkCallback = okButtonCallback;		// set callback
	}
	
	public void SetCloseButton(bool bCloseButton, SimpleCallback closeButtonCallback = null, bool closeOnCloseButton = true)
	{
		closeButton = (m_Style == EButtonStyle.XOk) ? SceneUtil.FindChildGameObject(m_screenRoot, "XButton", true) : SceneUtil.FindChildGameObject(m_screenRoot, "QuitButton", true);
		if (bCloseButton)
		{
			closeButton.SetActive(true);
			m_CloseOnCloseButton = closeOnCloseButton;
		}
		else
		{
			closeButton.SetActive(false);
			// Clearing this sends HWBack to the Ok path instead.
			m_CloseOnCloseButton = false;
		}
		
		m_XCallback = closeButtonCallback;		// set callback
	}
	
	public void UpdateText(string strTitle, string strMessage)
	{
		if(strTitle != null)
		{
			SetUILabelText("WindowTitle", strTitle, null);
		}

		if(strMessage != null)
		{
			SetUILabelText("Message", strMessage, null);
		}
	}
	
	public void OkButtonPressed()
	{
		// Read the flag before the callback runs, since the callback may call Setup or SetOkButton
		// again and change m_CloseOnOk.
		bool bClose = m_CloseOnOk;
		
		if (m_OkCallback != null)
		{
			m_OkCallback();				// call the callback
		}
		
		if (bClose)
		{
			m_ScreenManager.ActivateScreen(null, EUIScreenActivate.CloseModalDialog);	// close
		}
	}
	
	public void QuitButtonPressed()
	{
		// Read before the callback for the same reason as in OkButtonPressed.
		bool bClose = m_CloseOnCloseButton;
		
		if (m_XCallback != null)
		{
			m_XCallback();				// call the callback
		}
		
		if (bClose)
		{
			m_ScreenManager.ActivateScreen(null, EUIScreenActivate.CloseModalDialog);	// close
		}
	}
	
	public override void ButtonPressed (string strButtonName)
	{
		// closeButton is non-null after any SetCloseButton call, so in practice
		// m_CloseOnCloseButton decides the route.
		if (strButtonName == "HWBack")
		{
			// If there is a closeButton (meaning it was set before this event fired, then activate the close (X) button, else assume the Ok button was activated.
			if((closeButton != null) && m_CloseOnCloseButton)
			{
				QuitButtonPressed ();
			}
			else
			{
				OkButtonPressed ();
			}
		}
	}
}
