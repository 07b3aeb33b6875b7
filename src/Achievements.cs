/*
 * Keeps the single set of achievements for the game, lets gameplay code unlock them, and shows
 * each unlock once through a Dialog_Achievement. Construction registers every achievement and its
 * online id; Load then restores saved state and queues anything unlocked but not yet shown. Each
 * frame Update fills the same queue from the list, shows one entry at a time, and saves once the
 * dialog's callback has marked it as shown. Delivery, co-op and score popups enter the queue as
 * temporary achievements that are never in the main list or saved.
 */
using UnityEngine;
using System.Collections.Generic;

public class PTAchievements : MonoBehaviour
{
    /// <summary>
    /// Every registered achievement in registration order; Add asserts that game ids are unique.
    /// </summary>
    List<Achievement> m_Achievements = new List<Achievement>();
    public Dialog_Achievement m_Dialog_Achievement;
    /// <summary>
    /// The queue entry currently on screen, or null; Update keeps at most one shown at a time.
    /// </summary>
    Achievement m_DisplayedAchievement;
    /// <summary>
    /// First-in first-out queue of items waiting to be shown: unlocked achievements not yet
    /// displayed, plus popup entries.
    /// </summary>
    List<Achievement> m_NewlyUnlockedAchievements = new List<Achievement>();
    bool m_bInitialLoadComplete = false;
    /// <summary>
    /// Set by Achievement.ReportUnlockedAchievementOnline when a report cannot be sent, cleared by
    /// SynchroniseOnline, and saved together with the achievements.
    /// </summary>
    public bool m_bPendingOnlineNotifications = false;
	/// <summary>
	/// Seconds accumulated towards the next online retry, compared with m_fTimeRetryAuthentication
	/// in Update.
	/// </summary>
	float m_fTimerRetryAuthentication;
	const float m_fTimeRetryAuthentication = 10.0f;


    /// <summary>
    /// Runs when GetInstance adds the component, so the list and the online mappings exist before
    /// any other call.
    /// </summary>
    public PTAchievements()
    {
        // Initialise all our achievements
		GunFingerAchievementsSetup();
    }

    private static PTAchievements s_Instance = null;
    /// <summary>
    /// Creates the object on first use and marks it DontDestroyOnLoad, so the same instance and its
    /// queue survive scene changes.
    /// </summary>
    public static PTAchievements GetInstance()
    {
        if (s_Instance == null)
        {
            GameObject go = new GameObject("[PTAchievements]");
            DontDestroyOnLoad(go);
            s_Instance = go.AddComponent<PTAchievements>();
        }
        return s_Instance;
    }

    public Achievement GetAchievement(string strId)
    {
        // Linear search by game id, returning null when nothing matches. Callers below cast the
        // result to Achievement_Binary and call Unlock without a null check, so the ids they pass
        // must be registered binary achievements.
        for (int i = 0; i < m_Achievements.Count; ++i)
        {
            Achievement cheeve = m_Achievements[i];
            if (cheeve.GetId() == strId)
            {
                return (cheeve);
            }
        }

        // Not found
        return null;
    }

    /// <summary>
    /// Returns the number of registered achievements after adding this one.
    /// </summary>
    public int Add(Achievement cheeve)
    {
        // Check it doesn't already exist!
        Achievement existingCheeve = GetAchievement(cheeve.GetId());
        DebugUtil.Assert(existingCheeve == null, "PTAchievements.Add() ERROR achievement with id [" + cheeve.GetId() + "] already exists");

        m_Achievements.Add(cheeve);

        // Was it already unlocked?
        if (cheeve.IsUnlocked() && !cheeve.HasUnlockBeenDisplayed())
        {
            m_NewlyUnlockedAchievements.Add(cheeve);
        }
        return m_Achievements.Count;
    }

    /// <summary>
    /// Clears queued items and resets every achievement's flags and counters in memory; nothing is
    /// saved here, and the entry on screen is left as it is.
    /// </summary>
    public void ResetAchievements()
    {
        m_NewlyUnlockedAchievements.Clear();
        foreach (Achievement cheeve in m_Achievements)
        {
            cheeve.Reset();
        }
    }


