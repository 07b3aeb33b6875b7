using UnityEngine;

/// <summary>
/// The first front-end screen: the new-version prompt, the way on to the challenge map and the options, and the dev menu in debug builds.
/// </summary>
public class UIScreen_MainMenu : UIScreen
{
	public override void Enter()
	{
		NewVersionAvailableDialog.NewVersionDialogCreation();
	}

	public override void ButtonPressed(string strButton)
	{
		if (strButton == "Play")
		{
			m_ScreenManager.ActivateScreen("ChallengeMap");
		}
		else if (strButton == "Options")
		{
			m_ScreenManager.ActivateScreen("Options");
		}
		else if (strButton == "DevMenu")
		{
			m_ScreenManager.ActivateScreen("DevMenu");
		}
	}
}
