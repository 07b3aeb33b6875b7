using System;
using System.Collections.Generic;
using UnityEngine;

public enum EStoreItemType
{
    Invalid = -1,
    Upgrade,
    Consumable,
	Durable,
	Weapon,
	Perk,
}

#region -----------------------------------------------< GDS : GAME DATA STORE >
// This class
// - holds information about the different upgrades that can be made in the game (typically through various means).
// - this is a relatively big block that reads in ALL their data in the constructor and parses it out into the various possibilities
public class GameDataStore
{
	//--- Members -----------------------------------------
	private List<GameDataStoreItem> m_Items;
	
	//--- Functions ---------------------------------------
	public GameDataStore()
	{
		//---
		m_Items = new List<GameDataStoreItem>();
					
		// Get the XML to read in
		TextAsset t = Resources.Load("StoreData") as TextAsset;
		PTXmlDocument doc = new PTXmlDocument();
        try
        {
            // t.text is read inside the try, so a missing StoreData resource also ends up in this
            // catch.
            doc.Load(new System.IO.StringReader(t.text));
        }
        catch
        {
            Log("*********************************************************");
            Log("  Unable to load StoreData.xml, probably malformed XML!  ");
            Log("*********************************************************");
            DebugUtil.Assert(false, "GameData: Unable to load StoreData.xml");
            // On failure the store is left with no items, so lookups return null and lists come
            // back empty.
            return;
        }

		PTXmlNode root = doc.SelectSingleNode("StoreData");
        if (root == null)
        {
            return;
        }

		DebugUtil.Assert(root != null, "GameDataStore: Couldn't find root node");
		PTXmlNodeList itemNodes = root.SelectNodes("Item");
        foreach (PTXmlNode node in itemNodes)
        {
			// First, determine the item's type
			string strType = XmlUtil.GetString(node, "Type", null);

			// Convert the generic pointer into the appropriate type
			GameDataStoreItem item = null;
            // An unknown or missing Type leaves item null, which asserts and skips the node.
            if (strType == "Upgrade")
            {
				item = new GameDataStoreUpgradeItem(node);
            }
            if (strType == "Consumable")
            {
				item = new GameDataStoreConsumableItem(node);
            }
            if (strType == "Durable")
            {
				item = new GameDataStoreDurableItem(node);
            }
            if (strType == "Weapon")
            {
				item = new GameDataStoreWeaponItem(node);
            }
			if (strType == "Perk")
			{
				item = new GameDataStorePerkItem(node);
			}

			//
            if (item != null)
            {
                m_Items.Add(item);
            }
            else
            {
                DebugUtil.Assert(false, "Unknown store item type!");
            }
		}
	}
	
	/// <summary>
	/// Messages passed here are discarded.
	/// </summary>
	public static void Log(string strString = "")
	{
	}
	
	public void ResetProgress()
	{
		foreach ( GameDataStoreItem item in m_Items )
		{
			item.ResetProgress();
		}
	}
	
	public void RewardItem( string itemName )
	{
		GameDataStoreItem item = null;
		foreach ( GameDataStoreItem i in m_Items )
		{
			if ( i.GetID() == itemName && i.GetItemType() == EStoreItemType.Weapon )
			{
				item = i;
				break;
			}
		}
		if ( item != null ) {
			// Gold equal to the price is granted first and then spent, so a rewarded weapon leaves
			// the gold balance unchanged and, being bought with gold, is delivered at once. Only
			// weapon items match.
			GameData.GetInstance().GetPlayerData().AddCurrency(ECurrencyType.Gold, item.GetStorePrice(ECurrencyType.Gold), true);
			PurchaseItem( item, ECurrencyType.Gold );
		}
	}

	
	public void PurchaseItem(GameDataStoreItem item, ECurrencyType eCurr)
	{
		GameDataPlayer gameDataPlayer = GameData.GetInstance().GetPlayerData();
		int iCurrent = gameDataPlayer.GetCurrentCurrency(eCurr);
		int iCost = item.GetStorePrice(eCurr);
		// A negative price marks a currency the item can't be bought with; here it is charged as
		// 0.
		iCost = (iCost >= 0) ? iCost : 0;	// Set to 0 if it's < 0 (for example -1)
		
		// Nothing happens when the player can't afford the item. The analytics event is logged
		// before the currency changes and before Buy, so it records the balances and perk level
		// from before the purchase.
		if ( iCurrent >= iCost )
		{
			// Log a PTAnalytics event for the purchase
			LogPurchaseEvent(eCurr, item);
			
			// Adjust the currency to account for the purchase
			gameDataPlayer.SetCurrentCurrency(eCurr, iCurrent - iCost);
			
			// Buy the item
			item.Buy();
			
			// If we're buying it with GOLD, deliver it the instant it's bought
			if (eCurr == ECurrencyType.Gold && item.IsAwaitingDelivery())
			{
				// Gold purchases skip the delivery wait.
				item.DeliverNow();	
			}
			
			// Saved only when a purchase completes.
			GameData.GetInstance().SaveStoreData();
		}
	}
	
