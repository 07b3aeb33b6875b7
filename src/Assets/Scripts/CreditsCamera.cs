/*
 * Drives the credits sequence as a small state machine that Update polls each frame. CreditsStart
 * enters the Credits state, rewinds and plays the credits camera animation, shows the credits
 * panel and tells the main menu camera to tween towards it. Update then waits for one of two
 * endings: the animation stops by itself, or EarlyExit starts a fade and Update waits for it to
 * finish. Either way it hides the credits objects and brings back the Options screen; the fade
 * path also hands control back to the main menu camera. OnGUI draws the fader only in the two fade
 * states.
 */
using UnityEngine;

public class CreditsCamera : MonoBehaviour
{
    enum ECreditsState
    {
        Uninitialised,
        Credits,
        Finished,
        FadingToWhite,
        FadingFromWhiteToOther,
    }

    private ScreenFader                                     m_ScreenFader;
    /// <summary>
    /// Starts at Uninitialised, the enum's default value, so Update does nothing until CreditsStart
    /// has run.
    /// </summary>
    private CreditsCamera.ECreditsState                     m_State;
	public GameObject                                       m_MainMenuCamera;
    /// <summary>
    /// Seconds handed to the fader by EarlyExit just before it begins the fade.
    /// </summary>
    public float                                            m_ScreenFadeTime = 2.0f;

	void Start ()
    {
        // EarlyExit and the fade states use m_ScreenFader without a null check, so they rely on
        // Start having created it first.
        if (m_ScreenFader == null)
        {
            m_ScreenFader = new ScreenFader();
        }
	}

	void Update ()
	{
        switch (m_State)
        {
            case CreditsCamera.ECreditsState.Uninitialised:
                {
                }
                break;

            case CreditsCamera.ECreditsState.Credits:
                {
                    GameObject creditsObject = GameObject.Find("[Credits]");
                    GameObject cameraObject = SceneUtil.FindChildGameObject(creditsObject, "Camera", true);
                    Animation cameraAnimation = cameraObject.GetComponent<Animation>();
                    // This is the normal ending: the camera animation has run out, so the credits
                    // objects are hidden and Options returns with no fade.
                    if (cameraAnimation.isPlaying == false)
                    {
                        cameraObject.SetActive(false);
                        UIScreenManager.GetInstance().ActivateScreen("Options", EUIScreenActivate.Normal);
                        GameObject creditsPanel = SceneUtil.FindChildGameObject(creditsObject, "Credits_Panel", true);
                        creditsPanel.SetActive(false);
                        // Finished has no case in the switch, so Update idles from here until
                        // CreditsStart is called again.
                        m_State = CreditsCamera.ECreditsState.Finished;
                    }
                }
                break;

            case CreditsCamera.ECreditsState.FadingToWhite:
                {
                    // The cameras are swapped only once the outgoing fade has completed, so the
                    // switch happens while the screen is covered.
                    if (!m_ScreenFader.IsFading())
                    {
                        // return to the main camera

                        GameObject creditsObject = GameObject.Find("[Credits]");
                        GameObject cameraObject = SceneUtil.FindChildGameObject(creditsObject, "Camera", true);
                        GameObject creditsPanel = SceneUtil.FindChildGameObject(creditsObject, "Credits_Panel", true);
                        creditsPanel.SetActive(false);
                        GameObject root = GameObject.Find("[3DScene]");
                        GameObject cameraRoot = SceneUtil.FindChildGameObject(root, "MainMenuCamera", true);
                        MainMenuCamera cameraScript = cameraRoot.GetComponent<MainMenuCamera>();
                        cameraScript.SetState(MainMenuCamera.EMainMenuCameraState.FollowStartCamera);

                        // stop the credits camera
                        Animation cameraAnimation = cameraObject.GetComponent<Animation>();
                        cameraAnimation.Stop();

                        // Starts the reverse fade; the next state waits for it to end before
                        // showing Options.
                        m_ScreenFader.BeginFade(ScreenFader.EFadeType.EFadeFromBlack);
                        m_State = CreditsCamera.ECreditsState.FadingFromWhiteToOther;
                    }
                }
                break;

            case CreditsCamera.ECreditsState.FadingFromWhiteToOther:
                {
                    // Once the fade back is done, this object deactivates itself, which also stops
                    // its own Update and OnGUI from running.
                    if (!m_ScreenFader.IsFading())
                    {
                        // activate the options screen

                        UIScreenManager.GetInstance().ActivateScreen("Options", EUIScreenActivate.Normal);

                        // state is finished

                        m_State = CreditsCamera.ECreditsState.Finished;

                        // disable the credits culling camera lockdown

                        this.gameObject.SetActive(false);
                    }
                }
                break;
        }
    }

