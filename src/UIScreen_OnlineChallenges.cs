using UnityEngine;

// The online challenges hub: the daily challenge and the co-op challenge panels, each leading to its own screen.
public class UIScreen_OnlineChallenges : UIScreen
{
    private static UIScreen_OnlineChallenges s_Instance = null;

    public override void Init()
    {
        s_Instance = this;
    }

    public static UIScreen_OnlineChallenges GetInstance()
    {
        return s_Instance;
    }

    public override void Process(float fTimeStep)
    {
        if (m_eState == EUIScreenState.Active)
        {
            PTBackEnd.GetRewards().ProcessRewards();
        }
    }

    // Opens one of the challenge screens ("DailyChallenge", "CoopChallenge") from its panel
    public void ActivateScreen(string strScreen)
    {
        m_ScreenManager.ActivateScreen(strScreen, EUIScreenActivate.Normal);
    }

    public override void ButtonPressed(string strButton)
    {
        if (strButton == "Back" || strButton == "HWBack")
        {
            m_ScreenManager.ActivateScreen("ChallengeMap", EUIScreenActivate.Normal);
        }
        else if (strButton == "GotoShop")
        {
            m_ScreenManager.ActivateScreen("ShopSelect", EUIScreenActivate.DoNotAddToBackStack);
        }
        else if (strButton == "EnergyRefill")
        {
            Energy.DisplayRefillScreen();
        }
    }
}
