/*
 * Represents one condition the player must meet: either a perk at a minimum level, or a stat of
 * the active weapon in a class reaching a threshold. Check evaluates it against current store and
 * player data, the text and icon getters describe it for the UI, and JumpToUpgrade opens the
 * screen most likely to help meet it. The constructor used decides m_bIsPerk; class, stat and
 * value are set only for weapon requirements, and the stat getters assert against perk use. Reload
 * is compared in reverse throughout, because a lower reload is better.
 */
using System;

public class GameDataWeaponRequirement
{
	private bool					m_bIsPerk;
	private bool					m_bRequired;

	private EPerk					m_ePerk;
	private int					m_iPerkLevel;
	
	private EWeaponClass				m_eClass;
	private EWeaponStat				m_eStat;
	private float					m_fValue;

	public GameDataWeaponRequirement(EWeaponClass eClass, EWeaponStat eStat, float fValue, bool bRequired)
	{
		m_eClass = eClass;
		m_eStat = eStat;
		m_fValue = fValue;
		m_bRequired = bRequired;
		m_bIsPerk = false;
	}

	public GameDataWeaponRequirement(EPerk ePerk, int iLevel)
	{
		m_ePerk = ePerk;
		m_iPerkLevel = iLevel;
		m_bIsPerk = true;
		// Perk requirements are always marked as required.
		m_bRequired = true;
	}

	public bool Check()
	{
		// perk requirement //

		if(m_bIsPerk)
		{
			GameDataStorePerkItem perkItem = GameData.GetInstance().GetStoreData().GetPerk(m_ePerk.ToString());

			if(perkItem == null)
			{
				// A perk the store cannot find counts as unmet.
				return false;
			}

			bool bRetval = perkItem.GetCurrentLevel() >= m_iPerkLevel;

			return bRetval;
		}

		// weapon data requirement //
		
		GameDataStoreWeaponItem weapon = GameData.GetInstance().GetPlayerData().GetActiveWeapon(m_eClass);
		
		if(weapon == null)
		{
			// Having no active weapon in the class counts as unmet.
			return false;
		}
		
		// Reads the cached upgraded stat, so the result reflects the last CalcUpgradedStats call.
		float fStat = weapon.GetUpgradedStat(m_eStat);
		
		bool bRetv = false;
		
		if(m_eStat == EWeaponStat.Reload)
		{
			// reload is lower is better
			
			bRetv = fStat <= m_fValue;
		}
		else
		{
			bRetv = fStat >= m_fValue;
		}
		
		return bRetv;
	}
	
	public string GetRecommendationText()
	{
		string strClass = GameDataChallenge.GetWeaponClassName(m_eClass).ToUpper();

		switch(m_eStat)
		{
		case EWeaponStat.Damage:
			return string.Format(Text.Get("STR_RECOMMENDED_DAMAGE_STAT"), strClass, m_fValue);
			
		case EWeaponStat.Clip:
			return string.Format(Text.Get("STR_RECOMMENDED_CLIP_STAT"), strClass, m_fValue);
			
		case EWeaponStat.Range:
			return string.Format(Text.Get("STR_RECOMMENDED_RANGE_STAT"), strClass, m_fValue);
			
		case EWeaponStat.Zoom:
			return string.Format(Text.Get("STR_RECOMMENDED_ZOOM_STAT"), strClass, m_fValue);
			
		case EWeaponStat.Reload:
			return string.Format(Text.Get("STR_RECOMMENDED_RELOAD_STAT"), strClass, m_fValue);
		}
		
		// Stats outside these five, such as FakePower, give empty text.
		return string.Empty;
	}
	