    public void EarlyExit()
    {
        // Acts only while credits are playing; a call in any other state, including a second call
        // during the fade, is ignored.
        if (m_State == CreditsCamera.ECreditsState.Credits)
        {
            m_State = ECreditsState.FadingToWhite;
            m_ScreenFader.SetFadeTime(m_ScreenFadeTime);
            m_ScreenFader.BeginFade(ScreenFader.EFadeType.EFadeToBlack);
        }
    }

    public void CreditsStart()
    {
        m_State = CreditsCamera.ECreditsState.Credits;

        GameObject creditsObject = GameObject.Find("[Credits]");
        GameObject cameraObject = SceneUtil.FindChildGameObject(creditsObject, "Camera", true);
        cameraObject.SetActive(true);
        Animation cameraAnimation = cameraObject.GetComponent<Animation>();
        // Rewind before Play makes the animation start from the beginning even if an earlier run
        // left it part way through.
        cameraAnimation.Rewind();
        cameraAnimation.Play();
        GameObject creditsPanel = SceneUtil.FindChildGameObject(creditsObject, "Credits_Panel", true);
        creditsPanel.SetActive(true);

		GameObject root = SceneUtil.FindGameObject("[3DScene]", true);
		GameObject cameraRoot = SceneUtil.FindChildGameObject(root, "MainMenuCamera", true);
		MainMenuCamera cameraScript = cameraRoot.GetComponent<MainMenuCamera>();
        cameraScript.SetState(MainMenuCamera.EMainMenuCameraState.TweenToCreditsCamera);
    }

    private void CreditsAboutToFinish ()
    {
        // Has an effect only in the Credits state, so it does nothing once an early exit has begun
        // or the credits have ended.
        if (m_State == ECreditsState.Credits)
        {
            // Uses Unity's object truth test, so an unassigned or destroyed camera reference is
            // skipped.
            if (m_MainMenuCamera)
            {
                MainMenuCamera cameraScript = m_MainMenuCamera.GetComponent<MainMenuCamera>();
                cameraScript.SetState(MainMenuCamera.EMainMenuCameraState.TweenFromCreditsCamera);
            }
        }

    }

    private void CreditsAboutToFinish2()
    {
        // Brings up Options while the credits are still running; Update's Credits case activates
        // it again when the animation stops.
        if (m_State == ECreditsState.Credits)
        {
            UIScreenManager.GetInstance().ActivateScreen("Options", EUIScreenActivate.Normal);
        }
    }

    void OnGUI()
    {    
        // OnGUI can run several times per frame for different event types; limiting it to Repaint
        // means UpdateAndRender receives Time.deltaTime once per frame.
        if (Event.current.type.Equals(EventType.Repaint))
        {
            if (m_ScreenFader != null)
            {
                if (m_State == CreditsCamera.ECreditsState.FadingToWhite || m_State == CreditsCamera.ECreditsState.FadingFromWhiteToOther)
                {
                    m_ScreenFader.UpdateAndRender(Time.deltaTime);
                }
            }
        }
    }
}
