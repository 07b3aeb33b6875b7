using UnityEngine;
using System.Collections.Generic;

public class WeaponEntry
{
	public GameDataStoreWeaponItem	m_storeItem;
	public int 						m_tier;
	public int 						m_priority;
	
	public WeaponEntry(GameDataStoreWeaponItem storeItem, int tier, int priority)
	{
		m_storeItem = storeItem;
		m_tier = tier;
		m_priority = priority;
	}
}

/// <summary>
/// Sorts by ascending priority, so index 0 is the preferred weapon. List.Sort is not stable, so
/// entries with equal priority end up in no fixed order.
/// </summary>
public class WeaponEntryOrder : IComparer<WeaponEntry>
{
	int IComparer<WeaponEntry>.Compare(WeaponEntry x, WeaponEntry y)
	{
		if(x.m_priority < y.m_priority)
		{
			return -1;
		}
		else if(x.m_priority > y.m_priority)
		{
			return 1;
		}
		return 0;
	}
}

public enum DealType
{
	Normal,
	Upgrade
}

public class WeaponDeal
{
	public DealType m_dealType;
	public int m_tier; // Tier of weapon to show
	public int 		m_price;
	public int		m_coinAward;
	public double	m_saving;	// As a percentage
	public int		m_switchPlayerLevel;
	public int		m_switchScene;
	public string	m_switchSceneFriendlyName;
	public int		m_coolDownPurchased;
	public int		m_coolDownRejected;
	
	/// <summary>
	/// The mapping is positional. switchPlayerLevel lands in m_coolDownPurchased, switchScene lands
	/// in both m_switchScene and m_coolDownRejected, and the last argument lands in
	/// m_switchPlayerLevel.
	/// </summary>
	public WeaponDeal(DealType type, int tier, int price, int coinAward, double saveAmount, int switchPlayerLevel, int switchScene, string switchSceneFriendlyName, int playerLevel)
	{
		m_dealType = type;
		m_tier = tier;
		m_price = price;
		m_coinAward = coinAward;
		m_saving = saveAmount;
		m_switchPlayerLevel = playerLevel;
		m_switchScene = switchScene;
		m_switchSceneFriendlyName = switchSceneFriendlyName;
		m_coolDownPurchased = switchPlayerLevel;
		m_coolDownRejected = switchScene;
	}
}

public static class WeaponDealManager 
{
	/// <summary>
	/// This is indexed by (int)EWeaponClass, so the order must match that enum.
	/// SetWeaponClassAsPriority assumes exactly one entry holds 0.
	/// </summary>
	public static int m_defaultCooldown = 5;
	
	// Note 1 : Priority of each weapon class. 0 represents highest priority
	private static int[] s_weaponClassPriority = new int[]
	{
		2, // Brawler
		0, // Dasher
		3, // Locker
		1  // Shooter
	};
	
	// Note 3 : Two sets of weapon deals. One for players not yet pained (isPaying), one for players who have paid (isSpecialAgent)
	// Note 6 : Refined deals from playtests
	public static WeaponDeal[] s_nonPayingDeals = new WeaponDeal[]
	{
		new WeaponDeal(DealType.Normal,  1, 15,  0, 50.0,   5, 10, "StablesBoss",           5),  
		new WeaponDeal(DealType.Upgrade, 1, 30,  0, 50.0,   5, 10, "FarmSpitterIntro",       10),
		new WeaponDeal(DealType.Normal,  2, 35,  0, 55.0,   5, 9,  "CanyonMouthRocketScience",15),
		new WeaponDeal(DealType.Upgrade, 2, 95,  0, 40.0,   5, 9,  "CanyonMinesI",            20),
		new WeaponDeal(DealType.Normal,  3, 60,  0, 60.0,   4, 8,  "DysonDamTitan",             26),
		new WeaponDeal(DealType.Upgrade, 3, 105, 0, 70.0,   4, 8,  "StablesVI",                  31),
		new WeaponDeal(DealType.Normal,  4, 450, 0, 50.0,   4, 7,  "TunnelsBoss",                32),
		new WeaponDeal(DealType.Upgrade, 4, 600, 0, 50.0,   4, 7,  "TunnelsV",                  50)
	};
		