	public void JumpToUpgrade(UIScreenManager screenMgr)
	{
		GameDataStoreWeaponItem weapon = GameData.GetInstance().GetPlayerData().GetActiveWeapon(m_eClass);
		
		// Goes to the details page only when the weapon's fully maxed stat would meet the
		// threshold; otherwise it falls through to weapon selection.
		if(m_bIsPerk == false && weapon != null && StatIsGreaterOrEqual(m_eStat, weapon.GetMaxxedStat(m_eStat), m_fValue))
		{
			EWeaponDetailsView eView = EWeaponDetailsView.NoSelection;
			
			GameDataStore store = GameData.GetInstance().GetStoreData();

			GameDataStoreUpgradeItem bodyUpgradeItem  = store.GetUpgradeItem("Body" , weapon.GetID());
			GameDataStoreUpgradeItem sightsUpgradeItem = store.GetUpgradeItem("Sights", weapon.GetID());
			GameDataStoreUpgradeItem clipUpgradeItem  = store.GetUpgradeItem("Clip" , weapon.GetID());
			
			int iBody = (bodyUpgradeItem == null ? 0 : bodyUpgradeItem.GetStatUpgradeScore(m_eStat));
			int iClip = (clipUpgradeItem == null ? 0 : clipUpgradeItem.GetStatUpgradeScore(m_eStat));
			int iSight = (sightsUpgradeItem == null ? 0 : sightsUpgradeItem.GetStatUpgradeScore(m_eStat));
			
			// Picks the slot with the highest positive score; ties keep the earlier slot in the
			// order Body, Clip, Sights, and all-zero scores leave NoSelection.
			int iUpgradeHighest = 0;
			
			if(iBody > iUpgradeHighest)
			{
				iUpgradeHighest = iBody;
				eView = EWeaponDetailsView.BodyUpgrade;
			}
			
			if(iClip > iUpgradeHighest)
			{
				iUpgradeHighest = iClip;
				eView = EWeaponDetailsView.ClipUpgrade;
			}
			
			if(iSight > iUpgradeHighest)
			{
				iUpgradeHighest = iSight;
				eView = EWeaponDetailsView.SightsUpgrade;
			}
			
			// req is reachable with upgrades - jump to weapon details page to show them
			
			UIScreen_WeaponDetails.GetInstance().SetWeapon(weapon, eView, this);
			
			screenMgr.ActivateScreen("WeaponDetails", EUIScreenActivate.Normal);
		}
		else
		{
			if(m_bIsPerk)
			{
				// Passes Count instead of a class, because a perk requirement has no weapon class.
				UIScreen_WeaponSelect.GetInstance().SetWeaponClass(EWeaponClass.Count);
				
				screenMgr.ActivateScreen("WeaponSelect", EUIScreenActivate.Normal);
			}
			else
			{
				UIScreen_WeaponSelect.GetInstance().SetWeaponClass(m_eClass);
				
				screenMgr.ActivateScreen("WeaponSelect", EUIScreenActivate.Normal);
			}
		}
	}
	
	/// <summary>
	/// Means "at least as good"; for Reload, 1.2 against 1.5 returns true.
	/// </summary>
	public bool StatIsGreaterOrEqual(EWeaponStat eStat, float fA, float fB)
	{
		if(eStat == EWeaponStat.Reload)
		{
			return fA <= fB;
		}
		else
		{
			return fA >= fB;
		}
	}
	
	public bool IsRequired()
	{
		return m_bRequired;
	}

	public EWeaponClass GetClass()
	{
		DebugUtil.Assert(m_bIsPerk == false, "This requirement is for a perk, not a weapon!");

		return m_eClass;
	}
	
	public bool IsPerk()
	{
		return m_bIsPerk;
	}

	public int GetReqdPerkLevel()
	{
		return m_iPerkLevel;
	}

	public GameDataStorePerkItem GetStorePerk()
	{
		GameDataStorePerkItem perkItem = GameData.GetInstance().GetStoreData().GetPerk(m_ePerk.ToString());

		return perkItem;
	}
	
	public string GetStatName()
	{
		DebugUtil.Assert(m_bIsPerk == false, "This requirement is for a perk, not a weapon!");

		switch(m_eStat)
		{
		case EWeaponStat.Damage:
			return Text.Get("STR_WEAPONUI_DAMAGE");
			
		case EWeaponStat.Range:
			return Text.Get("STR_WEAPONUI_RANGE");

		case EWeaponStat.Clip:
			return Text.Get("STR_WEAPONUI_CLIPSIZE");

		case EWeaponStat.Reload:
			return Text.Get("STR_WEAPONUI_RELOAD");
			
		case EWeaponStat.Zoom:
			return Text.Get("STR_WEAPONUI_ZOOM");
		}
		
		return string.Empty;
	}
	
	public string GetStatValueString()
	{
		DebugUtil.Assert(m_bIsPerk == false, "This requirement is for a perk, not a weapon!");

		switch(m_eStat)
		{
		case EWeaponStat.Damage:
			return string.Format(Text.Get("STR_FORMAT_OTHER_STAT"), m_fValue);
			
		case EWeaponStat.Range:
			return string.Format(Text.Get("STR_FORMAT_RANGE_STAT"), m_fValue);
			
		case EWeaponStat.Clip:
			return string.Format(Text.Get("STR_FORMAT_OTHER_STAT"), m_fValue);
			
		case EWeaponStat.Reload:
			return string.Format(Text.Get("STR_FORMAT_RELOAD_STAT"), m_fValue);
			
		case EWeaponStat.Zoom:
			return string.Format(Text.Get("STR_FORMAT_ZOOM_STAT"), m_fValue);
		}
		
		return string.Empty;
	}
	
	public string GetStatIcon()
	{
		DebugUtil.Assert(m_bIsPerk == false, "This requirement is for a perk, not a weapon!");

		switch(m_eStat)
		{
		case EWeaponStat.Damage:
			return "WeaponStat_Damage";
			
		case EWeaponStat.Range:
			return "WeaponStat_Range";
			
		case EWeaponStat.Clip:
			return "WeaponStat_Clip";
			
		case EWeaponStat.Reload:
			return "WeaponStat_Reload";
			
		case EWeaponStat.Zoom:
			return "WeaponStat_Sights";
		}
		
		return string.Empty;
	}
}