	private void LogPurchaseEvent(ECurrencyType eCurr, GameDataStoreItem item)
	{
		// Create a dictionary for the event parameters
		Dictionary<string, string> paramDict = new Dictionary<string, string>();
		string strPurchaseCurr = "Unknown";
		if (eCurr == ECurrencyType.Cash)
		{
			strPurchaseCurr = "Coins";
		}
		if (eCurr == ECurrencyType.Gold)
		{
			strPurchaseCurr = "Gold";
		}
		paramDict.Add("PurchaseCurr", strPurchaseCurr);
		paramDict.Add("PlayerLevel", GameData.GetInstance().GetPlayerData().GetCurrentLevel().ToString());
		paramDict.Add("Stars", GameData.GetInstance().GetTotalCurrentStars().ToString());
		paramDict.Add("Coins", GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Cash).ToString());
		paramDict.Add("Gold", GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Gold).ToString());
        paramDict.Add("Cheater", PTCheatDetection.HasEverBeenFlaggedACheat() ? "1" : "0");

		// Add to the dictionary according to the type of the item passed in
		GameDataStoreWeaponItem weapon 		= item as GameDataStoreWeaponItem;
		GameDataStoreUpgradeItem upgrade 	= item as GameDataStoreUpgradeItem;
		GameDataStorePerkItem perk 			= item as GameDataStorePerkItem;
		if (weapon != null)
		{
			paramDict.Add("WeaponID", weapon.GetID());
			
			// Log the event
			PTAnalytics.LogEventWithParameters("G_WeaponPurchased", paramDict);
		}
		else if (upgrade != null)
		{
			string strTargetItem = upgrade.GetTargetItem();
			// The upgrade's target weapon may be absent, in which case WeaponID is left out.
			weapon = GameData.GetInstance().GetStoreData().GetWeapon(strTargetItem);
			
			if ( weapon != null )
			{
				paramDict.Add("WeaponID", weapon.GetID());
			}
			
			// We can be guaranteed to have a non-NULL reference for this one because Upgrade
			// items can only be made from existing weapons.
			paramDict.Add("UpgradeID", upgrade.GetID());
			
			// Log the event
			PTAnalytics.LogEventWithParameters("G_WeaponUpgraded", paramDict);
			
			// There's a UserJourney event associated with the purchase of the level 1 weapon zoom. 
			if (upgrade.GetID().CompareTo("Sights") == 0 && upgrade.GetTargetItem().CompareTo("PistolTier1_1") == 0) 
			{ 
				// Fired only for the Sights upgrade on PistolTier1_1.
				PTAnalytics.UJEvent("J_18_ZoomUpgradePurchased", null); 
			}
			
		}
		else if (perk != null)
		{
			paramDict.Add("PerkID", perk.GetID());
			paramDict.Add("UpgradeLevel", perk.GetCurrentLevel().ToString());
			
			// Log the event
			PTAnalytics.LogEventWithParameters("G_PerkUpgraded", paramDict);
		}
	}
	
	public void DeliverItemNow(GameDataStoreItem item, ECurrencyType eCurr)
	{
		GameDataPlayer gameDataPlayer = GameData.GetInstance().GetPlayerData();
		if (item.IsAwaitingDelivery())
		{
			int iCurrent = gameDataPlayer.GetCurrentCurrency(eCurr);
			// GetDeliveryCharge recalculates the gold discount from the time already waited.
			int iCost = item.GetDeliveryCharge(eCurr);
			
			if (iCurrent >= iCost)
			{
				// Logged before DeliverNow, so TimeRemaining is the wait being skipped.
				LogDeliverNowEvent(eCurr, item);
				
				// Adjust the currency to account for the purchase
				gameDataPlayer.SetCurrentCurrency(eCurr, iCurrent - iCost);
				
				// Deliver the item now
				item.DeliverNow();
				
				// Saved only when the hurried delivery was paid for.
				GameData.GetInstance().SaveStoreData();	
			}
		}
	}
	
	private void LogDeliverNowEvent(ECurrencyType eCurr, GameDataStoreItem item)
	{
		// Create a dictionary for the event parameters
		Dictionary<string, string> paramDict = new Dictionary<string, string>();
		
		string strPurchaseCurr = "Unknown";
		if (eCurr == ECurrencyType.Cash)
		{
			strPurchaseCurr = "Coins";
		}
		if (eCurr == ECurrencyType.Gold)
		{
			strPurchaseCurr = "Gold";
		}
		paramDict.Add("PurchaseCurr", strPurchaseCurr);
		paramDict.Add("PlayerLevel", GameData.GetInstance().GetPlayerData().GetCurrentLevel().ToString());
		paramDict.Add("Stars", GameData.GetInstance().GetTotalCurrentStars().ToString());
		paramDict.Add("Coins", GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Cash).ToString());
		paramDict.Add("Gold", GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Gold).ToString());
        paramDict.Add("Cheater", PTCheatDetection.HasEverBeenFlaggedACheat() ? "1" : "0");
		paramDict.Add("TimeRemaining", item.GetDeliveryTime().TotalSeconds.ToString ());
		
		// Add to the dictionary according to the type of the item passed in
		GameDataStoreWeaponItem weapon 		= item as GameDataStoreWeaponItem;
		GameDataStoreUpgradeItem upgrade 	= item as GameDataStoreUpgradeItem;
		if (weapon != null)
		{
			paramDict.Add("WeaponID", weapon.GetID());
		}
		else if (upgrade != null)
		{
			string strTargetItem = upgrade.GetTargetItem();
			weapon = GameData.GetInstance().GetStoreData().GetWeapon(strTargetItem);
			
			if ( weapon != null )
			{
				paramDict.Add("WeaponID", weapon.GetID());
			}
			
			// We can be guaranteed to have a non-NULL reference for this one because Upgrade
			// items can only be made from existing weapons.
			paramDict.Add("UpgradeID", upgrade.GetID());
		}
		
		// Log the event
		PTAnalytics.LogEventWithParameters("G_DeliveryHurried", paramDict);
	}
		
	public int GetUpgradeValue(string strUpgradeID, string strTargetItem = null)
	{
		foreach ( GameDataStoreItem item in m_Items )
		{
			GameDataStoreUpgradeItem upgradeItem = item as GameDataStoreUpgradeItem;
			if ( upgradeItem != null && upgradeItem.GetID() == strUpgradeID )
			{
				// A null target matches the first upgrade with this ID, whatever weapon it belongs
				// to.
				if ( strTargetItem == null || strTargetItem == upgradeItem.GetTargetItem() )
				{
					return upgradeItem.GetUpgradeValue();
				}
			}
		}
		// Asserts only when no target filter was given. A miss returns 0 either way.
		DebugUtil.Assert(strTargetItem != null, "Upgrade ID '" + strUpgradeID + "' not found!");
		return 0;
	}

	public GameDataStoreUpgradeItem GetUpgradeItem(string strUpgradeID, string strTargetItem = null)
	{
		foreach (GameDataStoreItem item in m_Items)
		{
			GameDataStoreUpgradeItem upgradeItem = item as GameDataStoreUpgradeItem;
			if (upgradeItem != null && upgradeItem.GetID() == strUpgradeID)
			{
				if (strTargetItem == null || strTargetItem == upgradeItem.GetTargetItem())
				{
					return upgradeItem;
				}
			}
		}

		return null;
	}

	public GameDataStoreConsumableItem GetConsumable(string strID)
	{
		foreach ( GameDataStoreItem item in m_Items )
		{
			if (item.GetID() == strID && item.GetItemType() == EStoreItemType.Consumable)
			{
				GameDataStoreConsumableItem consumable = item as GameDataStoreConsumableItem;
				return consumable;
			}
		}
		return null;
	}
	
	public GameDataStoreDurableItem GetDurable(string strID)
	{
		foreach ( GameDataStoreItem item in m_Items )
		{
			if (item.GetID() == strID && item.GetItemType() == EStoreItemType.Durable)
			{
				GameDataStoreDurableItem consumable = item as GameDataStoreDurableItem;
				return consumable;
			}
		}
		return null;
	}
	
	public GameDataStoreWeaponItem GetWeapon(string strID)
	{
		foreach ( GameDataStoreItem item in m_Items )
		{
			if (item.GetID() == strID && item.GetItemType() == EStoreItemType.Weapon)
			{
				GameDataStoreWeaponItem weapon = item as GameDataStoreWeaponItem;
				return weapon;
			}
		}
		return null;
	}
	
	public GameDataStorePerkItem GetPerk(string strID)
	{
		foreach (GameDataStoreItem item in m_Items)
		{
			if (item.GetID() == strID && item.GetItemType() == EStoreItemType.Perk)
			{
				GameDataStorePerkItem perk = item as GameDataStorePerkItem;
				return perk;
			}
		}
		return null;
	}
	
	public List<GameDataStoreWeaponItem> GetWeaponsByClass( EWeaponClass eWeaponClass )
	{
		List<GameDataStoreWeaponItem> list = new List<GameDataStoreWeaponItem>();
		foreach (GameDataStoreItem item in m_Items)
		{
			GameDataStoreWeaponItem weapon = item as GameDataStoreWeaponItem;
			if (weapon != null && weapon.GetWeaponClass() == eWeaponClass )
			{
				list.Add(weapon);
			}
		}
		return list;
	}

	public List<GameDataStoreWeaponItem> GetWeapons()
	{
		List<GameDataStoreWeaponItem> list = new List<GameDataStoreWeaponItem>();
		foreach (GameDataStoreItem item in m_Items)
		{
			GameDataStoreWeaponItem weapon = item as GameDataStoreWeaponItem;
			if (weapon != null)
			{
				list.Add(weapon);
			}
		}
		return list;
	}

	public List<GameDataStorePerkItem> GetPerks()
	{
		List<GameDataStorePerkItem> list = new List<GameDataStorePerkItem>();
		foreach (GameDataStoreItem item in m_Items)
		{
			GameDataStorePerkItem perk = item as GameDataStorePerkItem;
			if (perk != null)
			{
				list.Add(perk);
			}
		}
		return list;
	}

	public List<GameDataStoreUpgradeItem> GetUpgradesByItem( string strTargetItem )
	{
		List<GameDataStoreUpgradeItem> list = new List<GameDataStoreUpgradeItem>();
		foreach (GameDataStoreItem item in m_Items)
		{
			GameDataStoreUpgradeItem upgrade = item as GameDataStoreUpgradeItem;
			if (upgrade != null && upgrade.GetTargetItem() == strTargetItem)
			{
				list.Add(upgrade);
			}
		}
		return list;
	}
	
	public void CheckForDeliveries()
	{
		// Update Achievements - Upgrades 
		if ( PTAchievements.GetInstance() )
		{
			PTAchievements.GetInstance().UpdateWeaponUpgradeAchievements();
			PTAchievements.GetInstance().UpdatePerkUpgradeAchievements();
		}
		
		foreach ( GameDataStoreItem item in m_Items )
		{
			// CheckIfDelivered is only asked of items still waiting. Once it flips an item to
			// delivered, that item stops matching, so each delivery raises one popup.
			if ( item.IsAwaitingDelivery() && item.CheckIfDelivered() )
			{
				string strName = item.GetName();
				if ( item.GetItemType() == EStoreItemType.Upgrade ) {
					GameDataStoreUpgradeItem upgradeItem = item as GameDataStoreUpgradeItem;
					GameDataStoreItem weaponItem = GetWeapon(upgradeItem.GetTargetItem());
					// Assumes the upgrade's target weapon exists in the store.
					strName = weaponItem.GetName() + " - " + upgradeItem.GetPreviousName();
				} else if (item.GetItemType() == EStoreItemType.Perk ) {
					GameDataStorePerkItem perkItem = item as GameDataStorePerkItem;
					// A perk at level 0 is shown by its plain name.
					if ( perkItem.GetCurrentLevel() > 0 ) {
						strName = perkItem.GetName() + " - " + perkItem.GetPreviousUpgradeName();
					}
				}
				
				if ( PTAchievements.GetInstance() ) {
					PTAchievements.GetInstance().AddDeliveryPopUp( strName, Text.Get("STR_DELIVER_DIALOG") );
				}
			}
		}
	}
	
	public void SetConsumableQuantity(string strID, int iValue)
	{
		foreach ( GameDataStoreItem item in m_Items )
		{
			if (item.GetID() == strID && item.GetItemType() == EStoreItemType.Consumable)
			{
				GameDataStoreConsumableItem consumable = item as GameDataStoreConsumableItem;
				// There is no break, so every consumable with this ID gets the quantity.
				consumable.SetCurrentQuantity(iValue);
			}
		}
	}
	
	public GameDataStoreWeaponItem FindStartingWeapon(EWeaponClass eClass)
	{
		foreach ( GameDataStoreItem item in m_Items )
		{
			GameDataStoreWeaponItem weaponItem = item as GameDataStoreWeaponItem;
			// Returns the first matching weapon in StoreData order.
			if ( weaponItem != null && weaponItem.GetWeaponClass() == eClass && weaponItem.IsUnlockedAtStart() )
			{
				return weaponItem;
			}
		}

		DebugUtil.Assert(false, "Can't find starting weapon of class '" + eClass.ToString() + "' in StoreData!");
		return null;
	}
	
	#region --------< SAVE AND LOAD >
	public void Load()
	{
		foreach ( GameDataStoreItem item in m_Items )
		{
			item.Load();
		}
	}
	
	public void Save()
	{
		foreach ( GameDataStoreItem item in m_Items )
		{	
			item.Save();
		}
	}
	#endregion

	public List<GameDataStoreItem> GetItems()
	{
		return m_Items;
	}
	
    public static void ItemDelivered(String ID)
    {
        GameDataStore.Log("GameDataStore.ItemDelivered() Item '" + ID + "' was delivered (message via Notification");
        // Checks every item, not just this ID, and raises popups for all newly delivered ones.
        GameData.GetInstance().GetStoreData().CheckForDeliveries();  // will set as delivered
    }
	
	/// <summary>
	/// True when the unlock cheat is on, when itm is the Sights upgrade for PistolTier1_1, when
	/// that upgrade already has a level, or when any other pistol is owned.
	/// </summary>
	public bool HorribleSpecialCaseCheckForT1PistolSightsUpgrade( GameDataStoreUpgradeItem itm )
	{
		// Is the PU unlocked already?
		if ( GameData.GetInstance().GetUnlockCheat() ) {
			return true;
		}
		
		// Is this upgrade being bought specifically for this?
		if ( itm != null && itm.GetID() == "Sights" && itm.GetTargetItem() == "PistolTier1_1" ) {
			return true;
		}
		
		// Is the pistol owned?  else check any pistol owned. Assumes there's only one
		GameDataStoreWeaponItem tgtWpn = GetWeapon( "PistolTier1_1" );
		if ( tgtWpn != null ) {
			GameDataStoreUpgradeItem tgtUpg = tgtWpn.GetUpgrade( "Sights" );
			if ( tgtUpg != null && tgtUpg.GetCurrentLevel() > 0 ) {
				return true;
			}
		}
		// Is any other pistol owned?
		List<GameDataStoreWeaponItem> list = GetWeaponsByClass( EWeaponClass.Pistol );
		foreach ( GameDataStoreWeaponItem w in list ) {
			if ( w.GetID() != "PistolTier1_1" && w.IsOwned() ) {
				return true;
			}
		}
		
		return false;
	}
}
#endregion