    public void Update()
    {
        // Check if we have any new unlocked achievements that haven't been displayed
        for (int i = 0; i < m_Achievements.Count; ++i)
        {
            // Skipping the entry on screen and anything already queued keeps each achievement in
            // the queue at most once.
            Achievement cheeve = m_Achievements[i];
            if (cheeve.IsUnlocked() && !cheeve.HasUnlockBeenDisplayed() && cheeve != m_DisplayedAchievement &&
                !m_NewlyUnlockedAchievements.Contains(cheeve))
            {
                m_NewlyUnlockedAchievements.Add(cheeve);
            }
        }

        // Check if the achievement we used to display has now been given the go ahead to finish!
        if (m_DisplayedAchievement != null && m_DisplayedAchievement.HasUnlockBeenDisplayed())
        {
            // Save the fact we've now displayed this achievement
            if (m_DisplayedAchievement.GetStyle() == Dialog_Achievement.Style.Achievement)
            {
                Save();
            }

            // Clearing it lets the next queued item start in this same frame.
            m_DisplayedAchievement = null;
        }

        // If we're not already displaying an achievement, kick one of our newly unlocked ones off
        if (m_DisplayedAchievement == null)
        {
            if (m_NewlyUnlockedAchievements.Count > 0)
            {
                // Ensure we've got our dialog from the front end!
                if (m_Dialog_Achievement == null)
                {
                    // The dialog is looked up lazily under Global_Root; if that root is not found
                    // the queue is kept and the lookup runs again on a later frame.
                    GameObject root = SceneUtil.FindGameObject("Global_Root", false);
                    if (root != null)
                    {
                        m_Dialog_Achievement = SceneUtil.FindChildGameObject(root, "Global_Dialog_Achievement", true).GetComponent<Dialog_Achievement>();
                        m_Dialog_Achievement.gameObject.SetActive(true);
                    }
                }

                if (m_Dialog_Achievement != null)
                {
                    // Shows the oldest queued item first.
                    m_DisplayedAchievement = m_NewlyUnlockedAchievements[0];
                    m_NewlyUnlockedAchievements.RemoveAt(0);
                    m_DisplayedAchievement.Display();
                }
            }
        }

		// Check for reports we couldn't do before because we hadn't authenticated
		bool connectedAndLoggedInOnline = false;
        // Retries only when notifications are pending, the internet is reachable and the local
        // login flag is true.
        if (GetInstance().m_bPendingOnlineNotifications && PTInternet.IsConnected() && connectedAndLoggedInOnline)
        {
            m_fTimerRetryAuthentication += Time.deltaTime;
            // With the 10 second limit, about 600 frames at 60 per second pass between attempts;
            // the timer restarts at zero after each one.
            if (m_fTimerRetryAuthentication > m_fTimeRetryAuthentication)
            {
                m_fTimerRetryAuthentication = 0.0f;

                Debug.Log("Trying to relog to Social Manager");
                GetInstance().SynchroniseOnline();
            }
        }
    }

    public Achievement GetDisplayedAchievementUnlock()
    {
        return m_DisplayedAchievement;
    }

    public void Save()
    {
        // Save everything we have
        foreach (Achievement cheeve in m_Achievements)
        {
            // Each Achievement.Save may set m_bPendingOnlineNotifications while reporting, so the
            // flag is written after this loop to include those changes, and ConfirmSave comes last
            // to commit everything.
            cheeve.Save();
        }
        GameData.SaveBool("Achievements.m_bPendingOnlineNotifications", m_bPendingOnlineNotifications);
        GameData.ConfirmSave();
    }

    public void Load()
    {
        // Meant to run after construction; achievements loaded as unlocked but not yet displayed
        // are queued here for Update.
        m_bPendingOnlineNotifications = GameData.LoadBool("Achievements.m_bPendingOnlineNotifications", false);
        foreach (Achievement cheeve in m_Achievements)
        {
            cheeve.Load();

            if (cheeve.IsUnlocked() && !cheeve.HasUnlockBeenDisplayed())
            {
                m_NewlyUnlockedAchievements.Add(cheeve);
            }
        }

        m_bInitialLoadComplete = true;
    }

	/// <summary>
	/// The first online id given for a game id is kept and later calls with the same game id are
	/// ignored, so repeating the setup does not make Dictionary.Add throw.
	/// </summary>
	public static void AddAchievementMapping(string strAchievementId, string strID)
	{
		// We create this dictionary that maps the game written achievement ids to the ids used within Google Play
		// (it's a bit annoying that we can't call these achievements whatever we want within our local data file)
		if (!Achievement.s_AchievementMapping.ContainsKey(strAchievementId))
			Achievement.s_AchievementMapping.Add(strAchievementId, strID);
	}
	