	/// <summary>
	/// Array indices are the keys for stored rejection counts, so reordering these tables changes
	/// what saved counts refer to. DetermineDealPaying also expects tiers in ascending order.
	/// </summary>
	public static WeaponDeal[] s_payingDeals = new WeaponDeal[]
	{
		new WeaponDeal(DealType.Normal,  1, 15,  2000,  50.0,  5, 10, "StablesBoss",           5),  
		new WeaponDeal(DealType.Upgrade, 1, 32,  4000,  45.0,  5, 10, "FarmSpitterIntro",       10),
		new WeaponDeal(DealType.Normal,  2, 40,  7000,  50.0,  5, 9,  "CanyonMouthRocketScience",15),
		new WeaponDeal(DealType.Upgrade, 2, 90,  12000, 45.0,  5, 9,  "CanyonMinesI",            20),
		new WeaponDeal(DealType.Normal,  3, 80,  18000, 50.0,  5, 8,  "DysonDamTitan",             26),
		new WeaponDeal(DealType.Upgrade, 3, 180, 30000, 50.0,  5, 8,  "StablesVI",                  31),
		new WeaponDeal(DealType.Normal,  4, 95,  50000, 50.0,  4, 7,  "TunnelsBoss",                32),
		new WeaponDeal(DealType.Upgrade, 4, 320, 80000, 50.0,  5, 7,  "TunnelsV",                  50)

	};

	private static List<WeaponEntry> s_avaialblePremiumWeapons = new List<WeaponEntry>();
	private static int s_maxRejections = 3;

	public static string m_LastLevelCompleted = string.Empty; // Need this for checking platform hasn't changed

	// Note 2: Call this method to get a deal, using the rules denoted in the design spec
	public static DealInterstitialDetails GetDealDetails()
	{
		int dealCooldown = GameData.GetInstance().GetPlayerData().GetDealCooldown();

		// A deal is only offered once the cooldown has reached zero or below.
		if (dealCooldown <= 0)
		{
			// Note 1: Check which weapons are available to be purchased
			DetermineAvailablePremiumWeapons();
			
			WeaponDeal dealDetails = null;
			WeaponEntry weaponDetails = null;

			bool isPaying = GameData.GetInstance().IsSpecialAgent();
			DetermineDealPaying(out dealDetails, out weaponDetails, isPaying);

			if (dealDetails == null || weaponDetails == null)
			{
				return null;
			}

			string title = string.Empty;
			string text = string.Empty;
			string award = string.Empty;

			string weaponName = weaponDetails.m_storeItem.GetName();
			string weaponClass = GameDataChallenge.GetWeaponClassName(weaponDetails.m_storeItem.GetWeaponClass()).ToLower();
			bool bIsUpgrade = dealDetails.m_dealType == DealType.Upgrade;
			string save = string.Format(Text.Get("STR_PERCENTSAVING"), dealDetails.m_saving);
			// Differentiate between paying and non-paying interstitials here
			if (isPaying == true)
			{
				text = bIsUpgrade == true ? Text.Get("STR_UJ_FLASHDEAL_PAYER_UPGRADED_TITLE") : Text.Get("STR_UJ_FLASHDEAL_PAYER_TITLE");
				// Format arguments: {0} is the weapon name, {1} is the lower-case class name and
				// {2} is the price.
				title = string.Format(bIsUpgrade == true ? Text.Get("STR_UJ_FLASHDEAL_PAYER_UPGRADED_1")
										: Text.Get("STR_UJ_FLASHDEAL_PAYER_1"), weaponName, weaponClass, dealDetails.m_price);
				award = string.Format("+ {0}", Text.Currency(dealDetails.m_coinAward, ECurrencyType.Cash, true));
			}
			else
			{
				text = bIsUpgrade == true ? Text.Get("STR_UJ_FLASHDEAL_NONPAYER_UPGRADED_TITLE") : Text.Get("STR_UJ_FLASHDEAL_NONPAYER_TITLE");
				title = string.Format(bIsUpgrade == true ? Text.Get("STR_UJ_FLASHDEAL_NONPAYER_UPGRADED_1") 
										: Text.Get("STR_UJ_FLASHDEAL_NONPAYER_1"), weaponName, weaponClass, dealDetails.m_price);
			}

			return new DealInterstitialDetails(text, title, save, award, weaponDetails.m_storeItem, dealDetails, isPaying, bIsUpgrade);
		}

		return null;
	}