#region -------------------------------------------< GDSI : GAME DATA STORE ITEM >
// Base class for every kind of item that can be purchased in the store.
public class GameDataStoreItem
{
    protected string m_ID;
    protected string m_Name;
    protected string m_Category;
	protected EStoreItemType m_eItemType = EStoreItemType.Invalid;

	public GameDataStoreItem( PTXmlNode node )
	{ 	
		m_ID = XmlUtil.GetString(node, "ID", "[No ID]");
		m_Name = XmlUtil.GetString(node, "Name", "[No Name]");
		m_Category = XmlUtil.GetString(node, "Category", "None");
	}
	
	public virtual void Load() {}
	public virtual void Save() {}
	
	public string FormatPrice(int iPrice)
	{
		// 12345 becomes "$12,345" under a culture whose group separator is a comma.
		return string.Format("${0:#,0}", iPrice);
	}
	
	public bool CanBuyWithCurrency( ECurrencyType eCurr )
	{	
		// A price or charge of -1 marks a currency that can't be used for this item.
		return (GetStorePrice(eCurr) >= 0);
	}
	
	public bool CanDeliverWithCurrency( ECurrencyType eCurr )
	{
		return (GetDeliveryCharge(eCurr) >= 0);
	}

	public string GetCategory()
	{
		return m_Category;
	}
	
