/*
 * Tracks one perk's persistent ownership data and its per-stage state, reading prices, durations
 * and quantities from its store item. Load and Save keep the unlocked flag, the ever-bought flag
 * and the owned count m_perkNum under "PerkData.<perk>.<field>" keys. Before a stage the owner
 * calls CheckIfUnlocked and Reset, then Equip takes up to the store quantity from the owned count.
 * During play, DecrementEquippedQuantity spends uses, while Activate and Update run the timer of
 * timed perks.
 */
using UnityEngine;


public class GameDataPerk
{
	EPerk						m_ePerk;
	EPerkActivateType			m_eActivateType;
	GameDataStorePerkItem		m_StorePerk;
	bool						m_bIsUnlocked;
	bool						m_bIsSelected;
	bool						m_bIsEquipped;
	bool						m_bIsActive;
	int							m_iQuantityLeft;
	float						m_fTimeLeft;
	bool						m_bThrowing;
	float						m_fDuration;
	bool						m_bBoughtAtLeastOnce;
	int							m_perkNum;
	
	bool						m_bIsAllowed = true;
	
	public GameDataPerk( EPerk ePerk, GameDataStorePerkItem storePerk )
	{
		m_StorePerk = storePerk;
		m_ePerk = ePerk;
		// Perks without an unlock challenge start unlocked; Load later replaces this with the
		// saved value, which defaults to false.
		m_bIsUnlocked = m_StorePerk.GetUnlockChallengeName() == string.Empty ? true : false;
	}
	
	public void Load()
	{
		string key = "PerkData."+m_ePerk.ToString()+".m_bIsUnlocked";
		m_bIsUnlocked = GameData.LoadBool(key, false);

		key = "PerkData."+m_ePerk.ToString()+".m_bBoughtAtLeastOnce";
		m_bBoughtAtLeastOnce = GameData.LoadBool(key, false);
		
		key = "PerkData."+m_ePerk.ToString()+".m_perkNum";
		m_perkNum = GameData.LoadInt(key, 0);
	}
	
	public void Save()
	{
		string key = "PerkData."+m_ePerk.ToString()+".m_bIsUnlocked";
		
		GameData.SaveBool(key, m_bIsUnlocked);
		
		key = "PerkData."+m_ePerk.ToString()+".m_bBoughtAtLeastOnce";
		GameData.SaveBool(key, m_bBoughtAtLeastOnce);
		
		key = "PerkData."+m_ePerk.ToString()+".m_perkNum";
		GameData.SaveInt(key, m_perkNum);
	}
	
	/// <summary>
	/// Coming-soon perks are locked. A perk with an unlock challenge needs at least one star on it,
	/// or counts as unlocked when that challenge is not found; any other perk is unlocked.
	/// </summary>
	public void CheckIfUnlocked()
	{
		if(m_StorePerk.IsComingSoon())
		{
			m_bIsUnlocked = false;
		}
		else if ( m_StorePerk.GetUnlockChallengeName() != string.Empty )
		{
			GameDataChallenge unlockChallenge = GetUnlockChallenge();
			//only attempt to unlock if we've got the unlock challenge.  Otherwise, this is a server-unlocked item
			//and evaluating to true here will overwrite what the server gives us.
			if ( unlockChallenge != null )
			{
				m_bIsUnlocked = unlockChallenge.GetBestStars() > 0;
			}
			else
			{
				m_bIsUnlocked = true;
			}
		}
		else
		{
			m_bIsUnlocked = true;
		}
	}
	
	public GameDataChallenge GetUnlockChallenge()
	{
		GameDataChallenge unlockChallenge = GameData.GetInstance().FindChallengeByID( m_StorePerk.GetUnlockChallengeName(), false );
		return unlockChallenge;
	}
	
	/// <summary>
	/// Clears per-stage state only, including the allowed flag, so SetAllowed must follow; the
	/// unlock flag, bought flag and owned count are kept.
	/// </summary>
	public void Reset()
	{
		m_bIsAllowed = false;
		m_bIsEquipped = false;
		m_bIsActive = false;
		m_bIsSelected = false;
		m_iQuantityLeft = 0;
		m_fTimeLeft = 0.0f;
		m_bThrowing = false;
	}
	
	public void OnStageEnd()
	{
		m_fTimeLeft = 0;
		m_bThrowing = false;
	}
	
	public void Equip()
	{
		m_bIsEquipped = true;
		
		// Equipped uses are the smaller of the owned count and the quantity stat, so owning 5 with
		// a quantity of 3 equips 3.
		m_iQuantityLeft = MathUtil.Min(m_perkNum, (int)m_StorePerk.GetCurrentStatValue( EPerkStat.Quantity ));
		m_fDuration = m_StorePerk.GetCurrentStatValue( EPerkStat.Duration ); 
		
		m_bBoughtAtLeastOnce = true; // Set to true after we've equipped it for the first time
							  //, but BEFORE we write a save file.
	}
	
