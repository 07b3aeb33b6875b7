/*
 * Picks the first deal in s_currencyDeals that the player data still marks available, and fills a
 * CurrencyDealDetails with its title, price, texts and saving. GetDealDetails returns false when
 * no deal is available, product data isn't ready, or the item isn't an unowned currency pack. The
 * saving compares the deal's price with what its gold and coins would cost at the per-unit rates
 * of the two reference packs.
 */
using UnityEngine;

public static class CurrencyDealManager
{
	// Offered in this order; a deal stays on offer until it is bought or turned down
	public static CurrencyDeal[] s_currencyDeals = new CurrencyDeal[]
	{
		new CurrencyDeal("CrazyDeal_1", "Crazy"),
		new CurrencyDeal("CrazyDeal_2", "Insane")
	};

	// Regular packs that the saving is measured against
	private const string k_strGoldPriceReference = "Gold_0";
	private const string k_strCoinPriceReference = "Coins_0";

	public static bool IsDealAvailable()
	{
		return GetAvailableDeal() != null;
	}

	public static bool GetDealDetails(ref CurrencyDealDetails details)
	{
		CurrencyDeal deal = GetAvailableDeal();
		if (deal == null || !PTInAppPurchasing.ProductDataAvailable())
		{
			return false;
		}

		IAPCurrencyPackItem item = PTInAppPurchasing.GetIAPItem(deal.m_gameID) as IAPCurrencyPackItem;
		if (item == null || item.IsOwned())
		{
			return false;
		}

		// The caller's object is filled in place; a null one is replaced by a new object through
		// the ref.
		if (details == null)
		{
			details = new CurrencyDealDetails();
		}

		string title = null;
		if (PTInAppPurchasing.IapNameCn.ContainsKey(deal.m_gameID))
		{
			title = PTInAppPurchasing.GetProductTitle(deal.m_gameID);
		}

		details.m_gameID = deal.m_gameID;
		details.m_shortCode = deal.m_shortCode;
		details.m_packName = title;
		// Without an IapNameCn entry, m_packName stays null and the title falls back to the
		// STR_DEAL text.
		details.m_title = (title == null) ? Text.Get("STR_DEAL") : title;
		details.m_price = PTInAppPurchasing.GetProductFormattedPrice(deal.m_gameID);
		details.m_bodyText = string.Format(Text.Get("STR_DEALOFFER"), details.m_price);
		details.m_savingText = string.Format(Text.Get("STR_PERCENTSAVING"), GetSavingPercent(item));
		details.m_coinValueText = Text.Currency(item.CoinValue, ECurrencyType.Cash, false);
		details.m_goldValueText = Text.Currency(item.GoldValue, ECurrencyType.Gold, false);

		return true;
	}

	private static CurrencyDeal GetAvailableDeal()
	{
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		foreach (CurrencyDeal deal in s_currencyDeals)
		{
			if (player.IsCurrencyDealAvailable(deal.m_gameID))
			{
				return deal;
			}
		}
		return null;
	}

	// Saving against buying the same gold and coins in the regular packs
	private static int GetSavingPercent(IAPCurrencyPackItem item)
	{
		IAPItem goldPack = PTInAppPurchasing.GetIAPItem(k_strGoldPriceReference);
		IAPItem coinPack = PTInAppPurchasing.GetIAPItem(k_strCoinPriceReference);

		double fullPrice = 0.0;
		// A reference pack with no value is skipped, so nothing is divided by zero.
		if (goldPack != null && goldPack.Value > 0)
		{
			fullPrice += (double)item.GoldValue * goldPack.Price / goldPack.Value;
		}
		if (coinPack != null && coinPack.Value > 0)
		{
			fullPrice += (double)item.CoinValue * coinPack.Price / coinPack.Value;
		}

		// Covers both reference packs missing (fullPrice 0) and deals dearer than the packs.
		// Example: 500 gold at price 5, with the gold pack at price 2 for 100, gives fullPrice 10
		// and a 50 percent saving.
		if (fullPrice <= item.Price)
		{
			return 0;
		}
		return Mathf.RoundToInt((float)(100.0 * (1.0 - item.Price / fullPrice)));
	}
}
