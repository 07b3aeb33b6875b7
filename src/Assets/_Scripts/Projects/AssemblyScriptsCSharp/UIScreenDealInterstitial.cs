/*
 * Shows a one-time weapon deal between challenges and records how the player responds.
 * DealInterstitialDetails carries the deal, weapon and display text into Setup, which fills the
 * labels, loads the 3D weapon and starts an analytics dictionary. The screen toggles between an
 * offer view and a skip confirmation. Buying goes through a Yes/No dialog that spends gold, grants
 * any coin award, delivers the weapon (fully upgraded for upgrade deals), equips it, sets a
 * cooldown and returns to the challenge map. Ignoring sets the rejected cooldown and counts a
 * rejection. Exit releases the model and logs the collected analytics, then clears them.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Holds the values Setup reads. Only m_upgraded is derived rather than copied.
/// </summary>
public class DealInterstitialDetails
{
	public GameDataStoreWeaponItem m_weapon;
	public WeaponDeal m_activeDeal;
	public string m_title;
	public string m_bodyText;
	public string m_savingText;
	public string m_coinValueText;
	public bool m_upgraded;
	public bool m_isPaying;
	public bool m_isUpgrade;
	
	
    public DealInterstitialDetails(string title, string bodyText, string savingText,
		string coinValueText, GameDataStoreWeaponItem weapon, WeaponDeal activeDeal,
		bool isPaying, bool isUpgrade)
    {
		m_title = title;
		m_bodyText = bodyText;
		m_weapon = weapon;
		// Derived from the deal type and controls whether the model and purchase include full
		// upgrades. m_isUpgrade only chooses the analytics DealType value.
		m_upgraded = (activeDeal.m_dealType == DealType.Upgrade);
		m_isPaying = isPaying;
		m_activeDeal = activeDeal;
		m_savingText = savingText;
		m_coinValueText = coinValueText;
		m_isUpgrade = isUpgrade;
    }
}

public class UIScreen_DealInterstitial : UIScreen
{
	public UILabel 				m_DealInfo_Title;
	public UILabel 				m_DealInfo_BodyText;
	public UILabel 				m_DealInfo_SavingText;
	public UILabel 				m_CancelInfo_Title;
	public UILabel 				m_CancelInfo_BodyText;
	public UnityEngine.GameObject m_GunDisplay_Paying;
	public UnityEngine.GameObject m_GunDisplay_NonPaying;
	public UITexture 			m_CoinImage;
	public UILabel 				m_CoinValue;
	public UnityEngine.GameObject[] m_ShowOfferElements;
	public UnityEngine.GameObject[] m_ConfirmSkipElements;
	public FrontEndWeaponRenderToTexture m_WeaponRTT;

	private FrontEndWeaponModel m_WeaponModel = null;
	private DealInterstitialDetails m_interstitialDetails;
	/// <summary>
	/// Filled with Dictionary.Add, which throws on an existing key, so it must be cleared by the
	/// Exit log before Setup runs again.
	/// </summary>
	private Dictionary<string, string> DealAnalytics = new Dictionary<string, string>();
	/// <summary>
	/// Reset in Setup. Exit uses it to work out DisplayedSeconds.
	/// </summary>
	private DateTime m_InterstitialDisplayStart = DateTime.UtcNow;
	
	private enum EScreenView
	{
		ShowOffer,
		ConfirmSkip,
	}

	private EScreenView m_eView = EScreenView.ShowOffer;

	public void Setup(DealInterstitialDetails interstitialDetails)
	{
		m_interstitialDetails = interstitialDetails;
		
		m_DealInfo_Title.text = m_interstitialDetails.m_title.ToUpper();
		m_DealInfo_BodyText.text = m_interstitialDetails.m_bodyText;
		m_DealInfo_SavingText.text = m_interstitialDetails.m_savingText;
		
		m_CancelInfo_Title.text = Text.Get("STR_UJ_DEAL_YOUSURE_TITLE").ToUpper();
		m_CancelInfo_BodyText.text = Text.Get("STR_UJ_DEAL_YOUSURE");
		
		m_GunDisplay_Paying.SetActive(m_interstitialDetails.m_isPaying);
		m_GunDisplay_NonPaying.SetActive(!m_interstitialDetails.m_isPaying);
		
		if (m_interstitialDetails.m_isPaying)
		{
			m_CoinValue.text = m_interstitialDetails.m_coinValueText;
		}
		m_CoinImage.gameObject.SetActive(m_interstitialDetails.m_isPaying);
        
		// Resets to the offer view, loads the model, then restarts every tweener from its start.
		SetScreenView(EScreenView.ShowOffer);
        SetupWeapon();

		foreach (var tweener in m_Tweeners)
		{
			tweener.Play(true);
			tweener.Reset();
		}
		
		UnityEngine.Debug.Log("*** Starting deal analytics tracking");
		m_InterstitialDisplayStart = DateTime.UtcNow;

		// Records the player's cash and gold balances at the moment the offer appears.
		this.DealAnalytics.Add("Coins", GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Cash).ToString());
		this.DealAnalytics.Add("Gold", GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Gold).ToString());
		this.DealAnalytics.Add("Time", m_InterstitialDisplayStart.ToString());
		this.DealAnalytics.Add("Cheater", PTCheatDetection.HasEverBeenFlaggedACheat() ? "1" : "0");

		if (interstitialDetails.m_isUpgrade)
		{
			this.DealAnalytics.Add("DealType", "Upgarde");
		}
		else
		{
			this.DealAnalytics.Add("DealType", "Normal");
		}

		// The challenge played before this interstitial is logged under PreviousChallenge.
		this.DealAnalytics.Add("PreviousChallenge", GameData.GetInstance().GetCurrentChallenge().GetID());
		GameData.GetInstance().Save();
	}
	
	private void SetInterstitialOutcome(string outcome)
	{
		// Replaces any earlier outcome so only the latest decision is logged.
		if (DealAnalytics.ContainsKey("Outcome"))
		{
			DealAnalytics.Remove("Outcome");
		}

		DealAnalytics.Add("Outcome", outcome);
	}
	
	private void LogInterstitialAnalyticsEvent()
	{
		// The rejection count is read after any rejection made on this visit has been recorded.
		int dealIndex = WeaponDealManager.GetDealIndex(m_interstitialDetails.m_activeDeal, m_interstitialDetails.m_isPaying);
		int rejectionCount = WeaponDealManager.GetDealRejections(dealIndex, m_interstitialDetails.m_isPaying);
		this.DealAnalytics.Add("NumRejects", rejectionCount.ToString());
		TimeSpan displayInterval = DateTime.UtcNow.Subtract(m_InterstitialDisplayStart);
		double seconds = displayInterval.TotalSeconds;
		this.DealAnalytics.Add("DisplayedSeconds", seconds.ToString());
		PTAnalytics.LogEventWithParameters("G_WeaponDealInterstitial", this.DealAnalytics);
		// Cleared after logging so the next Setup can add the same keys again.
		this.DealAnalytics.Clear();
	}
	
	public override void Enter()
	{
		// Loads the weapon again each time the screen is entered, using the details from the last
		// Setup.
		SetupWeapon();
	}
	
	public override void Exit()
	{
		if (m_WeaponModel != null)
		{
			m_WeaponModel.SetInactive();
			m_WeaponModel = null;
		}
		m_WeaponRTT.gameObject.SetActive(false);
		
		this.LogInterstitialAnalyticsEvent();
	}
	
	private void SetScreenView( EScreenView eView )
	{
		m_eView = eView;
		
		// The two element lists are mutually exclusive; each call shows exactly one view.
		foreach (UnityEngine.GameObject viewElement in m_ConfirmSkipElements)
		{
			NGUITools.SetActive( viewElement, m_eView == EScreenView.ConfirmSkip);
		}
		
		foreach (UnityEngine.GameObject viewElement in m_ShowOfferElements)
		{
			NGUITools.SetActive( viewElement, m_eView == EScreenView.ShowOffer);
		}
	}
	
	private void SetupWeapon()
	{
		m_WeaponModel = WeaponManager.GetInstance().LoadAndInitFrontEndWeapon(m_interstitialDetails.m_weapon);
		if (m_WeaponModel != null)
		{
			m_WeaponModel.SetActive(m_WeaponRTT.GetWeaponPivotNode());
			m_WeaponModel.GetRootNode().transform.localPosition = UnityEngine.Vector3.zero;
			
			// Upgrade deals show every slot at its GetNumLevels value, with a missing slot
			// counting as 0. Other deals show the base model.
			if (m_interstitialDetails.m_upgraded)
			{
				GameDataStoreUpgradeItem kBody = m_interstitialDetails.m_weapon.GetUpgrade("Body"); 
				GameDataStoreUpgradeItem kClip = m_interstitialDetails.m_weapon.GetUpgrade("Clip"); 
		    	GameDataStoreUpgradeItem kSights = m_interstitialDetails.m_weapon.GetUpgrade("Sights"); 
				
				int iBodyLevel = kBody != null ? kBody.GetNumLevels() : 0;
				int iClipLevel = kClip != null ? kClip.GetNumLevels() : 0;
				int iSightsLevel = kSights != null ? kSights.GetNumLevels() : 0;
			
				m_WeaponModel.GetGunModel().ApplyUpgradeLevels(iBodyLevel,iClipLevel,iSightsLevel);
			}
			else
			{
				m_WeaponModel.GetGunModel().ApplyUpgradeLevels(0,0,0);
			}
			
			m_WeaponRTT.Align3DWeaponAndCamera(m_WeaponModel);
		}
		
		m_WeaponRTT.gameObject.SetActive(true);
	}

	public void ActionButtonPressed()
	{
		if (m_eView == EScreenView.ShowOffer)
		{
			var deal = m_interstitialDetails.m_activeDeal;
		
			GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();

			int currentGold	= playerData.GetCurrentCurrency(ECurrencyType.Gold);
			int price = deal.m_price;
			// When gold is short, the prompt is given the shortfall; for example, a price of 50
			// with 30 gold asks for 20.
			if (currentGold >= price)
			{
				string strMessage = string.Format(Text.Get("STR_WEAPONUI_CONFIRMPURCHASEMESSAGE"), Text.Orange(), Text.Get("STR_ONETIMEDEAL"), Text.White(), Text.Currency(price, ECurrencyType.Gold));
				
				UIScreen_Dialog_MessageBox kDlg = UIScreen_Dialog_MessageBox.GetInstance();
				kDlg.ShowMessageBox(Text.Get("STR_WEAPONUI_CONFIRMPURCHASE"), strMessage, EMessageBoxButtons.YesNo, this.BuyDialogCallback, SoundManager.ESound.UI_SpendGold);
			}
			else
			{
				// you don't have enough gold
				int currencyDif = price - currentGold;
				PTPurchaseHelper.NotEnoughPrompt(ECurrencyType.Gold, currencyDif);
			}
		}
		else // m_eView == EScreenView.ConfirmSkip
		{
			SetScreenView( EScreenView.ShowOffer );
		}
	}
	
	private void BuyDialogCallback(EMessageBoxResult eRes)
	{
		// Gold is checked again when the dialog is answered, and No does nothing.
		if (eRes == EMessageBoxResult.Yes)
		{
			// grab the deal
			var deal = m_interstitialDetails.m_activeDeal;
		
			GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		
			// check if the player has enough currency
			int currentGold	= playerData.GetCurrentCurrency(ECurrencyType.Gold);
			int price = deal.m_price;
			if (currentGold >= price)
			{
				GameDataStoreWeaponItem weapon = m_interstitialDetails.m_weapon;
				
				// remove currency
				playerData.DecrementCurrentCurrency(ECurrencyType.Gold, price);
				
				// append any dealcoins
				if (deal.m_coinAward > 0)
				{
					playerData.AddCurrency(ECurrencyType.Cash, deal.m_coinAward);
				}
		
				// buy the item
				weapon.Buy();
				// give it to them right away
				weapon.DeliverNow();
				
				if (m_interstitialDetails.m_upgraded)
				{
					PurchaseFullUpgrades(weapon.GetID());
				}
				// mark it as the active one
				playerData.SetActiveWeapon(m_interstitialDetails.m_weapon);

				// update stats
				playerData.RefreshWeaponStats();
				
				// Uses the purchase cooldown; ignoring uses m_coolDownRejected instead.
				playerData.SetDealCooldown(deal.m_coolDownPurchased);
				
				GameData.GetInstance().Save();
				
				this.SetInterstitialOutcome("Purchased");
				// The outcome is stored before leaving, so the Exit log includes it.
				m_ScreenManager.ActivateScreen("ChallengeMap", EUIScreenActivate.Normal);
			}
			else
			{
				// you don't have enough gold
				int currencyDif = price - currentGold;
				PTPurchaseHelper.NotEnoughPrompt(ECurrencyType.Gold, currencyDif);
			}
		}
	}
	
	public void IgnoreButtonPressed()
	{
		if (m_eView == EScreenView.ShowOffer)
		{
			SetScreenView( EScreenView.ConfirmSkip );
		}
		else // m_eView = EScreenView.ConfirmSkip
		{
			IgnoreAgainButtonPressed();
		}
	}
	
	public void IgnoreAgainButtonPressed()
	{
		var deal = m_interstitialDetails.m_activeDeal;
		
		// add the cooldown
		GameData.GetInstance().GetPlayerData().SetDealCooldown(deal.m_coolDownRejected);
			
		// track the number of rejections
		int dealIndex = WeaponDealManager.GetDealIndex(m_interstitialDetails.m_activeDeal, m_interstitialDetails.m_isPaying);
		// The rejection is only recorded when the deal was found, meaning a non-negative index.
		if (dealIndex >= 0)
		{
			GameData.GetInstance().GetPlayerData().SetDealRejected(dealIndex, m_interstitialDetails.m_isPaying);
		}

		// The cooldown, rejection and outcome are set before the screen switch, so Exit logs them.
		// The data is saved afterwards.
		this.SetInterstitialOutcome("Ignored");

		// go back to the challenge map
		m_ScreenManager.ActivateScreen("ChallengeMap", EUIScreenActivate.Normal);

		// save
		GameData.GetInstance().Save();
	}
	
	public override void ButtonPressed( string strButton )
	{
		if (strButton == "GotoShop")
		{
			m_ScreenManager.ActivateScreen("ShopSelect", EUIScreenActivate.Normal);
		}
	}
	
	private void PurchaseFullUpgrades(string wpnID)
	{		
		// For each upgrade item of the weapon, buys and delivers it GetNumLevels times, as counted
		// before each pass.
		List<GameDataStoreUpgradeItem> upgradeItems = GameData.GetInstance().GetStoreData().GetUpgradesByItem(wpnID);

		foreach (var itemUpgrade in upgradeItems)
		{
			// upgrade it 'till we can't upgrade it no more
			for (int upgrade=0; upgrade < itemUpgrade.GetNumLevels(); upgrade++)
			{
				itemUpgrade.Buy();
				itemUpgrade.DeliverNow();
			}
		}
	}
}
