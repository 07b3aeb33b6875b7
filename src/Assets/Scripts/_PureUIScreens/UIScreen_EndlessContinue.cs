/*
 * Offers a paid continue after an endless challenge run ends. Enter computes the price from the
 * number of continues used, shows the survival time, the stage and wave progress, the price and
 * the player's cash, and enables the buy button only when the cash covers the price. "Yes" exits
 * the UI, continues the run, deducts the cash and saves. "No" or the back key returns to the
 * results screen.
 */
using UnityEngine;

public class UIScreen_EndlessContinue : UIScreen
{
    /// <summary>
    /// The price starts at 50 and triples with each earlier continue.
    /// </summary>
    private const int c_iBaseCostToContinue = 50;
    private int m_iCostToContinue;

    public override void Init()
    {
        
    }

    // Update is called once per frame
    public override void Process(float fTimeStep)
    {
        
    }

    public override void Enter()
    {
        EndlessChallengeContinueData ecd = GameModeEndlessChallenge.GetContinueData();

        // Example: after 2 continues the cost is 50 × 3 × 3 = 450.
        m_iCostToContinue = c_iBaseCostToContinue;
        for (int i = 0; i < ecd.m_iNumContinues; ++i)
        {
            m_iCostToContinue *= 3;
        }

        //Display survivor time
        float fElapsedStageTime = ScoreData.GetInstance().GetStageTimer();
        string strTime = ScoreData.GetInstance().FormatTimeString(fElapsedStageTime, true);
        SetUILabelText("Label_SurvivedTime", strTime, m_screenRoot);

        //Display progress
        string strProgress = string.Format("Stage {0}, Wave {1}/{2}",
                                                ecd.m_iStage + 1,
                                                ecd.m_iStageWave + 1,
                                                ecd.m_iStageNumWaves);
        SetUILabelText("Label_ProgressValue", strProgress, m_screenRoot);

        //Display price
        SetUILabelText("Label_Price", string.Format("${0:#,0}", m_iCostToContinue), null);

        //Display your cash and disable continue
        int iCurrentCash = GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Cash);
        SetUILabelText("Label_YourCash", string.Format("You have ${0:#,0}", iCurrentCash), null);

        UIButton BuyButton = SceneUtil.FindChildGameObject(m_screenRoot, "FrontEnd_Button_Yes", true).GetComponent<UIButton>();

        // Buying is disabled only when cash is below the price; an exact match is allowed.
        if (iCurrentCash < m_iCostToContinue)
        {
            BuyButton.isEnabled = false;
        }
        else
        {
            BuyButton.isEnabled = true;
        }
    }

    public override void Exit()
    {
        
    }

    public override void ButtonPressed(string strButton)
    {
        //Switch back to the results screen
        if (strButton == "No" || strButton == "HWBack")
        {
            m_ScreenManager.ActivateScreen("ChallengeResults", EUIScreenActivate.Normal);
        }

        if (strButton == "Yes")
        {
            m_ScreenManager.ActivateScreen(null, EUIScreenActivate.ExitUI);
            Gameplay.GetInstance().ContinueEndless();

            //Take some cash
            int iCurrentCash = GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Cash);
            // The price charged is the one computed in Enter, and the cash is then saved to the
            // game data.
            GameData.GetInstance().GetPlayerData().SetCurrentCurrency(ECurrencyType.Cash, iCurrentCash - m_iCostToContinue);

            GameData.GetInstance().Save();
        }
    }
}
