/*
 * Runs a reload tutorial box on the 3D HUD through Update. The box opens when loaded ammo drops
 * below 3, or when a forced reload was set, as long as the weapon is not already reloading. It
 * closes once a reload is more than a quarter done, and after finishing it clears the forced flag
 * and resets.
 */
using UnityEngine;

public class ReloadHelper
{
	// -------------
	// Private Data
	// -------------
	private HUDFloatingTutorialBox m_TutorialBox;
	private GameObject m_HelperRoot;

	private bool	m_bFirstMission;
	private bool	m_bSpecialForcedReload;

	// -------------
	// Methods
	// -------------
	public ReloadHelper()
	{
		GameObject hudRoot = GameObject.Find("[HUD]");
		GameObject hud3DRoot = SceneUtil.FindChildGameObject(hudRoot, "HUD_3DRoot", true);
		DebugUtil.Assert( hud3DRoot != null );

		m_HelperRoot = SceneUtil.FindChildGameObject(hud3DRoot, "HUD_ReloadHelper", true);
		m_TutorialBox = m_HelperRoot.GetComponent<HUDFloatingTutorialBox>();
		m_TutorialBox.Init();

		// Checks once, at construction, whether the current challenge has this one fixed ID.
		// ForceManualReload relies on that result.
		m_bFirstMission = (GameData.GetInstance().GetCurrentChallenge().GetID() == "BarnI");
		m_bSpecialForcedReload = false;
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
	public void SetSpecialForcedReload()
	{
		// Keeps the box eligible to open regardless of ammo, until the box next reaches its
		// finished state.
		m_bSpecialForcedReload = true;
	}

	// -------------
	public bool ForceManualReload()
	{
		// True only in that challenge while the game mode is on stage 1.
		return m_bFirstMission && Gameplay.GetInstance().GetGameMode().GetCurrentStage() == 1;
	}

	// -------------
	public void Update( float fUpdatedTime, float fStageTimeLimit )
	{
		Player player = Gameplay.GetInstance().GetPlayer();

		if( m_TutorialBox.IsFinished())
		{
			m_bSpecialForcedReload = false;
			m_TutorialBox.ResetAndDisable();
			m_TutorialBox.Init();
		}
		else if(m_TutorialBox.IsActive())
		{
			if( player.GetWeapon().IsReloading() && player.GetWeapon().GetReloadPercentage() > 0.25f)
			{
				m_TutorialBox.Activate(false);
			}
		}
		else if(m_TutorialBox.IsInactive())
		{
			// For example, 2 loaded rounds qualifies and 3 does not.
			if( player.GetWeapon().GetLoadedAmmo() < 3 || m_bSpecialForcedReload)
			{
				if(!player.GetWeapon().IsReloading())
				{
					m_TutorialBox.SetMessage("STR_TUTORIAL_RELOAD");
					m_TutorialBox.Activate(true);
				}
			}
		}
	}
}
