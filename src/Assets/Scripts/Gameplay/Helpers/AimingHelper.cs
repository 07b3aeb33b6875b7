/*
 * Shows an aiming tutorial box on the 2D HUD and changes its message and sound pitch to match how
 * far the player has aimed. The constructor finds the box under the HUD root and sets the first
 * message, so the HUD must already exist.
 */
using UnityEngine;

public class AimingHelper
{
	// -------------
	// Private Data
	// -------------
	private HUDFloatingTutorialBox m_TutorialBox;
	private GameObject m_HelperRoot;
	private AudioSource m_AudioSource;

	// -------------
	// Methods
	// -------------
	public AimingHelper()
	{
		GameObject hudRoot = GameObject.Find("[HUD]");
		GameObject hud2DRoot = SceneUtil.FindChildGameObject(hudRoot, "HUD_2DRoot", true);
		DebugUtil.Assert( hud2DRoot != null );

		m_HelperRoot = SceneUtil.FindChildGameObject(hud2DRoot, "HUD_AimingTutorial", true);
		m_TutorialBox = m_HelperRoot.GetComponent<HUDFloatingTutorialBox>();
		m_AudioSource = m_TutorialBox.Label.gameObject.GetComponent<AudioSource>();
		m_TutorialBox.Init();
		// Pitch rises with each message: 1.15 for the first, 1.25 for the second and 1.35 for the
		// third.
		m_AudioSource.pitch = 1.15f;

		m_TutorialBox.SetMessage("STR_TUTORIAL_AIMING0");
	}

	// ----------------------------
	public void ClearIfUp(bool bImmediate = false)
	{
		m_TutorialBox.Hide(bImmediate);
		if(bImmediate)
		{
			m_HelperRoot.SetActive(false);
		}
	}

	// -------------
	public void Pulse()
	{
		m_TutorialBox.Pulse();
	}

	// -------------
	public void Update( float fUpdatedTime, float fStageTimeLimit )
	{
		if( m_TutorialBox.IsFinished())
		{
			// A finished box is restarted from the first message and pitch, so the tutorial loops.
			m_TutorialBox.Init();
			m_AudioSource.pitch = 1.15f;
			m_TutorialBox.SetMessage("STR_TUTORIAL_AIMING0");
		}
		else if(m_TutorialBox.IsActive())
		{
			float aimAmount = Gameplay.GetInstance().GetPlayer().GetAimAmountForTutorial();
			// An aim of 0.15 or less shows the first message. For example, 0.5 shows the second,
			// and 1.0 or more shows the third.
			if(aimAmount <= 0.15f)
			{
				m_TutorialBox.SetMessage("STR_TUTORIAL_AIMING0");
			}
			else if(aimAmount < 1.0f)
			{
				m_AudioSource.pitch = 1.25f;
				m_TutorialBox.SetMessage("STR_TUTORIAL_AIMING1");
		 	}
			else
			{
				m_AudioSource.pitch = 1.35f;
				m_TutorialBox.SetMessage("STR_TUTORIAL_AIMING2");
			}
		}
 	}
}
