/// <summary>
/// Holds two static balance tables: one indexed by player level and one by challenge level. The
/// player table gives each level's XP step, gold reward, combo cap, HP cap and weapon-tier unlock.
/// The challenge table gives enemy HP and coin multipliers, XP and completion rewards. Init must
/// run before base XP is read: it turns each level's XP delta into a running base XP stored back
/// into the array, and until then every m_iBaseXP is 0. Both element types are structs, so each
/// getter returns a copy and callers cannot change the tables through the returned value.
/// </summary>
public class GameDataLevelling
{
	public GameDataLevelling()
	{
	}
	
	/// <summary>
	/// Columns follow the PlayerLevel constructor order: XP delta, gold reward, max combo, max HP,
	/// new weapon tier. This differs from the order the fields are declared in the struct.
	/// </summary>
	public static PlayerLevel[] s_aPlayerLevels  = { 
		new PlayerLevel(  250,  0,  2, 2, 0 ),
		new PlayerLevel(  300,  1,  2, 2, 0 ),
		new PlayerLevel(  360,  0,  3, 2, 0 ),
		new PlayerLevel(  435,  1,  3, 2, 0 ),
		new PlayerLevel(  525,  0,  3, 3, 0 ),
		new PlayerLevel(  630,  1,  3, 3, 0 ),
		new PlayerLevel(  760,  1,  3, 3, 0 ),
		new PlayerLevel(  915,  0,  4, 3, 0 ),
		new PlayerLevel( 1100,  1,  4, 3, 0 ),
		new PlayerLevel( 1320,  0,  4, 3, 1 ),
		new PlayerLevel( 1585,  1,  4, 3, 0 ),
		new PlayerLevel( 1905,  0,  5, 3, 0 ),
		new PlayerLevel( 2290,  1,  5, 3, 0 ),
		new PlayerLevel( 2750,  1,  5, 3, 0 ),
		new PlayerLevel( 3300,  0,  6, 3, 0 ),
		new PlayerLevel( 3795,  1,  6, 3, 0 ),
		new PlayerLevel( 4365,  0,  6, 4, 0 ),
		new PlayerLevel( 5020,  1,  6, 4, 0 ),
		new PlayerLevel( 5775,  0,  7, 4, 0 ),
		new PlayerLevel( 6645,  0,  7, 4, 1 ),
		new PlayerLevel( 7645,  1,  7, 4, 0 ),
		new PlayerLevel( 8795,  1,  7, 4, 0 ),
		new PlayerLevel(10115,  0,  8, 4, 0 ),
		new PlayerLevel(11635,  1,  8, 4, 0 ),
		new PlayerLevel(13385,  1,  8, 4, 0 ),
		new PlayerLevel(15395,  0,  9, 4, 0 ),
		new PlayerLevel(17705,  1,  9, 4, 0 ),
		new PlayerLevel(20365,  1,  9, 4, 0 ),
		new PlayerLevel(23420,  1,  9, 4, 0 ),
		new PlayerLevel(81460,  0, 10, 4, 0 ),
		new PlayerLevel(97755,  2, 10, 4, 0 ),
		new PlayerLevel(107535, 2, 10, 4, 0 ),
		new PlayerLevel(118290, 2, 10, 4, 0 ),
		new PlayerLevel(130120, 2, 10, 4, 0 ),
		new PlayerLevel(143135, 5, 10, 4, 0 ) 
		};
		
		
		
	
	