    /// <summary>
    /// Arguments are game id, localized name, description and unlock text, point value, visibility,
    /// and for counters the target and starting count. The point value sets the rank, so 10 is
    /// Bronze, 20 Silver and 30 or more Gold. Game ids must stay unique and must match the save
    /// keys and the mappings below.
    /// </summary>
    private void GunFingerAchievementsSetup()
    {
		// GunFinger Burn - Zombies
		Add(new Achievement_Counter("Achievement_ZSlayer"          , Text.Get("STR_ACHI_NAME_1"), Text.Get("STR_ACHI_DESC_1"),  Text.Get("STR_ACHI_UNLOCK_1"),  10,true,    100, 0));
		// Silver rank, visible, and unlocks once the count climbs from 0 to 1000 through Increment
		// calls.
		Add(new Achievement_Counter("Achievement_ZCrusher"         , Text.Get("STR_ACHI_NAME_2"), Text.Get("STR_ACHI_DESC_2"),  Text.Get("STR_ACHI_UNLOCK_2"),  20,true,   1000, 0));
		Add(new Achievement_Counter("Achievement_ZDestroyer"       , Text.Get("STR_ACHI_NAME_3"), Text.Get("STR_ACHI_DESC_3"),  Text.Get("STR_ACHI_UNLOCK_3"),  30,true,  10000, 0));
						
		// GunFinger Burn - Ducks
		Add(new Achievement_Counter("Achievement_Duster"       , Text.Get("STR_ACHI_NAME_4"), Text.Get("STR_ACHI_DESC_4"),  Text.Get("STR_ACHI_UNLOCK_4"),   5,true,    10, 0));
		Add(new Achievement_Counter("Achievement_Sweeper"      , Text.Get("STR_ACHI_NAME_5"), Text.Get("STR_ACHI_DESC_5"),  Text.Get("STR_ACHI_UNLOCK_5"),  10,true,   100, 0));
		Add(new Achievement_Counter("Achievement_Cleaner"      , Text.Get("STR_ACHI_NAME_6"), Text.Get("STR_ACHI_DESC_6"),  Text.Get("STR_ACHI_UNLOCK_6"),  15,true,  1000, 0));
		Add(new Achievement_Counter("Achievement_DucksDemise"      , Text.Get("STR_ACHI_NAME_7"), Text.Get("STR_ACHI_DESC_7"),  Text.Get("STR_ACHI_UNLOCK_7"),  15,true,   200, 0));
																															   
		// Upgrading weapons																								   
		Add(new Achievement_Binary( "Achievement_BiggerAndBetter"  , Text.Get("STR_ACHI_NAME_8"),  Text.Get("STR_ACHI_DESC_8"),  Text.Get("STR_ACHI_UNLOCK_8"),   5,true));	   
		// Binary entries unlock only through Unlock calls, such as those made in
		// UpdateWeaponUpgradeAchievements.
		Add(new Achievement_Binary( "Achievement_UpToEleven"       , Text.Get("STR_ACHI_NAME_9"),  Text.Get("STR_ACHI_DESC_9"),  Text.Get("STR_ACHI_UNLOCK_9"),  15,true));	   
		Add(new Achievement_Binary( "Achievement_FullyLoaded"      , Text.Get("STR_ACHI_NAME_10"), Text.Get("STR_ACHI_DESC_10"), Text.Get("STR_ACHI_UNLOCK_10"), 30,true));	   
		Add(new Achievement_Binary( "Achievement_NewToys"          , Text.Get("STR_ACHI_NAME_11"), Text.Get("STR_ACHI_DESC_11"), Text.Get("STR_ACHI_UNLOCK_11"), 10,true));	   
		Add(new Achievement_Binary( "Achievement_CheckOutMyArsenal", Text.Get("STR_ACHI_NAME_12"), Text.Get("STR_ACHI_DESC_12"), Text.Get("STR_ACHI_UNLOCK_12"), 30,true));		
																																	   
		// Survival																																										   
		Add(new Achievement_Binary( "Achievement_FullyTrained"     , Text.Get("STR_ACHI_NAME_13"), Text.Get("STR_ACHI_DESC_13"), Text.Get("STR_ACHI_UNLOCK_13"), 50,true));	   
		Add(new Achievement_Binary( "Achievement_FarmagedGone"     , Text.Get("STR_ACHI_NAME_14"), Text.Get("STR_ACHI_DESC_14"), Text.Get("STR_ACHI_UNLOCK_14"), 50,true));	   
		Add(new Achievement_Binary( "Achievement_DamBusted"        , Text.Get("STR_ACHI_NAME_15"), Text.Get("STR_ACHI_DESC_15"), Text.Get("STR_ACHI_UNLOCK_15"), 50,true));	   
		Add(new Achievement_Binary( "Achievement_GotToTheChopper"  , Text.Get("STR_ACHI_NAME_15a"), Text.Get("STR_ACHI_DESC_15a"), Text.Get("STR_ACHI_UNLOCK_15a"), 15,true));	   
																																	   
		// Playing fancy																										   
		Add(new Achievement_Counter("Achievement_PixelPerfect"     , Text.Get("STR_ACHI_NAME_16"), Text.Get("STR_ACHI_DESC_16"), Text.Get("STR_ACHI_UNLOCK_16"), 20,true, 100, 0));	
		Add(new Achievement_Counter("Achievement_Zurgeon"          , Text.Get("STR_ACHI_NAME_17"), Text.Get("STR_ACHI_DESC_17"), Text.Get("STR_ACHI_UNLOCK_17"), 20,true, 250, 0));	
		Add(new Achievement_Binary( "Achievement_GoodCombo"        , Text.Get("STR_ACHI_NAME_18"), Text.Get("STR_ACHI_DESC_18"), Text.Get("STR_ACHI_UNLOCK_18"), 10,true));		
		Add(new Achievement_Binary( "Achievement_GreatCombo"       , Text.Get("STR_ACHI_NAME_19"), Text.Get("STR_ACHI_DESC_19"), Text.Get("STR_ACHI_UNLOCK_19"), 20,true));		
		Add(new Achievement_Binary( "Achievement_MasterfulCombo"   , Text.Get("STR_ACHI_NAME_20"), Text.Get("STR_ACHI_DESC_20"), Text.Get("STR_ACHI_UNLOCK_20"), 30,true));	

        // Perks
        Add(new Achievement_Binary("Achievement_UtilityBelt", Text.Get("STR_ACHI_NAME_21"), Text.Get("STR_ACHI_DESC_21"), Text.Get("STR_ACHI_UNLOCK_21"), 5, true));   
        Add(new Achievement_Binary("Achievement_Tinkerer", Text.Get("STR_ACHI_NAME_22"), Text.Get("STR_ACHI_DESC_22"), Text.Get("STR_ACHI_UNLOCK_22"), 10, true));

        // Tips and Tricks
        Add(new Achievement_Counter("Achievement_Gadgeteer", Text.Get("STR_ACHI_NAME_23"), Text.Get("STR_ACHI_DESC_23"), Text.Get("STR_ACHI_UNLOCK_23"), 5, true, 50, 0));    

        // Coop  
        Add(new Achievement_Binary("Achievement_WellConnected", Text.Get("STR_ACHI_NAME_24"), Text.Get("STR_ACHI_DESC_24"), Text.Get("STR_ACHI_UNLOCK_24"), 10, true));		
        Add(new Achievement_Binary("Achievement_Promoted", Text.Get("STR_ACHI_NAME_25"), Text.Get("STR_ACHI_DESC_25"), Text.Get("STR_ACHI_UNLOCK_25"), 20, true));

        // Multiplayer
        Add(new Achievement_Binary("Achievement_Barnstormer", Text.Get("STR_ACHI_NAME_26"), Text.Get("STR_ACHI_DESC_26"), Text.Get("STR_ACHI_UNLOCK_26"), 10, true));			
		Add(new Achievement_Binary("Achievement_FingerSlinger", Text.Get("STR_ACHI_NAME_27"), Text.Get("STR_ACHI_DESC_27"), Text.Get("STR_ACHI_UNLOCK_27"), 20, true));	
		Add(new Achievement_Binary("Achievement_AgentGunfinger", Text.Get("STR_ACHI_NAME_28"), Text.Get("STR_ACHI_DESC_28"), Text.Get("STR_ACHI_UNLOCK_28"), 30, true));		
		Add(new Achievement_Binary("Achievement_SuperAgent", Text.Get("STR_ACHI_NAME_29"), Text.Get("STR_ACHI_DESC_29"), Text.Get("STR_ACHI_UNLOCK_29"), 30, true));	

        // Mods
        Add(new Achievement_Binary("Achievement_ModMinnow", Text.Get("STR_ACHI_NAME_31"), Text.Get("STR_ACHI_DESC_31"), Text.Get("STR_ACHI_UNLOCK_31"), 10, true));
        Add(new Achievement_Binary("Achievement_ModMogul", Text.Get("STR_ACHI_NAME_32"), Text.Get("STR_ACHI_DESC_32"), Text.Get("STR_ACHI_UNLOCK_32"), 20, true));
        Add(new Achievement_Binary("Achievement_ModMaster", Text.Get("STR_ACHI_NAME_33"), Text.Get("STR_ACHI_DESC_33"), Text.Get("STR_ACHI_UNLOCK_33"), 50, true));

        // Misc
        Add(new Achievement_Binary("Achievement_BraggingRights", Text.Get("STR_ACHI_NAME_35"), Text.Get("STR_ACHI_DESC_35"), Text.Get("STR_ACHI_UNLOCK_35"), 10, true));
        Add(new Achievement_Binary("Achievement_ThatOneAchievement", Text.Get("STR_ACHI_NAME_36"), Text.Get("STR_ACHI_DESC_36"), Text.Get("STR_ACHI_UNLOCK_36"), 30, true));
        Add(new Achievement_Binary("Achievement_GigaDuck", Text.Get("STR_ACHI_NAME_37"), Text.Get("STR_ACHI_DESC_37"), Text.Get("STR_ACHI_UNLOCK_37"), 30, true));
		
       // How to locate achievement from name. 
		// Go to Developer website -> Select Achievements (left column) -> Click the 'Edit..' button for the entry you are after on the right side -> 
		// -> Copy "Achievement Id" link from the small Dialog window that appears.
		//
        // AddAchievementMapping(name in Achievement constructor, achievement id from inside Google Play Developer > achievements edit window)

		AddAchievementMapping("Achievement_ZSlayer", "ACHIEVEMENT_ID_PLACEHOLDER_01");
        // Together with the calls around it, pairs each game id registered above with the id the
        // online service uses; a game id left out is logged as an error when reported.
        AddAchievementMapping("Achievement_ZCrusher", "ACHIEVEMENT_ID_PLACEHOLDER_02");
        AddAchievementMapping("Achievement_ZDestroyer", "ACHIEVEMENT_ID_PLACEHOLDER_03");
        AddAchievementMapping("Achievement_Duster", "ACHIEVEMENT_ID_PLACEHOLDER_04");
        AddAchievementMapping("Achievement_Sweeper", "ACHIEVEMENT_ID_PLACEHOLDER_05");
        AddAchievementMapping("Achievement_Cleaner", "ACHIEVEMENT_ID_PLACEHOLDER_06");
        AddAchievementMapping("Achievement_DucksDemise", "ACHIEVEMENT_ID_PLACEHOLDER_07");
		
        AddAchievementMapping("Achievement_BiggerAndBetter", "ACHIEVEMENT_ID_PLACEHOLDER_08");
        AddAchievementMapping("Achievement_UpToEleven", "ACHIEVEMENT_ID_PLACEHOLDER_09");
        AddAchievementMapping("Achievement_FullyLoaded", "ACHIEVEMENT_ID_PLACEHOLDER_10");
        AddAchievementMapping("Achievement_NewToys", "ACHIEVEMENT_ID_PLACEHOLDER_11");
        AddAchievementMapping("Achievement_CheckOutMyArsenal", "ACHIEVEMENT_ID_PLACEHOLDER_12");
		
        AddAchievementMapping("Achievement_FullyTrained", "ACHIEVEMENT_ID_PLACEHOLDER_13");
        AddAchievementMapping("Achievement_FarmagedGone", "ACHIEVEMENT_ID_PLACEHOLDER_14");
        AddAchievementMapping("Achievement_DamBusted", "ACHIEVEMENT_ID_PLACEHOLDER_15");
        AddAchievementMapping("Achievement_GotToTheChopper", "ACHIEVEMENT_ID_PLACEHOLDER_16");

        AddAchievementMapping("Achievement_PixelPerfect", "ACHIEVEMENT_ID_PLACEHOLDER_17");
        AddAchievementMapping("Achievement_Zurgeon", "ACHIEVEMENT_ID_PLACEHOLDER_18");
        AddAchievementMapping("Achievement_GoodCombo", "ACHIEVEMENT_ID_PLACEHOLDER_19");
        AddAchievementMapping("Achievement_GreatCombo", "ACHIEVEMENT_ID_PLACEHOLDER_20");
        AddAchievementMapping("Achievement_MasterfulCombo", "ACHIEVEMENT_ID_PLACEHOLDER_21");

        AddAchievementMapping("Achievement_UtilityBelt", "ACHIEVEMENT_ID_PLACEHOLDER_22");
        AddAchievementMapping("Achievement_Tinkerer", "ACHIEVEMENT_ID_PLACEHOLDER_23");
        AddAchievementMapping("Achievement_Gadgeteer", "ACHIEVEMENT_ID_PLACEHOLDER_24");

        AddAchievementMapping("Achievement_WellConnected", "ACHIEVEMENT_ID_PLACEHOLDER_25");
        AddAchievementMapping("Achievement_Promoted", "ACHIEVEMENT_ID_PLACEHOLDER_26");

        AddAchievementMapping("Achievement_Barnstormer", "ACHIEVEMENT_ID_PLACEHOLDER_27");
        AddAchievementMapping("Achievement_FingerSlinger", "ACHIEVEMENT_ID_PLACEHOLDER_28");
        AddAchievementMapping("Achievement_AgentGunfinger", "ACHIEVEMENT_ID_PLACEHOLDER_29");
        AddAchievementMapping("Achievement_SuperAgent", "ACHIEVEMENT_ID_PLACEHOLDER_30");
		
        AddAchievementMapping("Achievement_ModMinnow", "ACHIEVEMENT_ID_PLACEHOLDER_31");
        AddAchievementMapping("Achievement_ModMogul", "ACHIEVEMENT_ID_PLACEHOLDER_32");
        AddAchievementMapping("Achievement_ModMaster", "ACHIEVEMENT_ID_PLACEHOLDER_33");
    
        AddAchievementMapping("Achievement_BraggingRights", "ACHIEVEMENT_ID_PLACEHOLDER_34");
        AddAchievementMapping("Achievement_ThatOneAchievement", "ACHIEVEMENT_ID_PLACEHOLDER_35");
        AddAchievementMapping("Achievement_GigaDuck", "ACHIEVEMENT_ID_PLACEHOLDER_36");

	
    }

