/*
 * Modal dialog that puts one title label above an array of labels and writes the same string into
 * every label of that array. Setup fills the text; the hardware back button closes the dialog
 * through the screen manager, but only when a close button object is assigned.
 */
using UnityEngine;


public class UIScreen_Dialog_AllFontTestMessageBox : UIScreen
{
    // singleton instance
    private static UIScreen_Dialog_AllFontTestMessageBox s_Instance = null;
    public override void Init()
    {
        s_Instance = this;
    }
    public static UIScreen_Dialog_AllFontTestMessageBox GetInstance()
    {
        return s_Instance;
    }


    public GameObject m_CloseButton;

    public UILabel m_Title;
    public UILabel[] m_aFontTestLabels;

    protected SoundManager.ESound m_eOKSound = SoundManager.ESound.UI_Navigate;



    public void Setup(string strWindowTitle, string strTextToPutInTextBoxes)
    {
        m_Title.text = strWindowTitle;

        // An empty array leaves only the title changed.
        foreach (var label in m_aFontTestLabels)
        {
            label.text = strTextToPutInTextBoxes;
        }
    }

    public override void ButtonPressed(string strButtonName)
    {
        if (strButtonName == "HWBack")
        {
            // Back is ignored when no close button is assigned.
            if (m_CloseButton != null)
            {
                QuitButtonPressed();
            }
        }
    }

    public void QuitButtonPressed()
    {
        m_ScreenManager.ActivateScreen(null,EUIScreenActivate.CloseModalDialog);
    }
}
