/*
 * Defines in-app purchase catalogue entries: a base item holding store IDs, a currency type and
 * amount, a price and display text IDs, plus two subclasses. Currency packs add fixed gold and
 * cash to the player's data when bought. Deals open for a set number of hours after Unlock,
 * measured by device time, and can expire. When a deal is bought, each of its five element IDs is
 * granted either as a store weapon or as the currency of another IAP item found by that ID. Deal
 * state goes through Save and Load under keys built from GameID.
 */
using UnityEngine;
using System;

public class IAPItem
{
	public string GameID;
	public string StoreConnectID;
	public ECurrencyType Type;
	public EIAPSubType SubType;
	public int Value;
	public string DiscountPercentageID;
	public string RibbonTextID;
	public int FullPrice;
	
	public bool IsConsumable;
	public float Price;
	
	// Used to generate broken product list
	public IAPItem()
	{
		GameID = null;
		StoreConnectID = null;
		Type = ECurrencyType.Invalid;
		SubType = EIAPSubType.Normal;
		Value = 0;
	}
	
	/// <summary>
	/// SubType and FullPrice are not assigned here, so they keep their field defaults.
	/// </summary>
	public IAPItem(string gameID, string storeConnectID, ECurrencyType type, int value, string strDiscountPercentageID, string strRibbonTextID, bool isConsumable, float price)
	{
		GameID = gameID;
		StoreConnectID = storeConnectID;
		Type = type;
		Value = value;
		DiscountPercentageID = strDiscountPercentageID;
		RibbonTextID = strRibbonTextID;
		IsConsumable = isConsumable;
		Price = price;
	}
}

public class IAPCurrencyPackItem : IAPItem
{
	public int GoldValue;
	public int CoinValue;
	
	/// <summary>
	/// Guards Buy so the currency is granted at most once until ClearSave resets it; this class
	/// does not persist it.
	/// </summary>
	protected bool m_bPurchased;
	public IAPCurrencyPackItem()
	{
		GameID = null;
		StoreConnectID = null;
		Type = ECurrencyType.Invalid;
		SubType = EIAPSubType.CurrencyPack;
		Value = 0;
		
		GoldValue = 0;
		CoinValue = 0;
		
		IsConsumable = false;
		
		Price = 0;
	}
	
	/// <summary>
	/// Type and Value are left unset; the grant in Buy comes from GoldValue and CoinValue instead.
	/// </summary>
	public IAPCurrencyPackItem(string gameID, string storeConnectID, int goldValue, int coinValue, string strDiscountPercentageID, string strRibbonTextID, bool isConsumable, float price)
	{
		GameID = gameID;
		StoreConnectID = storeConnectID;
		
		GoldValue = goldValue;
		CoinValue = coinValue;
		
		SubType = EIAPSubType.CurrencyPack;
		DiscountPercentageID = strDiscountPercentageID;
		RibbonTextID = strRibbonTextID;
		
		IsConsumable = isConsumable;
		Price = price;
	}
	
	public void Buy()
	{
		if (!m_bPurchased)
		{
			m_bPurchased = true;
			
			GameData.GetInstance().GetPlayerData().AddCurrency(ECurrencyType.Gold, GoldValue, false);
			// CoinValue is credited as Cash, not as a separate coin currency.
			GameData.GetInstance().GetPlayerData().AddCurrency(ECurrencyType.Cash, CoinValue, false);
		}
	}
	
	public void ClearSave()
	{
		m_bPurchased = false;
	}
	
	public bool IsOwned()
	{
		return m_bPurchased;
	}
	
}

public class IAPDealItem : IAPItem
{
	public string Element1;
	public string Element2;
	public string Element3;
	public string Element4;
	public string Element5;
	/// <summary>
	/// Added to the current device time in Unlock to give the expiry, and used in Load as the upper
	/// limit for a restored expiry.
	/// </summary>
	public int AvailableForHoursAfterUnlock;

	protected bool m_bUnlocked;
	/// <summary>
	/// True only from Unlock until the deal expires or is bought; Load derives it from the unlocked
	/// and expired flags.
	/// </summary>
	protected bool m_bAvailable;
	protected bool m_bPurchased;
	protected bool m_bExpired;
	protected DateTime m_ExpiryTime;
	
