// Stand-in for the UniRate rating-prompt plugin (replacement for running the game outside Unity): logs the prompts that it would show, opens nothing.
using UnityEngine;

public class UniRate
{
    public delegate void OnUserAttemptToRateDelegate();
    public delegate void OnUserDeclinedToRateDelegate();
    public delegate bool ShouldUniRatePromptForRatingDelegate();

    public event OnUserAttemptToRateDelegate OnUserAttemptToRate;
    public event OnUserDeclinedToRateDelegate OnUserDeclinedToRate;
    public event ShouldUniRatePromptForRatingDelegate ShouldUniRatePromptForRating;

    public string messageTitle;
    public string message;
    public string rateButtonLabel;
    public string cancelButtonLabel;
    public string remindButtonLabel;

    static UniRate s_instance;

    public static UniRate Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new UniRate();
            }
            return s_instance;
        }
    }

    public void PromptIfNetworkAvailable()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("UniRate: no network, no prompt");
            return;
        }
        ShouldUniRatePromptForRatingDelegate ask = ShouldUniRatePromptForRating;
        if (ask != null)
        {
            foreach (ShouldUniRatePromptForRatingDelegate d in ask.GetInvocationList())
            {
                if (!d())
                {
                    Debug.Log("UniRate: prompt declined by the game");
                    return;
                }
            }
        }
        Debug.Log("UniRate: prompt shown: " + messageTitle + " / " + message + " [" + rateButtonLabel + "] [" + cancelButtonLabel + "] [" + remindButtonLabel + "]");
    }
}
