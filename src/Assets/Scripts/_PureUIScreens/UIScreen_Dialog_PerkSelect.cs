/*
 * Runs the pre-mission dialog where the player reviews unlocked perks and the challenge, then pays
 * and starts the level. Enter builds one grid item per unlocked perk from a hidden template,
 * centres the grid, fills the challenge name, goals and score panel, and records the energy and
 * gold cost. While the screen is active, Process swaps the score panel for the coop panel as the
 * coop state changes, and shows notification popups once per Enter. ContinueButtonPressed deducts
 * the recorded costs, equips the selected perks, rebuilds the HUD perk icons, starts the timers,
 * applies any weapon bonus and resumes the intro. Exit destroys the grid items that Enter created.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIScreen_Dialog_PerkSelect : UIScreen
{
    const float k_fWideScreenYMargin = 0.2f;
    const float k_fNarrowScreenYMargin = 0.225f;

    const float k_fCenterPosForChallengeInfo = 0.575f;

    public GameObject PerkItemTemplate;
    public UIGrid PerkGrid;
    public UIScrollView ScrollView;
    public UILabel SelectedPerkCount;
    public UILabel ChallengeName;

    public ChallengeGoalsDisplay ChallengeGoals;

    public GameObject ScrollViewPanel;
    public FrontEndAnchor ScrollViewAnchor;
    public FrontEndAnchor ChallengeInfoAnchor;

    public GameObject Button_LetsGo;
    public GameObject Button_OhNo;

    public ChallengeScorePanel ScorePanel;

    public GameObject GlobalChallengePanel;
    public UILabel GlobalChallengeDesc;
    public UILabel GlobalChallengeMulti;

    public PerkPanel BlessPricePanel;

    /// <summary>
    /// Clones made from PerkItemTemplate in Enter; Exit destroys and clears them, so each Enter
    /// starts with an empty list.
    /// </summary>
    private List<GameObject> m_PerkGridItems = new List<GameObject>();

    /// <summary>
    /// Count of visible perks that are also allowed; RefreshCount caps the selectable count with
    /// it.
    /// </summary>
    private int m_iNumAvailable;

    /// <summary>
    /// Cost recorded from the current challenge in Enter and charged in ContinueButtonPressed.
    /// </summary>
    private int m_iEnergyCost;
    private int m_iGoldCost;

    /// <summary>
    /// Set on every Enter and cleared once Process has shown the popups, so they appear at most
    /// once per activation.
    /// </summary>
    private bool m_bDisplayNotificationPopups;

    static UIScreen_Dialog_PerkSelect s_Instance = null;

    public override void Init()
    {
        // The perk data is loaded here on a new instance, separate from the GameData-held instance
        // that Enter reads.
        GameDataPerks perkData = new GameDataPerks();
        perkData.Load();

        s_Instance = this;

        // The template stays inactive; only its clones, activated in Enter, are shown in the grid.
        PerkItemTemplate.SetActive(false);
    }

    void Update()
    {
        // Turn off the drawing of the perk grid items. Clipping won't work unless
        // the items are active.
        if (PerkItemTemplate.activeSelf)
        {
            PerkItemTemplate.SetActive(false);
        }
    }

    public static UIScreen_Dialog_PerkSelect GetInstance()
    {
        return s_Instance;
    }

    public override void Process(float fTimeStep)
    {
        if (m_eState == EUIScreenState.Active)
        {
            // Rechecked every frame so the coop panel follows the coop challenge's active state
            // while the dialog is open.
            UpdateCoopChallengeInfo();
        }

        // If we are being activated from the exit UI state,
        // ONLY then can we display, this is because we squeeze
        // this message in with the special dialog screens.
        if (m_bDisplayNotificationPopups && m_eState == EUIScreenState.Active)
        {
            // Both conditions are needed: the flag limits this to once per Enter, and the state
            // check holds it back until the screen is fully active.
            PTBackEnd.DisplayNotificationPopups();
            m_bDisplayNotificationPopups = false;
        }
    }

    public override void Enter()
    {
        m_bDisplayNotificationPopups = true;

        GameDataPerks PerkData = GameData.GetInstance().GetPerkData();
        GameDataChallenge challenge = GameData.GetInstance().GetCurrentChallenge();

        int iNumVisible = 0;
        m_iNumAvailable = 0;

        //disable selecting of perks since it is arbitrary for daily missions
        if (!GameData.GetInstance().IsDailyPlay())
        {
            //Display perk info
            for (int i = 0; i < 7; i++)
            {
                EPerk perk = (EPerk)i;
                if (PerkData.GetPerk(perk).IsUnlocked())
                {
                    GameObject item = Instantiate(PerkItemTemplate) as GameObject;
                    // The clone takes the template's parent, position and scale so the grid can
                    // lay it out like the template.
                    item.transform.parent = PerkItemTemplate.transform.parent;
                    item.transform.localPosition = PerkItemTemplate.transform.localPosition;
                    item.transform.localScale = PerkItemTemplate.transform.localScale;
                    item.SetActive(true);
                    m_PerkGridItems.Add(item);
                    PerkPanel panel = item.GetComponent<PerkPanel>();
                    panel.Init(perk);

                    // An unlocked perk is always shown, but only allowed perks count toward
                    // m_iNumAvailable.
                    if (PerkData.GetPerk(perk).IsAllowed())
                    {
                        m_iNumAvailable++;
                    }

                    iNumVisible++;
                }
            }
        }

        //Fill challenge info
        ChallengeName.text = challenge.GetName().ToUpper();

        ChallengeGoals.Display(challenge, false);

        NGUITools.SetActive(ScrollViewPanel, true);

        bool bWideScreen = false;
        if (m_uiRoot != null)
        {
            UIRoot uir = m_uiRoot.GetComponent<UIRoot>();
            if (uir != null)
            {
                int iScreenHeight = m_uiRoot.GetComponent<UIRoot>().manualHeight;
                bWideScreen = iScreenHeight > 640;
            }
        }

        // The grid is repositioned first so the new clones are laid out before the panel is
        // centred.
        PerkGrid.Reposition(false);
        // Despite its name, this is the full width of at most six cells. Example: cellWidth 100
        // with 3 visible perks gives 300, so X = -150 + 50 = -100, which puts the middle of the
        // three cells at zero.
        float fHalfGridWidth = PerkGrid.cellWidth * Mathf.Min(iNumVisible, 6);
        SceneUtil.SetX(ScrollViewPanel, -fHalfGridWidth * 0.5f + PerkGrid.cellWidth * 0.5f);

        RefreshCount();

        //setup score panel
        ScorePanel.Setup(challenge);

        // The coop panel starts hidden so UpdateCoopChallengeInfo re-fills its text when it turns
        // the panel on.
        NGUITools.SetActive(GlobalChallengePanel, false);

        UpdateCoopChallengeInfo();

        m_iEnergyCost = challenge.GetEnergyCost();
        // The info bar highlights the energy this mission will use; the back and shop buttons
        // reset the highlight to 0.
        PTGlobalInfoBar.GetInstance().SetHighlightedEnergy(m_iEnergyCost);
        m_iGoldCost = challenge.GetGoldCost();
    }

    /// <summary>
    /// Shows the coop panel in place of the score panel when the current challenge is a priority
    /// mission and the coop challenge is active, and restores the score panel otherwise. The labels
    /// are written only when the panel switches on, not on every frame.
    /// </summary>
    void UpdateCoopChallengeInfo()
    {
        GameData Data = GameData.GetInstance();
        GameDataCoopChallenge CoopData = Data.GetCoopData();
        bool bIsActive = false;
        if (Data.GetCurrentChallenge().IsPriorityMission())
        {
            bIsActive = CoopData.IsChallengeActive(false);

            //Display coop challenge if its active
            if (bIsActive && !GlobalChallengePanel.activeSelf)
            {
                GlobalChallengeDesc.text = CoopData.GetChallengeDescriptionString();
                GlobalChallengeMulti.text = string.Format("x{0}", GameData.GetInstance().GetCurrentChallenge().GetPriorityMissionMultiplier());

                NGUITools.SetActive(GlobalChallengePanel, true);
                NGUITools.SetActive(ScorePanel.gameObject, false);
            }
        }

        //turn it off when we dont need it
        if (GlobalChallengePanel.activeSelf || !ScorePanel.gameObject.activeSelf)
        {
            if (!bIsActive)
            {
                NGUITools.SetActive(GlobalChallengePanel, false);
                NGUITools.SetActive(ScorePanel.gameObject, true);
            }
        }
    }

    public override void Exit()
    {
        foreach (GameObject item in m_PerkGridItems)
        {
            // Each clone is destroyed so that the next Enter does not stack duplicates on the
            // grid.
            Object.Destroy(item);
        }

        m_PerkGridItems.Clear();
    }

    public override void ButtonPressed(string strButton)
    {
        if (strButton == "GotoShop")
        {
            m_ScreenManager.ActivateScreen("ShopSelect", EUIScreenActivate.Normal);
            PTGlobalInfoBar.GetInstance().SetHighlightedEnergy(0);
        }
        else if (strButton == "EnergyRefill")
        {
            Energy.DisplayRefillScreen();
        }
        else if (strButton == "HWBack" || strButton == "Back")
        {
            PTGlobalInfoBar.GetInstance().SetHighlightedEnergy(0);
            // Back leaves the UI and ends the gameplay session without charging any cost.
            UIScreenManager.GetInstance().ActivateScreen(null, EUIScreenActivate.ExitUI);
            Gameplay.GetInstance().Exit();

        }
    }

    /// <summary>
    /// Charges the mission, equips perks and starts play. Gold is deducted before energy, and the
    /// screen leaves the UI before ResumeIntro and WeaponEnhance run.
    /// </summary>
    public void ContinueButtonPressed()
    {
        //deduct gold if needed
        if (m_iGoldCost > 0)
        {
            int iGold = GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Gold);
            // Gold is clamped at zero. Example: 30 gold against a cost of 50 leaves 0, not -20.
            iGold = Mathf.Max(iGold - m_iGoldCost, 0);
            GameData.GetInstance().GetPlayerData().SetCurrentCurrency(ECurrencyType.Gold, iGold);
        }

        //deduct energy if needed
        if (m_iEnergyCost > 0)
        {
            // The energy bar animation starts before the energy is actually spent; UseEnergy
            // reports through the assert if the balance was too low.
            PTGlobalInfoBar.GetInstance().AnimateEnergyUse(m_iEnergyCost);

            Energy Energy = GameData.GetInstance().GetEnergy();
            bool bSucceeded = Energy.UseEnergy(m_iEnergyCost);
            DebugUtil.Assert(bSucceeded, "Not enough energy. This shouldn't happen!");
        }

        //equip selected
        GameDataPerks PerkData = GameData.GetInstance().GetPerkData();
        PerkData.EquipSelected();

        //rebuild the hud items for the perks so the icons are correct
        Gameplay.GetInstance().GetHUD().CleanUpPerks();
        // The HUD perk items are torn down and then rebuilt, so their icons match the perks that
        // EquipSelected just applied.
        Gameplay.GetInstance().GetHUD().InitPerks();

        //start some timers
        if (GameData.GetInstance().GetCurrentChallenge().GetGameMode() == EGameMode.EndlessChallenge)
        {
            //Start timer
            GameData.GetInstance().GetDailyData().OnChallengeStarted();
        }
        // The daily timer starts only for endless challenges, but the coop data is told about
        // every challenge start.
        GameData.GetInstance().GetCoopData().OnChallengeStarted();

        m_ScreenManager.ActivateScreen(null, EUIScreenActivate.ExitUI);
        Gameplay.GetInstance().ResumeIntro();
        WeaponEnhance();
        //Umeng
        Umeng.GA.StartLevel(Sky_setting.levelName);
        Sky_setting.AddLevelValue(2);
    }

    /// <summary>
    /// Applies the bonus chosen on BlessPricePanel to the Weapon found under the "[WeaponManager]"
    /// object, then resets the panel. The damage and range bonuses raise the stat by m_StrengthNum
    /// / 100 times its current value. The reload and time-between-shots cases lower those times by
    /// the same proportion.
    /// </summary>
    void WeaponEnhance()
    {
        if (GameObject.Find("[WeaponManager]") != null)
        {
            GameObject WeaponManager = GameObject.Find("[WeaponManager]");
            Weapon Weapons = WeaponManager.GetComponentInChildren<Weapon>();
            switch (BlessPricePanel.m_TypeName)
            {
                case "武器伤害提升":
                    {
                        Weapons.m_fDamage += BlessPricePanel.m_StrengthNum / 100 * Weapons.m_fDamage;
                        break;
                    }
                case "瞄准伤害提升":
                    {
                        Weapons.m_fZoomedDamage += BlessPricePanel.m_StrengthNum / 100 * Weapons.m_fZoomedDamage;
                        break;
                    }
                case "射程提升":
                    {
                        Weapons.m_fRange += BlessPricePanel.m_StrengthNum / 100 * Weapons.m_fRange;
                        break;
                    }
                case "重新装填提速":
                    {
                        Weapons.m_fStandardReloadTime -= BlessPricePanel.m_StrengthNum / 100 * Weapons.m_fStandardReloadTime;
                        Weapons.m_fDryFireReloadTime -= BlessPricePanel.m_StrengthNum / 100 * Weapons.m_fDryFireReloadTime;
                        break;
                    }
                case "射速提升":
                    {
                        Weapons.m_fTimeBetweenShots -= BlessPricePanel.m_StrengthNum / 100 * Weapons.m_fTimeBetweenShots;
                        break;
                    }
            }
        }
        // The panel is reset even when no weapon manager is found, so a bonus is used up by one
        // mission start. Afterwards the price is back at 100 cash and the upgrade icon is hidden.
        BlessPricePanel.m_TypeName = string.Empty;
        BlessPricePanel.m_StrengthNum = 0;
        BlessPricePanel.BlessPrice = 100;
        BlessPricePanel.Price.SetValue(ECurrencyType.Cash, 100);
        BlessPricePanel.blessingText.text = string.Empty;
        BlessPricePanel.m_UpIcon.SetActive(false);
    }

    /// <summary>
    /// Called from outside to redraw every perk panel and the selection count after a selection
    /// changes.
    /// </summary>
    public void Refresh()
    {
        foreach (GameObject item in m_PerkGridItems)
        {
            PerkPanel panel = item.GetComponent<PerkPanel>();
            if (panel != null)
            {
                panel.Refresh();
            }
        }

        RefreshCount();
    }

    /// <summary>
    /// Shows "selected / max" only when perk items exist. The max is the smaller of the perk data's
    /// selectable count and the allowed perks. Example: 3 selectable with 2 allowed gives "x / 2".
    /// Both branches leave only the go button active.
    /// </summary>
    void RefreshCount()
    {
        if (m_PerkGridItems.Count > 0)
        {
            //perk count
            GameDataPerks PerkData = GameData.GetInstance().GetPerkData();
            int iSelected = PerkData.GetNumSelected();
            int iMaxSelectable = Mathf.Min(PerkData.GetNumSelectable(), m_iNumAvailable);
            SelectedPerkCount.text = string.Format(Text.Get("STR_PERKSELECT_SELECTEDCOUNT"), iSelected, iMaxSelectable);

            NGUITools.SetActive(SelectedPerkCount.gameObject, true);

            //time to start brah
            bool bMaxSelected = iSelected >= iMaxSelectable;
            NGUITools.SetActive(Button_LetsGo, true);
            NGUITools.SetActive(Button_OhNo, false);
        }
        else
        {
            //turn off the cart
            NGUITools.SetActive(SelectedPerkCount.gameObject, false);
            NGUITools.SetActive(Button_OhNo, false);
            NGUITools.SetActive(Button_LetsGo, true);
        }
    }
}