	public int GetEquippedQuantity()
	{
		return m_iQuantityLeft;
	}
	
	public void DecrementEquippedQuantity()
	{
		// The analytics use event fires only while at least one use remains before the decrement.
		if (m_iQuantityLeft-1 >= 0)
			Umeng.GA.Use(m_StorePerk.GetName(), 1, m_StorePerk.GetPerkPrice());
		
		m_iQuantityLeft = MathUtil.Max( 0, m_iQuantityLeft-1 );
		
		// Taking the larger result means a quantity stat of 1 or more lowers the owned count by
		// one per use: 5 with quantity 3 gives max(2, 4) = 4. The count is floored at 0.
		m_perkNum = MathUtil.Max(m_perkNum - (int)(m_StorePerk.GetCurrentStatValue(EPerkStat.Quantity)), m_perkNum -1);
		if(m_perkNum < 0)
			m_perkNum = 0;
	}
	
	/// <summary>
	/// Adds uses without touching the owned count, and marks the perk allowed, selected and
	/// equipped.
	/// </summary>
	public void IncrementEquippedQuantity( int iCount = 1 )
	{
		m_bIsAllowed = true;
		m_bIsSelected = true;
		m_bIsEquipped = true;
		m_fDuration = m_StorePerk.GetCurrentStatValue( EPerkStat.Duration );
		
		m_iQuantityLeft += iCount;
	}
	
	public void Activate()
	{
		DebugUtil.Assert( m_fDuration > 0, "Duration is <=0.0f. Not a timed perk?" );
		m_bIsActive = true;
		m_fTimeLeft = m_fDuration;
	}
	
	/// <summary>
	/// Counts the timer down by the given unscaled delta, clamps it to 0 on expiry and returns
	/// whether the perk is still active.
	/// </summary>
	public bool Update( float fUnscaledDeltaTime )
	{
		if ( m_bIsActive )
		{
			m_fTimeLeft -= fUnscaledDeltaTime;
			if ( m_fTimeLeft <= 0 )
			{
				m_fTimeLeft = 0;
				m_bIsActive = false;
			}
		}
		
		return m_bIsActive;
	}
	
	public float GetNormalizedTimeLeft()
	{
		// Falls from 1 right after Activate to 0 on expiry; the divisor is set only by Equip or
		// IncrementEquippedQuantity.
		return m_fTimeLeft / m_fDuration;
	}
	
	public GameDataStorePerkItem GetStoreItem()
	{
		return m_StorePerk;
	}
	
	public void SetAllowed( bool bAllowed )
	{
		m_bIsAllowed = bAllowed;
	}
	
	public bool IsAllowed()
	{
		return m_bIsAllowed;
	}
	
	public void SetSelected( bool bSelected )
	{
		m_bIsSelected = bSelected;
	}
	
	public bool IsSelected()
	{
		return m_bIsSelected;
	}
	
	public bool IsActive()
	{
		return m_bIsActive;
	}
	
	public float GetDuration()
	{
		return m_fDuration;
	}
		
	public float GetTimeLeft()
	{
		return m_fTimeLeft;
	}
	
	public void SetTimeLeft( float fTimeLeft )
	{
		m_fTimeLeft = fTimeLeft;
	}
	
	public bool IsUnlocked()
	{
		// The unlock cheat unlocks every perk except coming-soon ones.
		return m_bIsUnlocked || (!IsComingSoon() && GameData.GetInstance().GetUnlockCheat());
	}
	
	public bool IsThrowing()
	{
		return m_bThrowing;
	}
	
	public void SetThrowing( bool bThrowing )
	{
		m_bThrowing = bThrowing;
	}
	
	
	// Retrieve relevant Store Item Data:
	
	public bool IsComingSoon()
	{
		return m_StorePerk.IsComingSoon();
	}
		
	public string GetName()
	{
		return m_StorePerk.GetName();
	}
	
	public string GetDescription()
	{
		return m_StorePerk.GetDescription();
	}
	
	public string GetIconName()
	{
		return m_StorePerk.GetIconName();
	}
		
	public int GetPrice()
	{
		return m_StorePerk.GetPerkPrice();
	}
	
	public bool IsTapToActivate()
	{
		return (m_StorePerk.GetActivateType() == EPerkActivateType.Activate);
	}
	
	public int GetInitialQuantity()
	{
		return (int)m_StorePerk.GetCurrentStatValue( EPerkStat.Quantity );
	}
	
	public bool EverBought()
	{
		return m_bBoughtAtLeastOnce;
	}
	
	public int GetPerkNum()
	{
		return m_perkNum;
	}
	
	public void SetPerkNum(int num)
	{
		m_perkNum = num;
	}
}