	public static void ShowAchievements()
	{
		// Only sets the front end flag for returning from a third-party screen; nothing else
		// happens here.
		FrontEnd.s_ReturningFromThirdParty = true;
	}

    /// <summary>
    /// Scans the store's weapons once: UpToEleven needs any owned weapon fully upgraded,
    /// FullyLoaded needs every weapon owned and fully upgraded, and CheckOutMyArsenal needs every
    /// weapon owned or awaiting delivery. With no weapons in the store, both "every" flags stay
    /// true and those two unlock.
    /// </summary>
    public void UpdateWeaponUpgradeAchievements()
    {
        bool bAnyFullyUpgraded = false;
        bool bAllFullyUpgraded = true;
        bool bAllOwnedOrBought = true;
        List<GameDataStoreItem> items = GameData.GetInstance().GetStoreData().GetItems();
        foreach (GameDataStoreItem item in items)
        {
            if (item is GameDataStoreWeaponItem)
            {
                GameDataStoreWeaponItem weapon = item as GameDataStoreWeaponItem;
                if (weapon.IsOwned())
                {
                    bool bFullyUpgraded = TestAllUpgradesForOneWeapon(weapon.GetID());
                    bAnyFullyUpgraded = bAnyFullyUpgraded || bFullyUpgraded;
                    bAllFullyUpgraded = bAllFullyUpgraded && bFullyUpgraded;
                }
                else
                {
                    // An unowned weapon rules out FullyLoaded even if its upgrades are at their
                    // top level.
                    bAllFullyUpgraded = false;
                }

                // For example, three weapons with two owned and one still awaiting delivery still
                // count as all owned or bought.
                if (!item.IsOwned() && !item.IsAwaitingDelivery())
                {
                    bAllOwnedOrBought = false;
                }
            }
        }

        if (bAnyFullyUpgraded)
        {
            (GetInstance().GetAchievement("Achievement_UpToEleven") as Achievement_Binary).Unlock();
        }

        if (bAllFullyUpgraded)
        {
            (GetInstance().GetAchievement("Achievement_FullyLoaded") as Achievement_Binary).Unlock();
        }

        if (bAllOwnedOrBought)
        {
            (GetInstance().GetAchievement("Achievement_CheckOutMyArsenal") as Achievement_Binary).Unlock();
        }
    }

