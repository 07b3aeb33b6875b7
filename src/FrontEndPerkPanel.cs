/*
 * Shows one perk's store state and handles its buy and deliver buttons. SetPerk stores the perk,
 * and RefreshLayout picks a single layout: coming soon, locked, delivering, needing a higher
 * player level, upgradeable, or maxed out. Each layout toggles its own roots and sets up the
 * segmented power bar. Update polls the store item while a delivery is pending, so the panel
 * switches layout once the delivery completes. The button handlers read the currency from their
 * currency widget, check the balance and go straight through to the purchase or delivery, then
 * refresh.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FrontEndPerkPanel : MonoBehaviour 
{
	public UISprite m_PerkSprite = null;
	public UILabel m_PerkName = null;
	public UILabel m_PerkDesc = null;
	public UILabel m_LockedDesc = null;
	public UISegmentedProgressBar m_PowerBar = null;
	public UILabel m_UpgradeLevelValue = null;
	public GameObject m_LockedRoot = null;
	public GameObject m_UnlockedRoot = null;
	public GameObject m_ComingSoonRoot = null;
	public GameObject m_DeliveringRoot = null;
	public GameObject m_MaxxedRoot = null;
	public GameObject m_UpgradeableRoot = null;
	public GameObject m_LevelUpRoot = null;
	public GameObject m_BuyButtonSingle = null;
	public GameObject m_BuyButton1 = null;
	public GameObject m_BuyButton2 = null;
	public UICurrencyValue m_CurrencySingle = null;
	public UICurrencyValue m_Currency1 = null;
	public UICurrencyValue m_Currency2 = null;
	public GameObject m_DeliverNowButton = null;
	public UILabel m_DeliveryTimer = null;
	public UICurrencyValue m_CurrencyDelivery = null;	
	public UILabel m_Stat1 = null;
	public UILabel m_Stat2 = null;
	public UILabel m_Stat1Val = null;
	public UILabel m_Stat2Val = null;
	public UILabel m_Stat1Upg = null;
	public UILabel m_Stat2Upg = null;
	public UILabel m_MaxedStat1 = null;
	public UILabel m_MaxedStat2 = null;
	public UILabel m_NextUpgradeLevel = null;

	private GameDataPerk m_Perk = null;
	/// <summary>
	/// Currency of the last buy or deliver attempt; the dialog callbacks charge in this currency.
	/// </summary>
	private ECurrencyType m_eCurrentCurrency;

	// Use this for initialization
	private void Start ()
	{
	
	}
	
	// Update is called once per frame
	private void Update ()
	{
		// if we're delivering, check if the delivery is complete... 
		// and refresh the layout
		if (m_Perk != null)
		{
			GameDataStorePerkItem perkStoreItem = m_Perk.GetStoreItem();
			// Also polls while the delivering root is still visible. This gives one more refresh
			// after the item stops awaiting delivery, which swaps the delivering root for the next
			// layout.
			if (perkStoreItem.IsAwaitingDelivery() || m_DeliveringRoot.activeInHierarchy)
			{
				perkStoreItem.CheckIfDelivered();
				RefreshLayout();
			}
		}
		
		// update achievements
		PTAchievements.GetInstance().UpdatePerkUpgradeAchievements();
	}
	
	public void SetPerk(GameDataPerk perk)
	{
		m_Perk = perk;
		RefreshLayout();
	}
	/// <summary>
	/// Does nothing until SetPerk has supplied a perk. An unlocked perk below its level count shows
	/// the delivering or upgradeable layout; one at GetNumLevels shows the maxed layout.
	/// </summary>
	public void RefreshLayout()
	{
		if (m_Perk == null)
		{
			return;
		}
		
		m_PerkName.text = m_Perk.GetName().ToUpper();

		bool bUnlocked = m_Perk.IsUnlocked();
		if (bUnlocked == false)
		{
			RefreshLayout_Locked();
		}
		else
		{
            NGUITools.SetActive(m_LockedRoot, false);
            NGUITools.SetActive(m_UnlockedRoot, true);
            NGUITools.SetActive(m_ComingSoonRoot, false);
            NGUITools.SetActive(m_LevelUpRoot, false);
			
			m_PerkSprite.spriteName = m_Perk.GetIconName();
			m_PerkDesc.text = m_Perk.GetDescription();
			
			GameDataStorePerkItem storeItem = m_Perk.GetStoreItem();
			if (storeItem.GetCurrentLevel() < storeItem.GetNumLevels())
			{
				if (storeItem.IsAwaitingDelivery())
				{
					RefreshLayout_Delivering();
				}
				else
				{
					RefreshLayout_Upgradeable();
				}
			}
			else
			{
				RefreshLayout_MaxedOut();
			}
		}
	}

	private void RefreshLayout_Delivering()
	{
		NGUITools.SetActive(m_MaxxedRoot, false);
		NGUITools.SetActive(m_UpgradeableRoot, false);
		NGUITools.SetActive(m_DeliveringRoot, true);
		NGUITools.SetActive(m_LevelUpRoot, false);

		m_PowerBar.numSegments = m_Perk.GetStoreItem().GetNumLevels();
		// One segment past the current level is lit and focused with the pulsing tint, as a
		// preview of the level being delivered. At level 2 of 5, three segments are lit.
		m_PowerBar.fillAmount = m_Perk.GetStoreItem().GetCurrentLevel()+1;
		m_PowerBar.focusLastLitSegment = true;
		m_PowerBar.focusTint = UIScreen.GetGreenUpgradeSegmentPulse();
		
		UpdateUpgradeLevelValue();

		GameDataStorePerkItem storeItem = m_Perk.GetStoreItem();
		// The deliver-now button appears only when there is a positive gold charge. The timer text
		// is updated either way.
		if (storeItem.GetDeliveryCharge(ECurrencyType.Gold) > 0)
		{
			// let it be paid for in gold
			m_CurrencyDelivery.SetValue(ECurrencyType.Gold, storeItem.GetDeliveryCharge(ECurrencyType.Gold));
			m_DeliverNowButton.SetActive(true);
		}
		else
		{
			// hide the button
			m_DeliverNowButton.SetActive(false);
		}
		m_DeliveryTimer.text = storeItem.GetDeliveryTimerText();
	}
	
	private void RefreshLayout_Upgradeable()
	{
		NGUITools.SetActive(m_MaxxedRoot, false);
		NGUITools.SetActive(m_DeliveringRoot, false);
		
		GameDataStorePerkItem storeItem = m_Perk.GetStoreItem();

		int iReqdLevel = storeItem.GetReqdPlayerLevelForNextUpgrade();
		int iPlayerLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
		// Met when the player is at most one level short: a required level of 10 is met at player
		// level 9.
		bool bPlayerLevelMet = (iPlayerLevel + 1 >= iReqdLevel);

		if (!bPlayerLevelMet)
		{
			NGUITools.SetActive(m_LevelUpRoot, true);
			NGUITools.SetActive(m_UpgradeableRoot, false);
			
			m_PowerBar.numSegments = m_Perk.GetStoreItem().GetNumLevels();
			m_PowerBar.fillAmount = m_Perk.GetStoreItem().GetCurrentLevel();	// no preview because we can't buy the thing
			m_PowerBar.focusLastLitSegment = false;
			
			UpdateUpgradeLevelValue();
			
			m_NextUpgradeLevel.text = string.Format(Text.Get("STR_WEAPONUI_NEXTUPGRADEATLEVEL"), iReqdLevel);
		}
		else
		{
			NGUITools.SetActive(m_LevelUpRoot, false);
			NGUITools.SetActive(m_UpgradeableRoot, true);

			m_PowerBar.numSegments = m_Perk.GetStoreItem().GetNumLevels();
			m_PowerBar.fillAmount = m_Perk.GetStoreItem().GetCurrentLevel();
			m_PowerBar.focusLastLitSegment = false;
			
			UpdateUpgradeLevelValue();
			
			// I'm not sure how this works, but
			// CanBuyWithCurrency will take into account whether the current player is allowed to
			// do the upgrade (due to rank), nor whether they have already initiated the upgrade
			List< ECurrencyType > aBuyableWithType = new List< ECurrencyType >();
			if (storeItem.CanBuyWithCurrency(ECurrencyType.Cash))
			{
				aBuyableWithType.Add(ECurrencyType.Cash);
			}
			if (storeItem.CanBuyWithCurrency(ECurrencyType.Gold))
			{
				aBuyableWithType.Add(ECurrencyType.Gold);
			}

			if (aBuyableWithType.Count == 1)
			{
				// show just one buy button, with explicit amount
				m_CurrencySingle.SetValue(aBuyableWithType[0], storeItem.GetStorePrice(aBuyableWithType[0]));
				m_BuyButtonSingle.SetActive(true);
				m_BuyButton1.SetActive(false);
				m_BuyButton2.SetActive(false);
			}
			else if (aBuyableWithType.Count == 2)
			{
				// show two buy buttons, with explicit amiunts
				m_Currency1.SetValue(aBuyableWithType[0], storeItem.GetStorePrice(aBuyableWithType[0]));
				m_Currency2.SetValue(aBuyableWithType[1], storeItem.GetStorePrice(aBuyableWithType[1]));
				m_BuyButtonSingle.SetActive(false);
				m_BuyButton1.SetActive(true);
				m_BuyButton2.SetActive(true);
			}
			else
			{
				// they can't buy this yet
				// nor with cash or gold
				m_BuyButtonSingle.SetActive(false);
				m_BuyButton1.SetActive(true);
				m_BuyButton2.SetActive(true);
			}

			// populate the stat labels
			m_Stat1.text = storeItem.GetStatNameString(0);
			m_Stat2.text = storeItem.GetStatNameString(1);
			m_Stat1Val.text = storeItem.GetStatValueString(0, false);
			m_Stat2Val.text = storeItem.GetStatValueString(1, false);
			m_Stat1Upg.text = storeItem.GetStatValueString(0, true);
			m_Stat2Upg.text = storeItem.GetStatValueString(1, true);
		}
	}

	private void RefreshLayout_MaxedOut()
	{
		NGUITools.SetActive(m_MaxxedRoot, true);
		NGUITools.SetActive(m_UpgradeableRoot, false);
		NGUITools.SetActive(m_DeliveringRoot, false);
		NGUITools.SetActive(m_LevelUpRoot, false);

		m_PowerBar.numSegments = m_Perk.GetStoreItem().GetNumLevels();
		m_PowerBar.fillAmount = m_Perk.GetStoreItem().GetCurrentLevel();
		m_PowerBar.focusLastLitSegment = false;

		UpdateUpgradeLevelValue();

		GameDataStorePerkItem storeItem = m_Perk.GetStoreItem();
		// The maxed layout shows only the combined stat strings, with no upgrade values.
		m_MaxedStat1.text = storeItem.GetStatString(0, false);
		m_MaxedStat2.text = storeItem.GetStatString(1, false);
	}

	private void RefreshLayout_Locked()
	{
		NGUITools.SetActive(m_MaxxedRoot, false);
		NGUITools.SetActive(m_UpgradeableRoot, false);
		NGUITools.SetActive(m_DeliveringRoot, false);
		NGUITools.SetActive(m_UnlockedRoot, false);
		NGUITools.SetActive(m_LevelUpRoot, false);

		if (m_Perk.IsComingSoon())
		{
			NGUITools.SetActive(m_ComingSoonRoot, true);
			NGUITools.SetActive(m_LockedRoot, false);
		}
		else
		{
			NGUITools.SetActive(m_ComingSoonRoot, false);
			NGUITools.SetActive(m_LockedRoot, true);
			
			GameDataChallenge unlockChallenge = m_Perk.GetUnlockChallenge();
			string strChallenge;
			// A perk with no unlock challenge shows a placeholder name instead of a challenge
			// name.
			if (unlockChallenge == null)
			{
				strChallenge = "[CHALLENGE NOT FOUND!]";
			}
			else
			{
				strChallenge = unlockChallenge.GetName().ToUpper();
			}
			// The challenge name is shown in single quotes, so a challenge named X appears as 'X'.
			m_LockedDesc.text = string.Format("'{0}'", strChallenge);
		}
	}

	/// <summary>
	/// Writes the current and total levels, such as 3/5. The label is left unchanged when there is
	/// no store item.
	/// </summary>
	private void UpdateUpgradeLevelValue()
	{
		GameDataStorePerkItem storeItem = m_Perk.GetStoreItem();
		if (storeItem != null)
		{
			int iUpgradeLevel = storeItem.GetCurrentLevel();
			int iMaxLevel = storeItem.GetNumLevels();
			m_UpgradeLevelValue.text = string.Format("{0}/{1}", iUpgradeLevel, iMaxLevel);
		}
	}
	
	/// <summary>
	/// When the balance covers the price in the chosen currency, this records the currency and
	/// completes the purchase through BuyDialogCallback with a Yes result, without waiting for the
	/// player's choice. Otherwise the purchase helper's not-enough prompt is shown with the price.
	/// </summary>
	private void AttemptBuyUpgrade(ECurrencyType eCurr)
	{
		// check if the player has enough currency
		GameDataPlayer data = GameData.GetInstance().GetPlayerData();
		
		GameDataStorePerkItem storeItem = m_Perk.GetStoreItem();
		if (data.GetCurrentCurrency(eCurr)>= storeItem.GetStorePrice(eCurr))
		{					
			m_eCurrentCurrency = eCurr;

			string msgFormat = Text.Get("STR_WEAPONUI_PERKPURCHASEDIALOG");
			// The level text names the level being bought: at level 1 of 5 it reads 2/5.
			string lvl = string.Format("{0}/{1}", storeItem.GetCurrentLevel()+1, storeItem.GetNumLevels());
			string strMessage = string.Format(msgFormat,
											Text.Orange(), storeItem.GetPerkName(), lvl,
											Text.White(), Text.Currency(storeItem.GetStorePrice(eCurr), eCurr));
			
			UIScreen_Dialog_MessageBox MB = UIScreen_Dialog_MessageBox.GetInstance();
			MB.YesButtonPressed();
			BuyDialogCallback(EMessageBoxResult.Yes);
		}
		else
		{
			PTPurchaseHelper.NotEnoughPrompt(eCurr, storeItem.GetStorePrice(eCurr));
		}
	}

	/// <summary>
	/// Follows the same pattern as AttemptBuyUpgrade, but checks and charges the delivery charge
	/// and finishes through DeliverDialogCallback.
	/// </summary>
	private void AttemptDeliverUpgrade(ECurrencyType eCurr)
	{
		// check if the player has enough currency
		GameDataPlayer data = GameData.GetInstance().GetPlayerData();
		
		GameDataStorePerkItem storeItem = m_Perk.GetStoreItem();
		if (data.GetCurrentCurrency(eCurr)>= storeItem.GetDeliveryCharge(eCurr))
		{
			m_eCurrentCurrency = eCurr;
			
			string msgFormat = Text.Get("STR_WEAPONUI_PERKDELIVERDIALOG");
			string lvl = string.Format("{0}/{1}", storeItem.GetCurrentLevel()+1, storeItem.GetNumLevels());
			string strMessage = string.Format(msgFormat,
											Text.Orange(), storeItem.GetPerkName(), lvl,
 											Text.White(), Text.Currency(storeItem.GetDeliveryCharge(eCurr), eCurr));
			
			UIScreen_Dialog_MessageBox MB = UIScreen_Dialog_MessageBox.GetInstance();
			MB.YesButtonPressed();
			Sky_setting.AddLevelValue(3);
			DeliverDialogCallback(EMessageBoxResult.Yes);
		}
		else
		{
			PTPurchaseHelper.NotEnoughPrompt(eCurr, storeItem.GetDeliveryCharge(eCurr));
		}
	}
	
	private void BuyDialogCallback(EMessageBoxResult eRes)
	{
		if(eRes == EMessageBoxResult.Yes)
		{
			// awesome
			GameDataStorePerkItem storeItem = m_Perk.GetStoreItem();
			// Purchases in the currency recorded by AttemptBuyUpgrade. The refresh then shows the
			// new level or the pending delivery.
			GameData.GetInstance().GetStoreData().PurchaseItem(storeItem, m_eCurrentCurrency);

			RefreshLayout();
		}
	}

	private void DeliverDialogCallback(EMessageBoxResult eRes)
	{
		if(eRes == EMessageBoxResult.Yes)
		{
			// delivery it _right now_
			GameDataStorePerkItem storeItem = m_Perk.GetStoreItem();
			// Delivery is only charged while the item still awaits it, so a delivery that has
			// already finished is not paid for. The layout refreshes either way.
			if (storeItem.IsAwaitingDelivery())
			{				
				GameDataStore storeData = GameData.GetInstance().GetStoreData();
				storeData.DeliverItemNow(storeItem, m_eCurrentCurrency);
			}
			
			RefreshLayout();
		}
	}
	
	// 'bind' to buttons
	public void Buy1ButtonPressed()
	{
		// Each handler takes its currency from the widget filled by RefreshLayout_Upgradeable or
		// RefreshLayout_Delivering, so the layout must already be populated.
		ECurrencyType eCurr = m_Currency1.GetCurrency();
		AttemptBuyUpgrade(eCurr);
	}
	
	public void Buy2ButtonPressed()
	{
		ECurrencyType eCurr = m_Currency2.GetCurrency();
		AttemptBuyUpgrade(eCurr);
	}

	public void SingleBuyButtonPressed()
	{
		ECurrencyType eCurr = m_CurrencySingle.GetCurrency();
		AttemptBuyUpgrade(eCurr);
	}
	
	public void DeliverButtonPressed()
	{
		ECurrencyType eCurr = m_CurrencyDelivery.GetCurrency();
		AttemptDeliverUpgrade(eCurr);
	}
}
