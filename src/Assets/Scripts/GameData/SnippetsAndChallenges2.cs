/*
 * Holds the design data for areas, challenges and challenge goals, and each challenge's saved
 * progress. Objects link themselves up as they are built. An area registers with GameData, a
 * challenge adds itself to its GameDataLevel, and a goal adds itself to its challenge. Challenge
 * progress (unlock flags, best stars, best score, priority multiplier) goes through
 * GameData.SaveInt and LoadInt under keys derived from a name the caller supplies.
 * OnChallengeEnded and SkipChallenge update that progress, then have GameData check dialog snippet
 * unlocks and refresh the player's lockouts. Reward getters scale stored base values by the
 * player's VIP level or special-agent status each time they are read.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A named group of levels, kept in the order they were added.
/// </summary>
public class GameDataArea
{
	string m_strName = null;
	List<GameDataLevel> m_Levels = new List<GameDataLevel>();
	
	//-----------------------------
	public GameDataArea(string strName)
	{
		m_strName = strName;
		// Registration happens in the constructor, so every area ever constructed ends up in
		// GameData, with no separate call needed.
		GameData.AddArea(this);
	}

	//-----------------------------
	public void AddLevel(GameDataLevel lvl)
	{
		m_Levels.Add(lvl);
	}

	//-----------------------------
	public string GetName()
	{
		return m_strName;
	}

	//-----------------------------
	public int GetNumLevels()
	{
		return m_Levels.Count;
	}
	
	//-----------------------------
	public GameDataLevel GetLevel(int iLevel)
	{
		// An out-of-range index returns null instead of throwing. With three levels, both
		// GetLevel(3) and GetLevel(-1) give null.
		if((iLevel >= 0) && (iLevel < m_Levels.Count))
		{
			return m_Levels[iLevel];
		}
		return null;
	}

	//-----------------------------
	public List<GameDataLevel> GetLevels()
	{
		// Returns the live list held by this area, so any change a caller makes to it changes the
		// area's levels.
		return m_Levels;
	}

	//-----------------------------
	public bool IsAnythingNew()
	{
		// Stops at the first level that reports something new; an area with no levels returns
		// false.
		foreach(GameDataLevel lvl in m_Levels)
		{
			if(lvl.IsAnythingNew())
			{
				return true;
			}
		}
		return false;
	}
}

/// <summary>
/// Pairs a dialog snippet ID with the condition that plays it; the snippet object is looked up on
/// first use.
/// </summary>
public class ChallengeDialog
{
	GameDataDialogSnippet m_DialogSnippet = null;
	public string m_strDialogID = null;

	public enum ETriggerCondition
	{
		None	=0,
		Always,
		ChallengeSuccess,
		ChallengeFailure
	}
	public ETriggerCondition m_eTriggerCondition = ETriggerCondition.None;//when to play

	//-----------------------------
	public GameDataDialogSnippet GetSnippet()
	{
		// Only a non-null result is cached, so a failed lookup is repeated on the next call.
		if(m_DialogSnippet != null)
		{
			return m_DialogSnippet;
		}

		//if we don't have it cached get it
		m_DialogSnippet = (GameData.GetInstance()).FindDialogSnippetByID(m_strDialogID);
		return m_DialogSnippet;
	}
}

/// <summary>
/// The star thresholds start at int.MaxValue, so no int score is greater than them until
/// SetScoringData replaces them.
/// </summary>
public class GameDataChallengeScoring
{
	//Values to set the range - times faster or slower than expected require bonus payouts
	public float m_fSlowestTime = 0.0f;
	public float m_fFastestTime = 0.0f;

	//score tresholds to achieve new star levels
	public int m_iTwoStarScore = int.MaxValue;
	public int m_iThreeStarScore = int.MaxValue;
}

/// <summary>
/// A negative m_iStartingAmmo is what WeaponHasInfiniteAmmo reads as infinite ammo.
/// </summary>
public class GameDataChallengeWeapon
{
	public EWeaponClass m_eWeaponClass;
	public int m_iStartingAmmo;

	//-----------------------------
	public GameDataChallengeWeapon(EWeaponClass eClass, int iStartingAmmo)
	{
		m_eWeaponClass = eClass;
		m_iStartingAmmo = iStartingAmmo;
	}
}

public class GameDataChallengeNewFeature
{

	public enum GameDataChallengeFeatureType
	{
		notValid=0,
		weapon,
		gadget,
		enemy,
		area,
		mechanic
	}

	public GameDataChallengeFeatureType type;
	public string pictureName;


	/// <summary>
	/// The array always has three slots; text2 and text3 stay null when the constructor is called
	/// without them.
	/// </summary>
	public string[] texts=new string[3];

	

	public GameDataChallengeNewFeature( GameDataChallengeFeatureType type,string pictureName,string text1, string text2=null,string text3=null){

		this.type=type;
		this.pictureName=pictureName;
		texts[0]=text1;
		texts[1]=text2;
		texts[2]=text3;
	}
}







//-----------------------------
public class GameDataChallenge
{
	/// <summary>
	/// Static definition of one challenge, with its level, mode, rules, rewards, weapons, goals and
	/// dialogs, plus the player's mutable progress on it. The progress fields are the only ones
	/// saved and loaded, and the only ones cleared by ResetProgress.
	/// </summary>
	private static Dictionary<string, int> s_StageLookup;

	//private variables
	GameDataLevel m_Level = null;
	EGameMode m_eGameMode = EGameMode.ShootingGallery;
	string m_strID = null;
	int m_iPositionalID = -1;
	string m_strName = null;
	string m_strStageGroup = null;
	string m_strChallengePic = null;
	string m_strSceneOrChallenge = string.Empty;
	int m_iIndex = 0;
	string m_strTutorial = null;
	string m_strLeaderboardName = null;
	bool m_bUseStageResults = false;
	string m_strThemeTune = null;
	int m_iSceneNumber = 0;
	float m_fTimeLimit = -1.0f;// == no limit
	bool m_bUsePlayerHitpoints = true;
	bool m_bCoinRush = false; //if coins kill you
	int m_iPlayerHitpointLimit = -1;
	int m_iCompletionReward = 0;
	int m_iStarReward = 0;
	string m_strPerkRestrictions = string.Empty;
	string m_strPostEffect = null;
	GameDataChallengeScoring m_Scoring = new GameDataChallengeScoring();
	List<GameDataChallengeWeapon> m_Weapons = new List<GameDataChallengeWeapon>();
	List<GameDataChallengeGoal> m_Goals = new List<GameDataChallengeGoal>();
	string m_strStoryText = string.Empty;
	string m_strStoryChar = string.Empty;
	string m_strAchievementUnlock = null;
	ChallengeDialog m_IntroDialog = null;
	ChallengeDialog m_ChalSuccessDialog = null;
	ChallengeDialog m_ChalFailureDialog = null;
	bool m_bDevOnly = false;
	bool m_bUnlockedAtStart = false;
	/// <summary>
	/// Defaults to one until SetEnergyCost; GetEnergyCost still returns 0 while debug info is
	/// enabled.
	/// </summary>
	int m_iEnergyCost = 1;
	GameDataChallengeNewFeature newFeature=null;

	//progress variables
	bool m_bUnlocked = false;		// True when unlocked
	bool m_bNewlyUnlocked = false;	// True when unlocked and never played
	int m_iBestStars = 0;
	/// <summary>
	/// Star count held before the latest improvement, so callers can compare old and new results.
	/// Load and ResetPreviousBestStars set it equal to m_iBestStars.
	/// </summary>
	int m_iPreviousBestStars = 0;
	int m_iBestScore = 0;
	List<GameDataWeaponRequirement> m_WeaponReqs = new List<GameDataWeaponRequirement>();
	/// <summary>
	/// Priority multiplier, where 0 means not a priority mission; GetPriorityMissionMultiplier
	/// never reports less than 1.
	/// </summary>
	int m_iPriorityMission = 0;
	/// <summary>
	/// Called at the end of ResetProgress after the fields are cleared; null means no one is
	/// notified.
	/// </summary>
	ResetProgressCallback resetProgresscallback=null;

	//-----------------------------
	public GameDataChallenge(GameDataLevel level,EGameMode gameMode, string strID,int iScene, string strName,string strStageGroup, string strChallengePic, bool bUnlocked, bool bUseStageResults, string strThemeTune, float fTimeLimit, bool bUsePlayerHitpoints,bool bCoinRush, int iPlayerHitpointLimit, string strPostEffect, bool bDevOnly)
	{
		// level must be non-null, because the constructor reads its challenge count and then adds
		// itself to it.
		m_Level = level;
		m_strID = strID;
		m_iPositionalID = -1;
		m_strName = strName;
		m_eGameMode = gameMode;
		m_strStageGroup = strStageGroup;
		m_strChallengePic = strChallengePic;

		//init unlock status flags
		m_bUnlockedAtStart = bUnlocked;
		m_bUnlocked = bUnlocked;
		m_bNewlyUnlocked = bUnlocked;	//if unlocked at run start, flag as new to get the start menu indicator
		m_iBestStars = 0;
		m_iPreviousBestStars = 0;
		m_iBestScore = 0;

		m_bUseStageResults = bUseStageResults;
		m_strThemeTune = strThemeTune;
		m_fTimeLimit = fTimeLimit;
		m_bUsePlayerHitpoints = bUsePlayerHitpoints;
		m_bCoinRush = bCoinRush;
		m_iPlayerHitpointLimit = iPlayerHitpointLimit;
		m_strPostEffect = strPostEffect;
		m_iSceneNumber = iScene;
		m_bDevOnly = bDevOnly;
		m_iPriorityMission = 0;

		// If this is a storyline level, add the scene number
		if (iScene > 0)
		{
			// Built once at construction from localized text; for scene 4 it is the STR_CHAL_SCENE
			// text followed by " 4: ".
			m_strSceneOrChallenge = Text.Get("STR_CHAL_SCENE") + " " + (iScene).ToString() + ": ";
		}
		else
		{
			m_strSceneOrChallenge = Text.Get("STR_CHAL_CHALLENGE") + ": ";
		}
	
		// Read before AddChallenge below, so the first challenge in a level gets index 0 and the
		// next gets 1; swapping the two lines would shift every index by one.
		m_iIndex = m_Level.GetNumChallenges();

		//add to our level
		m_Level.AddChallenge(this);
	}

	//-----------------------------
	public void SetPositionalID(int iID)
	{
		// -1 is the unset value the constructor assigns, so only non-negative IDs are accepted
		// here.
		DebugUtil.Assert(iID > -1, "GameDataChallenge.SetPositionalID() : ERROR cannot set a negative positional ID");
		m_iPositionalID = iID;
	}

	//-----------------------------
	public int GetPositionalID()
	{
		return m_iPositionalID;
	}

	//-----------------------------
	public ChallengeDialog GetDialog(ChallengeDialog.ETriggerCondition eCondition = ChallengeDialog.ETriggerCondition.Always)
	{
		// The default argument returns the intro dialog. None, or any slot AddDialog never filled,
		// returns null.
		switch(eCondition)
		{
		case ChallengeDialog.ETriggerCondition.Always:
			return m_IntroDialog;
		case ChallengeDialog.ETriggerCondition.ChallengeSuccess:
			return m_ChalSuccessDialog;
		case ChallengeDialog.ETriggerCondition.ChallengeFailure:
			return m_ChalFailureDialog;
		default:
			return (null);
		}
	}

	//-----------------------------
	public void ResetProgress()
	{
		// Unlock flags go back to their constructor-time value, and stars and score go to zero.
		// The priority multiplier is left as it is.
		m_bUnlocked = m_bUnlockedAtStart;
		m_bNewlyUnlocked = m_bUnlockedAtStart;
		m_iBestStars = 0;
		m_iPreviousBestStars = 0;
		m_iBestScore = 0;
		if (resetProgresscallback != null) {
			resetProgresscallback();
		}
	}

	//-----------------------------
	public void SetScoringData(float fFastTime, float fSlowTime, int i2StarScore, int i3StarScore)
	{
		m_Scoring.m_fSlowestTime = fSlowTime;
		m_Scoring.m_fFastestTime = fFastTime;
		m_Scoring.m_iTwoStarScore = i2StarScore;
		m_Scoring.m_iThreeStarScore = i3StarScore;
	}

	//-----------------------------
	public GameDataChallengeScoring GetScoringData()
	{
		return m_Scoring;
	}

	//-----------------------------
	public void AddDialog(string strDialogID, string strCondition)
	{
		// An empty ID adds nothing. Any condition other than the two named ones, including empty
		// or null, fills the intro slot.
		if(strDialogID != string.Empty)
		{
			switch(strCondition)
			{
			case "ChallengeSuccess":
				DebugUtil.Assert(m_ChalSuccessDialog == null, "GameDataChallenge.AddDialog() ERROR - unexpected dialog added");
				m_ChalSuccessDialog = new ChallengeDialog();
				m_ChalSuccessDialog.m_strDialogID = strDialogID;
				m_ChalSuccessDialog.m_eTriggerCondition = ChallengeDialog.ETriggerCondition.ChallengeSuccess;
				break;
			case "ChallengeFailure":
				DebugUtil.Assert(m_ChalFailureDialog == null, "GameDataChallenge.AddDialog() ERROR - unexpected dialog added");
				m_ChalFailureDialog = new ChallengeDialog();
				m_ChalFailureDialog.m_strDialogID = strDialogID;
				m_ChalFailureDialog.m_eTriggerCondition = ChallengeDialog.ETriggerCondition.ChallengeFailure;
				break;
			default:
				DebugUtil.Assert(m_IntroDialog == null, "GameDataChallenge.AddDialog() ERROR - unexpected dialog added");
				m_IntroDialog = new ChallengeDialog();
				m_IntroDialog.m_strDialogID = strDialogID;
				m_IntroDialog.m_eTriggerCondition = ChallengeDialog.ETriggerCondition.Always;
				break;
			}
		}
	}

	//-----------------------------
	public void AddWeaponRequirement(GameDataWeaponRequirement req)
	{
		m_WeaponReqs.Add(req);
	}

	//-----------------------------
	public void AddPerkRequirement(string strReq)
	{
		// Expects one perk letter followed by a count: "G3" gives Grenades with 3 required.
		// int.Parse throws if the count is missing or not a number, as in "G".
		EPerk eReq = PerkFromIDChar(strReq[0]);
		
		// Read as int
		int iNumReq = int.Parse(strReq.Substring(1));
		
		GameDataWeaponRequirement req = new GameDataWeaponRequirement(eReq, iNumReq);
		// Inserting at the front puts perk requirements ahead of earlier-added requirements, so
		// CheckWeaponRequirements tests them first. Each new perk requirement goes ahead of the
		// previous one.
		m_WeaponReqs.Insert(0, req);
	}

	//-----------------------------
	public void SetRewards(int iCompletionReward, int iStarReward)
	{
		m_iCompletionReward = iCompletionReward;
		m_iStarReward = iStarReward;
	}

  //-----------------------------
	public void SetStoryText(string strCharacter, string strText)
	{
		// Check whether it's a localised string
		if ( strText.StartsWith("STR_") )
		{
			// A string starting with "STR_" is a localization key and is translated once, here,
			// and stored. strText must not be null, because StartsWith is called on it.
			strText = Text.Get(strText);
		}
		m_strStoryText = strText;
		m_strStoryChar = strCharacter;
	}

	//-----------------------------
	public void SetPerkRestrictions(string strBannedPerks)
	{
		m_strPerkRestrictions = strBannedPerks;
	}

	//-----------------------------
	public bool IsPerkAllowed(EPerk ePerk)
	{
		// Null or empty allows every perk, and the exact string "All" bans every perk. Otherwise
		// each letter bans one perk, using the same letters as PerkFromIDChar. For example, "EG"
		// bans EnergyDrinks and Grenades. Matching is case-sensitive, and perks outside the switch
		// are always allowed.
		if(m_strPerkRestrictions != null && m_strPerkRestrictions != string.Empty)
		{
			if(m_strPerkRestrictions == "All") // Shorthand for banning all, easier for design
			{
				return false;
			}
			else
			{
				switch(ePerk)
				{
					case EPerk.EnergyDrinks:
						if(m_strPerkRestrictions.Contains("E"))
						{
							return false;
						}
						break;
						
					case EPerk.Grenades:
						if(m_strPerkRestrictions.Contains("G"))
						{
							return false;
						}
						break;
						
					case EPerk.HeadPop:
						if(m_strPerkRestrictions.Contains("H"))
						{
							return false;
						}
						break;
						
					case EPerk.DoubleDamage:
						if(m_strPerkRestrictions.Contains("D"))
						{
							return false;
						}
						break;
						
					case EPerk.CoinMagnet:
						if(m_strPerkRestrictions.Contains("M"))
						{
							return false;
						}
						break;
						
					case EPerk.Shield:
						if(m_strPerkRestrictions.Contains("S"))
						{
							return false;
						}
						break;
				}
			}
		}
		
		return true;
	}

	//-----------------------------
	public EPerk PerkFromIDChar(char ch)
	{
		// Unknown letters fall through to an assert and return EPerk.Count.
		if(ch == 'E')
		{
			return EPerk.EnergyDrinks;
		}
		else if(ch == 'G')
		{
			return EPerk.Grenades;
		}
		else if(ch == 'H')
		{
			return EPerk.HeadPop;
		}
		else if(ch == 'D')
		{
			return EPerk.DoubleDamage;
		}
		else if(ch == 'M')
		{
			return EPerk.CoinMagnet;
		}
		else if(ch == 'S')
		{
			return EPerk.Shield;
		}
		
		DebugUtil.Assert(false, "Not a known perk type!");
		return EPerk.Count;
	}
	
	//-----------------------------
	public void Save(string uniqueName)
	{
		// Each value is stored under uniqueName plus a field suffix, and booleans are stored as 1
		// or 0. Load must receive the same uniqueName. m_iPreviousBestStars is not saved.
		string strKeyName = uniqueName + ".bNewlyUnlocked";
		GameData.SaveInt(strKeyName, m_bNewlyUnlocked ? 1 : 0);

		strKeyName = uniqueName + ".bUnlocked";
		GameData.SaveInt(strKeyName, m_bUnlocked ? 1 : 0);

		strKeyName = uniqueName + ".iBestStars";
		GameData.SaveInt(strKeyName, m_iBestStars);

		strKeyName = uniqueName + ".iBestScore";
		GameData.SaveInt(strKeyName, m_iBestScore);

		strKeyName = uniqueName + ".iPriorityMission";
		GameData.SaveInt(strKeyName, m_iPriorityMission);
	}

	//-----------------------------
	public void Load(string uniqueName)
	{
		string strKeyName = uniqueName + ".bNewlyUnlocked";
		// Any nonzero stored value reads as true. Load overwrites the unlock flags the constructor
		// set from bUnlocked with whatever LoadInt returns.
		m_bNewlyUnlocked = GameData.LoadInt(strKeyName, 0) == 0 ? false : true;

		strKeyName = uniqueName + ".bUnlocked";
		m_bUnlocked = GameData.LoadInt(strKeyName, 0) == 0 ? false : true;

		strKeyName = uniqueName + ".iBestStars";
		m_iBestStars = GameData.LoadInt(strKeyName, 0);
		// Syncing previous stars to best stars means no star improvement shows right after a load.
		m_iPreviousBestStars = m_iBestStars;

		strKeyName = uniqueName + ".iBestScore";
		m_iBestScore = GameData.LoadInt(strKeyName, 0);

		strKeyName = uniqueName + ".iPriorityMission";
		m_iPriorityMission = GameData.LoadInt(strKeyName, 0);
	}

	//-----------------------------
	public List<GameDataChallengeWeapon> GetWeapons()
	{
		return m_Weapons;
	}

	//-----------------------------
	public int GetNumExtraPerkSlots()
	{
		int numExtraSlots = 0;
		
		// This method uses no challenge fields. It finds the scene object named "[WeaponManager]"
		// and asks the first Weapon in it or its children how many perk slots its store data
		// unlocks.
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		
		Weapon primaryWeapon = GameObject.Find("[WeaponManager]").GetComponentInChildren<Weapon>();
		// Uses Unity's object truth test, which also treats a destroyed component as absent,
		// giving 0 slots.
		if(primaryWeapon)
		{
			numExtraSlots = primaryWeapon.m_StoreDataWeapon.UnlocksPerkSlot();
		}
		
		return numExtraSlots;
	}

	//-----------------------------
	public void AddWeapon(EWeaponClass eClass, int iAmmo)
	{
		GameDataChallengeWeapon pWeapon = new GameDataChallengeWeapon(eClass, iAmmo);
		m_Weapons.Add(pWeapon);
	}

	//-----------------------------
	public bool WeaponHasInfiniteAmmo(EWeaponClass eClass)
	{
		// Only an entry with negative ammo counts. A class listed more than once returns true if
		// any of its entries is negative, and a class not listed returns false.
		foreach(GameDataChallengeWeapon wep in m_Weapons)
		{
			if(eClass == wep.m_eWeaponClass)
			{
				if(wep.m_iStartingAmmo < 0) // Negative = infinite ammo
				{
					return true;
				}
			}
		}
		
		return false;
	}

	//-----------------------------
	public void SetTutorial(string strTutorialID)
	{
		m_strTutorial = strTutorialID;
	}

	//-----------------------------
	public void SetLeaderboardName(string strLeaderboardName)
	{
		m_strLeaderboardName = strLeaderboardName;
	}

	//-----------------------------
	public string GetLeaderboardName()
	{
		return m_strLeaderboardName;
	}

	//-----------------------------
	public void AddAchievementUnlock(string strID)
	{
		// A challenge can carry only one achievement, which OnChallengeEnded unlocks on success.
		DebugUtil.Assert(m_strAchievementUnlock == null, "GameDataChallenge.AddAchievementUnlock() ERROR Achievement unlock already set");
		m_strAchievementUnlock = strID;
	}

	//-----------------------------
	public void AddGoal(GameDataChallengeGoal goal)
	{
		m_Goals.Add(goal);
	}

	//-----------------------------
	public EGameMode GetGameMode()
	{
		return m_eGameMode;
	}

	//-----------------------------
	public List<GameDataChallengeGoal> GetGoals()
	{
		return m_Goals;
	}

	//-----------------------------
	public string GetSceneOrChallengeString(bool bShort)
	{
		
		// The short form pads the scene number to two digits: scene 7 gives "07: " and scene 12
		// gives "12: ". Non-story challenges (scene 0 or below) give an empty string. The long
		// form returns the label built in the constructor.
		if ( bShort) 
		{
			if (m_iSceneNumber <= 0)
				return string.Empty;
			else
				return string.Format("{0:00}: ", m_iSceneNumber);
		}
		else
			return m_strSceneOrChallenge;
	}

	//-----------------------------
	public bool IsStoryMission()
	{
		return m_iSceneNumber > 0;
	}

	//-----------------------------
	public string GetName()
	{ 
		// Check whether it's a localised string
		if ( m_strName.StartsWith("STR_") )
		{
			// "STR_" names are translated on every call; GetNameID returns the stored key itself.
			return Text.Get( m_strName );
		}
		
		return m_strName;
	}

	//-----------------------------
	public string GetNameID()
	{
		return m_strName;
	}

	//-----------------------------
	public string GetID()
	{ 
		return m_strID;
	}
	
	//-----------------------------
	public string GetStageGroup()
	{ 
		return m_strStageGroup;
	}
	
	//-----------------------------
	public string GetLevelID()
	{ 
		return m_Level.GetLevelID();
	}

	//-----------------------------
	public string GetThemeTune()
	{ 
		return m_strThemeTune;
	}

	//-----------------------------
	public float GetTimeLimit()
	{
		return m_fTimeLimit;
	}

	//-----------------------------
	public void SetUnlocked(bool bUnlocked)
	{
		// If we are now unlocked make it Newly Unlocked
		if ( (m_bUnlocked == false) && (bUnlocked == true) )
		{
			m_bNewlyUnlocked = true;
		}

		m_bUnlocked = bUnlocked;
	}

	//-----------------------------
	public bool IsUnlocked()
	{ 
		return m_bUnlocked;
	}

	//-----------------------------
	public bool IsNewlyUnlocked()
	{ 
		return m_bNewlyUnlocked;
	}

	//-----------------------------
	public string GetChallengePic()
	{
		return m_strChallengePic;
	}

	//-----------------------------
	public int GetBestStars()
	{ 
		return m_iBestStars;
	}

	//-----------------------------
	public int GetPreviousBestStars()
	{ 
		return m_iPreviousBestStars;
	}
	
	//-----------------------------
	public void ResetPreviousBestStars()
	{ 
		m_iPreviousBestStars = m_iBestStars;
	}

	//-----------------------------
	public bool IsCompleted()
	{
		// Completion means at least one star has been earned.
		return ( m_iBestStars > 0 );
	}

	//-----------------------------
	public int GetBestScore()
	{ 
		return m_iBestScore;
	}

	//-----------------------------
	public void OnChallengeStarted()
	{
		// We have now viewed this challenge so clear the newly flag
		m_bNewlyUnlocked = false;
	}

	//-----------------------------
	public GameDataLevel GetLevel()
	{
		return m_Level;
	}

	//-----------------------------
	public string GetStoryText()
	{
		return m_strStoryText;
	}

	//-----------------------------
	public string GetStoryCharacter()
	{
		return m_strStoryChar;
	}

	//-----------------------------
	public int GetIndex()
	{
		return m_iIndex;
	}

	//-----------------------------
	public void SetAsPriorityMission(int iMultiplier)
	{
		m_iPriorityMission = iMultiplier;
	}

	//-----------------------------
	public bool IsPriorityMission()
	{
		return m_iPriorityMission > 0;
	}

	//-----------------------------
	public bool GetPriorityMission()
	{
		// Gives the same result as IsPriorityMission.
		return m_iPriorityMission > 0;
	}

	//-----------------------------
	public int GetPriorityMissionMultiplier()
	{
		// Clamped to at least 1, so 0 or a negative value gives 1 and 3 gives 3.
		return Mathf.Max(1, m_iPriorityMission);
	}

	//-----------------------------
	public bool GetUsePlayerHitpoints()
	{
		return m_bUsePlayerHitpoints;
	}

	//-----------------------------
	public bool GetCoinRush()
	{
		return m_bCoinRush;
	}
	
	//-----------------------------
	public int GetPlayerHitpointLimit()
	{
		return m_iPlayerHitpointLimit;
	}

	//-----------------------------
	public string GetPostEffect()
	{
		return m_strPostEffect;
	}
	
	//-----------------------------  Used by MultLevel challenges
	public void SetPostEffect(string strEffect)
	{
		m_strPostEffect = strEffect;
	}
	
	//-----------------------------
	public string GetWeaponClassesString()
	{
		// With Pistol then Shotgun this gives the two localized names joined by ", ". With no
		// weapons it returns "[None]".
		bool bFirst = true;
		string str = "[None]";
		
		foreach(GameDataChallengeWeapon wc in m_Weapons)
		{
			string strNext = GetWeaponClassName(wc.m_eWeaponClass);
		
			if(bFirst == true)
			{
				str = strNext;
				bFirst = false;
			}
			else
			{
				str = str + ", " + strNext;
			}
		}
		return str;
	}

	//-----------------------------
	public static string GetWeaponClassName(EWeaponClass wc)
	{
		if(wc == EWeaponClass.Pistol)
		{
			return Text.Get("STR_WEAPONCLASS_PISTOL");
		}
		else if ( wc == EWeaponClass.Shotgun )
		{
			return Text.Get("STR_WEAPONCLASS_SHOTGUN");
		}
		else if ( wc == EWeaponClass.MachineGun )
		{
			return Text.Get("STR_WEAPONCLASS_MACHINEGUN");
		}
		else if ( wc == EWeaponClass.SniperRifle )
		{
			return Text.Get("STR_WEAPONCLASS_RIFLE");
		}
		
		// Any class other than the four handled above gets this placeholder instead of localized
		// text.
		return "[Unknown]";
	}

	//-----------------------------
	public bool IncludeInMissionTotals()
	{
		// Endless challenges and dev-only challenges are left out of mission totals.
		return (m_eGameMode != EGameMode.EndlessChallenge) && (m_bDevOnly == false);
	}

	//-----------------------------
	public GameDataWeaponRequirement CheckWeaponRequirements()
	{
		// Returns the first requirement that fails, in list order, or null when all pass or there
		// are none.
		foreach(GameDataWeaponRequirement req in m_WeaponReqs)
		{
			if(req.Check() == false)
			{
				return req;
			}
		}
		
		return null;
	}

	//-----------------------------
	public bool GetUseStageResults()
	{
		return m_bUseStageResults;
	}

	//-----------------------------
	public string GetTutorial()
	{
		return m_strTutorial;
	}
	
	//-----------------------------
	public int GetAvailableReward()
	{
		// Pays the VIP- or agent-adjusted completion reward plus the share of the star reward for
		// the stars not yet earned. With a completion reward of 100, a star reward of 300 and 1
		// best star, the share is 2/3, so 100 + 200 = 300. With 3 stars the result is 100, and
		// with 0 stars it is 400.
		float fPerc = (float)(3 - m_iBestStars) / 3.0f;
		float fModifier = GetStarReward() * fPerc;
		int iResult = GetCompletionReward() + (int)fModifier;

		return iResult;
	}
	
	//-----------------------------
	public int GetStarReward()
	{
		// VIP levels 1, 2 and 3 add 5%, 10% and 25%, and any other positive level adds nothing.
		// The int cast truncates, so 101 * 1.05 = 106.05 becomes 106.
		if (GameData.GetInstance().VipLevel() > 0 )
		{
			if ( GameData.GetInstance().VipLevel() == 1 )
			{
				return (int)(m_iStarReward * 1.05f);
			}else if ( GameData.GetInstance().VipLevel() == 2 )
			{
				return (int)(m_iStarReward * 1.1f);
			}else if ( GameData.GetInstance().VipLevel() == 3 )
			{
				return (int)(m_iStarReward * 1.25f);
			}

			return m_iStarReward;
		}
		else
			return m_iStarReward;
	}

	//-----------------------------
	public int GetCompletionReward()
	{
		// For Endless challenges the stored base reward is overwritten on each call from the
		// levelling table for the player's current level. It is rounded down to a whole hundred,
		// so 1234.7 becomes 1234 and then 1200. SkipChallenge pays this stored value.
		if ( m_eGameMode == EGameMode.EndlessChallenge )
		{
			int i = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
			m_iCompletionReward = (int)GameDataLevelling.GetChallengeLevel(i).m_fCompletionReward;
			m_iCompletionReward = (m_iCompletionReward / 100) * 100;
		}

		// Special-agent status is checked first and gives +25% regardless of VIP level; VIP tiers
		// apply only when it is false.
		if ( GameData.GetInstance().IsSpecialAgent() )
		{
			return (int)(m_iCompletionReward * 1.25f);
		}else if (GameData.GetInstance().VipLevel() > 0 )
		{
			if ( GameData.GetInstance().VipLevel() == 1 )
			{
				return (int)(m_iCompletionReward * 1.05f);
			}else if ( GameData.GetInstance().VipLevel() == 2 )
			{
				return (int)(m_iCompletionReward * 1.1f);
			}else if ( GameData.GetInstance().VipLevel() == 3 )
			{
				return (int)(m_iCompletionReward * 1.25f);
			}

			return m_iCompletionReward;
		}
		else
			return m_iCompletionReward;
	}

	//-----------------------------
	public void SetEnergyCost(int iCost)
	{
		m_iEnergyCost = iCost;
	}
	
	//-----------------------------
	public int GetEnergyCost()
	{
		// With debug info enabled, challenges cost no energy.
		if(Globals.DebugInfoEnabled() == true)
		{
			return 0;
		}
		else
		{
			return m_iEnergyCost;
		}
	}

	//-----------------------------
	public int GetGoldCost()
	{
		// Only Endless challenges have a gold cost, taken from the daily data; every other mode
		// returns 0.
		if ( m_eGameMode == EGameMode.EndlessChallenge )
		{
			return GameData.GetInstance().GetDailyData().GetGoldCost();
		}

		return 0;
	}

	//-----------------------------
	public string GetResourceCostString()
	{
		int iEnergy = GetEnergyCost();
		int iGold = GetGoldCost();

		// Gold takes precedence over energy. With energy 2 and no gold the result is ":NRG:x2",
		// and null is returned when both costs are 0.
		if ( iGold > 0 )
		{
			return string.Format("{0}", Text.Currency(iGold, ECurrencyType.Gold, true));
		}
		else if ( iEnergy > 0 )
		{
			return string.Format(":NRG:x{0}", iEnergy );
		}

		return null;
	}

	//-----------------------------
	public void OnChallengeEnded(bool bSuccess)
	{
		// Check for best stats
		if(bSuccess == true)
		{
			// Save new best stats
			ChallengeResultsData results = ScoreData.GetInstance().GetOverallResults();

			// Check for new best
			if(results.m_iTotalScore > m_iBestScore)
			{
				m_iBestScore = results.m_iTotalScore;
			}

			// Check for new stars
			if(results.m_iNumStars > m_iBestStars)
			{
				// m_iPreviousBestStars changes only when stars improve; otherwise it keeps its
				// earlier value until ResetPreviousBestStars.
				m_iPreviousBestStars = m_iBestStars;  // (Original stars)
				m_iBestStars = results.m_iNumStars;
			}

			// Only unlock the achievement on success
			if ( m_strAchievementUnlock != null)
			{
				// The `as` cast gives null for a missing achievement or one that is not
				// Achievement_Binary, and that case is skipped.
				Achievement_Binary pAch = PTAchievements.GetInstance().GetAchievement(m_strAchievementUnlock) as Achievement_Binary;

				if ( pAch != null)
				{
					pAch.Unlock();
				}
			}
			
			// Check Dialog Snippet Unlocks
			GameData.GetInstance().CheckDialogSnippetUnlocks();
		}
		
		// Refresh lockouts
		GameData.GetInstance().GetPlayerData().RefreshLockouts();
	}

	//-----------------------------
	public void SkipChallenge()
	{
		// Below three stars, skipping awards three stars and sets the best score to the three-star
		// threshold, whatever it was before. It pays the raw star reward plus the stored
		// completion reward, without the VIP or agent adjustments. At three stars, only the stored
		// completion reward is paid.
		if(m_iBestStars < 3)
		{
			// Set data
			m_iPreviousBestStars = m_iBestStars;
			m_iBestStars = 3;
			m_iBestScore = m_Scoring.m_iThreeStarScore;

			// Add money
			GameData.GetInstance().GetPlayerData().AddCurrency(ECurrencyType.Cash, m_iStarReward + m_iCompletionReward, true);

			// Set XP
			GameData.GetInstance().GetPlayerData().AwardXP(0, 10, 0, 3);  // NOTE: 3 Stars used here to avoid lockout on repeat plays
		}
		else
		{
			// Add money
			GameData.GetInstance().GetPlayerData().AddCurrency(ECurrencyType.Cash, m_iCompletionReward, true);

			// Set XP
			GameData.GetInstance().GetPlayerData().AwardXP(0, 10, 3, 3);  // NOTE: 3 Stars used here to avoid lockout on repeat plays
		}

		// Check Dialog Snippet Unlocks
		GameData.GetInstance().CheckDialogSnippetUnlocks();
		
		// Refresh lockouts
		GameData.GetInstance().GetPlayerData().RefreshLockouts();
	}

	//-----------------------------
	public int GetSceneNumber()
	{
		return m_iSceneNumber;
	}
	
	public GameDataChallengeNewFeature GetNewFeature(){
		return this.newFeature;
	}
	
	public void SetNewFeature(GameDataChallengeNewFeature newFeature){
		this.newFeature=newFeature;
	}
	//==============================================
	
	//-----------------------------
	//Callback to let the calling function know when the progress has been reset.
	public delegate void ResetProgressCallback();
	
	/// <summary>
	/// Holds one callback; setting a new one replaces the old, and null removes it.
	/// </summary>
	public void SetResetProgressCallback(ResetProgressCallback callback)
	{
		resetProgresscallback = callback;
	}
	
}


//-----------------------------
public class GameDataChallengeGoal
{
	//-----------------------------
	private GameDataChallenge m_Challenge;
		
	private EChallengeGoalType m_eType = EChallengeGoalType.Undefined;
	private int m_iNumRequired = 0;
	private string m_strObjectTag = string.Empty;
	private string m_strShortDescription = string.Empty;
	private string m_strLongDescription = string.Empty;
	private bool m_bMustBePerfect = false;
	private bool m_bMustBeAimed = false;
	private bool m_bSuccessEndsStage = false;

	//-----------------------------
	public GameDataChallengeGoal(GameDataChallenge chal, PTXmlNode xmlGoal)
	{
		// chal must be non-null, because the goal attaches itself to it before reading the XML.
		m_Challenge = chal;
		m_Challenge.AddGoal(this);

		// Types are matched exactly and case-sensitively. A missing or unrecognized Type leaves
		// the goal Undefined, which the assert below reports.
		string strType = XmlUtil.GetString(xmlGoal, "Type", string.Empty);
		if(strType == "ObjectsShot")
		{
			m_eType = EChallengeGoalType.ObjectsShot;
		}
		if(strType == "SpecialShots")
		{
			m_eType = EChallengeGoalType.SpecialShots;
		}
		if(strType == "Default")
		{
			m_eType = EChallengeGoalType.Default;
		}
		if(strType == "Endless")
		{
			m_eType = EChallengeGoalType.Endless;
		}

		DebugUtil.Assert(m_eType != EChallengeGoalType.Undefined, "Unknown challenge goal type!");

		m_iNumRequired = XmlUtil.GetInt(xmlGoal, "NumRequired", 0);
		m_strObjectTag = XmlUtil.GetString(xmlGoal, "ObjectTag", string.Empty);
		m_strShortDescription = XmlUtil.GetString(xmlGoal, "ShortDescription", string.Empty);
		m_strLongDescription = XmlUtil.GetString(xmlGoal, "LongDescription", string.Empty);

		// Set short to long if not specified
		if(m_strShortDescription == string.Empty)
		{
			// Without a ShortDescription, both getters return the long text.
			m_strShortDescription = m_strLongDescription;
		}

		m_bMustBePerfect = XmlUtil.GetBool(xmlGoal, "MustBePerfect", false);
		m_bMustBeAimed = XmlUtil.GetBool(xmlGoal, "MustBeAimed", false);
		m_bSuccessEndsStage = XmlUtil.GetBool(xmlGoal, "SuccessEndsStage", false);
	}

	//-----------------------------
	public EChallengeGoalType GetGoalType()
	{
		return m_eType;
	}

	//-----------------------------
	public int GetNumRequired()
	{
		return m_iNumRequired;
	}

	//-----------------------------
	public string GetObjectTag()
	{
		return m_strObjectTag;
	}

	//-----------------------------
	public string GetShortDescription()
	{
		// Check whether it's a localised string
		if ( m_strShortDescription.StartsWith("STR_") )
		{
			return Text.Get(m_strShortDescription);
		}
		
		return m_strShortDescription;
	}

	//-----------------------------
	public string GetLongDescription()
	{ 
		// Check whether it's a localised string
		if ( m_strLongDescription.StartsWith("STR_") )
		{
			return Text.Get(m_strLongDescription);
		}
		
		return m_strLongDescription;
	}

	//-----------------------------
	public bool GetMustBePerfect()
	{
		return m_bMustBePerfect;
	}

	public bool GetMustBeAimed()
	{
		return m_bMustBeAimed;
	}
	
	public bool GetSuccessEndsStage()
	{
		return m_bSuccessEndsStage;
	}
}
