/*
 * Drives the co-op challenge panel by polling the co-op data every frame. It refreshes the
 * challenge state, then sorts it into one of four cases: active, waiting for the next challenge,
 * processing results, or unavailable. For each case it sets the play buttons, status text and
 * colour, and in the active case also the progress text, description and progress bar width.
 * Pressing play opens the co-op screen only while a challenge is active.
 */
using UnityEngine;

public class OnlineChallengePanel_CoopChallenge : MonoBehaviour
{
    public UIScreenButton	        m_PlayButton;
    public UIScreenButton           m_PlayImageButton;
    public UILabel                  m_GlobalProgress;
    public UILabel                  m_Status;
    public UILabel                  m_ButtonText;
    public UILabel			        m_DescText;
    public GameObject				m_DescFrameActive;
    public GameObject				m_DescFrameInactive;

	public UISprite					m_GlobalProgressBar;
	
	/// <summary>
	/// Full progress bar width, captured once; the drawn width is scaled up to this.
	/// </summary>
	private float					m_fBarWidth;
    
    public void Awake()
    {
		// Must be read before Update first resizes the bar, otherwise the maximum would be a
		// partial width.
		m_fBarWidth = m_GlobalProgressBar.width;
    }

    private void Start()
    {
        	
    }

    private void Update()
    {

		GameDataCoopChallenge coopData = GameData.GetInstance().GetCoopData();
		
		//refresh the thing
		coopData.RefreshChallengeState();
	
		// True only in the active case; it decides which description frame is shown.
		bool bActive = false;
		
        if(coopData.IsChallengeActive(false))
        {
			bActive = true;
			m_PlayButton.isEnabled = m_PlayImageButton.isEnabled = true;
            m_Status.text = coopData.GetTimeRemainingString(true);
            m_Status.color = Color.white;

            // global progress
            m_GlobalProgress.text = coopData.GetGlobalProgressString();
            m_GlobalProgress.alpha = 1f;
            m_ButtonText.text = Text.Get("STR_ONLINECHALLENGES_VIEWPROGRESS");

            // description text
            m_DescText.text = coopData.GetChallengeDescriptionString();

			// Lerp clamps the fill to 0..1, so the bar never drops below 10 pixels: a full width
			// of 200 with fill 0.5 gives 105.
			float fWidth = Mathf.Lerp(10f,m_fBarWidth,coopData.GetGlobalProgressBarFill());
			m_GlobalProgressBar.width = (int)fWidth;
        }
        else if(coopData.IsWaitingForNextChallenge())
        {
			m_PlayButton.isEnabled = m_PlayImageButton.isEnabled = false;

            m_Status.text = Text.Get("STR_ONLINECHALLENGE_NEXTIN") + " " + coopData.GetTimeRemainingString(false);
            m_Status.color = Text.ColorOrange;

            m_ButtonText.text = Text.Get("STR_ONLINECHALLENGES_PLAY");
        }
        else if(coopData.IsProcessingResults()) // we are still waiting for the server to tell us which is the latest event
        {
            System.TimeSpan ResultsProcessing = coopData.GetProcessingResultsCountdown();
            
            m_PlayButton.isEnabled = m_PlayImageButton.isEnabled = false;
            m_ButtonText.text = Text.Get("STR_ONLINECHALLENGES_PLAY");

            // Only the minutes and seconds components are shown, so 1h 05m 07s displays as 05:07.
            m_Status.text = string.Format("{0}: {1:D2}:{2:D2}",Text.Get("STR_ONLINECHALLENGES_PROCESSINGRESULTS"),ResultsProcessing.Minutes,ResultsProcessing.Seconds);
            m_Status.color = Text.ColorOrange;
        }
        else
        {
			m_PlayButton.isEnabled = m_PlayImageButton.isEnabled = false;
            m_Status.text = Text.Get("STR_ONLINECHALLENGE_NOTAVAILABLE");
            m_Status.color = Text.ColorOrange;
        }

		// SetActive is called only when the frame's state differs, avoiding a toggle every frame.
		if(m_DescFrameActive.activeSelf != bActive) {
			NGUITools.SetActive(m_DescFrameActive,bActive);
		}

		if(m_DescFrameInactive.activeSelf == bActive) {
			NGUITools.SetActive(m_DescFrameInactive,!bActive);
		}
    }
	
	private void OnPlayPressed() {
		// Rechecks the state because the buttons were set during the last Update.
		if(GameData.GetInstance().GetCoopData().IsChallengeActive(false)) {
			UIScreen_OnlineChallenges.GetInstance().ActivateScreen("CoopChallenge");
		}
	}

}
