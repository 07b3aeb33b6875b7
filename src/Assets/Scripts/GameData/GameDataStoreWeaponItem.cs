/*
 * Represents a weapon sold in the store. The constructor reads the prefab, class, lock, base
 * stats, mod stats and mod coin cost from an XML node, and buys and delivers weapons marked
 * unlocked at start. Mod points persist through Load and Save under keys built from the item name,
 * and CalcTotalModPoints keeps the cached point total and fully-modded flag in step with them.
 * CalcUpgradedStats combines base stats, the store's Body, Clip and Sights upgrade items and the
 * mod percentages into the cached arrays that the stat getters and display strings read, so those
 * stay stale until it runs again. WeaponModStat holds one mod's type, percent per point, point cap
 * and current points.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class GameDataStoreWeaponItem : GameDataStoreDurableItem
{
	/////////////////////////////////////////////
	// PUBLIC

	public float[]				m_aBaseStats = new float[(int)EWeaponStat.Count];				// basics
 	public float[]				m_aUpgradedStats = new float[(int)EWeaponStat.Count];			// basics + mods + attachments
	public float[]				m_aMaxxedStats = new float[(int)EWeaponStat.Count];				// basics + mods + maxed attachments
	public bool[]				m_abStatModded = new bool[(int)EWeaponStat.Count];				// whether stat is modded from mod-stats or not

	public float[]				m_aModStatValues = new float[(int)EWeaponModStatType.Count];	// the summed value of a given mod-stat type

	/// <summary>
	/// Keeps its default value when the Class text is missing or not an EWeaponClass name.
	/// </summary>
	private EWeaponClass		m_eWeaponClass;
	public string				m_strWeaponPrefab;
	public bool					m_bUnlockedAtStart;

	/////////////////////////////////////////////
	// PROTECTED

	protected GameDataChallenge					m_LockedUntilChallenge;
	protected int								m_iLockedUntilLevel = 0;

	protected List<WeaponModStat>				m_WeaponModStats = new List<WeaponModStat>();
	protected int								m_iModPoints = 0;				// summed total of all m_WeaponModStat points
	protected bool								m_bFullyModded = false;			// whether all m_WeaponModStats are at their max points

	protected int								m_iModCoinCostMin = 0;			// cost to get all mod stats to 1
	protected int								m_iModCoinCostMax = 0;			// cost to get all mod stats to max
	/// <summary>
	/// Stays 1 when there is no ModCoinCost node; when the node exists but has no RoundToNearest
	/// value, it becomes 10.
	/// </summary>
	protected int								m_iModCoinCostRoundTo = 1;		// round cost to nearest this value

	public GameDataStoreWeaponItem(PTXmlNode node) : base(node)
	{
		m_eItemType = EStoreItemType.Weapon;

		PTXmlNode weaponNode = node.SelectSingleNode("Weapon");

		// Converts literal backslash-n sequences from the XML into real line breaks before the
		// description is used in the log messages below.
		m_strDescription = m_strDescription.Replace("\\n","\n");

		m_strWeaponPrefab = XmlUtil.GetString(weaponNode, "PrefabName", "[Missing!]");

		string strClass = XmlUtil.GetString(weaponNode, "Class", null);

		try
		{
			// A missing Class yields null, and the resulting ArgumentNullException is also an
			// ArgumentException, so both missing and unknown names reach the assert.
			m_eWeaponClass = (EWeaponClass) Enum.Parse(typeof(EWeaponClass), strClass);
		}
		catch(ArgumentException)
		{
			DebugUtil.Assert(false, "StoreData: '" + strClass + "' is not a valid weapon class!");
		}

		PTXmlNode lockNode = node.SelectSingleNode("Lock");

		if(lockNode != null)
		{
			m_iLockedUntilLevel = XmlUtil.GetInt(lockNode, "ReqdLevel", 0);

			string strLockedUntilChallenge = XmlUtil.GetString(lockNode, "ReqdChallenge", string.Empty);

			if(strLockedUntilChallenge != string.Empty)
			{
				// An empty or absent ReqdChallenge leaves m_LockedUntilChallenge null, which
				// IsChallengeLocked treats as no lock.
				m_LockedUntilChallenge = GameData.GetInstance().FindChallengeByID(strLockedUntilChallenge, false);
			}
		}
		
		// get base stats //

		PTXmlNode baseStatsNode = node.SelectSingleNode("BaseStats");

		if(baseStatsNode != null)
		{
			// Each stat is read from a child named exactly as its EWeaponStat member; a missing
			// value reads as 0 and is only logged.
			for(int i=0; i<(int)EWeaponStat.Count; i++)
			{
				EWeaponStat eStat = (EWeaponStat)i;

				string iString = eStat.ToString();

				m_aBaseStats[i] = XmlUtil.GetFloat(baseStatsNode, iString, 0.0f);

				if(m_aBaseStats[i] == 0.0f)
				{
					Debug.Log("GameDataStore: Weapon '" + m_strDescription + "': " + iString + "==0.0f - XML not set up?");
				}
			}
		}
		else
		{
			Debug.Log("GameDataStore: Weapon '" + m_strDescription+ "' has no <BaseStats> node!");
		}

		// get mod stats //
		
		PTXmlNodeList modStatNodes = node.SelectNodes("ModStat");

		// List order follows the XML order, and two nodes of the same type are both kept; in
		// CalcUpgradedStats the later one overwrites the earlier.
		foreach(PTXmlNode modStatNode in modStatNodes)
		{
			WeaponModStat modStat = new WeaponModStat();

			// An unrecognised Type leaves eType at Count, which SetStatType asserts on.
			modStat.SetStatType(XmlUtil.GetString(modStatNode, "Type", string.Empty));
			modStat.fPercentPerPoint = XmlUtil.GetFloat(modStatNode, "Percent", 0.0f);
			modStat.iMaxPoints = XmlUtil.GetInt(modStatNode, "MaxPoints", 0);

			m_WeaponModStats.Add(modStat);																
		}

		// get mod cost //
		
		PTXmlNode modCostNode = node.SelectSingleNode("ModCoinCost");

		if(modCostNode != null)
		{
			m_iModCoinCostMin = XmlUtil.GetInt(modCostNode, "Min", 0);
			m_iModCoinCostMax = XmlUtil.GetInt(modCostNode, "Max", 0);
			m_iModCoinCostRoundTo = XmlUtil.GetInt(modCostNode, "RoundToNearest", 10);
		}
		
		// misc params //
		
		m_bUnlockedAtStart = XmlUtil.GetBool(weaponNode, "UnlockedAtStart", false);

		if(m_bUnlockedAtStart)
		{
			// Buys the weapon and, if the purchase is then waiting for delivery, completes it at
			// once so the weapon is owned from the start.
			Buy();

			if(IsAwaitingDelivery())
			{
				DeliverNow();
			}
		}
	}

	public override void Load()
	{
		base.Load();

		// Keys are the prefix followed directly by the mod type name; for example, m_Name "Rifle"
		// with a Damage mod gives "StoreData.Rifle.ModsDamage". Save builds the same keys.
		string basePrefix = "StoreData." + m_Name + ".Mods";

		for(int i=0, imax=m_WeaponModStats.Count; i<imax; i++)
		{
			m_WeaponModStats[i].Load(basePrefix);
		}

		// Refreshes the cached total and fully-modded flag from the points just loaded.
		CalcTotalModPoints();
	}

	public override void Save()
	{
		base.Save();

		string basePrefix = "StoreData." + m_Name + ".Mods";

		for(int i=0, imax=m_WeaponModStats.Count; i<imax; i++)
		{
			m_WeaponModStats[i].Save(basePrefix);
		}
	}

	public override void ResetProgress()
	{
		base.ResetProgress();

		// reset mods

		for(int i=0, imax=m_WeaponModStats.Count; i<imax; i++)
		{
			m_WeaponModStats[i].iPoints = 0;
		}
		
		CalcTotalModPoints();
		
		// unlock if unlocked at start //
		
		if(m_bUnlockedAtStart)
		{
			Buy();

			if(IsAwaitingDelivery())
			{
				DeliverNow();
			}
		}
	}

	/// <summary>
	/// Both outputs are zeroed first, then summed over every upgrade item the store links to this
	/// weapon's ID; with no upgrades, both stay 0.
	/// </summary>
	public void GetNumUpgrades(ref int iCurrent, ref int iTotal)
	{
		List<GameDataStoreUpgradeItem> upgrades = GameData.GetInstance().GetStoreData().GetUpgradesByItem(m_ID);

		iCurrent = 0;
		iTotal = 0;

		foreach(GameDataStoreUpgradeItem upgrade in upgrades)
		{
			iCurrent += upgrade.GetCurrentLevel();
			iTotal += upgrade.GetNumLevels();
		}
	}

	public float GetBaseStat(EWeaponStat eStat)
	{
		return m_aBaseStats[(int)eStat];
	}

	public void CalcUpgradedStats()
	{
		// store values of weapon mods first, so the upgrades can be created from it //

		for(int i=0; i<(int)EWeaponModStatType.Count; i++)
		{
			// Each type starts at 1.0 so that mod types this weapon lacks leave stats unscaled.
			m_aModStatValues[i] = 1.0f;

			for(int j=0, jmax=m_WeaponModStats.Count; j<jmax; j++)
			{
				// can't do j % eWeaponModStatType.Count since EWeaponStat has more count than weaponmodstat

				if((int)m_WeaponModStats[j].eType == i)
				{
					// For example, 3 points at 5 percent per point give 15, which makes a Damage
					// value of 1.15 or a Reload value of 0.85.
					float fPercent = (float)m_WeaponModStats[j].iPoints * m_WeaponModStats[j].fPercentPerPoint;

					if(m_WeaponModStats[j].eType == EWeaponModStatType.Reload)
					{
						// 'reload' is lower = faster, so it's the opposite of all the other stats

						m_aModStatValues[i] = 1.0f - fPercent * 0.01f;
					}
					else
					{
						m_aModStatValues[i] = 1.0f + fPercent * 0.01f;
					}
				}
			}
		}
		
		// calculate the final stats by adding and multiplying together all the upgrades //

		GameDataStore store = GameData.GetInstance().GetStoreData();
		
		GameDataStoreUpgradeItem body  = store.GetUpgradeItem("Body",  m_ID);
		GameDataStoreUpgradeItem clip  = store.GetUpgradeItem("Clip",  m_ID);
		GameDataStoreUpgradeItem sights = store.GetUpgradeItem("Sights", m_ID);
		
		for(int i=0; i<(int)EWeaponStat.Count; i++)
		{
			EWeaponStat eStat = (EWeaponStat)i;
			
			// All three arrays are rebuilt from base values on every call, so repeated calls do
			// not compound.
			m_abStatModded[i] = false;
			m_aUpgradedStats[i] = m_aBaseStats[i];
			m_aMaxxedStats[i] = m_aBaseStats[i];
			
			if(body != null)
			{
				// Upgrades are added first and mods then multiply the sum; for example, base 100
				// plus upgrades of 20 with a Damage mod of 1.15 gives 138.
				m_aUpgradedStats[i] += (float)body.GetWeaponStatUpgrade(eStat);
				m_aMaxxedStats[i] += (float)body.GetMaxWeaponStatUpgrade(eStat);
			}
			
			if(clip != null)
			{
				m_aUpgradedStats[i] += (float)clip.GetWeaponStatUpgrade(eStat);
				m_aMaxxedStats[i] += (float)clip.GetMaxWeaponStatUpgrade(eStat);
			}
			
			if(sights != null)
			{
				m_aUpgradedStats[i] += (float)sights.GetWeaponStatUpgrade(eStat);
				m_aMaxxedStats[i] += (float)sights.GetMaxWeaponStatUpgrade(eStat);
			}
			
			// multiply by any mod-stats //
			
			if(eStat == EWeaponStat.Damage)
			{
				float fDamageMod = m_aModStatValues[(int)EWeaponModStatType.Damage];
				
				// Only Damage and Reload are scaled here, and a stat is flagged as modded only
				// when its mod actually changes it.
				if(fDamageMod > 1.0f)
				{
					m_abStatModded[i] = true;
					
					m_aUpgradedStats[i] *= fDamageMod;
					m_aMaxxedStats[i] *= fDamageMod;
				}
			}
			
			if(eStat == EWeaponStat.Reload)
			{
				float fReloadMod = m_aModStatValues[(int)EWeaponModStatType.Reload];
				
				if(fReloadMod < 1.0f)
				{
					// faster

					m_abStatModded[i] = true;
					
					m_aUpgradedStats[i] *= fReloadMod;
					m_aMaxxedStats[i] *= fReloadMod;
				}
			}
		}
	}
			
	public int GetTotalModPoints()
	{
		return m_iModPoints;
	}
	
	public bool IsFullyModded()
	{
		return m_bFullyModded;
	}

	public void CalcTotalModPoints()
	{
		m_iModPoints = 0;

		// Starts true and is cleared by any mod below its cap, so a weapon with no mod stats
		// counts as fully modded.
		m_bFullyModded = true;
		
		for(int i=0, imax=m_WeaponModStats.Count; i<imax; i++)
		{
			m_iModPoints += m_WeaponModStats[i].iPoints;
			
			if(m_WeaponModStats[i].iPoints < m_WeaponModStats[i].iMaxPoints)
			{
				m_bFullyModded = false;
			}
		}
	}

	public float GetWeaponModValue(EWeaponModStatType eStat)
	{
		return m_aModStatValues[(int)eStat];
	}
	
	public List<WeaponModStat> GetModStats()
	{
		return m_WeaponModStats;
	}
	
	public GameDataStoreUpgradeItem GetUpgrade(string strUpgrade)
	{
		GameDataStore store = GameData.GetInstance().GetStoreData();
		
		return store.GetUpgradeItem(strUpgrade, m_ID);
	}

	public float GetUpgradedStat(EWeaponStat eStat)
	{
		return m_aUpgradedStats[(int)eStat];
	}

	// formatted string for in-game display
	public string GetStatString(EWeaponStat eStat)
	{
		switch(eStat)
		{
		case EWeaponStat.Range:
			return string.Format(Text.Get("STR_FORMAT_RANGE_STAT"), m_aUpgradedStats[(int)eStat]);
			
		case EWeaponStat.Zoom:
			return string.Format(Text.Get("STR_FORMAT_ZOOM_STAT"), m_aUpgradedStats[(int)eStat]);
			
		case EWeaponStat.Reload:
			return string.Format(Text.Get("STR_FORMAT_RELOAD_STAT"), m_aUpgradedStats[(int)eStat]);
			
		case EWeaponStat.Damage:
		case EWeaponStat.Clip:
		case EWeaponStat.FakePower:
		default:
			return string.Format(Text.Get("STR_FORMAT_OTHER_STAT"), (int)m_aUpgradedStats[(int)eStat]);
		}
	}
	
	public string GetMaxUpgradeStatBonusString(EWeaponStat eStat)
	{
		// The difference includes mod multipliers because the maxed array was scaled too; a zero
		// difference gives an empty label.
		float fStat = m_aMaxxedStats[(int)eStat] - m_aBaseStats[(int)eStat];
		
		if(fStat == 0.0f)
		{
			return string.Empty;
		}
		
		string strRet = string.Empty;
		
		switch(eStat)
		{
		case EWeaponStat.Damage:
		case EWeaponStat.Clip:
		case EWeaponStat.Range:
		case EWeaponStat.FakePower:
		default:
			// Truncates to int and groups thousands with the current culture's separator; for
			// example, 1234.7 shows as "+1,234" in a comma culture.
			strRet = string.Format("+{0:#,0}", (int)fStat);
			break;
			
		case EWeaponStat.Zoom:
			strRet = string.Format("+{0:F2}", fStat);
			break;
			
		case EWeaponStat.Reload:
			// Reload bonuses are usually negative, so no plus sign is added and F2 supplies the
			// minus sign.
			strRet = string.Format("{0:F2}", fStat);
			break;
		}
		
		return strRet;
	}
	
	public int UnlocksPerkSlot()
	{
		// Tier2 and Tier3 are tested before Tier4, so an ID containing both Tier2 and Tier4
		// returns 1; a non-Premium ID returns 0.
		if(GetID().Contains("Premium"))
		{
			if(GetID().Contains("Tier2") ||
			   GetID().Contains("Tier3"))
			{
				return 1;
			}
			else if(GetID().Contains("Tier4"))
			{
				return 2;
			}
		}
		
		return 0;
	}
	
	public float GetMaxxedStat(EWeaponStat eStat)
	{
		return m_aMaxxedStats[(int)eStat];
	}

	public EWeaponClass GetWeaponClass()
	{
		return m_eWeaponClass;
	}

	public string GetWeaponPrefabName()
	{
		return m_strWeaponPrefab;
	}

	public override string GetName()
	{
		// A plus sign marks any weapon with at least one mod point spent.
		if(m_iModPoints == 0)
		{
			return Text.GetIfSTR(m_Name);
		}
		else
		{
			return Text.GetIfSTR(m_Name) + "+";
		}
	}

	public bool IsUnlockedAtStart()
	{
		return m_bUnlockedAtStart;
	}
	
	public int GetLockedUntilLevel()
	{
		return m_iLockedUntilLevel;
	}

	public GameDataChallenge GetLockedUntilChallenge()
	{
		return m_LockedUntilChallenge;
	}

	public bool IsChallengeLocked()
	{
		if(m_LockedUntilChallenge == null)
		{
			// no lock
			
			return false;
		}

		// locked until the challenge is completed
		
		return (!m_LockedUntilChallenge.IsCompleted());
	}
	
	public bool IsLevelLocked()
	{
		// lock is incremented on current level, because player won't be starting at level-0
		
		int iPlayerLevel = 1 + GameData.GetInstance().GetPlayerData().GetCurrentLevel();

		return (iPlayerLevel < m_iLockedUntilLevel);
	}

	public override bool CheckIfDelivered()
	{
		// Returns true only on the call where delivery first completes; a weapon already delivered
		// returns false. On that first completion it becomes the player's active weapon for its
		// class and player data is saved.
		bool bReturn = m_Delivery.IsDelivered();
		
		if(!bReturn)
		{
			m_Delivery.CheckIfDelivered();
			
			bool bJustDelivered = m_Delivery.IsDelivered();
			
			if(bJustDelivered)
			{
				// newly delivered - set as active weapon in player data for this class

				GameDataPlayer player = GameData.GetInstance().GetPlayerData();

				player.SetActiveWeapon(this);

				player.Save();
			}
			
			return bJustDelivered;
		}
		
		return false;
	}
	
	public bool DeliveredToPlayer()
	{
		return m_Delivery.IsDelivered();
	}

	public bool IsFullyUpgraded()
	{
		GameDataStoreUpgradeItem body, sights, clip;
		
		body = GetUpgrade("Body");
		clip = GetUpgrade("Clip");
		sights = GetUpgrade("Sights");
		
		// A missing upgrade slot counts as complete, so a weapon with no upgrade items is fully
		// upgraded.
		if(body != null && body.GetCurrentLevel() < body.GetNumLevels())
		{
			return false;
		}
		
		if(clip != null && clip.GetCurrentLevel() < clip.GetNumLevels())
		{
			return false;
		}
		
		if(sights != null && sights.GetCurrentLevel() < sights.GetNumLevels())
		{
			return false;
		}
		
		return true;
	}

	public int GetModAllCoinCost()
	{
		int iCoins = 0;
		
		for(int i=0; i<m_WeaponModStats.Count; i++)
		{
			int iCurrentPoints = m_WeaponModStats[i].iPoints;
			// Point j is priced at Lerp(min, max, j / iMaxPoints) and rounded to a multiple of
			// RoundToNearest. For example, with 5 max points, min 100, max 500, rounding to 10 and
			// no points yet, j runs 0 to 4 for 100+200+300+400+500 = 1500. A cap of 1 prices its
			// single point at min, and a cap of 0 adds nothing.
			int iMaxPoints = (m_WeaponModStats[i].iMaxPoints - 1);	// -1, so that the last point is at 100 percent
			
			for(int j=iCurrentPoints; j<=iMaxPoints; j++)
			{
				float fPercent = (iMaxPoints > 0) ? (float)j / (float)(iMaxPoints) : 0.0f;
				
				float fCoins = Mathf.Lerp((float)m_iModCoinCostMin, (float)m_iModCoinCostMax, fPercent);
				
				fCoins /= (float)m_iModCoinCostRoundTo;
				
				iCoins += Mathf.RoundToInt(fCoins) * m_iModCoinCostRoundTo;
			}
		}
		
		return iCoins;
	}

	public int GetModAllCost()
	{
		int iCost = 0;
		
		for(int i=0; i<m_WeaponModStats.Count; i++)
		{
			int iCurrentPoints = m_WeaponModStats[i].iPoints;
			int iMaxPoints = (m_WeaponModStats[i].iMaxPoints);
			
			for(int j=iCurrentPoints; j<iMaxPoints; j++)
			{
				// (j+1)/2 is integer division, so the points from j=0 to j=4 cost 1, 3, 3, 5 and
				// 5, which totals 17 for a 5-point mod.
				int iPointCost = (int)(1 + Math.Floor((double)((j+1) / 2)) * 2);

				iCost += iPointCost;
			}
		}
		
		return iCost;
	}
	
	public int GetModCoinCost(EWeaponModStatType eType)
	{
		for(int i=0; i<m_WeaponModStats.Count; i++)
		{
			if(m_WeaponModStats[i].eType == eType)
			{
				// Prices the next point exactly as one step of GetModAllCoinCost. Only the first
				// mod of the matching type is used, and a type the weapon lacks returns 0.
				float fPercent = (m_WeaponModStats[i].iMaxPoints > 1) ? (float)m_WeaponModStats[i].iPoints / (float)(m_WeaponModStats[i].iMaxPoints - 1) : 0.0f;
				
				float fCoins = Mathf.Lerp((float)m_iModCoinCostMin, (float)m_iModCoinCostMax, fPercent);
				
				fCoins /= (float)m_iModCoinCostRoundTo;
				
				int iCoins = Mathf.RoundToInt(fCoins) * m_iModCoinCostRoundTo;
				
				return iCoins;
			}
		}
		
		return 0;
	}
	
	public int GetModCost(EWeaponModStatType eType)
	{
		for(int i=0; i<m_WeaponModStats.Count; i++)
		{
			if(m_WeaponModStats[i].eType == eType)
			{
				// Uses the same per-point formula as GetModAllCost, evaluated at the current point
				// count.
				int iPointCost = (int)(1 + Math.Floor((double)((m_WeaponModStats[i].iPoints + 1) / 2)) * 2);

				return iPointCost;
			}
		}
		
		return 0;
	}
}

/// <summary>
/// Holds one mod: its type, its percent gain per point, its point cap and the points spent on it.
/// </summary>
public class WeaponModStat
{
	public EWeaponModStatType	eType;
	public float				fPercentPerPoint;
	public int					iMaxPoints;
	public int					iPoints;

	public WeaponModStat()
	{
		// Count marks the type as not yet set.
		eType = EWeaponModStatType.Count;
	}
	
	public void SetStatType(string strStat)
	{
		for(int i=0; i<(int)EWeaponModStatType.Count; i++)
		{
			// Matching is an exact, case-sensitive comparison with enum member names.
			if(((EWeaponModStatType)i).ToString() == strStat)
			{
				eType = (EWeaponModStatType)i;
			}
		}

		DebugUtil.Assert(eType != EWeaponModStatType.Count, "Stat type '" + strStat + "' not recognized!");
	}

	public void Load(string strKeyPrefix)
	{
		// A key that was never saved loads as 0 points.
		iPoints = GameData.LoadInt(strKeyPrefix + eType.ToString(), 0);
	}

	public void Save(string strKeyPrefix)
	{
		GameData.SaveInt(strKeyPrefix + eType.ToString(), iPoints);
	}
}