	private static void DetermineDealPaying(out WeaponDeal dealDetails, out WeaponEntry weaponDetails, bool isPaying)
	{
		// Note 1: Screen weapons in s_avaialblePremiumWeapons.If empty, return null
		if (s_avaialblePremiumWeapons.Count == 0)
		{
			weaponDetails = null;
			dealDetails = null;
			return;
		}

		// Note 2: Select dealList based on whether or not the user has paid
		WeaponDeal[] dealList = isPaying == true ? s_payingDeals : s_nonPayingDeals;
		
		// Note 3: Store tier of the top available weapon, and set default values
		weaponDetails = null;
		dealDetails = null;
		// The sorted list puts the lowest tier first, so this is the tier of the preferred entry.
		// It is not necessarily the highest.
		int maxOwnedTier = s_avaialblePremiumWeapons[ 0 ].m_tier;
		WeaponDeal disabledDeal = null;
		int disabledDealIndex = 0;
		
		for (int i = 0; i < dealList.Length; i++)
		{
			WeaponDeal tempDeal = dealList[ i ];
			// Takes the first deal of that tier, which is the Normal deal in both tables.
			if (tempDeal.m_tier == maxOwnedTier)
			{
				disabledDeal = tempDeal;
				disabledDealIndex = i;
				break;
			}
		}
		
		// Note 4: Check user meets level requirements and and scene completion requirements
		int currLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
		GameDataChallenge levelChallenge = GameData.GetInstance().FindChallengeByID(disabledDeal.m_switchSceneFriendlyName, false);
		bool challengeUnlocked = levelChallenge == null ? false : levelChallenge.IsCompleted();

		if (currLevel >= disabledDeal.m_switchPlayerLevel || challengeUnlocked == true)
		{
			// Deals whose level or scene requirement is already met are skipped. The first unmet
			// deal decides which tier to offer. If no weapon of that tier is available, the search
			// moves on to the next deal.
			for (int i = disabledDealIndex; i < dealList.Length; i++)
			{
				// Succeed if you meet one of the possible levels to enable a new deal
				WeaponDeal tempDeal = dealList[ i ];
				levelChallenge = GameData.GetInstance().FindChallengeByID(tempDeal.m_switchSceneFriendlyName, false);
				// This loop checks IsUnlocked, while the gate above checks IsCompleted.
				challengeUnlocked = levelChallenge == null ? false : levelChallenge.IsUnlocked();
				
				if( currLevel >= tempDeal.m_switchPlayerLevel || challengeUnlocked == true )
				{
					continue; // Keep going if we meet another level requirement
				}

				// When weapon deal isn't unlocked, set weapon entry 
				weaponDetails = GetWeaponEntryForTier(tempDeal.m_tier);

				// When weapon details are valid, check for any rejections
				if(weaponDetails != null)
				{
					if(IsDealRejected(tempDeal, isPaying) == true)
					{
						weaponDetails = null;
						dealDetails = null;
						return;
					}
					
					// If not rejected, you've found the tier of weapon to display
					dealDetails = tempDeal;
					return;
				}
				
				// Weapon tier not available. Don't even show interstitial
				weaponDetails = null;
				dealDetails = null;
			}
		}
		else
		{
			// Select an early upgrade, if possible
			if(IsDealRejected(disabledDeal, isPaying) == false)
			{
				dealDetails = disabledDeal;
				weaponDetails = s_avaialblePremiumWeapons[0];
				return;
			}
		}

		// Don't show deal
		weaponDetails = null;
		dealDetails = null;
	}

	// Sort weapons based on index
	private static void SortAvaialblePremiumWeapons()
	{
		IComparer<WeaponEntry> comparer = new WeaponEntryOrder();
		s_avaialblePremiumWeapons.Sort(comparer);
	}
	
	// Screen the weapons to find the ones you can offer to the player
	private static void DetermineAvailablePremiumWeapons()
	{
		s_avaialblePremiumWeapons.Clear();
		List<GameDataStoreWeaponItem> weapons = GameData.GetInstance().GetStoreData().GetWeapons();
		
		// Find all unlocked premium weapons, and display the highest tier you don't already own
		foreach( GameDataStoreWeaponItem item in weapons)
		{
			// Only look for premium weapons
			if(!item.IsOwned() && item.GetID().Contains("Premium"))
			{
				// Find the highest tier you don't already own
				for(int tier = 1; tier <= 4; tier++)
				{
					// Find ID for the specific tier
					if( item.GetID().Contains("Tier"+tier) )
					{
						// Calculate its priority
						int priority = s_weaponClassPriority[ (int)item.GetWeaponClass() ] + (tier*10);
						
						// Skip it if a newer tier of this class is already owned
						if( tier == 4 || !OwnsNewerTier( item.GetWeaponClass(), tier ))
							s_avaialblePremiumWeapons.Add( new WeaponEntry( item, tier, priority ) );
					}
				}
			}
		}
		
		// Only Sort them if there are weapons left to offer
		if( s_avaialblePremiumWeapons.Count > 0 )SortAvaialblePremiumWeapons();
	}
	
