using UnityEngine;

/// <summary>
/// The front end's options: the music and sound toggles, the credits and the achievements list.
/// </summary>
public class UIScreen_Options : UIScreen
{
	public UIToggleLabelIcon m_MusicToggle;
	public UIToggleLabelIcon m_SoundToggle;

	public override void Enter()
	{
		m_MusicToggle.startsActive = !SoundManager.TuneMuted();
		m_MusicToggle.Set(m_MusicToggle.startsActive);
		m_SoundToggle.startsActive = !SoundManager.SoundEffectsMuted();
		m_SoundToggle.Set(m_SoundToggle.startsActive);
	}

	// a toggle calls its method once it has flipped: checked plays, unchecked mutes
	public void MuteMusic()
	{
		if (m_MusicToggle.isChecked)
		{
			SoundManager.UnMuteTune();
		}
		else
		{
			SoundManager.MuteTune();
		}
	}

	public void MuteSound()
	{
		if (m_SoundToggle.isChecked)
		{
			SoundManager.UnMuteSoundEffects();
		}
		else
		{
			SoundManager.MuteSoundEffects();
		}
	}

	public override void ButtonPressed(string strButton)
	{
		if (strButton == "Back" || strButton == "HWBack")
		{
			m_ScreenManager.ActivateScreen("MainMenu");
		}
		else if (strButton == "Credits")
		{
			m_ScreenManager.ActivateScreen("Credits");
		}
		else if (strButton == "Achievements")
		{
			m_ScreenManager.ActivateScreen("Achievements");
		}
	}
}
