using UnityEngine;

// The shop's part of the front-end scene: the in-app shop's tiles, the mod-point and free-gold shops, the
// weapon deal, the lucky draw and the activity prize boxes, and the map's buttons to them and to VIP.
public static partial class SceneTable
{
	static void ShopLayout(GameObject root)
	{
		ShopSelectLayout(root.transform.Find("ShopSelect"));
		PanelShopLayout(root.transform.Find("CurrencyModShop"), "buyModPress", 0);
		PanelShopLayout(root.transform.Find("FreeGold"), "WatchPressed", 2);
		LuckDrawLayout(root.transform.Find("LuckDraw"));
		LivenessLayout(root.transform.Find("Liveness"));
		MapShopButtons(root.transform.Find("ChallengeMap"));

		DealViews(root.transform.Find("DealInterstitial"), root.transform.Find("CurrencyDealInterstitial"));
	}

	// the deals' two views: the offer, and the "are you sure?" that the first Ignore brings up
	static void DealViews(Transform weaponScreen, Transform currencyScreen)
	{
		UIScreen_DealInterstitial weapon = weaponScreen.GetComponent<UIScreen_DealInterstitial>();
		weapon.m_ShowOfferElements = new[] { weapon.m_DealInfo_Title.gameObject, weapon.m_DealInfo_BodyText.gameObject, weapon.m_DealInfo_SavingText.gameObject };
		weapon.m_ConfirmSkipElements = new[] { weapon.m_CancelInfo_Title.gameObject, weapon.m_CancelInfo_BodyText.gameObject };
		MethodButton(weaponScreen.gameObject, "ActionButton", weaponScreen.gameObject, "ActionButtonPressed");
		MethodButton(weaponScreen.gameObject, "IgnoreButton", weaponScreen.gameObject, "IgnoreButtonPressed");

		UIScreen_CurrencyDealInterstitial currency = currencyScreen.GetComponent<UIScreen_CurrencyDealInterstitial>();
		currency.m_ShowOfferElements = new[] { currency.m_DealInfo_Title.gameObject, currency.m_DealInfo_BodyText.gameObject, currency.m_DealInfo_SavingText.gameObject };
		currency.m_ConfirmSkipElements = new[] { currency.m_CancelInfo_Title.gameObject, currency.m_CancelInfo_BodyText.gameObject };
		foreach (GameObject element in currency.m_ConfirmSkipElements)
		{
			element.SetActive(false);
		}
	}

	// the shop bar: six gold and six coin packs with their art (its own sticker and ribbon), the limited-time
	// deal, and the ways on to the other shops
	static void ShopSelectLayout(Transform screen)
	{
		UIScreen_ShopSelect shop = screen.GetComponent<UIScreen_ShopSelect>();
		GameObject art = EngineLoop.BuildAsset(() => Make("ShopTileArt", "ShopPanelAssetOveride"));
		art.GetComponent<ShopPanelAssetOveride>().m_OverideSticker = true;
		art.GetComponent<ShopPanelAssetOveride>().m_OverideRibbon = true;
		shop.m_GoldPanels = new ShopPanel[6];
		shop.m_CoinPanels = new ShopPanel[6];
		for (int i = 0; i < 6; i++)
		{
			shop.m_GoldPanels[i] = ShopTile(shop.m_ShopBar, "Gold_" + i, "PurchasePressed").GetComponent<ShopPanel>();
			shop.m_CoinPanels[i] = ShopTile(shop.m_ShopBar, "Coins_" + i, "PurchasePressed").GetComponent<ShopPanel>();
			foreach (ShopPanel panel in new[] { shop.m_GoldPanels[i], shop.m_CoinPanels[i] })
			{
				Object.DestroyImmediate(panel.m_ItemPrefab);
				panel.m_ItemPrefab = art;
			}
		}
		OnClick(shop.m_DealPanel.gameObject, shop.m_DealPanel.gameObject, "PurchasePressed");
		Child(screen.gameObject, "DoubleLable", "Sky_DoubleLable");
		Button(screen.gameObject, "ModShop", "ShopSelect", "ModShop");
		Button(screen.gameObject, "FreeGold", "ShopSelect", "FreeGold");
	}