	public virtual bool IsPurchasable(){ return false; }
	public virtual bool IsAwaitingDelivery(){ return false; }
	public virtual bool IsOwned(){ return false; }
	
	public virtual bool CheckIfDelivered(){ return false; }
	
	public virtual void Buy() {}
	public virtual bool DeliverNow() { return false; }

	#region ----------< VIRTUAL FUNCTIONS >
	public virtual void ResetProgress() 		{}
	public virtual string GetStoreDescription() { return "-"; }
	public virtual int GetStorePrice( ECurrencyType eCurr) { return -1; }
	public virtual System.TimeSpan GetDeliveryTime() { return TimeSpan.Zero; }
	public virtual int GetDeliveryCharge( ECurrencyType eCurr) { return -1; }
	public virtual string GetCurrentStateString() { return "-"; }
	#endregion
	
	public string GetID()
	{
		return m_ID;
	}
	
	public virtual string GetName()
	{
		return Text.GetIfSTR(m_Name);
	}
	
	public EStoreItemType GetItemType()
	{
		return m_eItemType;
	}
}
#endregion

#region ------------------------------------------< GDSCi : GAME DATA STORE CONSUMABLE >
public class GameDataStoreConsumableItem : GameDataStoreItem
{
    private int m_iCurrentQuantity;
    private string m_strDescription;
	private string m_strCapacityFromUpgrade;
	/// <summary>
	/// Indexed by ECurrencyType. ModPoints is always -1.
	/// </summary>
	private int[] m_aPrices = new int[(int)ECurrencyType.Count];
	private int m_iQuantityPerPurchase = 1;	// How many of these you get per purchase

