/*
 * Keeps a saved flag for whether the player has rated or declined, and hooks it into UniRate's
 * prompt callbacks. Start loads the flag, subscribes the handlers, sets the localised dialog texts
 * and marks the class initialised, so RateGame only prompts after Start has run.
 */
using UnityEngine;

public class PTRating : MonoBehaviour
{
    void Start()
	{
        s_bUserHasRated = GameData.LoadBool("PTRating.UserHasRated", false);
		sky_static.log = base.name + "\n";
			
		UniRate.Instance.OnUserAttemptToRate += OnUserAttemptToRate;
		UniRate.Instance.ShouldUniRatePromptForRating += ShouldUniRatePromptForRating;
		UniRate.Instance.OnUserDeclinedToRate += OnUserDeclinedToRate;
		
        UniRate.Instance.messageTitle = Text.Get("STR_GUNFINGERISACE");
        UniRate.Instance.message = Text.Get("STR_GUNFINGERISACEAGREE");
        UniRate.Instance.rateButtonLabel = Text.Get("STR_RATEITNOW");
        UniRate.Instance.cancelButtonLabel = Text.Get("STR_NOTHANKS");
        UniRate.Instance.remindButtonLabel = Text.Get("STR_REMINDMELATER");

        s_bInitialised = true;
	}
	
	private void OnUserDeclinedToRate()
	{
        // Declining is saved the same way as rating, so later unforced prompts are refused.
        s_bUserHasRated = true;

		GameData.SaveBool("PTRating.UserHasRated", s_bUserHasRated);
	}
	
	private void OnUserAttemptToRate()
	{
        s_bUserHasRated = true;

		GameData.SaveBool("PTRating.UserHasRated", s_bUserHasRated);
	}

	private bool ShouldUniRatePromptForRating()
	{
        if (s_bForceRating)
        {
            // Cleared before returning, so a forced request skips the checks for one prompt
            // decision only.
            s_bForceRating = false;
            return true; // rate it asked for - so let it pop
        }

        UIScreen_ChallengeMap currenctScreen = UIScreenManager.GetInstance().GetCurrentScreen() as UIScreen_ChallengeMap;
        // Unforced prompts appear only on the challenge map screen; elsewhere SetAskForReview is
        // called and the prompt is refused.
        if (currenctScreen == null)
        {
            UIScreen_ChallengeMap.SetAskForReview();
            return false;
        }

		return !s_bUserHasRated;
	}
    
    public static bool ShouldShowPromptForRating()
	{
        bool bShow = false;

        // Reads the saved value rather than the static field, so the answer holds even before
        // Start has run.
        bShow = !GameData.LoadBool("PTRating.UserHasRated", false);

        return bShow;
    }

    public static void RateGame(bool bForce = false)
    {
        // Set before prompting so ShouldUniRatePromptForRating can see it.
        s_bForceRating = bForce;

        if (s_bInitialised)
        {
            UniRate.Instance.PromptIfNetworkAvailable();
        }
        else
        {
            UIScreen_Dialog_MessageBox.GetInstance().ShowMessageBox(
                "SORRY!",
                "PTRating not correctly initialised",
                EMessageBoxButtons.OkOnly,
                null,
                SoundManager.ESound.UI_Navigate);
        }
    }

    private static bool s_bUserHasRated;
    private static bool s_bForceRating;
    private static bool s_bInitialised = false;
}
