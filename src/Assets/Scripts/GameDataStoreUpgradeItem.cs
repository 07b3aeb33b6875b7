/*
 * Loads a weapon upgrade track from XML and manages buying and delivering its levels one at a
 * time. Unlike the perk store item, m_iCurrentLevel counts delivered levels: 0 means none, the
 * level for sale is m_Levels[m_iCurrentLevel], and Count means fully upgraded. Each
 * GameDataStoreUpgradeLevel owns a GameDataStoreDelivery; Buy and DeliverNow act on the pending
 * one and CheckIfDelivered advances the count. Stat values in each level are totals, so bonuses
 * come from subtracting the previous level, and save keys carry the target item prefix so the same
 * upgrade ID under different targets gets different keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameDataStoreUpgradeItem : GameDataStoreItem
{
    int                                 m_iCurrentLevel;
    /// <summary>
    /// Value GetUpgradeValue reports before any level is delivered; 0 when there is no DefaultLevel
    /// node.
    /// </summary>
    int                                 m_iDefaultUpgradeValue;
    List<GameDataStoreUpgradeLevel>     m_Levels = new List<GameDataStoreUpgradeLevel>();
    /// <summary>
    /// Optional item this upgrade applies to; when set it prefixes every save key and delivery ID.
    /// </summary>
    string                              m_strTargetItem = string.Empty;

    

    public GameDataStoreUpgradeItem(PTXmlNode node)
        : base(node)
    {
        m_eItemType = EStoreItemType.Upgrade;

        PTXmlNode defaultNode = node.SelectSingleNode("DefaultLevel");

        if (defaultNode != null)
        {
            m_iDefaultUpgradeValue = XmlUtil.GetInt(defaultNode, "UpgradeValue", 0);
        }

        m_strTargetItem = XmlUtil.GetString(node, "TargetItem", string.Empty);
        
        PTXmlNodeList upgradeNodes = node.SelectNodes("UpgradeLevel");

        int iLevel = 1;
        foreach (PTXmlNode upgradeNode in upgradeNodes)
        {   
            m_Levels.Add(new GameDataStoreUpgradeLevel(this, iLevel, upgradeNode));
            ++iLevel;
        }
        
    }

    public override void ResetProgress()
    {
        m_iCurrentLevel = 0;

        foreach (var level in m_Levels)
            level.m_Delivery.ResetProgress();
    }

    /// <summary>
    /// Target item and ID joined with a dot, or the ID alone; target Rifle with ID Clip gives
    /// Rifle.Clip.
    /// </summary>
    public string GetSavePrefix()
    {
        string szPrefix = string.Empty;
        if (m_strTargetItem != string.Empty)
            szPrefix = m_strTargetItem + ".";

        string szID = szPrefix + GetID();

        return szID;
    }

    /// <summary>
    /// Reads StoreData.&lt;prefix&gt;.m_iCurrentLevel and clamps it to 0..Count, where Count is the
    /// fully upgraded state, then restores each level's delivery.
    /// </summary>
    public override void Load()
    {
        string szPrefix = GetSavePrefix();
        m_iCurrentLevel = GameData.LoadInt("StoreData." + szPrefix + ".m_iCurrentLevel", 0);

        // clamp it just in case
        m_iCurrentLevel = Mathf.Clamp(m_iCurrentLevel, 0, m_Levels.Count);

        foreach (var level in m_Levels)
            level.Load();
    }

    public override void Save()
    {
        string szPrefix = GetSavePrefix();
        GameData.SaveInt("StoreData." + szPrefix + ".m_iCurrentLevel", m_iCurrentLevel);

        foreach (var level in m_Levels)
            level.Save();
    }

    /// <summary>
    /// Shows the pending level's description, or the last level's once fully upgraded, because the
    /// index is capped at Count - 1.
    /// </summary>
    public override string GetStoreDescription()
    {
        int iIndex = MathUtil.Min(m_iCurrentLevel, m_Levels.Count - 1);
        return Text.GetIfSTR(m_Levels[iIndex].m_strDescription);
    }
    /// <summary>
    /// Same capped index as the description; a price not given in the XML is -1.
    /// </summary>
    public override int GetStorePrice(ECurrencyType eCurr)
    {
        int iIndex = MathUtil.Min(m_iCurrentLevel, m_Levels.Count - 1);
        return m_Levels[iIndex].m_aPrices[(int)eCurr];
    }

    /// <summary>
    /// Buyable while a level remains and nothing bought is still awaiting delivery.
    /// </summary>
    public override bool IsPurchasable()
    {
        return !IsAwaitingDelivery() &&
            m_iCurrentLevel < m_Levels.Count;
    }

    public override bool IsAwaitingDelivery()
    {
        if (m_iCurrentLevel < m_Levels.Count)
        {
            bool bIsPurchased = m_Levels[m_iCurrentLevel].m_Delivery.IsPurchased();
            bool bIsDelivered = m_Levels[m_iCurrentLevel].m_Delivery.IsDelivered();
            return bIsPurchased && !bIsDelivered;
        }

        return false;
    }

    /// <summary>
    /// Count here is the total number of levels, which the current level reaches once fully
    /// upgraded, so the last branch applies then.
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

    /// <summary>
    /// Shows the level reached next: with 3 levels and none delivered it appends 1/3. The IDs Clip,
    /// Body and Sights get localized names; any other ID uses the plain word.
    /// </summary>
    public override string GetName()
    {
        string clevel = " " + (m_iCurrentLevel + 1) + "/" + m_Levels.Count;
        if (m_ID == "Clip")
	     { 
            return Text.Get( "STR_WEAPONUPGRADE_CLIP" ) + clevel;
		}
	     else  if (m_ID == "Body")
	     { 
            return Text.Get( "STR_WEAPONUPGRADE_BODY" ) + clevel;
		}
	     else  if (m_ID == "Sights")
	     { 
            return Text.Get( "STR_WEAPONUPGRADE_SIGHTS" ) + clevel;
		}
        return "Upgrade " + clevel;
    }

    /// <summary>
    /// Same naming with the delivered count, so 0/3 before any purchase.
    /// </summary>
    public string GetPreviousName()
    {
        string clevel = " " + (m_iCurrentLevel) + "/" + m_Levels.Count;

         if (m_ID == "Clip")
	     { 
            return Text.Get( "STR_WEAPONUPGRADE_CLIP" )+ clevel;
		}
	     else  if (m_ID == "Body")
	     { 
             return Text.Get( "STR_WEAPONUPGRADE_BODY" )+ clevel;
		}
	     else  if (m_ID == "Sights")
	     { 
            return Text.Get( "STR_WEAPONUPGRADE_SIGHTS" ) + clevel;
		}
        return "Upgrade " + clevel;
    }

    /// <summary>
    /// Marks the pending level bought and checks delivery at once, so an already delivered order
    /// advances in the same call.
    /// </summary>
    public override void Buy()
    {
        if (m_iCurrentLevel < m_Levels.Count)
        {
            m_Levels[m_iCurrentLevel].m_Delivery.Buy();
            CheckIfDelivered();

        }
    }

    /// <summary>
    /// Value of the last delivered level, or the default before any.
    /// </summary>
    public int GetUpgradeValue()
    {
        if (m_iCurrentLevel == 0)
            return m_iDefaultUpgradeValue;

        return m_Levels[m_iCurrentLevel - 1].m_iUpgradeValue;
    }

    /// <summary>
    /// Total bonus of the last delivered level; 0 before any.
    /// </summary>
    public float GetWeaponStatUpgrade(EWeaponStat eStat)
    {
        if (m_iCurrentLevel == 0)
            return 0;

        return m_Levels[m_iCurrentLevel - 1].m_aWeaponStatUpgrades[(int)eStat];
    }

    /// <summary>
    /// Text for the gain the pending level adds: its total minus the previous level's total, so 25
    /// after 10 gives +15. Fully upgraded gives a dash and no gain gives an empty string.
    /// </summary>
    public string GetNextStatBonusString(EWeaponStat eStat)
    {
        if (m_iCurrentLevel >= m_Levels.Count)
            return "-";

        float fStatVal = m_Levels[m_iCurrentLevel].m_aWeaponStatUpgrades[(int)eStat];
        if (m_iCurrentLevel > 0)
            fStatVal -= m_Levels[m_iCurrentLevel - 1].m_aWeaponStatUpgrades[(int)eStat];

        if (fStatVal == 0)
            return string.Empty;

        string sz;

        // Whole-number stats drop the fraction and use group separators, so 1500.7 shows as +1,500
        // in a culture using commas; Zoom shows two decimals with a plus, Reload two decimals with
        // only the value's own sign.
        switch (eStat)
        {
            case EWeaponStat.Damage:
            case EWeaponStat.Clip:
            case EWeaponStat.Range:
            case EWeaponStat.FakePower:
            default:
                sz = string.Format("+{0:#,0}", (int)fStatVal);
                break;
            case EWeaponStat.Zoom:
                sz = string.Format("+{0:F2}", fStatVal);
                break;
            case EWeaponStat.Reload:
                sz = string.Format("{0:F2}", fStatVal);
                break;
        }


        return sz;
    }

    /// <summary>
    /// Sort weight: the next step's size times 1000 plus the distance from the delivered total to
    /// the final total times 100, truncated. With totals 10, 20 and 50 and one level delivered, the
    /// step is 10 and the distance 40, giving 14000; fully upgraded gives 0.
    /// </summary>
    public int GetStatUpgradeScore(EWeaponStat eStat)
    {
        float fNextScore = 0;
        float fMaxScore = 0;
        if (m_iCurrentLevel < m_Levels.Count)
        {
            float fNext = m_Levels[m_iCurrentLevel].m_aWeaponStatUpgrades[(int)eStat] -
                (m_iCurrentLevel == 0 ? 0 : m_Levels[m_iCurrentLevel - 1].m_aWeaponStatUpgrades[(int)eStat]);
            fNextScore = Mathf.Abs(fNext);

            float fMax = m_Levels[m_Levels.Count-1].m_aWeaponStatUpgrades[(int)eStat] -  (m_iCurrentLevel == 0 ? 0 : m_Levels[m_iCurrentLevel - 1].m_aWeaponStatUpgrades[(int)eStat]);
            fMaxScore = Mathf.Abs(fMax);
        }
        return (int)(fNextScore * 1000 + fMaxScore*100);
    }

    public float GetMaxWeaponStatUpgrade(EWeaponStat eStat)
    {
        return m_Levels[m_Levels.Count - 1].m_aWeaponStatUpgrades[(int)eStat];
    }

    public string GetTargetItem()
    {
        return m_strTargetItem;
    }

    /// <summary>
    /// Polls the pending delivery and counts the level once it is delivered; true only when the
    /// count rose.
    /// </summary>
    public override bool CheckIfDelivered()
    {
        bool bHasDelivered = false;
        if (m_iCurrentLevel < m_Levels.Count)
        {
            m_Levels[m_iCurrentLevel].m_Delivery.CheckIfDelivered();
            bHasDelivered = m_Levels[m_iCurrentLevel].m_Delivery.IsDelivered();
            if (bHasDelivered && m_iCurrentLevel < m_Levels.Count)
                ++m_iCurrentLevel;
        }
        return bHasDelivered;
    }

    /// <summary>
    /// Full order time while still buyable, time left once bought, zero when fully upgraded.
    /// </summary>
    public override TimeSpan GetDeliveryTime()
    {
        if (m_iCurrentLevel < m_Levels.Count)
        {
            
            if (IsPurchasable())
                return m_Levels[m_iCurrentLevel].m_Delivery.GetTotalDeliveryTime();
            else
                return m_Levels[m_iCurrentLevel].m_Delivery.GetTimeToDelivery();
        }

        return TimeSpan.Zero;
    }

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
    /// Returns the delivery's result; the level itself advances through CheckIfDelivered.
    /// </summary>
    public override bool DeliverNow()
    {
        if (m_iCurrentLevel < m_Levels.Count)
        {
            bool bDeliver = m_Levels[m_iCurrentLevel].m_Delivery.DeliverNow();
            CheckIfDelivered();
            return bDeliver;
        }

        return false;
    }

    /// <summary>
    /// -1 when nothing is left to deliver.
    /// </summary>
    public override int GetDeliveryCharge(ECurrencyType eCurr)
    {
        if (m_iCurrentLevel < m_Levels.Count)
            return m_Levels[m_iCurrentLevel].m_Delivery.GetDeliveryCharge(eCurr);

        return -1;
    }

    public int GetNumLevels()
    {
        return m_Levels.Count;
    }

    /// <summary>
    /// Returns the list itself, so changes by the caller alter this item's levels.
    /// </summary>
    public List<GameDataStoreUpgradeLevel> GetLevelsData()
    {
        return m_Levels;
    }

    public int GetCurrentLevel()
    {
        return m_iCurrentLevel;
    }
}


/// <summary>
/// One upgrade level: description, prices, upgrade value, total stat values and the delivery
/// tracking its purchase.
/// </summary>
public class GameDataStoreUpgradeLevel
{
    public string                       m_strDescription;
    public int                          m_iUpgradeValue;
    public int[]                        m_aPrices = new int[(int)ECurrencyType.Count];
    public float[]                      m_aWeaponStatUpgrades = new float[(int)EWeaponStat.Count];
    public GameDataStoreDelivery        m_Delivery = new GameDataStoreDelivery();

    public GameDataStoreUpgradeItem     m_Item;

	public GameDataStoreUpgradeLevel(GameDataStoreUpgradeItem item, int iLevel, PTXmlNode node)
    {
        m_Item = item;
        m_strDescription = XmlUtil.GetString(node, "Description", "[No Description]");
        m_aPrices[(int)ECurrencyType.Cash] = XmlUtil.GetInt(node, "CashPrice", -1);
        m_aPrices[(int)ECurrencyType.Gold] = XmlUtil.GetInt(node, "GoldPrice", -1);
        // ModPoints is never priced here; Cash and Gold default to -1 when absent.
        m_aPrices[(int)ECurrencyType.ModPoints] = -1;

        // Each weapon stat comes from the child named after its enum member, defaulting to 0.
        for (int i = 0; i < (int)EWeaponStat.Count; i++)
        {
            EWeaponStat eStat = (EWeaponStat)i;
            string szStatName = eStat.ToString();
            m_aWeaponStatUpgrades[i] = XmlUtil.GetFloat(node, szStatName, 0);
        }

        m_iUpgradeValue = XmlUtil.GetInt(node, "UpgradeValue", 0);

        // Delivery IDs join the save prefix and level number, for example Rifle.Clip.LV2, so the
        // same upgrade under different targets gets different IDs.
        m_Delivery.Init(m_Item, node, item.GetSavePrefix() + ".LV" + iLevel.ToString());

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