	public GameDataStoreConsumableItem( PTXmlNode node ) : base(node)
	{
		m_eItemType = EStoreItemType.Consumable;
		PTXmlNode subnode = node.SelectSingleNode("Consumable");
		
		// Get the price from the XML node
		m_aPrices[(int)ECurrencyType.Cash] = XmlUtil.GetInt(subnode, "CashPrice", -1);
        m_aPrices[(int)ECurrencyType.Gold] = XmlUtil.GetInt(subnode, "GoldPrice", -1);
		m_aPrices[(int)ECurrencyType.ModPoints]  = -1;
		
		// Get the quantity per purchase from the XML node
		m_iQuantityPerPurchase = XmlUtil.GetInt(subnode, "Quantity", 1);
		
		m_strDescription = XmlUtil.GetString(subnode, "Description", "-");
	}
	
	public override void ResetProgress()
	{
		m_iCurrentQuantity = 0;
	}
	public override void Load()
    {
		// The save key is "StoreData.<ID>.m_iCurrentQuantity", so renaming an ID drops the saved
		// quantity.
		string strPrefix = "StoreData."+GetID();
		
        m_iCurrentQuantity = GameData.LoadInt(strPrefix + ".m_iCurrentQuantity", 0);
    }
    public override void Save()
    {
		string strPrefix = "StoreData."+GetID();		
        GameData.SaveInt(strPrefix + ".m_iCurrentQuantity", m_iCurrentQuantity);
    }
	
	public override string GetStoreDescription()
	{
		return m_strDescription;
	}
	
	public override int GetStorePrice(ECurrencyType eCurr)
	{
		return m_aPrices[(int)eCurr];
	}
	
