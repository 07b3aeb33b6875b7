using UnityEngine;

/// <summary>
/// Base of every front-end and in-game UI screen. The UIScreenManager finds the screens under a UI root,
/// activates them by name and drives their fades; a screen takes input only while it is the focus.
/// </summary>
public class UIScreen : MonoBehaviour
{
	public const float c_fFadeDuration = 0.25f;

	public EUIBackground BackgroundType = EUIBackground.Default;
	public UITweener[] m_Tweeners;
	public bool InfoBuyButton = false;

	protected UIScreenManager	m_ScreenManager;
	protected EUIScreenState	m_eState = EUIScreenState.Inactive;
	protected GameObject		m_screenRoot;
	protected GameObject		m_uiRoot;

	float m_fFadeTimer;
	bool m_bTrackOnBackStack = true;
	bool m_bStarted;
	int m_iActivatedFrame;

	public virtual void Init()
	{
	}

	public virtual void Enter()
	{
	}

	public virtual void Exit()
	{
	}

	public virtual void Process(float fTimeStep)
	{
	}

	public virtual void ButtonPressed(string strButtonName)
	{
	}

	// a screen may send the manager on to another screen when it is asked to enter
	public virtual UIScreen RedirectOnEnter()
	{
		return null;
	}

	public string GetName()
	{
		return gameObject.name;
	}

	public EUIScreenState GetState()
	{
		return m_eState;
	}

	public bool IsFading()
	{
		return m_eState == EUIScreenState.FadingIn || m_eState == EUIScreenState.FadingOut || m_eState == EUIScreenState.PreFadingIn;
	}

	public bool IsTrackedOnBackStack()
	{
		return m_bTrackOnBackStack;
	}

	public bool CanProcessInput()
	{
		return m_eState == EUIScreenState.Active && m_ScreenManager != null && m_ScreenManager.HasFocus(this);
	}

	public static Color GetGreenUpgradeSegmentPulse()
	{
		float fPulse = 0.5f + 0.5f * Mathf.Sin(Time.realtimeSinceStartup * Mathf.PI * 2.0f);
		return Color.Lerp(new Color(0.2f, 0.6f, 0.2f), new Color(0.5f, 1.0f, 0.5f), fPulse);
	}

	protected void SetUILabelText(string strLabelName, string strText, GameObject root = null)
	{
		GameObject labelObject = SceneUtil.FindChildGameObject(root != null ? root : m_screenRoot, strLabelName, false);
		UILabel label = (labelObject != null) ? labelObject.GetComponent<UILabel>() : null;
		if (label == null)
		{
			Debug.LogWarning("UIScreen " + GetName() + ": no label " + strLabelName);
			return;
		}
		label.text = strText;
	}

	// the screen leaves; eActivateType says how the one that follows comes in
	protected void InternalBeginExit(EUIScreenActivate eActivateType, UIScreen nextScreen)
	{
		m_ScreenManager.ScreenBeginsExit(this, eActivateType, nextScreen);
	}

	public void InternalInit(UIScreenManager manager, GameObject uiRoot)
	{
		m_ScreenManager = manager;
		m_screenRoot = gameObject;
		m_uiRoot = uiRoot;
		m_eState = EUIScreenState.Inactive;
		Init();
		gameObject.SetActive(false);
	}

	public void InternalEnter(bool bSkipFade, bool bTrackOnBackStack)
	{
		m_bTrackOnBackStack = bTrackOnBackStack;
		gameObject.SetActive(true);
		m_fFadeTimer = bSkipFade ? 0.0f : c_fFadeDuration;
		m_eState = EUIScreenState.PreFadingIn;
		m_iActivatedFrame = Time.frameCount;
		if (m_bStarted)
		{
			InternalUpdateFade(0.0f);
		}
	}

	public void InternalExit(bool bSkipFade)
	{
		if (m_eState == EUIScreenState.Inactive || m_eState == EUIScreenState.FadingOut)
		{
			return;
		}
		m_eState = EUIScreenState.FadingOut;
		m_fFadeTimer = bSkipFade ? 0.0f : c_fFadeDuration;
	}

	// moves the fade on; returns true on the frame the screen has gone
	public bool InternalUpdateFade(float fTimeStep)
	{
		if (m_eState == EUIScreenState.PreFadingIn)
		{
			// the first time, Unity runs the Start of the activated screen before its first frame: it enters then
			if (m_bStarted || Time.frameCount > m_iActivatedFrame)
			{
				m_bStarted = true;
				m_eState = m_fFadeTimer > 0.0f ? EUIScreenState.FadingIn : EUIScreenState.Active;
				Enter();
			}
			return false;
		}
		m_fFadeTimer -= fTimeStep;
		if (m_eState == EUIScreenState.FadingIn && m_fFadeTimer <= 0.0f)
		{
			m_eState = EUIScreenState.Active;
		}
		else if (m_eState == EUIScreenState.FadingOut && m_fFadeTimer <= 0.0f)
		{
			m_eState = EUIScreenState.Inactive;
			Exit();
			// Exit may have opened the screen again (a message box's callback showing a new box)
			if (m_eState == EUIScreenState.Inactive)
			{
				gameObject.SetActive(false);
			}
			return true;
		}
		return false;
	}
}
