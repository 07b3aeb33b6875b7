/*
 * A lazily created singleton drives one main screen at a time. ActivateScreen or Back stores the
 * target in m_NextScreen and starts the current screen's exit, and Process advances that fade each
 * frame, entering the next screen only once the fade reports done. Modal dialogs and achievement
 * pop-ups live in their own lists beside the main screen and are entered at once; when they close
 * they wait in m_ExitingModals until their fade ends. ExitUI fades everything out, and once
 * nothing is fading it clears m_bActive, after which Process does nothing until the next
 * activation.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the UI screens under a root, activates them by name, keeps the back stack and the modal dialogs,
/// and runs the screens each frame. One instance serves the front end and the in-game UI.
/// </summary>
public class UIScreenManager
{
	/// <summary>
	/// Created on the first GetInstance and never replaced; Init and Deinit only reset its state.
	/// </summary>
	static UIScreenManager s_Instance;

	List<UIScreen>	m_Screens = new List<UIScreen>();
	/// <summary>
	/// Screens to go back to, most recent last.
	/// </summary>
	List<UIScreen>	m_BackStack = new List<UIScreen>();
	List<UIScreen>	m_ModalDialogs = new List<UIScreen>();
	List<UIScreen>	m_PopUps = new List<UIScreen>();
	/// <summary>
	/// Dialogs and pop-ups already told to exit, kept only so Process can finish their fade; one
	/// leaves when its fade reports done or it is Inactive.
	/// </summary>
	List<UIScreen>	m_ExitingModals = new List<UIScreen>();
	UIScreen		m_CurrentScreen;
	UIScreen		m_NextScreen;
	UIScreen		m_PrevScreen;
	/// <summary>
	/// The main screen still fading out; while it is set, a pending m_NextScreen waits.
	/// </summary>
	UIScreen		m_ExitingScreen;
	/// <summary>
	/// Stored with m_NextScreen because entering may be deferred to a later Process call, which
	/// reads it in EnterNextScreen.
	/// </summary>
	EUIScreenActivate m_eNextActivate = EUIScreenActivate.Normal;
	bool			m_bActive;
	bool			m_bExitingUI;

	public static void Log(string strString = "")
	{
		Debug.Log("UIScreenManager: " + strString);
	}

	public static UIScreenManager GetInstance()
	{
		if (s_Instance == null)
		{
			s_Instance = new UIScreenManager();
		}
		return s_Instance;
	}

	public void Init()
	{
		m_Screens.Clear();
		m_BackStack.Clear();
		m_ModalDialogs.Clear();
		m_PopUps.Clear();
		m_ExitingModals.Clear();
		m_CurrentScreen = null;
		m_NextScreen = null;
		m_PrevScreen = null;
		m_ExitingScreen = null;
		m_bActive = false;
		m_bExitingUI = false;
	}

	public void Deinit()
	{
		foreach (UIScreen screen in m_Screens)
		{
			// InternalExit(true) followed by a zero-step fade drops a screen at once, the same
			// pair BeginTransition uses.
			if (screen != null && screen.GetState() != EUIScreenState.Inactive)
			{
				screen.InternalExit(true);
				screen.InternalUpdateFade(0.0f);
			}
		}
		Init();
	}

	public void AddScreens(GameObject root, GameObject uiRoot)
	{
		if (root == null)
		{
			return;
		}
		UIRoot nguiRoot = root.GetComponentInChildren<UIRoot>(true);
		// Screens get the given uiRoot, else the first UIRoot under root (inactive ones included),
		// else root itself.
		GameObject rootObject = (uiRoot != null) ? uiRoot : ((nguiRoot != null) ? nguiRoot.gameObject : root);
		foreach (UIScreen screen in root.GetComponentsInChildren<UIScreen>(true))
		{
			// Calling this again on an overlapping hierarchy registers and initialises each screen
			// only once.
			if (m_Screens.Contains(screen))
			{
				continue;
			}
			m_Screens.Add(screen);
			screen.InternalInit(this, rootObject);
		}
	}

	public UIScreen FindScreenByName(string strName)
	{
		foreach (UIScreen screen in m_Screens)
		{
			if (screen != null && screen.GetName() == strName)
			{
				return screen;
			}
		}
		return null;
	}

	public bool IsActive()
	{
		return m_bActive;
	}

	public UIScreen GetCurrentScreen()
	{
		return m_CurrentScreen;
	}

	public UIScreen GetNextScreen()
	{
		return m_NextScreen;
	}

	public UIScreen GetPrevScreen()
	{
		return m_PrevScreen;
	}

	public UIScreen GetCurrentModalDialog()
	{
		return m_ModalDialogs.Count > 0 ? m_ModalDialogs[m_ModalDialogs.Count - 1] : null;
	}

	public bool IsModalDialogActive()
	{
		return m_ModalDialogs.Count > 0;
	}

	public bool IsMainScreenActive()
	{
		return m_CurrentScreen != null && m_CurrentScreen.GetState() != EUIScreenState.Inactive;
	}

	public bool IsMainScreenActiveAndNotExiting()
	{
		return IsMainScreenActive() && m_CurrentScreen.GetState() != EUIScreenState.FadingOut && m_NextScreen == null && !m_bExitingUI;
	}

	// the screen that takes input: the top modal dialog, else the current screen once it has come in
	public bool HasFocus(UIScreen screen)
	{
		// While a dialog is open only the top one has focus, even over pop-ups. With none open,
		// every pop-up has focus, and so does the current screen when no transition is pending and
		// the UI isn't exiting.
		if (m_ModalDialogs.Count > 0)
		{
			return m_ModalDialogs[m_ModalDialogs.Count - 1] == screen;
		}
		if (m_PopUps.Contains(screen))
		{
			return true;
		}
		return screen == m_CurrentScreen && m_NextScreen == null && !m_bExitingUI;
	}

	public void ActivateScreen(string strName, EUIScreenActivate eActivateType = EUIScreenActivate.Normal)
	{
		Log("ActivateScreen '" + strName + "' " + eActivateType);
		// Both cases return before the name lookup, so strName may be null here, as
		// ScreenBeginsExit passes.
		switch (eActivateType)
		{
			case EUIScreenActivate.CloseModalDialog:
			{
				UIScreen modal = GetCurrentModalDialog();
				if (modal != null)
				{
					m_ModalDialogs.Remove(modal);
					modal.InternalExit(false);
					m_ExitingModals.Add(modal);
				}
				return;
			}
			case EUIScreenActivate.ExitUI:
			{
				m_bExitingUI = true;
				m_NextScreen = null;
				if (m_CurrentScreen != null)
				{
					m_CurrentScreen.InternalExit(false);
				}
				// Dialogs are dropped without a fade while the current screen fades; pop-ups are
				// left running.
				foreach (UIScreen modal in m_ModalDialogs)
				{
					modal.InternalExit(true);
					m_ExitingModals.Add(modal);
				}
				m_ModalDialogs.Clear();
				if (PTGlobalInfoBar.GetInstance() != null)
				{
					PTGlobalInfoBar.GetInstance().Hide();
				}
				return;
			}
		}

		UIScreen screen = FindScreenByName(strName);
		if (screen == null)
		{
			Debug.LogError("UIScreenManager: no screen named '" + strName + "'");
			return;
		}
		m_bActive = true;

		// Neither kind touches the current screen or the back stack. Taking the screen out of
		// m_ExitingModals first stops Process from fading a reopened dialog away, and Remove then
		// Add moves an open dialog to the top instead of listing it twice.
		if (eActivateType == EUIScreenActivate.ActivateModalDialog || eActivateType == EUIScreenActivate.ActivateAchievementPopUp)
		{
			m_ExitingModals.Remove(screen);
			if (eActivateType == EUIScreenActivate.ActivateModalDialog)
			{
				m_ModalDialogs.Remove(screen);
				m_ModalDialogs.Add(screen);
			}
			else if (!m_PopUps.Contains(screen))
			{
				m_PopUps.Add(screen);
			}
			screen.InternalEnter(false, false);
			return;
		}

		// From MainMenu, activating Options pushes MainMenu if it is tracked; activating Options
		// again pushes nothing, since current equals the target, and a screen already on top is
		// never pushed twice.
		if (m_CurrentScreen != null && m_CurrentScreen != screen && m_CurrentScreen.IsTrackedOnBackStack() && (m_BackStack.Count == 0 || m_BackStack[m_BackStack.Count - 1] != m_CurrentScreen))
		{
			m_BackStack.Add(m_CurrentScreen);
		}
		BeginTransition(screen, eActivateType);
	}

	void BeginTransition(UIScreen screen, EUIScreenActivate eActivateType)
	{
		m_bExitingUI = false;
		m_NextScreen = screen;
		m_eNextActivate = eActivateType;
		if (m_CurrentScreen != null && m_CurrentScreen != screen)
		{
			// An earlier exit still fading is advanced by a full fade duration so it finishes
			// before m_ExitingScreen is replaced.
			if (m_ExitingScreen != null && m_ExitingScreen != m_CurrentScreen)
			{
				m_ExitingScreen.InternalUpdateFade(UIScreen.c_fFadeDuration);
			}
			m_CurrentScreen.InternalExit(eActivateType == EUIScreenActivate.SkipFadeOut);
			m_ExitingScreen = m_CurrentScreen;
			m_PrevScreen = m_CurrentScreen;
			m_CurrentScreen = null;
		}
		else
		{
			// Reactivating the current screen, or activating with none, enters at once with no
			// fade-out wait; a same-screen activation restarts that screen.
			if (m_CurrentScreen == screen)
			{
				screen.InternalExit(true);
				screen.InternalUpdateFade(0.0f);
			}
			m_CurrentScreen = null;
			EnterNextScreen();
		}
	}

	void EnterNextScreen()
	{
		UIScreen screen = m_NextScreen;
		EUIScreenActivate eActivateType = m_eNextActivate;
		// Cleared before RedirectOnEnter so the check below can tell whether the redirect called
		// ActivateScreen itself, which sets one of the two fields.
		m_NextScreen = null;
		UIScreen redirect = screen.RedirectOnEnter();
		if (m_CurrentScreen != null || m_NextScreen != null)
		{
			// the redirect has already activated the screen it leads to
			return;
		}
		// The redirect target is entered instead and kept off the back stack.
		if (redirect != null && redirect != screen)
		{
			Log("'" + screen.GetName() + "' redirects to '" + redirect.GetName() + "'");
			screen = redirect;
			eActivateType = EUIScreenActivate.DoNotAddToBackStack;
		}
		m_CurrentScreen = screen;
		screen.InternalEnter(eActivateType == EUIScreenActivate.SkipFadeIn, eActivateType != EUIScreenActivate.DoNotAddToBackStack);

		// the info bar (wallet, energy, back and buy buttons) stands over each screen
		PTGlobalInfoBar infoBar = PTGlobalInfoBar.GetInstance();
		if (infoBar != null)
		{
			infoBar.Show(true, screen.InfoBuyButton);
		}
	}

	// a screen leaves by itself (a pop-up whose time is up, a dialog that closes)
	public void ScreenBeginsExit(UIScreen screen, EUIScreenActivate eActivateType, UIScreen nextScreen)
	{
		// A pop-up match short-circuits, so the dialog list is searched only when the screen isn't
		// a pop-up. Any other screen counts as the main screen.
		if (m_PopUps.Remove(screen) || m_ModalDialogs.Remove(screen))
		{
			screen.InternalExit(false);
			m_ExitingModals.Add(screen);
			return;
		}
		if (nextScreen != null)
		{
			BeginTransition(nextScreen, eActivateType);
		}
		else
		{
			ActivateScreen(null, EUIScreenActivate.ExitUI);
		}
	}

	public void Back()
	{
		// Entries that are null or equal to the current screen are discarded. The transition skips
		// ActivateScreen, so the screen being left is not pushed back.
		while (m_BackStack.Count > 0)
		{
			UIScreen prev = m_BackStack[m_BackStack.Count - 1];
			m_BackStack.RemoveAt(m_BackStack.Count - 1);
			if (prev != null && prev != m_CurrentScreen)
			{
				Log("Back to '" + prev.GetName() + "'");
				BeginTransition(prev, EUIScreenActivate.Normal);
				return;
			}
		}
		Log("Back: the back stack is empty");
	}

	public void OverrideBackStack(string strName)
	{
		m_BackStack.Clear();
		UIScreen screen = FindScreenByName(strName);
		if (screen != null)
		{
			m_BackStack.Add(screen);
		}
	}

	public void ButtonPressed(string strScreenName, string strButtonName)
	{
		UIScreen screen = FindScreenByName(strScreenName);
		if (screen != null && screen.CanProcessInput())
		{
			screen.ButtonPressed(strButtonName);
		}
	}

	public void Process(float fTimeStep)
	{
		if (!m_bActive)
		{
			return;
		}

		// Finishing the fade first lets the next screen enter in this same frame.
		if (m_ExitingScreen != null && m_ExitingScreen.InternalUpdateFade(fTimeStep))
		{
			m_ExitingScreen = null;
		}
		if (m_ExitingScreen == null && m_NextScreen != null)
		{
			EnterNextScreen();
		}
		// The exit completes only when nothing is fading out and the main screen is gone or
		// Inactive.
		if (m_bExitingUI && m_ExitingScreen == null && (m_CurrentScreen == null || m_CurrentScreen.GetState() == EUIScreenState.Inactive))
		{
			// the next screen that the UI opens has none before it
			m_PrevScreen = null;
			m_CurrentScreen = null;
			m_bExitingUI = false;
			m_bActive = false;
			Log("UI exited");
			return;
		}
		if (m_bExitingUI && m_CurrentScreen != null && m_CurrentScreen.GetState() == EUIScreenState.FadingOut)
		{
			m_CurrentScreen.InternalUpdateFade(fTimeStep);
		}

		// Iterates over a copy so entries can be removed inside the loop.
		foreach (UIScreen modal in m_ExitingModals.ToArray())
		{
			if (modal.InternalUpdateFade(fTimeStep) || modal.GetState() == EUIScreenState.Inactive)
			{
				m_ExitingModals.Remove(modal);
			}
		}

		UIScreen current = m_CurrentScreen;
		// A main screen fading out is not run here; during ExitUI the block above advances its
		// fade.
		if (current != null && current.GetState() != EUIScreenState.Inactive && current.GetState() != EUIScreenState.FadingOut)
		{
			Run(current, fTimeStep);
		}
		// Copies, because Process on a screen may open or close dialogs and pop-ups.
		foreach (UIScreen screen in m_ModalDialogs.ToArray())
		{
			Run(screen, fTimeStep);
		}
		foreach (UIScreen screen in m_PopUps.ToArray())
		{
			Run(screen, fTimeStep);
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Pop-ups never receive the hardware back button.
			UIScreen focus = GetCurrentModalDialog() ?? m_CurrentScreen;
			if (focus != null && focus.CanProcessInput())
			{
				focus.ButtonPressed("HWBack");
			}
		}
	}

	// a screen processes once it has entered
	static void Run(UIScreen screen, float fTimeStep)
	{
		screen.InternalUpdateFade(fTimeStep);
		// A screen still waiting to fade in only advances its fade.
		if (screen.GetState() != EUIScreenState.PreFadingIn)
		{
			screen.Process(fTimeStep);
		}
	}

	public static Texture2D GetDialogCharacterTexture(string strCharacter, bool bFlipped)
	{
		return Resources.Load(strCharacter, typeof(Texture2D)) as Texture2D;
	}

	public static Texture2D GetChallengeInfoImage(string strImage)
	{
		return Resources.Load(strImage, typeof(Texture2D)) as Texture2D;
	}
}