	public override bool IsPurchasable()
	{
		if (m_strCapacityFromUpgrade != null)
		{
			// Get the value of the upgrade (which provides the upgrade) 
			int iValue = GameData.GetInstance().GetStoreData().GetUpgradeValue(m_strCapacityFromUpgrade);
			
			// While there's space available, you can buy more
			return (m_iCurrentQuantity < iValue);
		}
		
		// If there's no capacity, it's always buyable
		return true;
	}
	
    public override string GetCurrentStateString()
    {
		if (m_strCapacityFromUpgrade != null)
		{
			int iCapacity = GameData.GetInstance().GetStoreData().GetUpgradeValue(m_strCapacityFromUpgrade);
			return string.Format("{0}/{1}", m_iCurrentQuantity, iCapacity);
		}
		else
		{
			return (m_iCurrentQuantity>0) ? "You Have " + m_iCurrentQuantity.ToString() : "(You Have None)";
		}
    }

	public int GetCurrentQuantity()
	{
		return m_iCurrentQuantity;
	}

	public void SetCurrentQuantity(int iQty)
	{
		m_iCurrentQuantity = iQty;
	}
	
	public override void Buy()
	{
		// Each purchase adds the XML Quantity, which defaults to 1.
		m_iCurrentQuantity += m_iQuantityPerPurchase;
	}
	
	public void IncrementQuantity( int iAmount )
	{
		m_iCurrentQuantity += iAmount;
	}
	
	public int GetQuantityPerPurchase()
	{
		return m_iQuantityPerPurchase;
	}
}
#endregion

#region --------------------------------------------------< GAME DATA STORE DELIVERY >
// *
// *  GameDataStoreDelivery - let you buy / deliver an item 
// *
// *  - This class holds delivery information about an item in store, the one
// *	that can be delivered.
// *  - Delivery Time : holds the time of delivery or 0 if the items are ready for pick up 
// *  - Delivery Time = 0 < item's are ready for pickup
// *
// *  This should not be modified during the level, since it's already modified after you return
// *
public class GameDataStoreDelivery
{
	public GameDataStoreDelivery() {}
	
	public void Init(GameDataStoreItem item, PTXmlNode node, string strDeliveryID = null)
	{
		m_Item = item;
		// The delivery ID prefixes the save keys and tags the notification, so items sharing one
		// ID share one delivery state.
		m_strDeliveryID = (strDeliveryID == null) ? item.GetID() : strDeliveryID;	// When it's more than one weapon in a cluster
		
        m_aDeliveryCharges[(int)ECurrencyType.Cash] = XmlUtil.GetInt(node, "CashDeliveryCharge", -1);
        m_aDeliveryCharges[(int)ECurrencyType.Gold]  = XmlUtil.GetInt(node, "GoldDeliveryCharge", -1);
        m_aDeliveryCharges[(int)ECurrencyType.ModPoints]	= -1;
        m_iDeliveryTimeMins = XmlUtil.GetInt(node, "DeliveryTimeMins", 0);
        m_iSingleGoldUnitTimeValue	= XmlUtil.GetInt(node, "SingleGoldUnitTimeValue", -1);
		// Kept apart because the gold slot of m_aDeliveryCharges is overwritten with the
		// discounted charge.
		m_iFullGoldDeliveryCharge	= m_aDeliveryCharges[(int)ECurrencyType.Gold];
	}
	
	public void ResetProgress()
	{
		m_bPurchased = false;
		m_bDelivered = false;
	}
	
	public void Load()
	{	
		string strPrefix = "StoreData."+m_strDeliveryID;
        m_bPurchased = GameData.LoadBool(strPrefix + ".purchased", false);
        m_bDelivered = GameData.LoadBool(strPrefix + ".delivered", false);

        // Convert the delivery time stored in the prefs file to a binary value
        String strTime = GameData.LoadString(strPrefix + ".deliveryTime", null);
        if (strTime != null && strTime != string.Empty)
        {
            // Convert.ToInt64 throws on a non-numeric stored string.
            long lTime = Convert.ToInt64(strTime);
			m_DeliveryTime = DateTime.FromBinary(lTime);
			
			// Clamped on load as well, since the saved time may come from before a clock change.
			SanityCheckDeliveryTime();
        }
	}
	
	// Because the device clock may change (dangerous!) we really want to make sure
	// to maintain sanity - don't let the future exceed the expected when set.
	private void SanityCheckDeliveryTime()
	{
		// Caps the delivery time at now plus the full duration, so moving the device clock back
		// can't lengthen the wait. For example, a 60-minute delivery with the clock set back two
		// hours still shows at most 60 minutes left.
		DateTime sgdt = PTServerTime.GetDeviceDateTime().AddMinutes ( m_iDeliveryTimeMins );
		if ( sgdt < m_DeliveryTime ) {
			m_DeliveryTime = sgdt;
		}
	}
	
	public void Save()
	{
		string strPrefix = "StoreData."+m_strDeliveryID;
        GameData.SaveBool(strPrefix + ".purchased", m_bPurchased);
        GameData.SaveBool(strPrefix + ".delivered", m_bDelivered);
        // Written even before purchase. Load reads it back with DateTime.FromBinary.
        GameData.SaveString(strPrefix + ".deliveryTime", m_DeliveryTime.ToBinary().ToString());		
	}
	