	//        HP       Coins    star3XP   killXP     complete cash
	public static ChallengeLevel[] s_aChallengeLevels = { 
		new ChallengeLevel( 1.00, 1.00,  125, 1, 1000 ),
		new ChallengeLevel( 1.50, 1.25,  150, 2, 1250 ),
		new ChallengeLevel( 1.88, 1.56,  180, 2, 1500 ),
		new ChallengeLevel( 2.25, 1.88,  220, 3, 1750 ),
		new ChallengeLevel( 2.70, 2.25,  235, 3, 2000 ),
		new ChallengeLevel( 3.24, 2.70,  280, 4, 2250 ),
		new ChallengeLevel( 3.89, 3.24,  340, 4, 2500 ),
		new ChallengeLevel( 4.67, 3.89,  410, 5, 2750 ),
		new ChallengeLevel( 5.13, 4.28,  440, 5, 3000 ),
		new ChallengeLevel( 5.65, 4.70,  530, 6, 3400 ),
		new ChallengeLevel( 6.21, 5.17,  635, 6, 3800 ),
		new ChallengeLevel( 6.83, 5.69,  765, 7, 4200 ),
		new ChallengeLevel( 7.51, 6.26,  835, 7, 4600 ),
		new ChallengeLevel( 8.27, 6.89,  920, 8, 5000 ),
		new ChallengeLevel( 9.09, 7.58, 1100, 8, 5400 ),
		new ChallengeLevel(10.00, 8.33, 1265, 9, 5800 ),
		new ChallengeLevel(11.00, 9.17, 1345, 9, 6200 ),
		new ChallengeLevel(12.10,10.08, 1545,10, 6600 ),
		new ChallengeLevel(13.31,11.09, 1780,10, 7000 ),
		new ChallengeLevel(14.64,12.20, 2045,11, 7400 ),
		new ChallengeLevel(16.11,13.42, 2355,11, 7800 ),
		new ChallengeLevel(17.72,14.76, 2710,12, 8200 ),
		new ChallengeLevel(19.49,16.24, 3115,12, 8600 ),
		new ChallengeLevel(21.44,17.87, 3580,13, 9000 ),
		new ChallengeLevel(23.58,19.65, 4120,13, 9400 ),
		new ChallengeLevel(25.94,21.62, 4400,14, 9800 ),
		new ChallengeLevel(27.24,22.70, 5060,14, 10000 ),
		new ChallengeLevel(29.96,23.83, 5435,15, 10500 ),
		new ChallengeLevel(31.46,25.02, 6250,15, 11000 ),
		new ChallengeLevel(34.61,26.28, 6735,16, 11500 ),
		new ChallengeLevel(36.34,27.59, 9000,17, 12000 ),
		new ChallengeLevel(38.15,28.97,10000,18, 12500 ),
		new ChallengeLevel(40.06,30.42,11000,19, 13000 ),
		new ChallengeLevel(42.06,31.94,12000,20, 13500 ),
		new ChallengeLevel(44.17,33.53,13000,21, 14000 ),
		new ChallengeLevel(46.37,35.21,14000,23, 14500 ),
		new ChallengeLevel(48.69,36.97,15000,25, 15000 ),
		new ChallengeLevel(51.13,38.82,16000,27, 16000 ),
		new ChallengeLevel(53.68,40.76,17000,29, 17000 ),
		new ChallengeLevel(56.37,42.80,18000,31, 18000 ),
		new ChallengeLevel(59.19,44.94,19000,34, 19000 ),
		new ChallengeLevel(62.15,47.19,20000,37, 20000 ),
		new ChallengeLevel(65.25,50.00,21000,40, 20000 ),
		new ChallengeLevel(68.52,50.00,22000,43, 20000 ),
		new ChallengeLevel(71.94,50.00,23000,46, 20000 ),
		new ChallengeLevel(75.54,50.00,24000,49, 20000 ),
		new ChallengeLevel(79.32,50.00,25000,52, 20000 ),
		new ChallengeLevel(83.28,50.00,26000,55, 20000 ),
		new ChallengeLevel(87.45,50.00,27000,60, 20000 ),
		new ChallengeLevel(91.82,50.00,28000,65, 20000 ),
		new ChallengeLevel(96.41,50.00,29000,70, 20000 ),
		new ChallengeLevel(101.23,50.00,30000,75, 20000 ),
		new ChallengeLevel(107.17,50.00,31000,80, 20000 ),
		};
		
		
		
	
	/// <summary>
	/// Fills each m_iBaseXP with the sum of all earlier deltas: level 0 gets 0, level 1 gets 250,
	/// level 2 gets 550 and level 3 gets 910. The tally restarts at 0 and reads only deltas, so
	/// calling this again produces the same values.
	/// </summary>
	public static void Init()
	{
	
		int tally = 0;
		
		for ( int i = 0; i < s_aPlayerLevels.Length; i++ )
		{
			// Writing through the array index changes the stored struct. Copying the element into
			// a local first would update only the copy.
			s_aPlayerLevels[i].m_iBaseXP = tally;
			
			tally += s_aPlayerLevels[i].m_iXPDelta;
		}
	}
	
	public static PlayerLevel GetPlayerLevel ( int iLevel )
	{
		// Apart from the assert, the array access below throws IndexOutOfRangeException for any
		// index outside the table.
		DebugUtil.Assert( iLevel >= 0 && iLevel < s_aPlayerLevels.Length, "Player level out of range!" );
		
		return s_aPlayerLevels[iLevel];
	}
	
	public static int GetNumPlayerLevels()
	{
		return s_aPlayerLevels.Length;
	}
	
	public static ChallengeLevel GetChallengeLevel ( int iLevel )
	{
		DebugUtil.Assert( iLevel >= 0 && iLevel < s_aChallengeLevels.Length, "Challenge level out of range!" );
		
		return s_aChallengeLevels[iLevel];
	} 
	
	public static int GetNumChallengeLevels()
	{
		return s_aChallengeLevels.Length;
	}
	
}



//
// PlayerLevel
//

public struct PlayerLevel
{
	/// <summary>
	/// m_iBaseXP starts at 0 here and gets its real value only from GameDataLevelling.Init.
	/// </summary>
	public PlayerLevel ( int iXPDelta, int iGoldReward, int iMaxCombo, int iMaxHP, int iNewWeaponTier )
	{
		m_iBaseXP = 0;
		m_iXPDelta = iXPDelta;
		m_iGoldReward = iGoldReward;
		m_iMaxHP = iMaxHP;
		m_iNewWeaponTier = iNewWeaponTier;
		m_iMaxCombo = iMaxCombo;
	}
	
	public int m_iXPDelta;
	public int m_iBaseXP;
	public int m_iGoldReward;
	public int m_iMaxHP;
	public int m_iNewWeaponTier;
	public int m_iMaxCombo;
}
	
	
	
//
// ChallengeLevel
//
	
public struct ChallengeLevel
{
	/// <summary>
	/// Taking doubles lets the table use plain literals such as 1.50 without an f suffix. Every
	/// value, including the whole-number completion reward, is narrowed to float when stored.
	/// </summary>
	public ChallengeLevel ( double fHPScale, double fCoinScale, int iStarXP, int iKillXP, double fCompleteReward )
	{
		m_fEnemyHPScale = (float)fHPScale;
		m_fEnemyCoinScale = (float)fCoinScale;
		m_fCompletionReward = (float)fCompleteReward;
		m_iXPFor3Stars = iStarXP;
		m_iXPPerKill = iKillXP;
	}
	
	public float m_fEnemyHPScale;
	public float m_fEnemyCoinScale;
	public float m_fCompletionReward;
	public int m_iXPFor3Stars;
	public int m_iXPPerKill;
}