	public IAPDealItem()
	{

	}
	
	public IAPDealItem(string gameID, string storeConnectID, string strE1, string strE2, string strE3, string strE4, string strE5, int iHoursAvailableAfterUnlock, bool isConsumable, float price)
	{
		GameID = gameID;
		StoreConnectID = storeConnectID;
		Type = ECurrencyType.Invalid;
		SubType = EIAPSubType.Deal;
		Value = 0;
		
		IsConsumable = isConsumable;
		Price = price;
		
		Element1 = strE1;
		Element2 = strE2;
		Element3 = strE3;
		Element4 = strE4;
		Element5 = strE5;
		
		AvailableForHoursAfterUnlock = iHoursAvailableAfterUnlock;
		
	}
	
	public string GetElementText(int iElement)
	{
		// Indices outside 1 to 5 give an empty string.
		if (iElement >= 1 && iElement <= 5)
		{
			string strID = null;
			switch (iElement)
			{
				case 1:
					strID = Element1;
					break;
				case 2:
					strID = Element2;
					break;
				case 3:
					strID = Element3;
					break;
				case 4:
					strID = Element4;
					break;
				case 5:
					strID = Element5;
					break;
			}
			
			// An element ID is tried first as a weapon, shown by its upper-cased name. Otherwise
			// it is tried as an IAP item, shown as "+" and its formatted amount. Unknown IDs give
			// an empty string.
			GameDataStoreWeaponItem iw = GameData.GetInstance().GetStoreData().GetWeapon(strID);
			if (iw == null)
			{
				IAPItem ip = PTInAppPurchasing.GetIAPItem(strID);
				if (ip == null)
				{
					return string.Empty;
				}
				else
				{
					return "+" + Text.Currency(ip.Value, ip.Type, false);
				}
			}
			else
			{
				return iw.GetName().ToUpper();
			}
		}
		return string.Empty;
	}
	
	public bool HasBeenUnlocked()
	{
		return m_bUnlocked;
	}
	
	public bool IsAvailableToPurchase()
	{
		// IsExpired runs first because it also clears m_bAvailable once the expiry time has
		// passed.
		if (IsExpired()) return false;
		return m_bAvailable;
	}

	public bool GetExpiryTime(out DateTime expiryTime)
	{
		if (IsAvailableToPurchase())
		{
			expiryTime = m_ExpiryTime;
			return true;
			
		}
		else
		{
			// On the false path the out value is still assigned, to the current device time.
			expiryTime = PTServerTime.GetDeviceDateTime();
		}
		return false;
	}
	
	public bool IsExpired()
	{
		// Only unlocked deals check the clock; a locked deal reports just its stored expired flag.
		if (m_bUnlocked)
		{
			if (m_ExpiryTime <= PTServerTime.GetDeviceDateTime())
			{
				m_bExpired = true;
				m_bAvailable = false;
			}
		}
		return m_bExpired;
	}
	
	public void Unlock()
	{
		m_bUnlocked = true;
		// For an unbought deal each call restarts the window. For example, with 24 hours,
		// unlocking at 10:00 sets the expiry to 10:00 the next day. For a bought deal only the
		// unlocked flag changes.
		if (!m_bPurchased)
		{
			m_bAvailable = true;
			m_bExpired = false;
			m_ExpiryTime = PTServerTime.GetDeviceDateTime().AddHours(AvailableForHoursAfterUnlock);
		}
		
	}
	
	public void Buy()
	{
		if (!m_bPurchased)
		{
			m_bPurchased = true;
			m_bExpired = true;
			m_bAvailable = false;
			// After purchase the expiry is pinned to now, so the deal reads as both expired and
			// unavailable.
			m_ExpiryTime = PTServerTime.GetDeviceDateTime();
			
			DealElementUnlock(Element1);
			DealElementUnlock(Element2);
			DealElementUnlock(Element3);
			DealElementUnlock(Element4);
			DealElementUnlock(Element5);
		}
	}
	