	// a shop screen whose panels are copies of one tile
	static void PanelShopLayout(Transform screen, string method, int panels)
	{
		UIScreen_PanelBase shop = screen.GetComponent<UIScreen_PanelBase>();
		Object.DestroyImmediate(shop.m_PanelPrefab);
		shop.m_PanelPrefab = EngineLoop.BuildAsset(() => ShopTile(null, "ShopPanel", method));
		shop.m_NumPanels = panels;
		Button(screen.gameObject, "Back", screen.name, "Back");
	}

	// a shop tile: its picture and its main button call the tile's method
	static GameObject ShopTile(GameObject parent, string name, string method)
	{
		GameObject tile = Child(parent, name, "ShopPanel");
		ShopPanel panel = tile.GetComponent<ShopPanel>();
		OnClick(tile, tile, method);
		OnClick(panel.m_MainButton, tile, method);
		Child(panel.m_InviteFriends, "Label", "UILabel");
		Object.DestroyImmediate(panel.m_ItemGameObject);
		panel.m_ItemGameObject = null;
		return tile;
	}

	static void LuckDrawLayout(Transform screen)
	{
		UIScreen_LuckDraw luck = screen.GetComponent<UIScreen_LuckDraw>();
		luck.m_luckItem = new LuckDrawItem[8];
		for (int i = 0; i < luck.m_luckItem.Length; i++)
		{
			luck.m_luckItem[i] = Child(screen.gameObject, "Item" + (i + 1), "LuckDrawItem").GetComponent<LuckDrawItem>();
		}
		luck.m_ActionButton.name = "ActionButton";
		OnClick(luck.m_ActionButton.gameObject, screen.gameObject, "ActionButtonPressed");
		Child(luck.m_ActionButton.gameObject, "Label", "UILabel");
		PrizeBox(luck.m_LuckMessageBox, screen.gameObject);
		Button(screen.gameObject, "Back", "LuckDraw", "Back");
	}

	static void LivenessLayout(Transform screen)
	{
		UIScreen_Liveness liveness = screen.GetComponent<UIScreen_Liveness>();
		liveness.GetLivenessButton.name = "GetPrizeButton";
		OnClick(liveness.GetLivenessButton.gameObject, screen.gameObject, "GetPrizeButtonPress");
		PrizeBox(liveness.m_LuckMessageBox, screen.gameObject);
	}

	// the prize pop-up, scaled to nothing until the screen shows it, and its button that closes it
	static void PrizeBox(GameObject box, GameObject screen)
	{
		Wire(Add(box, typeof(LuckMessBox)), 0);
		box.transform.localScale = Vector3.zero;
		MethodButton(box, "OkButton", screen, "CloseBox");
	}

	// the map's buttons to the lucky draw, the activity meter and VIP (with their badges), free gold and the deal
	static void MapShopButtons(Transform screen)
	{
		UIScreen_ChallengeMap map = screen.GetComponent<UIScreen_ChallengeMap>();
		Child(MethodButton(screen.gameObject, "LuckDrawButton", screen.gameObject, "LuckdrawButtonPress"), "Luck", "UISprite", "Tanhao");
		Child(MethodButton(screen.gameObject, "LivenessButton", screen.gameObject, "LivenessButtonPressed"), "Liveness", "UISprite", "Tanhao");
		Child(MethodButton(screen.gameObject, "VIPButton", screen.gameObject, "VIPButtonPressed"), "Label", "UILabel", "VIPLableButton");
		map.m_FreeGoldButton.name = "FreeGoldButton";
		OnClick(map.m_FreeGoldButton, screen.gameObject, "FreeGoldButtonPressed");
		map.m_DealButton.name = "FrontEnd_ChallengeMap_DealButton";
		OnClick(map.m_DealButton, screen.gameObject, "DealButtonPressed");
	}
}
