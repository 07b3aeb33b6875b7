/*
 * Large modal dialog with two button layouts, an OK and X pair or a Retry and Quit pair. Each of
 * the two button roles has its own callback and a flag that decides whether pressing it closes the
 * dialog. Setup sets the text, forces the XOk layout and then configures both buttons.
 * SetButtonStyle has to run before SetOkButton and SetCloseButton, because those two choose which
 * object to toggle from m_Style: the OK role maps to OkButton or RetryButton, and the close role
 * maps to XButton or QuitButton. The press handlers run the stored callback and then close the
 * modal when the matching flag is set.
 */
using UnityEngine;


public class UIScreen_Dialog_MessageBoxLarge : UIScreen
{

    public enum EButtonStyle
    {
            Invalid,
            XOk,
            QuitRetry,

    }
    // singleton instance
    private static UIScreen_Dialog_MessageBoxLarge s_Instance = null;
    public override void Init()
    {
        s_Instance = this;
    }
    public static UIScreen_Dialog_MessageBoxLarge GetInstance()
    {
        return s_Instance;
    }

    private EButtonStyle m_Style;

    private SimpleCallback m_OkCallback;
    private SimpleCallback m_XCallback;
    /// <summary>
    /// Cleared when the button is hidden, so a later OkButtonPressed call runs the callback without
    /// closing.
    /// </summary>
    private bool m_CloseOnOk = true;
    private bool m_CloseOnCloseButton = true;

    /// <summary>
    /// Cached by SetCloseButton; ButtonPressed uses whether it is null to choose between the close
    /// and OK handlers.
    /// </summary>
    private GameObject closeButton;

    public void Setup(string strTitle, string strMessage,  bool bOkButton, bool bCloseButton, SimpleCallback okCallback=null, SimpleCallback closeCallback=null)
    {
        // make sure we are in an appropriate state to setup
        DebugUtil.Assert(m_eState == EUIScreenState.Inactive, "UIScreen_PopUpDialog_MessageBoxLarge already active!");

        UpdateText(strTitle, strMessage);
        SetButtonStyle(EButtonStyle.XOk);
        SetOkButton(bOkButton, okCallback);
        SetCloseButton(bCloseButton, closeCallback);
    }


    public override void Process(float fTimeStep)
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
        GameObject OkButton= SceneUtil.FindChildGameObject(m_screenRoot, "OkButton");
        GameObject XButton= SceneUtil.FindChildGameObject(m_screenRoot , "XButton");
        GameObject RetryButton = SceneUtil.FindChildGameObject(m_screenRoot, "RetryButton");
        GameObject QuitButton = SceneUtil.FindChildGameObject(m_screenRoot, "QuitButton");
        switch(m_Style)
        {
            // Invalid falls through and gets the same layout as XOk.
            case EButtonStyle.Invalid:
            case EButtonStyle.XOk:
                OkButton.SetActive(true);
                XButton.SetActive(true);
                RetryButton.SetActive(false);
                QuitButton.SetActive(false);
                break;

            case EButtonStyle.QuitRetry:
                OkButton.SetActive(false);
                XButton.SetActive(false);
                RetryButton.SetActive(true);
                QuitButton.SetActive(true);
                break;


        }
    }


    public void SetOkButton(bool bOkButton, SimpleCallback okButtonCallback=null, bool closeOnOk=true)
    {
        // Only XOk selects OkButton; both Invalid and QuitRetry map this role to RetryButton.
        GameObject okButton = SceneUtil.FindChildGameObject(m_screenRoot, m_Style == EButtonStyle.XOk ? "OkButton" : "RetryButton");
        if (bOkButton)
        {
            okButton.SetActive(true);
            m_CloseOnOk = closeOnOk;
        }
        else
        {
            okButton.SetActive(false);
            m_CloseOnOk = false;
        }

        m_OkCallback = okButtonCallback;
    }

    public void SetCloseButton(bool bCloseButton, SimpleCallback closeButtonCallback=null, bool closeOnCloseButton=true)
    {
        // Same mapping as the OK role: only XOk selects XButton, and any other style uses
        // QuitButton.
        closeButton = SceneUtil.FindChildGameObject(m_screenRoot, m_Style == EButtonStyle.XOk ? "XButton" : "QuitButton");
        if (bCloseButton)
        {
            closeButton.SetActive(true );
            m_CloseOnCloseButton = closeOnCloseButton;
        }
        else
        {
            closeButton.SetActive(false );
            m_CloseOnCloseButton = false ;
        }

        m_XCallback= closeButtonCallback;
    }

    public void UpdateText(string strTitle, string strMessage)
    {
        // A null argument leaves that label as it is, so the title or the message can be updated
        // alone.
        if (strTitle != null)
        {
            SetUILabelText("WindowTitle", strTitle);
        }

        if (strMessage != null)
        {
            SetUILabelText("Message", strMessage);
        }
    }

    public void OkButtonPressed()
    {
        // The flag is read before the callback runs, so a callback that reconfigures the dialog,
        // for example by calling SetOkButton, does not change whether this press closes it.
        bool close = m_CloseOnOk;

        if (m_OkCallback != null)
        {
            m_OkCallback();
        }

        if (close)
        {
            m_ScreenManager.ActivateScreen(null, EUIScreenActivate.CloseModalDialog);
        }
    }

    public void QuitButtonPressed()
    {
        bool close = m_CloseOnCloseButton;

        if (m_XCallback != null)
        {
            m_XCallback();
        }

        if (close)
        {
            m_ScreenManager.ActivateScreen(null, EUIScreenActivate.CloseModalDialog);
        }
    }

    public override void ButtonPressed(string strButtonName)
    {
        if (strButtonName == "HWBack")
        {
            // closeButton is set on every SetCloseButton call, even one that hides the button.
            // Once that call has found its object, Back takes this path, and it closes only if
            // m_CloseOnCloseButton allows.
            if (closeButton != null)
            {
                QuitButtonPressed();
            }
            else
            {
                OkButtonPressed();
            }
        }
    }
}
