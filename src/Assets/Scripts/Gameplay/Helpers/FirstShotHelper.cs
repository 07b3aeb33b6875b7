/*
 * Shows a fixed tap-the-target tutorial box from the 2D HUD, set up in the constructor. Update
 * does nothing, so only ClearIfUp changes the box.
 */
using UnityEngine;

public class FirstShotHelper
{
	// -------------
	// Private Data
	// -------------
	private HUDFloatingTutorialBox m_TutorialBox;
	private GameObject m_HelperRoot;

	// -------------
	// Methods
	// -------------
	public FirstShotHelper()
	{
		GameObject hudRoot = GameObject.Find("[HUD]");
		GameObject hud2DRoot = SceneUtil.FindChildGameObject(hudRoot, "HUD_2DRoot", true);
		DebugUtil.Assert( hud2DRoot != null );

		m_HelperRoot = SceneUtil.FindChildGameObject(hud2DRoot, "HUD_ShootTheTarget", true);
		m_TutorialBox = m_HelperRoot.GetComponent<HUDFloatingTutorialBox>();
		m_TutorialBox.Init();

		m_TutorialBox.SetMessage("STR_TUTORIAL_TAPTHETARGET");
	}

	// ----------------------------
	public void ClearIfUp(bool bImmediate = false)
	{
		// Hide is always called. The root object is also switched off, but only for an immediate
		// clear.
		m_TutorialBox.Hide(bImmediate);
		if(bImmediate)
		{
			m_HelperRoot.SetActive(false);
		}
	}

	// -------------
	public void Update( float fUpdatedTime, float fStageTimeLimit )
	{
 	}
}