	/// <summary>
	/// A weapon the player already owns is skipped. An unowned weapon is bought, made active, and
	/// unlocks the Achievement_NewToys achievement. Other IDs add the matching IAP item's currency,
	/// and an ID with no match adds nothing.
	/// </summary>
	protected void DealElementUnlock(string dealElement)
	{
		GameDataStoreWeaponItem iw = GameData.GetInstance().GetStoreData().GetWeapon(dealElement);
		if (iw != null)
		{
			if (!iw.IsOwned())
			{
				iw.Buy();
				GameData.GetInstance().GetPlayerData().SetActiveWeapon(iw);
				(PTAchievements.GetInstance().GetAchievement("Achievement_NewToys") as Achievement_Binary).Unlock();
			}
		}
		else
		{
			IAPItem ip = PTInAppPurchasing.GetIAPItem(dealElement);
			if (ip != null)
			{
				GameData.GetInstance().GetPlayerData().AddCurrency(ip.Type, ip.Value, false);
			}
		}
	}
	
	public void Expire()
	{
		// m_bAvailable is left as is, but IsAvailableToPurchase checks IsExpired first and so
		// returns false.
		m_bExpired = true;
		m_ExpiryTime = PTServerTime.GetDeviceDateTime();
	}
	
	public void Save()
	{
		GameData.SaveBool("IAP.Deal." + GameID + ".Purchased", m_bPurchased);
		GameData.SaveBool("IAP.Deal." + GameID + ".Expired", m_bExpired);
		GameData.SaveBool("IAP.Deal." + GameID + ".Unlocked", m_bUnlocked);
		// The expiry is stored as a tick count in a string; Load parses it back with
		// Convert.ToInt64.
		GameData.SaveString("IAP.Deal." + GameID + ".Expiry", m_ExpiryTime.Ticks.ToString());
		
		PTInAppPurchasing.Log(GameID + " approx: " + m_ExpiryTime.ToString());
	}
	
	public void Load()
	{
		m_bPurchased = GameData.LoadBool("IAP.Deal." + GameID + ".Purchased", false);
		m_bExpired = GameData.LoadBool("IAP.Deal." + GameID + ".Expired", false);
		m_bUnlocked = GameData.LoadBool("IAP.Deal." + GameID + ".Unlocked", false);
		string expiryTicksString = GameData.LoadString("IAP.Deal." + GameID + ".Expiry", string.Empty);
		
		// With no stored expiry the time becomes DateTime's default value and the deal counts as
		// not expired.
		if (expiryTicksString == string.Empty)
		{
			// If no expiry time, use a default one
			m_ExpiryTime = new DateTime();
			m_bExpired = false;
		}
		else
		{
			long expiryTicks = Convert.ToInt64(expiryTicksString);
			m_ExpiryTime = DateTime.FromBinary(expiryTicks);
			if (m_ExpiryTime <= PTServerTime.GetDeviceDateTime())
			{
				m_bExpired = true;
			}
			
			// Sanity check valid expiry times (for later timezone changes/device time changes)
			DateTime maxAvailableForHoursAfterUnlock = PTServerTime.GetDeviceDateTime().AddHours(AvailableForHoursAfterUnlock);
			if (m_ExpiryTime > maxAvailableForHoursAfterUnlock)
			{
				m_ExpiryTime = maxAvailableForHoursAfterUnlock;
			}
		}
		
		// This only ever sets m_bAvailable, so a true value held before Load survives it.
		if (m_bUnlocked && !m_bExpired)
		{
			m_bAvailable = true;
		}
		
		PTInAppPurchasing.Log(GameID + " " + m_ExpiryTime.ToString() + (m_bExpired ? " Expired" : string.Empty) + (m_bPurchased ? " Purchased" : string.Empty) + (m_bUnlocked ? " Unlocked" : string.Empty) + (m_bAvailable ? " Available" : string.Empty));

	}
	
	public void ClearSave()
	{
		// m_ExpiryTime is not reset; it is overwritten on the next Unlock, Buy, Expire or Load.
		m_bPurchased = false;
		m_bUnlocked = false;
		m_bAvailable = false;
		m_bExpired = false;		
	}
	
	public bool IsOwned()
	{
		return m_bPurchased;
	}
}
