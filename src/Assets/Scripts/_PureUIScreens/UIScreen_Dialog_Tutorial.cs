/*
 * Dialog that shows one named tutorial panel during the intro and resumes the intro when any
 * button is pressed. SetTutorial enables only the child of "Tutorials" whose name matches.
 */
using UnityEngine;

public class UIScreen_Dialog_Tutorial : UIScreen
{
    static UIScreen_Dialog_Tutorial s_Instance = null;
	
    // Use this for initialization
    public override void Init() 
    {
        s_Instance = this;
    }
	
    // Update is called once per frame
    public override void Process(float fTimeStep) 
    {
        
    }
	
    public override void Enter() 
    { 
    }
	
    public override void Exit()
    {
    }

    /// <summary>
    /// Every button, whatever its name, closes the dialog and resumes the intro.
    /// </summary>
    public override void ButtonPressed(string strButton) 
    {
        m_ScreenManager.ActivateScreen(null, EUIScreenActivate.ExitUI);
        Gameplay.GetInstance().ResumeIntro();
    }

    /// <summary>
    /// Only the child whose name equals strTutorial is activated and every other child is
    /// deactivated. With no match, all the tutorials are hidden.
    /// </summary>
    public void SetTutorial(string strTutorial)
    {
        GameObject TutorialRoot = SceneUtil.FindChildGameObject(m_screenRoot, "Tutorials", true);

        int iChildCount = TutorialRoot.transform.childCount;
        for (int i = 0; i < iChildCount; ++i)
        {
            GameObject Tutorial = TutorialRoot.transform.GetChild(i).gameObject;
            if (Tutorial.name == strTutorial)
            {
                Tutorial.SetActive(true);
            }
            else
            {
                Tutorial.SetActive(false);
            }

        }
    }

    /// <summary>
    /// Holds the instance registered in Init, so it is null until Init has run.
    /// </summary>
    public static UIScreen_Dialog_Tutorial GetInstance()
    {
        return s_Instance;
    }
}
