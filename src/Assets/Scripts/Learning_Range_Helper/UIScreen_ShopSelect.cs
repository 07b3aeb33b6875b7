using UnityEngine;

// The shop's front page: the limited-time deal and the gold and coin packs on the shop bar, and the ways on to
// the mod-point shop and free gold. Without a network the shop bar is hidden behind a "network unavailable" notice.
public class UIScreen_ShopSelect : UIScreen
{
	public GameObject		m_ShopBar;
	public GameObject		m_NetworkUnavailable;
	public ShopDealPanel	m_DealPanel;
	public ShopPanel[]		m_GoldPanels;
	public ShopPanel[]		m_CoinPanels;

	public override void Enter()
	{
		bool bConnected = PTInternet.IsConnected();

		NGUITools.SetActive(m_NetworkUnavailable, !bConnected);
		ShowShopBar(bConnected);

		if (bConnected)
		{
			InitPanels();
		}
	}

	public void ShowShopBar(bool bShow)
	{
		NGUITools.SetActive(m_ShopBar, bShow);
	}

	private void InitPanels()
	{
		IAPDealItem deal = PTInAppPurchasing.GetAvailableDeal();
		if (m_DealPanel != null)
		{
			NGUITools.SetActive(m_DealPanel.gameObject, deal != null);
			if (deal != null)
			{
				m_DealPanel.SetAsDeal(deal.GameID, deal);
			}
		}

		InitPurchasePanels(m_GoldPanels, "Gold_");
		InitPurchasePanels(m_CoinPanels, "Coins_");
	}

	// panel i sells the pack <prefix>i of the in-app catalogue
	private void InitPurchasePanels(ShopPanel[] panels, string strPrefix)
	{
		for (int i = 0; i < panels.Length; i++)
		{
			if (panels[i] == null)
			{
				continue;
			}

			string strID = strPrefix + i;
			IAPItem item = PTInAppPurchasing.GetIAPItem(strID);
			NGUITools.SetActive(panels[i].gameObject, item != null);
			if (item == null)
			{
				continue;
			}

			string strTitle = null;
			PTInAppPurchasing.IapNameCn.TryGetValue(strID, out strTitle);
			string strDiscount = (item.DiscountPercentageID != null) ? Text.Get(item.DiscountPercentageID) : null;
			string strRibbon = (item.RibbonTextID != null) ? Text.Get(item.RibbonTextID) : null;

			panels[i].SetAsPurchaseItem(strTitle, Text.CurrencyDark(item.Value, item.Type), PTInAppPurchasing.GetProductFormattedPrice(strID),
										strID, strID, strDiscount, strRibbon, item.FullPrice);
		}
	}

	public override void ButtonPressed(string strButton)
	{
		if (strButton == "Back" || strButton == "HWBack")
		{
			m_ScreenManager.Back();
		}
		else if (strButton == "ModShop")
		{
			m_ScreenManager.ActivateScreen("CurrencyModShop", EUIScreenActivate.Normal);
		}
		else if (strButton == "FreeGold")
		{
			m_ScreenManager.ActivateScreen("FreeGold", EUIScreenActivate.Normal);
		}
		else if (strButton == "EnergyRefill")
		{
			Energy.DisplayRefillScreen();
		}
	}
}