	public void Buy()
	{
		// Buying again while purchased does nothing. Only ResetProgress clears the flag.
		if ( !m_bPurchased )
		{
			m_bPurchased = true;
			// A zero delivery time marks the item delivered at once, with no timer and no
			// notification.
			if ( m_iDeliveryTimeMins > 0 )
			{
				TimeSpan ours = new TimeSpan(0, m_iDeliveryTimeMins,0 );
				m_DeliveryTime = PTServerTime.GetDeviceDateTime() + ours;
			
				Dictionary<string, string> dict = new Dictionary<string, string>();
				// DeliverNow cancels the notification by this same key and value, so both must
				// stay in step.
				dict["DeliveryID"] = m_strDeliveryID;
				
				// Only deliveries longer than five minutes schedule a local notification.
				if ( m_iDeliveryTimeMins > 5 )
				{
					// raw text
					int iExpNum   = UnityEngine.Random.Range(1,4); // 1-3
					int iUpgNum   = UnityEngine.Random.Range(1,7); // 1-6
					string strStrID 		= null;
					string strNotTitle		= null;
					string strNotText		= null;
					string strNotTitleText	= null;
					
					// create appropriate text
					if ( m_Item.GetItemType() == EStoreItemType.Weapon ) 
					{
						strStrID = String.Format("STR_NOTIFICATION_WEAPONDELIVERED{0}", iExpNum);
						strNotTitle = Text.Get("STR_NOTIFICATION_AN_WEAPONDELIVERED_T");
						strNotTitleText = String.Format( Text.Get(strStrID), m_Item.GetName() );
						strNotText  = String.Format ( Text.Get("STR_NOTIFICATION_AN_WEAPONDELIVERED_B"), m_Item.GetName() );
					} 
					else 
					{
						// this is a little evil. it assumes upgrade item.
						GameDataStoreUpgradeItem upgrade = m_Item as GameDataStoreUpgradeItem;
						if ( upgrade != null ) {
							strStrID = String.Format("STR_NOTIFICATION_UPGRADEDELIVERED{0}", iUpgNum);
							strNotTitle = Text.Get("STR_NOTIFICATION_AN_UPGRADEDELIVERED_T");
							strNotTitleText = String.Format( Text.Get(strStrID), upgrade.GetID() );
							strNotText  = String.Format ( Text.Get("STR_NOTIFICATION_AN_UPGRADEDELIVERED_B"), upgrade.GetID() );
						}
					}
					// Items that are neither weapons nor upgrades get no notification.
					if ( strNotTitle != null )
					{
						PTNotifications.CreateNotification ( strNotTitle, strNotText, m_DeliveryTime, dict, strNotTitleText );
					}
				}
			}
			else
			{
				m_bDelivered = true;
				// done ;)
			}
		}
	}

	public bool DeliverNow()
	{
		// If the item has been paid for, and not delivered, deliver it
		if (m_bPurchased && !m_bDelivered)
		{
			PTNotifications.CancelLocalNotification( "DeliveryID", m_strDeliveryID );
			m_bDelivered = true;
			return true;
		}
		
		return false;
	}
	
	public bool CheckIfDelivered()
	{
		// Every frame, we should check to see if an item that hasn't been delivered _IS_
		if ( m_bPurchased && !m_bDelivered && GetTimeToDelivery() <= TimeSpan.Zero )
		{
			m_bDelivered = true;
			
			// If we ever want to fire off notifications based upon item delivery, it would
			// need to occur here first time (and only first time) (& probably not time based)
		}
		
		return m_bDelivered;
	}

	public System.TimeSpan GetTimeToDelivery()
	{
		// If it's been delivered, the time to delivery is basically 0
		if (m_bDelivered) 
			return TimeSpan.Zero;
		
		// Clamped on every read because the device clock can change while the game runs. The
		// result turns negative once the time has passed, and callers compare it against zero.
		SanityCheckDeliveryTime ();
        return m_DeliveryTime - PTServerTime.GetDeviceDateTime();
	}
	
	public TimeSpan GetTotalDeliveryTime()
	{
        return new TimeSpan(0, m_iDeliveryTimeMins, 0);
	}

	public int GetDeliveryCharge(ECurrencyType eCurr)
	{
		CalculateGoldDeliveryCost();
		return m_aDeliveryCharges[(int)eCurr];
	}

	public int CalculateGoldDeliveryCost() 
	{
		int res = 0;
		// A -1 gold charge or unit value leaves the stored charge as read from XML and returns 0.
		if ( m_aDeliveryCharges[(int)ECurrencyType.Gold] != -1 && m_iSingleGoldUnitTimeValue != -1 ) 
		{
			int iItemSecDeliveryCost = (int)(GetTotalDeliveryTime().TotalSeconds - GetTimeToDelivery().TotalSeconds); 
			// The gold charge drops by one for every m_iSingleGoldUnitTimeValue seconds already
			// waited, and never goes below 1. For example, with a full charge of 10, a unit of 60
			// and a 30-minute delivery, 20 minutes left means 600 s waited, and 600/60 = 10 gives
			// max(1, 0) = 1. With 25 minutes left, 300/60 = 5 gives 5.
			res = Math.Max ( 1, m_iFullGoldDeliveryCharge - (int)((float)iItemSecDeliveryCost/(float)m_iSingleGoldUnitTimeValue) );
			// Overwrites the cached charge, so GetDeliveryCharge recalculates before every read.
			// The undiscounted value stays in m_iFullGoldDeliveryCharge.
			m_aDeliveryCharges[(int)ECurrencyType.Gold] = res;
		}
		return res;
	}
	
