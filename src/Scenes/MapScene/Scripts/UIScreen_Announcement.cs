/*
 * Closing the announcement shows ChallengeMap and, on a new day, the daily sign-in screen.
 */
using UnityEngine;

public class UIScreen_Announcement : UIScreen
{
    private void CloseAnnouncementPanel()
    {
        UIScreenManager.GetInstance().ActivateScreen("ChallengeMap", EUIScreenActivate.Normal);
        ShowSignEveryday();
    }

    private void ShowSignEveryday()
    {
        System.DateTime lastSignDate = System.DateTime.Parse(PlayerPrefs.GetString("lastSignedDate", "01/01/2000 00:00:00"));
        System.DateTime currentDate = System.DateTime.Parse(PlayerPrefs.GetString("currentDateTime", "01/02/2000 00:00:00"));
        bool success = false;
        NetTimeUtil.GetInternetTime(out success);
        // The sign-in screen needs a stored time later than the last sign-in, a different day of
        // the year, and a successful last fetch; GetInternetTime is called only for that flag.
        if (currentDate.CompareTo(lastSignDate) > 0 && currentDate.DayOfYear != lastSignDate.DayOfYear && success)
        {
            UIScreenManager.GetInstance().ActivateScreen("SignEveryday", EUIScreenActivate.Normal);
        }
    }
}
