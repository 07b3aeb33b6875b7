/*
 * Drives the modal energy-refill screen. It shows the gold refill price, keeps the stamina labels
 * and countdown in step with the shared GameData energy every frame, and lets the player pay gold,
 * go to the shop or close. Start records the original layout positions and window height once, and
 * Update and ShowVungleOption write those values back every frame, so layout changes made
 * elsewhere do not last. A gold purchase goes through a confirmation dialog whose OK callback
 * takes the gold, refills energy, logs a refill event and saves. A granted video advert adds one
 * energy through AdvertFinished, gated by a static flag, and each button press posts an analytics
 * event with the current stamina and gold.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIScreen_RefillEnergy : UIScreen
{
    public TweenPosition m_PanelTweener;

    public UILabel m_RefillCurrencyString;
    public GameObject m_BuyForCurrency;
    /// <summary>
    /// Local y of m_BuyForCurrency, captured in Start. Update pins the object back to this height
    /// every frame.
    /// </summary>
    private int m_BuyForCurrencyY1;
    public int m_BuyForCurrencyY2;

    public GameObject m_BuyAnyPackage;
    /// <summary>
    /// Local y of m_BuyAnyPackage, captured in Start and reapplied by Update every frame in the
    /// same way.
    /// </summary>
    private int m_BuyAnyPackageY1;
    public int m_BuyAnyPackageY2;

    public GameObject m_LoginFacebook;
    public GameObject m_InviteFriends;
    public GameObject m_EnoughDialog;
    public GameObject m_RestorePanel;


	public UILabel	m_MoreStaminaLabel;
	public UILabel	m_MoreStaminaMaxLabel;
	public UILabel	m_MoreStaminaTimerLabel;
    public UILabel  m_VideoForStaminaLabel;
    public UILabel  m_WatchVideoLabel;
    public GameObject m_VungleOption;
    public GameObject m_MoreStaminaRoot;
    public GameObject m_SpecialAgentRoot;
    public UISprite m_Window;
    // orig positions
    Vector3 m_OrigMoreStaminaRootPos = Vector3.zero;
    Vector3 m_OrigSpecialAgentRootPos = Vector3.zero;
    /// <summary>
    /// Height of m_Window read in Start, restored by ShowVungleOption when called with false.
    /// </summary>
    int m_OriginalWindowHeight = 0;
    /// <summary>
    /// Cleared in Enter and AdvertFinished. While it is true, UpdateVungleButton leaves the
    /// watch-video label untouched.
    /// </summary>
    bool m_bAdActive = false;

    /// <summary>
    /// Time.time of the last watch-video label refresh. It starts at 0, so the first rewrite
    /// happens once Time.time passes five seconds.
    /// </summary>
    public float Runime = 0;

    /// <summary>
    /// Runs once before the first frame, so the positions and height it records become the
    /// baselines that Update and ShowVungleOption restore. m_MoreStaminaRoot and m_Window are read
    /// without null checks and must be assigned.
    /// </summary>
    void Start()
    {
        if(m_BuyAnyPackage != null)
        {
            m_BuyAnyPackageY1 = (int)m_BuyAnyPackage.transform.localPosition.y;
        }
        if(m_BuyForCurrency != null)
        {
            m_BuyForCurrencyY1 = (int)m_BuyForCurrency.transform.localPosition.y;
        }
        m_OrigMoreStaminaRootPos = m_MoreStaminaRoot.transform.localPosition;
        if(m_SpecialAgentRoot != null)
        {
            m_OrigSpecialAgentRootPos = m_SpecialAgentRoot.transform.localPosition;
        }
        m_OriginalWindowHeight = m_Window.height;
        // The amount formatted into the offer text is 1, the same amount AdvertFinished grants.
        m_VideoForStaminaLabel.text = string.Format(Text.Get("STR_VIDEOADVERT_WATCHFORSTAMINA"), 1);
    }


	/// <summary>
	/// Closes the modal dialog before activating VIP as a normal screen.
	/// </summary>
	public void		VIPButtonPressed()
	{
		UIScreenManager.GetInstance().ActivateScreen( string.Empty, EUIScreenActivate.CloseModalDialog );
		UIScreenManager.GetInstance().ActivateScreen( "VIP", EUIScreenActivate.Normal );
	}

	/// <summary>
	/// Runs when the screen opens: resets the advert flag, writes the refill price into the label,
	/// and lays out the enough-gold prompt for the current energy and gold.
	/// </summary>
	public override void Enter()
	{
        m_bAdActive = false;
        if (m_RefillCurrencyString != null)
        {
            // The formatted gold amount is substituted into the STR_REFILLFOR template.
            string strCost = Text.Currency(GameData.GetInstance().GetEnergy().GetRefillCostGold(), ECurrencyType.Gold, true);
            m_RefillCurrencyString.text = string.Format(Text.Get("STR_REFILLFOR"), strCost);
        }

        UpdateEnoughMessage();
        UpdateVungleButton();
	}

    /// <summary>
    /// Called each step by the screen system and only re-checks the watch-video label timer.
    /// </summary>
    public override void  Process(float fTimeStep)
    {
        UpdateVungleButton();
    }

    /// <summary>
    /// Shows m_EnoughDialog and moves m_RestorePanel to x = -93 only when energy is below max and
    /// the gold covers the refill cost. Otherwise the panel sits at x = 0 and the dialog is hidden.
    /// Example: max 10, current 7, cost 20 and gold 25 give 3 missing and 20 &lt;= 25, so the
    /// dialog shows. Only x changes; y and z keep their current values.
    /// </summary>
    void UpdateEnoughMessage()
    {
        int nEnergyMissing = GameData.GetInstance().GetEnergy().GetMaxEnergy() - GameData.GetInstance().GetEnergy().GetCurrentEnergy();
        
       
        Vector3 vPos = m_RestorePanel.transform.localPosition;
        if (nEnergyMissing > 0)
        {
            int nRefillCost = GameData.GetInstance().GetEnergy().GetRefillCostGold();
            int nCurrentGold = GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Gold);
            if (nRefillCost <= nCurrentGold)
            {
                vPos.x = -93.0f;
                if (m_EnoughDialog != null)
                {
                    m_EnoughDialog.SetActive(true);
                }
            }
            else
            {
                vPos.x = 0.0f;
                if (m_EnoughDialog != null)
                {
                    m_EnoughDialog.SetActive(false);
                }
            }
        }
        else
        {
            vPos.x = 0.0f;
            if (m_EnoughDialog != null)
            {
                m_EnoughDialog.SetActive(false);
            }
        }
        m_RestorePanel.transform.localPosition = vPos;
    }

    /// <summary>
    /// Refreshes the label at most once per five seconds of Time.time. It sets the not-available
    /// text and restarts the interval. When m_bAdActive is set it returns early without restarting
    /// the interval, so the check runs again on the next call.
    /// </summary>
    void UpdateVungleButton()
    {
        if(Time.time - Runime > 5.0f)
        {
            if(m_bAdActive)
            {
                return;
            }
            m_WatchVideoLabel.text = Text.Get("STR_VIDEOADVERT_NOTAVAILABLE");
            Runime = Time.time;
        }
    }

    /// <summary>
    /// With false, hides the video option and restores the stamina root, the special agent root and
    /// the window height recorded in Start. The special agent root is optional.
    /// </summary>
    void ShowVungleOption(bool ios_android)
    {
        if (ios_android)// show. not used
        {
           
        }
        else// not show
        {
            m_VungleOption.SetActive(false);
            m_MoreStaminaRoot.transform.localPosition = m_OrigMoreStaminaRootPos;
            if(m_SpecialAgentRoot != null)
            {
                m_SpecialAgentRoot.transform.localPosition = m_OrigSpecialAgentRootPos;
            }
            m_Window.height = m_OriginalWindowHeight;
        }

    }

    /// <summary>
    /// Passed to ShowVungleOption by Update on every frame.
    /// </summary>
    public bool m_ShowIOSAndroid = true;

    /// <summary>
    /// Runs every frame. It hides the invite and login objects, pins both buy buttons to the y
    /// values recorded in Start, switches between the timer and max-stamina labels, and reapplies
    /// the video-option layout.
    /// </summary>
    private void Update()
    {
        if (m_InviteFriends != null)
        {
            m_InviteFriends.SetActive(false);
        }
        if (m_LoginFacebook != null)
        {
            m_LoginFacebook.SetActive(false);
        }

        if (m_BuyAnyPackage != null)
        {
            Vector3 vPos = m_BuyAnyPackage.transform.localPosition;
            vPos.y = m_BuyAnyPackageY1;
            m_BuyAnyPackage.transform.localPosition = vPos;
        }

        if (m_BuyForCurrency != null)
        {
            Vector3 vPos = m_BuyForCurrency.transform.localPosition;
            vPos.y = m_BuyForCurrencyY1;
            m_BuyForCurrency.transform.localPosition = vPos;
        }

        Energy kEnergy = GameData.GetInstance().GetEnergy();

		// Below max, the more-stamina and timer labels show and the max label hides; at or above
		// max it is the reverse. Example: at 4 of 5 the timer shows the time until the next
		// segment.
		bool    bShowEnergyTimer = kEnergy.GetCurrentEnergy() < kEnergy.GetMaxEnergy();
        NGUITools.SetActive(m_MoreStaminaLabel.gameObject, bShowEnergyTimer);
        NGUITools.SetActive(m_MoreStaminaTimerLabel.gameObject, bShowEnergyTimer);
        NGUITools.SetActive(m_MoreStaminaMaxLabel.gameObject, !bShowEnergyTimer);
		if ( bShowEnergyTimer )
		{
			m_MoreStaminaTimerLabel.text = kEnergy.GetTimeUntilNextSegment();
		}

        ShowVungleOption(m_ShowIOSAndroid);
    }

    /// <summary>
    /// Records the stamina and gold at the moment of the press. BuyButtonPressed calls this before
    /// any purchase, so the logged values are those from before the purchase.
    /// </summary>
    public void RefillScreenButtonEvent(string strButtonPressed)
    {
        // refill screen button event
        Dictionary<string, string> Params = new Dictionary<string,string>();
        Params.Add("ButtonPressed", strButtonPressed);
        Params.Add("CurrentStamina", GameData.GetInstance().GetEnergy().GetCurrentEnergy().ToString());
        Params.Add("Gold", GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Gold).ToString());
        PTAnalytics.LogEventWithParameters("G_StaminaRefillDialog", Params);
    }

	/// <summary>
	/// Back and the hardware back button both log as Back and close the dialog. GotoShop closes the
	/// dialog before opening ShopSelect. Other button names do nothing.
	/// </summary>
	public override void ButtonPressed( string strButton )
	{
		if ( strButton == "Back" || strButton == "HWBack" )
		{
            RefillScreenButtonEvent("Back");

            m_ScreenManager.ActivateScreen(string.Empty, EUIScreenActivate.CloseModalDialog);
		}
		else if ( strButton == "GotoShop" )
		{
            RefillScreenButtonEvent("GotoShop");

            m_ScreenManager.ActivateScreen(string.Empty, EUIScreenActivate.CloseModalDialog);
			m_ScreenManager.ActivateScreen( "ShopSelect", EUIScreenActivate.Normal );
		}
	}

    /// <summary>
    /// Shows the energy-full popup when current energy equals max. Otherwise, if the gold covers
    /// the cost, it opens a confirmation whose OK callback makes the purchase; if not, it passes
    /// the cost to PTPurchaseHelper.NotEnoughPrompt. No gold is taken in this method.
    /// </summary>
    public void BuyButtonPressed()
    {
        Debug.Log("BuyButtonPressed");
        RefillScreenButtonEvent("BuyForGold");

        if (GameData.GetInstance().GetEnergy().GetCurrentEnergy() == GameData.GetInstance().GetEnergy().GetMaxEnergy())
        {
            DoEnergyFullPopup();
        }
        else
        {
            // buy energy
            GameDataPlayer kPlayerData = GameData.GetInstance().GetPlayerData();
            if (kPlayerData.GetCurrentCurrency(ECurrencyType.Gold) >= GameData.GetInstance().GetEnergy().GetRefillCostGold())
            {
                string strTitle = Text.Get("STR_ENERGYREFILL_CONFIRM").ToUpper();
                string strQuestion = string.Format(Text.Get("STR_ENERGYREFILL_CONFIRM_MESSAGE"), Text.Currency(
                    GameData.GetInstance().GetEnergy().GetRefillCostGold(),
                    ECurrencyType.Gold,
                    true));
                // The OK callback is registered through both Setup and SetOkButton before the
                // dialog is activated as a modal.
                UIScreen_Dialog_MessageBoxMedium.GetInstance().Setup(strTitle, strQuestion, true, true, PurchaseEnergyOkCallback);
                UIScreen_Dialog_MessageBoxMedium.GetInstance().SetOkButton(true, PurchaseEnergyOkCallback, true);
                UIScreenManager.GetInstance().ActivateScreen("Dialog_MessageBoxMedium", EUIScreenActivate.ActivateModalDialog);
            }
            else
            {
                // not enough?
                PTPurchaseHelper.NotEnoughPrompt(ECurrencyType.Gold, GameData.GetInstance().GetEnergy().GetRefillCostGold());
            }
        }
    }

    /// <summary>
    /// Special agents get the plain energy-full message and other players get the upsell text. The
    /// dialog has no callback, so closing it has no further effect.
    /// </summary>
    private void DoEnergyFullPopup()
    {
        string strTitle = Text.Get("STR_ENERGYFULL").ToUpper();
        string strMessage = null;
        if (GameData.GetInstance().IsSpecialAgent())
        {
            strMessage = Text.Get("STR_ENERGYFULL_MESSAGE");
        }
        else
        {
            strMessage = Text.Get("STR_ENERGYFULL_MESSAGEUPSELL");
        }

        UIScreen_Dialog_MessageBoxMedium.GetInstance().Setup(strTitle, strMessage, true, true, null);
        UIScreenManager.GetInstance().ActivateScreen("Dialog_MessageBoxMedium", EUIScreenActivate.ActivateModalDialog);
    }

    /// <summary>
    /// Logs BuyPackage, then closes the dialog and opens ShopSelect, the same as GotoShop.
    /// </summary>
    public void BuyPackageButtonPressed()
    {
        RefillScreenButtonEvent("BuyPackage");

        m_ScreenManager.ActivateScreen(string.Empty, EUIScreenActivate.CloseModalDialog);
        m_ScreenManager.ActivateScreen("ShopSelect", EUIScreenActivate.Normal);
    }

    /// <summary>
    /// Logs SpecialOffer and opens the same ShopSelect screen as the package button.
    /// </summary>
    public void ShowSpecialOfferButtonPressed()
    {
        RefillScreenButtonEvent("SpecialOffer");

        m_ScreenManager.ActivateScreen(string.Empty, EUIScreenActivate.CloseModalDialog);
        m_ScreenManager.ActivateScreen("ShopSelect", EUIScreenActivate.Normal);
    }

    /// <summary>
    /// Static, so it is shared across instances. AdvertFinished grants a reward only while this is
    /// true and clears it on the first granted call, so a repeated finish callback grants nothing.
    /// </summary>
    private static bool    s_bVideoPlayingNotEnded = false;
    public void WatchVideoButtonPressed()
    {
        // Only writes a log line; no advert is started here.
        Debug.Log("Not available on this platform!");
    }

    /// <summary>
    /// Clears the advert flag and unmutes the music on every call. When the static flag is set and
    /// sFinished is true, it clears the flag, adds one energy, logs the refill with the previous
    /// energy, shows the gained-stamina dialog, stores the watch date and count in PlayerPrefs, and
    /// saves. When sFinished is false, nothing is granted and the flag stays set.
    /// </summary>
    public void AdvertFinished(bool sFinished)
    {
        m_bAdActive = false;
        SoundManager.UnMuteTune();
        if(s_bVideoPlayingNotEnded)
        {
            if(sFinished)// granted
            {
                s_bVideoPlayingNotEnded = false;//here, rule out the onAdEnd been called successively by Vungle PlayAd interface.
                // Read before AddEnergy so that RefillEvent gets the value from before the reward,
                // for example 3 when energy goes to 4.
                int nCurrEnergy = GameData.GetInstance().GetEnergy().GetCurrentEnergy();
                GameData.GetInstance().GetEnergy().AddEnergy(1);
                GameData.GetInstance().GetEnergy().RefillEvent(nCurrEnergy, "VungleVideo");
                string strTitle = Text.Get("STR_VIDEOADVERT_STAMINAUP").ToUpper();
                string strQuestion = string.Format(Text.Get("STR_VIDEOADVERT_GAINEDSTAMINA"), 1);
                UIScreen_Dialog_MessageBoxMedium.GetInstance().Setup(strTitle, strQuestion, true, true, null);
                UIScreenManager.GetInstance().ActivateScreen("Dialog_MessageBoxMedium", EUIScreenActivate.ActivateModalDialog);

                //save date time info for video ad
                PlayerPrefs.SetString("UIScreen_RefillEnergy.lastWatchDate", PlayerPrefs.GetString("currentDateTime"));
                // PlayerPrefs.GetInt returns 0 for a missing key, so the first recorded watch
                // stores 1.
                int nWatchCount = PlayerPrefs.GetInt("UIScreen_RefillEnergy.EnergyRefillNumber") + 1;
                PlayerPrefs.SetInt("UIScreen_RefillEnergy.EnergyRefillNumber", nWatchCount);
                GameData.GetInstance().Save();
            }
        }
        else
        {
            Debug.Log("ERROR Vungle overawarding detected and skipped!");
        }
    }

    /// <summary>
    /// Runs when OK is pressed on the confirmation. It deducts the refill cost in gold, fills the
    /// energy, logs the event and saves. The cost is read again here and not taken from when the
    /// dialog opened.
    /// </summary>
    private void PurchaseEnergyOkCallback()
    {
        Debug.Log("Energy refilled for " + Text.Currency(GameData.GetInstance().GetEnergy().GetRefillCostGold(),
            ECurrencyType.Gold,
            true));
        // Captured before RefillEnergy so that the refill event reports the level the player
        // bought from.
        int nCurrEnergy = GameData.GetInstance().GetEnergy().GetCurrentEnergy();
        GameData.GetInstance().GetPlayerData().DecrementCurrentCurrency(ECurrencyType.Gold, GameData.GetInstance().GetEnergy().GetRefillCostGold());
        GameData.GetInstance().GetEnergy().RefillEnergy(false);
        GameData.GetInstance().GetEnergy().RefillEvent(nCurrEnergy, "PaidForWithGold");
        GameData.GetInstance().Save();
    }
}