    /// <summary>
    /// Also unlocks BiggerAndBetter as soon as any upgrade has a level above zero. Returns true
    /// only if every upgrade is at its top level: levels 3 of 3 and 5 of 5 give true, 2 of 3 gives
    /// false, and a weapon with no upgrades gives true.
    /// </summary>
    private bool TestAllUpgradesForOneWeapon(string weaponId)
    {
        bool bAllAre100Percent = true;
        List<GameDataStoreUpgradeItem> upgrades = GameData.GetInstance().GetStoreData().GetUpgradesByItem(weaponId);
        foreach (GameDataStoreUpgradeItem upgrade in upgrades)
        {
            if (upgrade.GetCurrentLevel() > 0)
            {
                (GetInstance().GetAchievement("Achievement_BiggerAndBetter") as Achievement_Binary).Unlock();
            }
            bAllAre100Percent = bAllAre100Percent && (upgrade.GetCurrentLevel() == upgrade.GetNumLevels());
        }
        return bAllAre100Percent;
    }

    public void UpdatePerkUpgradeAchievements()
    {
        List<GameDataStoreItem> items = GameData.GetInstance().GetStoreData().GetItems();
        foreach (GameDataStoreItem item in items)
        {
            if (item is GameDataStorePerkItem)
            {
                GameDataStorePerkItem perk = item as GameDataStorePerkItem;
                // One perk with a level above zero is enough for Tinkerer, so the loop stops
                // there.
                if (perk.GetCurrentLevel() > 0)
                {
                    (GetInstance().GetAchievement("Achievement_Tinkerer") as Achievement_Binary).Unlock();
                    break;
                }
            }
        }
        
        // Utility Belt
        GameDataPerks perkData = GameData.GetInstance().GetPerkData();
        // UtilityBelt is not checked when there is no perk data.
        if (perkData != null)
        {
            if (perkData.AreAllPerksUsed())
            {
                (GetInstance().GetAchievement("Achievement_UtilityBelt") as Achievement_Binary).Unlock();
            }
        }
    }

