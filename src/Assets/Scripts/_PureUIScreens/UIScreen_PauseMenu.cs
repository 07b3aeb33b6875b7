/*
 * Runs the in-game pause menu: resume, restart, exit, the shop and energy links, and the music and
 * sound toggles. Enter reads the current challenge's restart cost, name, score panel and goals.
 * Restart checks energy first, then gold, and asks for confirmation; the callback restarts the
 * level or clears the energy highlight. Exit asks for confirmation, and on a daily challenge it
 * also logs the quit.
 */
using UnityEngine;

public class UIScreen_PauseMenu : UIScreen
{
    public UIToggleLabelIcon m_MusicToggle;
    public UIToggleLabelIcon m_SoundToggle;

    public UILabel m_RestartButtonLabel;

    public UILabel m_ChallengeName;
    public ChallengeScorePanel m_ScorePanel;
    public ChallengeGoalsDisplay m_Goals;

    /// <summary>
    /// Copied from the current challenge in Enter and used by RestartButtonPressed as the cost of a
    /// restart.
    /// </summary>
    private int m_iRestartEnergyCost;
    private int m_iRestartGoldCost;

    public UIScreen_PauseMenu()
    {
    }

    public override void Init()
    {
    }
    
    // Update is called once per frame
    public override void Process(float fTimeStep)
    {
    }

    public override void Enter()
    {
        GameDataChallenge ChallengeData = GameData.GetInstance().GetCurrentChallenge();
        m_iRestartEnergyCost = ChallengeData.GetEnergyCost();
        m_iRestartGoldCost = ChallengeData.GetGoldCost();
        string strCostString = "  " + ChallengeData.GetResourceCostString();
        m_RestartButtonLabel.text = strCostString != null ? Text.Get("STR_PAUSED_RESTART") + strCostString : Text.Get("STR_PAUSED_RESTART");

        // The toggles start in the opposite state to the current mute flags, so "active" means the
        // audio is playing.
        m_MusicToggle.startsActive = !SoundManager.TuneMuted();
        m_SoundToggle.startsActive = !SoundManager.SoundEffectsMuted();

        m_ChallengeName.text = ChallengeData.GetName().ToUpper();
        m_ScorePanel.Setup(ChallengeData);

        m_Goals.Display(ChallengeData, true);
    }
    
    public override void Exit()
    {
    }

    public void ResumeButtonPressed()
    {
        m_ScreenManager.ActivateScreen(null, EUIScreenActivate.ExitUI);
        Gameplay.GetInstance().ResumeGameplay();
    }

    /// <summary>
    /// Not enough energy opens the refill prompt, and not enough gold opens the purchase prompt.
    /// Either one stops the restart before a dialog is shown.
    /// </summary>
    public void RestartButtonPressed()
    {
        Energy Energy = GameData.GetInstance().GetEnergy();

        if (m_iRestartEnergyCost > Energy.GetCurrentEnergy())
        {
            Energy.PromptForEnergyRefill();
            return;
        }

        if (m_iRestartGoldCost > GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Gold))
        {
            PTPurchaseHelper.NotEnoughPrompt(ECurrencyType.Gold, m_iRestartGoldCost);
            return;
        }

        UIScreen_Dialog_MessageBox Box = UIScreen_Dialog_MessageBox.GetInstance();

        // The restart's energy cost is highlighted while the confirmation is up;
        // RestartDialogCallback clears it on any answer other than Yes.
        PTGlobalInfoBar.GetInstance().SetHighlightedEnergy(m_iRestartEnergyCost);

        bool bIsDaily = GameData.GetInstance().IsDailyPlay();
        string strTitle = bIsDaily ? Text.Get("STR_PAUSED_RESTARTCONFIRMTITLE_DAILY") : Text.Get("STR_PAUSED_RESTARTCONFIRMTITLE");
        string strBody = bIsDaily ? Text.Get("STR_PAUSED_RESTARTCONFIRMBODY_DAILY") : Text.Get("STR_PAUSED_RESTARTCONFIRMBODY");
        // When gold is needed, the body shows the formatted cost string instead of the normal or
        // daily text.
        if (m_iRestartGoldCost > 0)
        {
            string strCost = string.Format(Text.Get("STR_PAUSED_RESTARTCONFIRMBODY_GOLDCOST"), GameData.GetInstance().GetCurrentChallenge().GetResourceCostString());

            Box.ShowMessageBox(strTitle, strCost, EMessageBoxButtons.YesNo, RestartDialogCallback, SoundManager.ESound.UI_Navigate);
        }
        else
        {
            Box.ShowMessageBox(strTitle, strBody, EMessageBoxButtons.YesNo, RestartDialogCallback, SoundManager.ESound.UI_Navigate);
        }
    }

    void RestartDialogCallback(EMessageBoxResult eResult)
    {
        if (eResult == EMessageBoxResult.Yes)
        {
            m_ScreenManager.ActivateScreen(null, EUIScreenActivate.ExitUI);
            Gameplay.GetInstance().RestartLevel();
        }
        else
        {
            PTGlobalInfoBar.GetInstance().SetHighlightedEnergy(0);
        }
    }

    public void ExitButtonPressed()
    {
        UIScreen_Dialog_MessageBox Box = UIScreen_Dialog_MessageBox.GetInstance();
        if (GameData.GetInstance().IsDailyPlay())
        {
            Box.ShowMessageBox(Text.Get("STR_PAUSED_EXITCONFIRMTITLE_DAILY"), Text.Get("STR_PAUSED_EXITCONFIRMBODY_DAILY"), EMessageBoxButtons.YesNo, ExitDialogCallback, SoundManager.ESound.UI_Navigate);
        }
        else
        {
            Box.ShowMessageBox(Text.Get("STR_PAUSED_EXITCONFIRMTITLE"), Text.Get("STR_PAUSED_EXITCONFIRMBODY"), EMessageBoxButtons.YesNo, ExitDialogCallback, SoundManager.ESound.UI_Navigate);
        }
    }

    void ExitDialogCallback(EMessageBoxResult eResult)
    {
        if (eResult == EMessageBoxResult.Yes)
        {
            m_ScreenManager.ActivateScreen(null, EUIScreenActivate.ExitUI);
            Gameplay.GetInstance().Exit();

            // A daily challenge quit is logged as an offline completion with reason "Quit".
            if (GameData.GetInstance().IsDailyPlay())
            {
                UIScreen_ChallengeResults.LogDailyChallengeOfflineComplete("Quit");
            }
        }
    }

    public override void ButtonPressed(string strButton)
    {
        // Back is the same as resume. This is a plain if, not part of the else-if chain below.
        if (strButton == "Back" || strButton == "HWBack")
        {
            ResumeButtonPressed();
        }
        // "Exit" takes no action in this method; exiting goes through ExitButtonPressed.
        if (strButton == "Exit")
        {
        }
        else if (strButton == "GotoShop")
        {
            m_ScreenManager.ActivateScreen("ShopSelect", EUIScreenActivate.Normal);
        }
        else if (strButton == "EnergyRefill")
        {
            Energy.DisplayRefillScreen();
        }
    }

    /// <summary>
    /// Each call flips the music mute state; MuteSound does the same for sound effects.
    /// </summary>
    public void MuteMusic()
    {
        if (!SoundManager.TuneMuted())
        {
            SoundManager.MuteTune();
        }
        else
        {
            SoundManager.UnMuteTune();
        }
    }

    public void MuteSound()
    {
        if (!SoundManager.SoundEffectsMuted())
        {
            SoundManager.MuteSoundEffects();
        }
        else
        {
            SoundManager.UnMuteSoundEffects();
        }
    }
}
