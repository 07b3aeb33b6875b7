/*
 * Drives the daily challenge panel by polling the daily data every frame. While a challenge is
 * active, the buttons are enabled and the status shows either the time to the next challenge, if
 * today's is cleared, or the time until the current one ends. While results are processed it shows
 * a minutes:seconds countdown; otherwise it shows the unavailable text. Pressing play opens the
 * daily screen only when Update left the play button enabled.
 */
using UnityEngine;

public class OnlineChallengePanel_DailyChallenge : MonoBehaviour
{

    public UILabel                  m_Status;
    public UILabel m_ButtonText;
    public UIScreenButton           m_PlayButton;
    public UIScreenButton           m_PlayImageButton;


    private void Start()
    {

        
        
    }

    private void Update()
    {
        GameDataDailyChallenge DailyData = GameData.GetInstance().GetDailyData();

        DailyData.RefreshChallengeState();

        if(DailyData.IsChallengeActive())
        {
            // Shown as hours, minutes and seconds components, so any whole days in the span are
            // not displayed.
            System.TimeSpan timeRemainder = DailyData.GetTimeRemaining();
            m_PlayButton.isEnabled = m_PlayImageButton.isEnabled = true;
 
            // Once cleared, the button text changes to viewing scores, but the button stays
            // enabled.
            if(DailyData.IsChallengeClearedToday())
            {
                m_ButtonText.text = Text.Get("STR_ONLINECHALLENGES_VIEWSCORES");
                m_Status.text = string.Format("{0} {1:D2}:{2:D2}:{3:D2}",Text.Get("STR_DAILYCHALLENGE_NEXTCHALLENGE"),timeRemainder.Hours,timeRemainder.Minutes,timeRemainder.Seconds);
                m_Status.color = Text.ColorOrange;
            }
            else
            {
                 m_ButtonText.text = Text.Get("STR_ONLINECHALLENGES_PLAY");
                m_Status.text = string.Format("{0} {1:D2}:{2:D2}:{3:D2}",Text.Get("STR_ONLINECHALLENGE_ENDSIN"),timeRemainder.Hours,timeRemainder.Minutes,timeRemainder.Seconds);
                m_Status.color = Color.white;
            }



        }
        else if(DailyData.IsProcessingResults()) // we are still waiting for the server to tell us which is the latest event
        {
            System.TimeSpan resultsWaitTime = DailyData.GetProcessingResultsCountdown();
            
            m_PlayButton.isEnabled = m_PlayImageButton.isEnabled = false;
            m_ButtonText.text = Text.Get("STR_ONLINECHALLENGES_PLAY");


            // Only minutes and seconds are shown here, so hours in the countdown are dropped.
            m_Status.text = string.Format("{0}: {1:D2}:{2:D2}",Text.Get("STR_ONLINECHALLENGES_PROCESSINGRESULTS"),resultsWaitTime.Minutes,resultsWaitTime.Seconds);
            m_Status.color = Text.ColorOrange;
        }
        else
        {
            m_PlayButton.isEnabled = m_PlayImageButton.isEnabled = false;
            m_ButtonText.text = Text.Get("STR_ONLINECHALLENGES_PLAY");
            m_Status.text = Text.Get("STR_ONLINECHALLENGE_NOTAVAILABLE");
            m_Status.color = Text.ColorOrange;
        }
    }
    
    void OnPlayPressed()
    {
        // Uses the enabled state Update set, which is true only while a challenge is active.
        if(m_PlayButton.isEnabled)
        {
            UIScreen_OnlineChallenges.GetInstance().ActivateScreen("DailyChallenge");
        }
    }
}