	public bool IsPurchased() { return m_bPurchased; }
	public bool IsDelivered() { return m_bDelivered; }
	
	// ----------------------------
	
	private GameDataStoreItem m_Item;	
	private int m_iDeliveryTimeMins;	// Time passing in minutes until delivery 
	private int m_iSingleGoldUnitTimeValue;// Gold toke from the Costs indicate the amount of time in seconds of the delivery costs
	private int m_iFullGoldDeliveryCharge;
	private bool m_bPurchased = false;
	private DateTime m_DeliveryTime;
	private int[] m_aDeliveryCharges = new int[(int)ECurrencyType.Count];
	private bool m_bDelivered = false;
	private string m_strDeliveryID;
}
#endregion

#region --------------------------------------------< GDSD : GAME DATA STORE DURABLE >
public class GameDataStoreDurableItem : GameDataStoreItem
{
	public GameDataStoreDurableItem( PTXmlNode node ) : base(node)
	{
		m_eItemType = EStoreItemType.Durable;
		PTXmlNode subnode = node.SelectSingleNode("Durable");
		
		m_strDescription = XmlUtil.GetString(subnode, "Description", "-");
		
        // Get the prices from the XML node
        m_aPrices[(int)ECurrencyType.Cash] = XmlUtil.GetInt(subnode, "CashPrice", -1);
        m_aPrices[(int)ECurrencyType.Gold]  = XmlUtil.GetInt(subnode, "GoldPrice", -1);
		m_aPrices[(int)ECurrencyType.ModPoints]  = -1;
		
		// Get the delivery stuff
		m_Delivery.Init(this, subnode, GetID());
	}
	
	public override void ResetProgress()
	{
		m_Delivery.ResetProgress();
	}
	public override void Load() 
	{
		m_Delivery.Load();
	}
	public override void Save() 
	{ 
		m_Delivery.Save();
	}
	
	public override string GetStoreDescription()
	{
		return Text.GetIfSTR(m_strDescription);
	}
	public override int GetStorePrice( ECurrencyType eCurr) 
	{
		return m_aPrices[(int)eCurr];   
	}
	
	/// <summary>
	/// Before purchase this is the full duration. After purchase it is the remaining time, which is
	/// zero once delivered.
	/// </summary>
	public override TimeSpan GetDeliveryTime() 
	{
		// If it's something that has yet to be purchased, show the TOTAL delivery time
		if (IsPurchasable())
		{
			return m_Delivery.GetTotalDeliveryTime();
		}
		else
		{
			return m_Delivery.GetTimeToDelivery();
		}
	}

	public override string GetCurrentStateString() 
	{
		if (IsAwaitingDelivery())
		{
			TimeSpan time = m_Delivery.GetTimeToDelivery();
			// TimeSpan.Hours runs from 0 to 23, so whole days are not shown.
			return string.Format("Delivery In {0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
		}
		else if (IsPurchasable())
		{
			return "Available for purchase";
		}
		else
		{
			return "(Unlocked)";
		}
    }
	
	public string GetDeliveryTimerText()
	{
		if (IsAwaitingDelivery())
		{
			TimeSpan time = m_Delivery.GetTimeToDelivery();
			return string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
		}
		else
		{
			return "-:--:--";
		}
	}
	
	/// <summary>
	/// A durable can be bought once. ResetProgress makes it buyable again.
	/// </summary>
	public override bool IsPurchasable()
	{
		return (!m_Delivery.IsPurchased());
	}

	public override bool IsAwaitingDelivery()
	{
		return (m_Delivery.IsPurchased() && !m_Delivery.IsDelivered());
	}
	
	public override bool IsOwned()
	{
		return (m_Delivery.IsDelivered());
	}
	
	public override bool CheckIfDelivered()
	{
		// Advances the delivery state before reading it.
		m_Delivery.CheckIfDelivered();
		return (m_Delivery.IsDelivered());
	}
	
	public override void Buy()
	{
		m_Delivery.Buy();
	}
	public override bool DeliverNow()
	{
		return m_Delivery.DeliverNow();
	}
	
	public override int GetDeliveryCharge(ECurrencyType eCurr)
	{
		return m_Delivery.GetDeliveryCharge(eCurr);
	}
	
	#region ------------------< MEMBERS >
	protected string m_strDescription;
	
	protected int[] m_aPrices = new int[(int)ECurrencyType.Count];	// This is indexed by eCurr

	protected GameDataStoreDelivery m_Delivery = new GameDataStoreDelivery();
	#endregion
}
#endregion
