/// <summary>
/// Owns one GameDataPerk per EPerk value, indexed by the enum's integer, and passes the save, load,
/// unlock and per-stage calls on to each of them. The constructor needs store data already loaded,
/// because it looks up each perk item by the enum's name. Before a stage, PreparePerks resets each
/// perk and applies the challenge's allowed list. Once the player has picked, EquipSelected equips
/// the selected perks and resets the rest.
/// </summary>
public class GameDataPerks
{
	private const int NUM_PERKS = 7;
	
	private	GameDataPerk[]		m_aPerks = new GameDataPerk[NUM_PERKS];
	
	public GameDataPerks()
	{
		GameDataStore storeData = GameData.GetInstance().GetStoreData();
		for ( int i=0; i<NUM_PERKS; ++i )
		{
			EPerk ePerk = (EPerk)i;
			GameDataStorePerkItem perkItem = storeData.GetPerk( ePerk.ToString() );
			DebugUtil.Assert( perkItem != null, "Perk data for '" + ((EPerk)i).ToString() + "' not present in StoreData.xml!" );
			
			m_aPerks[i] = new GameDataPerk( ePerk, perkItem );
		}
	}
	
	public void Load()
	{
		for ( int i = 0; i < NUM_PERKS; ++i )
		{
			m_aPerks[i].Load();
		}
	}
	
	public void Save()
	{
		for ( int i = 0; i < NUM_PERKS; ++i )
		{
			m_aPerks[i].Save();
		}		
	}
	
	public void CheckIfUnlocked()
	{
		for ( int i = 0; i < NUM_PERKS; ++i )
		{
			m_aPerks[i].CheckIfUnlocked();
		}		
	}	
	
	public void PreparePerks( GameDataChallenge c )
	{	
		// First check for perk deliveries
		GameData.GetInstance().GetStoreData().CheckForDeliveries();
		
		for ( int i=0; i<NUM_PERKS; ++i )
		{
			m_aPerks[i].CheckIfUnlocked();
			// Reset clears the allowed flag, so it has to run before SetAllowed or every perk
			// would end up disallowed.
			m_aPerks[i].Reset();
			m_aPerks[i].SetAllowed( c.IsPerkAllowed((EPerk)i) );
			m_aPerks[i].SetSelected( false );
		}
	}
	
	public void OnStageEnd()
	{
		for ( int i=0; i<NUM_PERKS; ++i )
		{
			m_aPerks[i].OnStageEnd();
		}		
	}
	
	public void EquipSelected()
	{
		for ( int i=0; i<NUM_PERKS; ++i )
		{
			if ( m_aPerks[i].IsSelected() )
			{
				m_aPerks[i].Equip();
			}
			else
			{
				m_aPerks[i].Reset();
			}
		}		
	}
	
	public GameDataPerk GetPerk( EPerk ePerk )
	{
		// EPerk values outside 0..6 fall outside the array and throw.
		return m_aPerks[(int)ePerk];
	}
	
	public bool AreAllPerksUsed()
	{
		bool bAllPerksUsed = true;
		for ( int i = 0; i < NUM_PERKS; ++i )
		{
			// Coming-soon perks are skipped; the loop stops at the first available perk never
			// bought.
			if (!m_aPerks[i].IsComingSoon())
				bAllPerksUsed = bAllPerksUsed && m_aPerks[i].EverBought();
			
			if ( ! bAllPerksUsed )
				break;
		}
		
		return bAllPerksUsed;
	}
	
	public int GetNumSelected()
	{
		int iNumSelected = 0;
		for ( int i=0; i<NUM_PERKS; ++i )
		{
			if ( m_aPerks[i].IsSelected() )
			{
				++iNumSelected;
			}
		}
		
		return iNumSelected;
	}

	public int GetNumSelectable()
	{
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		return playerData.GetNumPerkSlots();
	}
	
	public int GetSelectedPerkCost()
	{
		int iPerkCost = 0;
		for ( int i = 0; i < NUM_PERKS; ++i )
		{
			if ( m_aPerks[i].IsSelected() )
			{
				iPerkCost += m_aPerks[i].GetPrice();
			}
		}
		
		return iPerkCost;
	}
}
