/*
 * Shows a timed pop-up with a title and message, then closes itself and runs a callback. Setup
 * fills the labels and stores the duration and callback. Enter copies the duration into the
 * countdown, and Process counts it down while the screen is active and begins the exit at zero.
 * Exit then invokes the stored callback, so Setup has to come before Enter for a new duration to
 * apply.
 */
using UnityEngine;


public class UIScreen_Dialog_AchievementPrev : UIScreen
{
	private SimpleCallback m_Callback;

	private float m_fOnScreenTimer;
	/// <summary>
	/// Default length of the countdown until Setup replaces it; Enter copies it into
	/// m_fOnScreenTimer.
	/// </summary>
	private float m_fOnScreenDuration=3.0f;


	// singleton instance
	private static UIScreen_Dialog_AchievementPrev s_Instance = null;
	override public void Init()
	{
		s_Instance = this;
	}
	public static UIScreen_Dialog_AchievementPrev GetInstance()
	{
		return s_Instance;
	}

	public void Setup(string strAchievement, string strMessage, SimpleCallback callback, float secondsActive, bool isDelivery=false)
	{
		// make sure we are in an appropriate state to setup
		DebugUtil.Assert(m_eState == EUIScreenState.Inactive, "UIScreen_Dialog_Achievement already active!");

		string achiev = strAchievement;
		// Delivery pop-ups keep the title as given; others get the unlock prefix, e.g. "Gold"
		// becomes "Achievement Unlocked: Gold".
		if(!isDelivery)
		{
			achiev = "Achievement Unlocked: "+achiev;
		}
		SetUILabelText("WindowTitle",achiev);
		SetUILabelText("Message",strMessage);
		m_fOnScreenDuration=secondsActive;
		m_Callback = callback;
	}


	override public void Process( float fTimeStep )
	{
		if (m_eState == EUIScreenState.Active)
		{
			m_fOnScreenTimer -= fTimeStep;
			if (m_fOnScreenTimer <= 0.0f)
			{
				// Clamped to zero so the remaining time never reads as negative.
				m_fOnScreenTimer = 0.0f;
				InternalBeginExit(EUIScreenActivate.ActivateAchievementPopUp, m_ScreenManager.GetNextScreen() );
			}
		}

	}

	public override void Enter()
	{
		m_fOnScreenTimer = m_fOnScreenDuration;
	}

	public override void Exit()
	{
		if (m_Callback != null)
		{
			m_Callback();
		}
	}
}
