/*
 * Runs a melee tutorial box on the 3D HUD as a small state loop driven by Update. While inactive,
 * it counts down a timer during stage 0 whenever targets are up, then shows the message. While
 * active, it closes the box once no targets are up. Once finished, it resets the box and starts a
 * longer wait.
 */
using UnityEngine;

public class MeleeHelper
{
	// -------------
	// Private Data
	// -------------
	private HUDFloatingTutorialBox m_TutorialBox;
	private GameObject m_HelperRoot;
	private GameModeShootingGallery m_GameMode;
	private float	   m_fWaitTimer;
	// -------------
	// Methods
	// -------------
	public MeleeHelper(GameModeShootingGallery gm)
	{
		m_GameMode = gm;

		GameObject hudRoot = GameObject.Find("[HUD]");
		GameObject hud3DRoot = SceneUtil.FindChildGameObject(hudRoot, "HUD_3DRoot", true);
		DebugUtil.Assert( hud3DRoot != null );

		m_HelperRoot = SceneUtil.FindChildGameObject(hud3DRoot, "HUD_MeleeHelper", true);
		m_TutorialBox = m_HelperRoot.GetComponent<HUDFloatingTutorialBox>();

		m_TutorialBox.Init();
		// The first wait is 3 seconds of Time.deltaTime. Each wait after a finish is 4.
		m_fWaitTimer = 1.0f * 3.0f;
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
	public void Update( float fUpdatedTime, float fStageTimeLimit )
	{
		Player player = Gameplay.GetInstance().GetPlayer();

		if( m_TutorialBox.IsFinished())
		{
			m_TutorialBox.ResetAndDisable();
			m_TutorialBox.Init();
			m_fWaitTimer = 1.0f * 4f;
		}
		else if(m_TutorialBox.IsActive())
		{
			if(m_GameMode.GetNumTargetsUp() == 0 )
			{
				m_TutorialBox.Activate(false);
			}
		}
		else if(m_TutorialBox.IsInactive())
		{
			if(m_GameMode.GetCurrentStage() == 0 && m_GameMode.GetNumTargetsUp() > 0)
			{
				// Counts with Time.deltaTime rather than the passed fUpdatedTime. The timer keeps
				// its value while the condition is false, so the countdown pauses instead of
				// restarting.
				m_fWaitTimer -= Time.deltaTime;
				if(m_fWaitTimer < 0f)
				{
					m_TutorialBox.SetMessage("STR_TUTORIAL_MELEE");
					m_TutorialBox.Activate(true);
				}
			}
		}
	}
}
