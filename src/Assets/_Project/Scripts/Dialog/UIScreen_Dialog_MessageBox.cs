/*
 * Modal message box that shows a title and text with one of three button groups and reports the
 * user's choice through a callback. ShowMessageBox fills the labels, activates only the group
 * matching the requested buttons, marks the result as Waiting and asks the screen manager to open
 * the dialog. Every button handler goes through CloseDialog, which plays the confirm sound for OK
 * or Yes, records the result and requests the close. Exit then passes the recorded result to the
 * callback and resets it to None.
 */
using UnityEngine;
using System;


public class UIScreen_Dialog_MessageBox : UIScreen
{
    // singleton instance
    private static UIScreen_Dialog_MessageBox s_Instance = null;
    public override void Init()
    {
        s_Instance = this;
    }
    public static UIScreen_Dialog_MessageBox GetInstance()
    {
        return s_Instance;
    }

    public GameObject m_YesNoButtons;
    public GameObject m_OKCancelButtons;
    public GameObject m_OKOnlyButtons;

    public UILabel m_Title;
    public UILabel m_Content;

    private MessageBoxResultCallback m_ResultCallback;
    private EMessageBoxResult m_eResult = EMessageBoxResult.None;

    protected SoundManager.ESound m_eOKSound = SoundManager.ESound.UI_Navigate;

    public void ShowMessageBox(string strTitle, string strContent, EMessageBoxButtons eButtons, MessageBoxResultCallback resultCallback, SoundManager.ESound eOKSound = SoundManager.ESound.UI_Navigate)
    {
        m_Title.text = strTitle.ToUpper();
        m_Content.text = strContent;

        // Exactly one group is visible for the three known values; any other value hides all
        // three.
        NGUITools.SetActive(m_OKCancelButtons, (eButtons == EMessageBoxButtons.OkCancel));
        NGUITools.SetActive(m_YesNoButtons, (eButtons == EMessageBoxButtons.YesNo));
        NGUITools.SetActive(m_OKOnlyButtons, (eButtons == EMessageBoxButtons.OkOnly));

        m_eResult = EMessageBoxResult.Waiting;
        m_ResultCallback = resultCallback;

        m_eOKSound = eOKSound;

        UIScreenManager.GetInstance().ActivateScreen("MessageBox", EUIScreenActivate.ActivateModalDialog);
    }

    public override void Enter()
    {
    }

    public override void Exit()
    {
        if (m_ResultCallback != null)
        {
            // The result is read here, so CloseDialog must store m_eResult before it requests the
            // close.
            m_ResultCallback(m_eResult);
        }

        m_eResult = EMessageBoxResult.None;
    }

    private void CloseDialog(EMessageBoxResult eResult)
    {
        // No and Cancel close without a sound.
        if (eResult == EMessageBoxResult.OK || eResult == EMessageBoxResult.Yes)
        {
            SoundManager.Play(m_eOKSound);
        }

        m_eResult = eResult;
        UIScreenManager.GetInstance().ActivateScreen("", EUIScreenActivate.CloseModalDialog);
    }

    public void YesButtonPressed()
    {
        CloseDialog(EMessageBoxResult.Yes);
    }

    public void NoButtonPressed()
    {
        CloseDialog(EMessageBoxResult.No);
    }

    public void OKButtonPressed()
    {
        CloseDialog(EMessageBoxResult.OK);
    }

    public void CancelButtonPressed()
    {
        CloseDialog(EMessageBoxResult.Cancel);
    }

    public override void ButtonPressed(string strButtonName)
    {
        // Back maps to the negative choice of the visible group: Cancel for OK/Cancel, No for
        // Yes/No, and OK for the single-button box.
        if (strButtonName == "HWBack")
        {
            if (NGUITools.GetActive(m_OKCancelButtons))
                CloseDialog(EMessageBoxResult.Cancel);

            if (NGUITools.GetActive(m_YesNoButtons))
                CloseDialog(EMessageBoxResult.No);

            if (NGUITools.GetActive(m_OKOnlyButtons))
                CloseDialog(EMessageBoxResult.OK);
        }
    }
}