	// Check if you own a better version of the weapon
	private static bool OwnsNewerTier( EWeaponClass wpnClass, int tier )
	{
		List<GameDataStoreWeaponItem> weapons = GameData.GetInstance().GetStoreData().GetWeapons();
		
		foreach( GameDataStoreWeaponItem item in weapons)
		{
			if(item.IsOwned() && item.GetWeaponClass() == wpnClass)
			{
				for(int i = 1; i <= 4; i++)
				{
					// Find ID for the specific tier
					if( item.GetID().Contains("Tier"+i) && i > tier)
						return true;
				}
			}
		}
		
		return false;
	}
	
	private static void OutputDebugInfo( WeaponDeal chosenDeal )
	{
		// DEBUG OUTPUT
		Debug.Log( "*** Sorted Weapon List ***" );
		foreach( WeaponEntry weapon in s_avaialblePremiumWeapons )
		{
			Debug.Log( weapon.m_storeItem.GetID() );
		}
		
		Debug.Log( "*** Chosen Deal ***" );
		Debug.Log( "Deal Type: " + chosenDeal.m_dealType );
		Debug.Log( "Tier: " + chosenDeal.m_tier );
		Debug.Log( "Gold: " + chosenDeal.m_price );
		Debug.Log( "Coins: " + chosenDeal.m_coinAward );
		Debug.Log( "Switch Player Level: " + chosenDeal.m_switchPlayerLevel );
		Debug.Log( "Switch Scene Num: " + chosenDeal.m_switchScene );
		
		Debug.Log( "*** Deal Offsets ***" );
		Debug.Log( "Paying: " + GameData.GetInstance().IsSpecialAgent() );
		Debug.Log( "Player Level: " + GameData.GetInstance().GetPlayerData().GetCurrentLevel() );
	}
	
	private static WeaponEntry GetWeaponEntryForTier( int tier )
	{
		foreach( WeaponEntry entry in s_avaialblePremiumWeapons)
		{
			if(entry.m_tier == tier)
				return entry;
		}
		
		return null;
	}

	public static void SetWeaponClassAsPriority(EWeaponClass wpnClass)
	{
		// Swaps priorities. The class that held 0 takes the chosen class's old value. For example,
		// choosing Shooter changes {2,0,3,1} to {2,1,3,0}. If the chosen class already holds 0,
		// nothing changes.
		int dummy = s_weaponClassPriority[(int)wpnClass];
		for (int i = 0; i < s_weaponClassPriority.Length; ++i)
		{
			if (s_weaponClassPriority[i] == 0)
			{
				s_weaponClassPriority[i] = dummy;
				break;
			}
		}
		s_weaponClassPriority[(int)wpnClass] = 0;
	}

	// Keeps track of our deal rates
	public static void UpdateDeals(EWeaponClass wpnClass)
	{
		int cooldown = GameData.GetInstance().GetPlayerData().GetDealCooldown();
		// Decrements on every call with no lower bound. GetDealDetails treats any value of zero or
		// below as ready.
		GameData.GetInstance().GetPlayerData().SetDealCooldown(cooldown - 1);
		Debug.Log("*** Cooldown is at: " + (cooldown - 1));

		SetWeaponClassAsPriority(wpnClass);
	}

	public static int GetNumDealTypes(bool paid)
	{
		return paid == true ? s_payingDeals.Length : s_nonPayingDeals.Length;
	}

	public static bool CheckDealRejections(int index, bool paid)
	{
		int numRejections = GameData.GetInstance().GetPlayerData().GetDealRejections(index, paid);
		
		Debug.Log("*** Num Rejections: " + numRejections);
		
		// A deal is blocked once it has been rejected three or more times.
		if (numRejections >= s_maxRejections)
		{
			return true;
		}
		
		return false;
	}

	public static int GetDealRejections(int index, bool paid)
	{
		int numRejections = GameData.GetInstance().GetPlayerData().GetDealRejections(index, paid);

		return numRejections;
	}

	private static bool IsDealRejected(WeaponDeal deal, bool paid)
	{
		Debug.Log("*** Is Deal Rejected");
		WeaponDeal[] dealsList = paid == true ? s_payingDeals : s_nonPayingDeals;

		for (int i = 0; i < dealsList.Length; ++i)
		{
			WeaponDeal currDeal = dealsList[i];
			// Matches by reference, so only instances taken from these tables are found. Any other
			// deal yields false here, or -1 from GetDealIndex.
			if (currDeal == deal)
			{
				return CheckDealRejections(i, paid);
			}
		}

		return false;
	}

	public static int GetDealIndex(WeaponDeal deal, bool paid)
	{
		WeaponDeal[] dealsList = paid == true ? s_payingDeals : s_nonPayingDeals;
		
		for (int i = 0; i < dealsList.Length; ++i)
		{
			WeaponDeal currDeal = dealsList[i];
			if (currDeal == deal)
			{
				return i;
			}
		}

		return -1;
	}
}