    public void SynchroniseOnline()
    {
        // Cleared before the loop so that any report that still cannot be sent sets it again.
        m_bPendingOnlineNotifications = false;
        foreach (Achievement cheeve in m_Achievements)
        {
            cheeve.ReportUnlockedAchievementOnline();
        }
    }
	
	public List<Achievement> GetAchievements()
	{
		// Returns the live list, so a caller's changes affect this manager.
		return m_Achievements;
	}

    public void AddDeliveryPopUp(string name, string description)
    {
        // Popup entries use an empty game id and stay 5 seconds; they are not added to
        // m_Achievements, so they are never saved, and a value of 1 meets the constructor's
        // positive-value assert.
        m_NewlyUnlockedAchievements.Add(new Achievement(string.Empty, name, string.Empty, description, 1, true, Dialog_Achievement.Style.Delivery, 5.0f));
    }

    public void AddCoopProgressPopUp(string strTitle, string strInfo)
    {
        // Same as the delivery popup but with the CoopProgress style.
        m_NewlyUnlockedAchievements.Add(new Achievement(string.Empty, strTitle, string.Empty, strInfo,
                                                        1, true, Dialog_Achievement.Style.CoopProgress, 5.0f));
    }

    public void AddFriendScoreBeatPopUp(string strTitle, string strInfo, Texture2D avatar)
    {
        // Also passes the avatar texture, which Display forwards to the dialog.
        m_NewlyUnlockedAchievements.Add(new Achievement(string.Empty, strTitle, string.Empty, strInfo,
                                                        1, true, Dialog_Achievement.Style.ScoreBeaten, 5.0f, avatar));
    }
}
