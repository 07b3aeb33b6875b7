/*
 * Loads a perk's display data and its chain of upgrade levels from an XML node, tracks which level
 * the player owns, and drives the buying and timed delivery of the next level. Each UpgradeLevel
 * child becomes one GameDataStorePerkUpgradeLevel, and m_iCurrentLevel indexes that list: entry 0
 * is the starting state and entry m_iCurrentLevel + 1 is the one for sale. Buying, delivering and
 * timer queries all go to that next entry's GameDataStoreDelivery, and CheckIfDelivered advances
 * m_iCurrentLevel once the delivery reports done. Load and Save keep the level under a key built
 * from the item ID and pass the call on to each level, so delivery state is stored too.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameDataStorePerkItem : GameDataStoreItem
{
    /// <summary>
    /// Index into m_Levels of the owned level; 0 means only the first XML level is owned, and Load
    /// clamps it to at most m_Levels.Count - 1.
    /// </summary>
    int                             m_iCurrentLevel;
    /// <summary>
    /// Levels in XML order; list index i holds XML level i + 1, and the number of buyable upgrades
    /// is Count - 1.
    /// </summary>
    List<GameDataStorePerkUpgradeLevel>  m_Levels = new List<GameDataStorePerkUpgradeLevel>();
    string                          m_strPerkName;
    string                          m_strDescription;
    string                          m_strIcon;
    bool                            m_bComingSoon;
    /// <summary>
    /// Name of the challenge that unlocks the perk; empty when the XML gives none or after Unlock.
    /// </summary>
    string                          m_strUnlockChallenge;
    EPerkActivateType               m_eActivateType;
    /// <summary>
    /// Stats the UI shows; they stay Invalid when the XML value does not parse, and the stat text
    /// getters then return empty strings.
    /// </summary>
    EPerkStat                       m_eDisplayStat1 = EPerkStat.Invalid;
    EPerkStat                       m_eDisplayStat2 = EPerkStat.Invalid;

    public GameDataStorePerkItem( PTXmlNode node)
        : base(node)
    {
        m_eItemType = EStoreItemType.Perk;

        PTXmlNode nDisplayInfo = node.SelectSingleNode("DisplayInfo");
        DebugUtil.Assert(nDisplayInfo != null, "DisplayInfo not found for perk");
        // Missing values fall back to bracketed placeholder text rather than failing.
        m_strPerkName = XmlUtil.GetString(nDisplayInfo, "Name", "[Name Missing]");
        m_strDescription = XmlUtil.GetString(nDisplayInfo, "Description", "[Desc Missing]");
        // Allow description text to create line breaks with the xml string "\n"
        m_strDescription = m_strDescription.Replace("\\n", "\n");
        m_strIcon = XmlUtil.GetString(nDisplayInfo, "Icon", "[Icon Missing]");
        m_bComingSoon = XmlUtil.GetBool(nDisplayInfo, "ComingSoon", false);
        m_strUnlockChallenge = XmlUtil.GetString(node, "UnlockedBy", string.Empty);
		// Only the exact, case-sensitive text Throw selects Throw; a missing, empty or differently
		// cased value falls through to Activate.
		string szActivateType = XmlUtil.GetString(node, "ActivateType", string.Empty);
		if (szActivateType == "Throw")
		{
        	m_eActivateType = EPerkActivateType.Throw;
		}
		else
		{
        	m_eActivateType = EPerkActivateType.Activate;
		}
        
        
        PTXmlNodeList upgradeNodes = node.SelectNodes("UpgradeLevel");

        // Numbering starts at 1 and is passed to each level, which appends it to the ID it gives
        // its delivery.
        int iLevel = 1;
        foreach (PTXmlNode upgradeNode in upgradeNodes)
        {   
            m_Levels.Add(new GameDataStorePerkUpgradeLevel(this, iLevel, upgradeNode));
            ++iLevel;
        }

        // A missing Stat1 yields an empty string, which Enum.Parse rejects with ArgumentException;
        // the catch asserts and leaves the field at Invalid rather than letting construction fail.
        string szStat1 = XmlUtil.GetString(node, "Stat1", string.Empty); 
        try
        {
            m_eDisplayStat1 = (EPerkStat)Enum.Parse(typeof(EPerkStat), szStat1);
        }
        catch(ArgumentException)
        {
            DebugUtil.Assert(false, "'" + szStat1 + "' is not a valid perk stat!");
        }

        string szStat2 = XmlUtil.GetString(node, "Stat2", string.Empty);
        try
        {
            m_eDisplayStat2 = (EPerkStat)Enum.Parse(typeof(EPerkStat), szStat2);
        }
        catch (ArgumentException)
        {
            DebugUtil.Assert(false, "'" + szStat2 + "' is not a valid perk stat!");
        }

    }

    /// <summary>
    /// Drops back to the starting level and clears the delivery state of every level, not only the
    /// pending one.
    /// </summary>
    public override void ResetProgress()
    {
        m_iCurrentLevel = 0;

        foreach (var level in m_Levels)
            level.m_Delivery.ResetProgress();
    }

    /// <summary>
    /// The challenge name is the only state changed; GetUnlockChallengeName then returns empty.
    /// </summary>
    public void Unlock()
    {
        m_strUnlockChallenge = string.Empty;
    }

    /// <summary>
    /// Builds the display line for display stat 0 or 1; any other index, or an Invalid stat, gives
    /// an empty string. With bWithNextUpgrade the gain from the next level is appended in green,
    /// for example Quantity at 2 with the next level at 3 gives the quantity text for 2 plus the
    /// green diff text for 1.
    /// </summary>
    public string GetStatString(int i, bool bWithNextUpgrade)
    {
        EPerkStat eStat = EPerkStat.Invalid;
        if (i == 0)
            eStat = m_eDisplayStat1;
        if (i == 1)
            eStat = m_eDisplayStat2;

        string szStat = string.Empty;
        if (eStat != EPerkStat.Invalid)
        {
            float fValue = GetCurrentStatValue(eStat);
            float fDiff  = GetNextUpgradeDiff(eStat);
            // At the top level GetNextUpgradeDiff compares the last level with itself and returns
            // 0, so this also turns the suffix off once fully upgraded.
            if (fDiff == 0)
                bWithNextUpgrade = false;

            switch (eStat)
            {
                case EPerkStat.Quantity:
                    szStat = string.Format(Text.Get("STR_PERKSTAT_QUANTITY"), fValue);
                    if (bWithNextUpgrade)
                        szStat += " " + Text.Green() + string.Format(Text.Get("STR_PERKSTAT_QUANTITY_DIFF"), fDiff);
                    break;
                case EPerkStat.Damage:
                    szStat = string.Format(Text.Get("STR_PERKSTAT_DAMAGE"), fValue);
                    if (bWithNextUpgrade)
                        szStat += " " + Text.Green() + string.Format(Text.Get("STR_PERKSTAT_DAMAGE_DIFF"), fDiff);
                    break;
                case EPerkStat.Duration:
                    szStat = string.Format(Text.Get("STR_PERKSTAT_DURATION"), fValue);
                    if (bWithNextUpgrade)
                        szStat += " " + Text.Green() + string.Format(Text.Get("STR_PERKSTAT_DURATION_DIFF"), fDiff);
                    break;
                case EPerkStat.Coins:
                    szStat = string.Format(Text.Get("STR_PERKSTAT_COINS"), fValue);
                    if (bWithNextUpgrade)
                        szStat += " " + Text.Green() + string.Format(Text.Get("STR_PERKSTAT_COINS_DIFF"), fDiff);
                    break;
            }
            
        }
        return szStat;
    }

    /// <summary>
    /// Maps display stat 0 or 1 to its localized name; other indices and Invalid give an empty
    /// string.
    /// </summary>
    public string GetStatNameString(int i)
    {
        EPerkStat eStat = EPerkStat.Invalid;
        if (i == 0)
            eStat = m_eDisplayStat1;
        if (i == 1)
            eStat = m_eDisplayStat2;

        if (eStat != EPerkStat.Invalid)
        {
            switch (eStat)
            {
                case EPerkStat.Quantity:
                    return Text.Get("STR_PERKSTATNAME_QUANTITY");
                case EPerkStat.Damage:
                    return Text.Get("STR_PERKSTATNAME_DAMAGE");
                case EPerkStat.Duration:
                    return Text.Get("STR_PERKSTATNAME_DURATION");
                case EPerkStat.Coins:
                    return Text.Get("STR_PERKSTATNAME_COINS");
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns the current value, or with bNextUpgrade the gain to the next level prefixed with a
    /// plus sign; Coins never get the plus. A gain of zero or less returns empty, so the fully
    /// upgraded state shows nothing.
    /// </summary>
    public string GetStatValueString(int i, bool bNextUpgrade)
    { 
        EPerkStat eStat = EPerkStat.Invalid;
        if (i == 0)
            eStat = m_eDisplayStat1;
        if (i == 1)
            eStat = m_eDisplayStat2;
        
        if (eStat == EPerkStat.Invalid)
            return string.Empty;
        float fValue = bNextUpgrade ? GetNextUpgradeDiff(eStat) : GetCurrentStatValue(eStat);
        string szPlus = bNextUpgrade ? "+" : string.Empty;
        if (eStat == EPerkStat.Coins)
            szPlus = string.Empty;

        if (bNextUpgrade && fValue <= 0)
            return string.Empty;

        if (eStat != EPerkStat.Invalid)
        {
            
            switch (eStat)
            {
                case EPerkStat.Quantity:
                    return szPlus + string.Format(Text.Get("STR_PERKSTATVAL_QUANTITY"), fValue);
                case EPerkStat.Damage:
                    return szPlus + string.Format(Text.Get("STR_PERKSTATVAL_DAMAGE"), fValue);
                case EPerkStat.Duration:
                    return szPlus + string.Format(Text.Get("STR_PERKSTATVAL_DURATION"), fValue);
                case EPerkStat.Coins:
                    return szPlus + string.Format(Text.Get("STR_PERKSTATVAL_COINS"), fValue);
            }

        }
        return string.Empty;
    }

    /// <summary>
    /// Reads the owned level from StoreData.&lt;ID&gt;.m_iCurrentLevel, defaulting to 0, clamps it
    /// so a stale saved value cannot index past the list, then lets each level restore its own
    /// delivery state.
    /// </summary>
    public override void Load()
    {
        string szPrefix = "StoreData." + GetID();
        m_iCurrentLevel = GameData.LoadInt(szPrefix + ".m_iCurrentLevel", 0);

        // clamp it just in case
        m_iCurrentLevel = Mathf.Clamp(m_iCurrentLevel, 0, m_Levels.Count - 1);

        foreach (var level in m_Levels)
            level.Load();
    }

    /// <summary>
    /// Mirrors Load: the level index under the same key, then each level's delivery state.
    /// </summary>
    public override void Save()
    {
        string szPrefix = "StoreData." + GetID();
        GameData.SaveInt(szPrefix + ".m_iCurrentLevel", m_iCurrentLevel);

        foreach (var level in m_Levels)
            level.Save();
    }

    public override string GetStoreDescription()
    {
        // Uses the index of the next level for sale, capped at the last index so a fully upgraded
        // perk reports the last level; with 3 levels and current 0 it reads [Perk Upgrade 1].
        int iIndex = MathUtil.Min(m_iCurrentLevel + 1, m_Levels.Count - 1);
        return "[Perk Upgrade " + iIndex.ToString() + "]";
    }
    public override int GetStorePrice(ECurrencyType eCurr)
    {
        // Same capped index, so this is the next upgrade's price in the given currency, or the
        // last level's once fully upgraded; a price absent from the XML reads as -1.
        int iIndex = MathUtil.Min(m_iCurrentLevel + 1, m_Levels.Count - 1);
        return m_Levels[iIndex].m_aPrices[(int)eCurr];
    }

    /// <summary>
    /// Buyable only when a next level exists and no earlier purchase is still waiting for delivery.
    /// </summary>
    public override bool IsPurchasable()
    {
        return !IsAwaitingDelivery() &&
            (m_iCurrentLevel + 1 < m_Levels.Count);
    }

    /// <summary>
    /// True while the next level has been bought but its delivery has not completed; false at the
    /// top level.
    /// </summary>
    public override bool IsAwaitingDelivery()
    {
        if (m_iCurrentLevel < m_Levels.Count - 1)
        {
            bool bIsPurchased = m_Levels[m_iCurrentLevel + 1].m_Delivery.IsPurchased();
            bool bIsDelivered = m_Levels[m_iCurrentLevel + 1].m_Delivery.IsDelivered();
            return bIsPurchased && !bIsDelivered;
        }

        return false;
    }

    /// <summary>
    /// With 3 levels, current 1 and 1 h 5 min left it gives Upgrades: 1/3 - Delivery In 01:05:00.
    /// The count uses m_Levels.Count, whereas GetNumLevels subtracts 1.
    /// </summary>
    public override string GetCurrentStateString()
    {
        if (IsAwaitingDelivery())
        {
            TimeSpan ts = GetDeliveryTime();
            return "Upgrades: " + m_iCurrentLevel.ToString() + "/" + m_Levels.Count.ToString() +  String.Format(" - Delivery In {0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
        }
        else if (m_iCurrentLevel < m_Levels.Count)
            return "Upgrades " + m_iCurrentLevel.ToString() + "/" + m_Levels.Count.ToString();

        return "(Fully Upgraded)";
    }

    public override string GetName()
    {
        return Text.GetIfSTR(m_strPerkName);
    }

    /// <summary>
    /// Uses the buyable count, so with 3 levels and current 1 it reads Upgrade  1/2.
    /// </summary>
    public string GetPreviousUpgradeName()
    {
        return "Upgrade  " + GetCurrentLevel() + "/" + GetNumLevels();
    }

    /// <summary>
    /// Marks the next level bought, then checks delivery at once so an order that already counts as
    /// delivered advances the level in the same call.
    /// </summary>
    public override void Buy()
    {
        if (m_iCurrentLevel + 1 < m_Levels.Count)
        {
            m_Levels[m_iCurrentLevel + 1].m_Delivery.Buy();
            CheckIfDelivered();
        }
    }

    /// <summary>
    /// Player level needed for the next upgrade, or 0 when there is none.
    /// </summary>
    public int GetReqdPlayerLevelForNextUpgrade()
    {
        if (m_iCurrentLevel + 1 < m_Levels.Count)
            return m_Levels[m_iCurrentLevel + 1].m_iReqdLevel;

        return 0;

    }

    /// <summary>
    /// Stat values are indexed by the EPerkStat value, matching the order in which each level reads
    /// them.
    /// </summary>
    public float GetCurrentStatValue(EPerkStat eStat)
    {
        return m_Levels[m_iCurrentLevel].m_aPerkStatUpgrades[(int)eStat];
    }

    /// <summary>
    /// Next level's value minus the current one, with the next index capped at the last level so
    /// the result is 0 once fully upgraded; current 2.0 and next 3.5 give 1.5.
    /// </summary>
    public float GetNextUpgradeDiff(EPerkStat eStat)
    {
        int iMax = Mathf.Min(m_iCurrentLevel + 1, m_Levels.Count - 1);
        float fNextUpgradeValue = m_Levels[iMax].m_aPerkStatUpgrades[(int)eStat];
        return fNextUpgradeValue - GetCurrentStatValue(eStat);
    }

    public float GetMaxStatUpgrade(EPerkStat eStat)
    {
        return m_Levels[m_Levels.Count - 1].m_aPerkStatUpgrades[(int)eStat];
    }


    /// <summary>
    /// Polls the pending level's delivery and moves to that level once it is delivered; returns
    /// true only when it advanced.
    /// </summary>
    public override bool CheckIfDelivered()
    {
        bool bHasDelivered = false;
        if (m_iCurrentLevel + 1 < m_Levels.Count)
        {
            m_Levels[m_iCurrentLevel + 1].m_Delivery.CheckIfDelivered();
            bHasDelivered = m_Levels[m_iCurrentLevel + 1].m_Delivery.IsDelivered();

            if (bHasDelivered && (m_iCurrentLevel + 1 < m_Levels.Count))
                ++m_iCurrentLevel;
        }
        return bHasDelivered;
    }

    /// <summary>
    /// While still buyable this is the full time an order would take; after purchase it is the time
    /// left. Zero when fully upgraded.
    /// </summary>
    public override TimeSpan GetDeliveryTime()
    {
        if (m_iCurrentLevel + 1 < m_Levels.Count)
        {
            
            if (IsPurchasable())
                return m_Levels[m_iCurrentLevel + 1].m_Delivery.GetTotalDeliveryTime();
            else
                return m_Levels[m_iCurrentLevel + 1].m_Delivery.GetTimeToDelivery();
        }

        return TimeSpan.Zero;
    }

    /// <summary>
    /// hh:mm:ss while awaiting delivery, otherwise a dashed placeholder.
    /// </summary>
    public string GetDeliveryTimerText()
    {
        if (IsAwaitingDelivery())
        {
            TimeSpan ts = GetDeliveryTime();
            return String.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
        }

        return "-:--:--";
    }

    /// <summary>
    /// Asks the pending delivery to complete early, then advances through CheckIfDelivered; returns
    /// the delivery's own result, not whether the level changed.
    /// </summary>
    public override bool DeliverNow()
    {
        if (m_iCurrentLevel + 1 < m_Levels.Count)
        {
            bool bDeliver = m_Levels[m_iCurrentLevel + 1].m_Delivery.DeliverNow();
            CheckIfDelivered();
            return bDeliver;
        }

        return false;
    }

    /// <summary>
    /// -1 means there is no pending level to charge for.
    /// </summary>
    public override int GetDeliveryCharge(ECurrencyType eCurr)
    {
        if (m_iCurrentLevel + 1 < m_Levels.Count)
            return m_Levels[m_iCurrentLevel + 1].m_Delivery.GetDeliveryCharge(eCurr);

        return -1;
    }

    /// <summary>
    /// Number of buyable upgrades; the first list entry is the starting level and is not counted.
    /// </summary>
    public int GetNumLevels()
    {
        return m_Levels.Count - 1;
    }

    public int GetCurrentLevel()
    {
        return m_iCurrentLevel;
    }

    /// <summary>
    /// Perk price at the owned level, read from that level's PerkPrice.
    /// </summary>
    public int GetPerkPrice()
    {
        return m_Levels[m_iCurrentLevel].m_iUpgradedPerkPrice;
    }

    public bool IsComingSoon()
    {
        return m_bComingSoon;
    }

    public string GetPerkName()
    {
        return Text.GetIfSTR(m_strPerkName);
    }

    public string GetDescription()
    {
        return Text.GetIfSTR(m_strDescription);
    }

    public string GetIconName()
    {
        return m_strIcon;
    }

    public EPerkActivateType GetActivateType()
    {
        return m_eActivateType;
    }

    public string GetUnlockChallengeName()
    {
        return m_strUnlockChallenge;
    }
}

/// <summary>
/// One XML UpgradeLevel of a perk: its prices, the player level it requires, its stat values and
/// the delivery that tracks buying it.
/// </summary>
public class GameDataStorePerkUpgradeLevel
{
    public int                                  m_iUpgradedPerkPrice;
    /// <summary>
    /// Indexed by ECurrencyType; a currency missing from the XML holds -1, and ModPoints is always
    /// -1 here.
    /// </summary>
    public int[]                                m_aPrices = new int[(int)ECurrencyType.Count];
    public int                                  m_iReqdLevel;
    public float[]                              m_aPerkStatUpgrades = new float[4];
    public GameDataStoreDelivery                m_Delivery = new GameDataStoreDelivery();

    public GameDataStorePerkItem                m_Item;

    public GameDataStorePerkUpgradeLevel(GameDataStorePerkItem item, int iLevel, PTXmlNode node)
    {
        m_Item = item;
        m_aPrices[(int)ECurrencyType.Cash] = XmlUtil.GetInt(node, "CashPrice", -1);
        m_aPrices[(int)ECurrencyType.Gold] = XmlUtil.GetInt(node, "GoldPrice", -1);
        m_aPrices[(int)ECurrencyType.ModPoints] = -1;

        m_iReqdLevel = XmlUtil.GetInt(node, "ReqdLevel", 0);
        
        // Each stat is read from the child named after the enum member, defaulting to 0.
        for (int i = 0; i < (int)EPerkStat.Count; i++)
        {
            EPerkStat eStat = (EPerkStat)i;
            string szStatName = eStat.ToString();
            m_aPerkStatUpgrades[i] = XmlUtil.GetFloat(node, szStatName, 0);
        }

        // Quantity is forced to at least 1, so a level without it, or with zero or a negative
        // value, still reports one.
        if (m_aPerkStatUpgrades[(int)EPerkStat.Quantity] <= 0)
            m_aPerkStatUpgrades[(int)EPerkStat.Quantity] = 1;

        m_iUpgradedPerkPrice = XmlUtil.GetInt(node, "PerkPrice", 0);

        // The delivery ID is the item ID with the level number appended, so ID P at level 2 gives
        // P2.
        m_Delivery.Init(m_Item, node, item.GetID() + iLevel.ToString());

    }

    public void Load()
    {
        m_Delivery.Load();
    }

    public void Save()
    {
        m_Delivery.Save();
    }
}
