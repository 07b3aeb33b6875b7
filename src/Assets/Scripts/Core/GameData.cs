using System.Collections.Generic;
using UnityEngine;

public class GameData
{

    /// <summary>
    /// Backing field for the singleton. It stays null until the first read of s_Instance.
    /// </summary>
    private static GameData s_instance = null;

    /// <summary>
    /// On first access this creates the instance and runs Initialise, so that first call pays for
    /// the whole XML parse and save load.
    /// </summary>
    private static GameData s_Instance
    {
        get
        {
            if (s_instance == null)
            {
                // The field is assigned before Initialise runs. Any code reached during
                // initialisation that goes back through s_Instance, such as AddArea, therefore
                // gets this same partly built instance rather than creating a second one.
                s_instance = new GameData();
                s_instance.Initialise();
            }

            return s_instance;
        }
    }
    #region new energy and store code
    /// <summary>
    /// Returns null until LoadSaveInternal has run, because that is where m_Energy is first
    /// created.
    /// </summary>
    public Energy GetEnergy()
    {
        return m_Energy;
    }

    /// <summary>
    /// Starts as the UTC time the instance was created. It is replaced by the stored value when a
    /// usable one exists, and by device time in ClearSave.
    /// </summary>
    System.DateTime m_TimeFirstPlayed = System.DateTime.UtcNow;

    /// <summary>
    /// Needs the save interface to be set. When the "TimeFirstPlayed" record exists, its string is
    /// parsed as a long and passed to DateTime.FromBinary. When it is absent, the in-memory value
    /// is written as its tick count and returned, so the first call on a fresh save fixes the time.
    /// </summary>
    public System.DateTime GetDateTimeFirstPlayed()
    {
        if (HasRecord("TimeFirstPlayed"))
        {
            string first_played_time = LoadString("TimeFirstPlayed", string.Empty);
            long ftime = 0;
            // A missing or unparsable string leaves ftime at 0. The check below treats 0 as
            // "nothing usable stored" and keeps the in-memory value.
            long.TryParse(first_played_time, out ftime);
            if (ftime != 0)
            {
                m_TimeFirstPlayed = System.DateTime.FromBinary(ftime);
            }
        }
        else
        {
            SaveString("TimeFirstPlayed", m_TimeFirstPlayed.Ticks.ToString());
        }
        return m_TimeFirstPlayed;
    }

    /// <summary>
    /// Cached first-played version. Null means it has been neither read from storage nor taken from
    /// the running app.
    /// </summary>
    string m_VersionFirstPlayed = null;

    /// <summary>
    /// When the record exists it is re-read on every call. When it does not, the running app
    /// version is stored only if nothing is cached yet. After ClearSave, which sets the cache but
    /// erases the record, the cached value is returned without being written here; Save writes it
    /// explicitly.
    /// </summary>
    public string GetVersionFirstPlayed()
    {
        if (HasRecord("VersionFirstPlayed"))
        {
            m_VersionFirstPlayed = LoadString("VersionFirstPlayed", string.Empty);
        }
        else
        {
            if (m_VersionFirstPlayed == null)
            {
                m_VersionFirstPlayed = PTVersionBinding.AppVersion;
                SaveString("VersionFirstPlayed", m_VersionFirstPlayed);
            }
        }
        return m_VersionFirstPlayed;
    }
    #endregion

    #region Completed Mission Function
    /// <summary>
    /// Counts missions completed since this instance was created or last cleared. Unlike the total
    /// below, it is never saved or loaded.
    /// </summary>
    int m_iMissionsComplete = 0;
    /// <summary>
    /// Persisted under "GameData.TotalMissionsComplete" and restored in LoadSaveInternal.
    /// </summary>
    int m_iTotalMissionsComplete = 0;

    /// <summary>
    /// Both counters move together, but only the total survives a restart.
    /// </summary>
    public void CompleteMission()
    {
        m_iMissionsComplete++;
        m_iTotalMissionsComplete++;
    }

    public int GetMissionsComplete()
    {
        return m_iMissionsComplete;
    }

    public int GetTotalMissionsComplete()
    {
        return m_iTotalMissionsComplete;
    }

    #endregion

    /// <summary>
    /// Written as "Debug.UnlockAll" by Save only while true, and read back in LoadSaveInternal.
    /// </summary>
    private bool m_bUnlockCheat = false;

    public void SetUnlockCheat( bool bUnlocked )
    {
        m_bUnlockCheat = bUnlocked;
    }

    public bool GetUnlockCheat()
    {
        return m_bUnlockCheat;
    }

    #region ignored recommendations

    /// <summary>
    /// A weapon requirement the player chose to pass over. It is not persisted and is cleared at
    /// the end of LoadFromXml and in ClearSave.
    /// </summary>
    GameDataWeaponRequirement m_RecommendationIgnored = null;

    public void SetRecommendationIgnored( GameDataWeaponRequirement rec )
    {
        m_RecommendationIgnored = rec;
    }

    public GameDataWeaponRequirement GetRecommendationIgnored()
    {
        return m_RecommendationIgnored;
    }

    #endregion

    #region Save Game

    /// <summary>
    /// File name handed to the key-value store in LoadSaveGame.
    /// </summary>
    const string c_SaveFileName = "gamedata.dat";
    const string c_SaveFileBackupName = "gamedata.old";
    static PTSaveGameInterface s_SaveGameInterface = null;

    /// <summary>
    /// Key under which Save writes c_CurrentSaveVer. LoadSaveInternal treats its presence as "a
    /// save exists".
    /// </summary>
    const string c_SaveVerIdent = "GunFingerSaveVer";
    const int c_CurrentSaveVer = 6;

    /// <summary>
    /// The special-agent flag goes through the save interface. The two VIP keys below are written
    /// straight to PlayerPrefs.
    /// </summary>
    const string c_SpecialAgent = "IAP.SpecialAgent";
    const string c_VipLevel = "IAP.VipLevel";
    const string c_VipLevelPoint = "IAP.VipLevelPoint";

    /// <summary>
    /// Set when a loaded save carries version 3 or lower. UpdateSaveVer clears it.
    /// </summary>
    bool m_SaveVerOutOfDate = false;

    /// <summary>
    /// True when the interface is a PTKeyValueStoreSaveGame or a type derived from it, since the
    /// as-cast succeeds for both.
    /// </summary>
    public static bool UsingNewSaveGameSystem()
    {
        return !(s_SaveGameInterface as PTKeyValueStoreSaveGame == null);
    }

    /// <summary>
    /// Thin pass-throughs to whichever interface is current. The Save methods finish by calling
    /// ConfirmSave, which commits the interface.
    /// </summary>
    public static void SaveInt(string strKey, int iValue)
    {
        s_SaveGameInterface.SetInt(strKey, iValue);
    }

    public static void SaveBool(string strKey, bool bValue)
    {
        s_SaveGameInterface.SetBool(strKey, bValue);
    }

    public static void SaveFloat(string strKey, float fValue)
    {
        s_SaveGameInterface.SetFloat(strKey, fValue);
    }

    public static void SaveString(string strKey, string strValue)
    {
        s_SaveGameInterface.SetString(strKey, strValue);
    }

    public static void SaveDate(string strKey, System.DateTime dtValue)
    {
        s_SaveGameInterface.SetDate(strKey, dtValue);
    }

    public static void SaveDateTime(string strKey, System.DateTime dtValue)
    {
        s_SaveGameInterface.SetDateTime(strKey, dtValue);
    }

    /// <summary>
    /// Pass-through reads. The default argument is handed on to the interface unchanged.
    /// </summary>
    public static int LoadInt(string strKey, int iDefault)
    {
        return s_SaveGameInterface.GetInt(strKey, iDefault);
    }

    public static bool LoadBool(string strKey, bool bDefault)
    {
        return s_SaveGameInterface.GetBool(strKey, bDefault);
    }

    public static float LoadFloat(string strKey, float fDefault)
    {
        return s_SaveGameInterface.GetFloat(strKey, fDefault);
    }

    public static string LoadString(string strKey, string strDefault)
    {
        return s_SaveGameInterface.GetString(strKey, strDefault);
    }

    public static System.DateTime LoadDate(string strKey, System.DateTime dtDefault)
    {
        return s_SaveGameInterface.GetDate(strKey, dtDefault);
    }

    public static System.DateTime LoadDateTime(string strKey, System.DateTime dtDefault)
    {
        return s_SaveGameInterface.GetDateTime(strKey, dtDefault);
    }

    /// <summary>
    /// Lets callers tell a stored record from a default. The first-played getters and the
    /// save-version check rely on it.
    /// </summary>
    public static bool HasRecord(string strKey)
    {
        return s_SaveGameInterface.ContainsKey(strKey);
    }

    #endregion Save Game


    /// <summary>
    /// Order matters here. The XML must build the area hierarchy and snippets before LoadSaveGame
    /// restores progress into them, and the sub-objects must exist before LoadSaveInternal calls
    /// their Load methods. s_Instance calls this once.
    /// </summary>
    public void Initialise()
    {
        LoadFromXml();

        // Creating m_StoreData only after LoadFromXml is what lets the assert at the top of
        // LoadFromXml catch a second load.
        m_StoreData = new GameDataStore();
        m_PlayerData = new GameDataPlayer();
        m_PerkData = new GameDataPerks();
        m_EnemyData = new GameDataEnemy();
        m_Tips = new GameDataLoadingTips();
        m_DailyData = new GameDataDailyChallenge();
        m_CoopData = new GameDataCoopChallenge();
        m_PlayerStats = new GameDataPlayerStats();
        m_Rewards = new GameDataOnlineChallengeRewards();

        LoadSaveGame();

        //Call this after LoadSaveGame so the snippets have loaded their unlocked & displayed states before we check them
        CheckDialogSnippetUnlocks();
    }

    /// <summary>
    /// Builds areas, levels and challenges from nested Area/Level/Challenge elements. It then makes
    /// the first area current and reads the dialog snippets. On unreadable XML or a missing root it
    /// returns early, leaving areas, current area and snippets empty.
    /// </summary>
    public void LoadFromXml()
    {
        // m_StoreData is still null on the first call because Initialise creates it afterwards.
        // Any later call trips this assert.
        DebugUtil.Assert(m_StoreData == null, "Attempting to load GameData.xml a second time. This shouldn't happen!");

        TextAsset textDoc = Resources.Load("GameData") as TextAsset;

        PTXmlDocument xmlDoc = new PTXmlDocument();
        // A missing resource also ends up in this catch, because reading .text from a null asset
        // happens inside the try.
        try
        {
            xmlDoc.Load(new System.IO.StringReader(textDoc.text));
        }
        catch
        {
            Debug.Log("*********************************************************");
            Debug.Log("   Unable to load GameData.xml, probably malformed XML!");
            Debug.Log("*********************************************************");
            DebugUtil.Assert(false, "GameData: Unable to load GameData.xml");

            return;
        }

        PTXmlNode rootNode = xmlDoc.SelectSingleNode("GameData");
        if (rootNode == null)
        {
            return;
        }
        DebugUtil.Assert(rootNode != null, "GameData: Couldn't find root node");

        // Each Area element yields one GameDataArea, which is passed to every level built beneath
        // it.
        PTXmlNodeList areaNodes = rootNode.SelectNodes("Area");
        foreach (PTXmlNode area in areaNodes)
        {
            // Missing names fall back to "[Unnamed]". Scene and XML file attributes fall back to
            // empty strings.
            string strAreaName = XmlUtil.GetString(area, "Name", "[Unnamed]");

            GameDataArea gameDataArea = new GameDataArea(strAreaName);

            PTXmlNodeList levelNodes = area.SelectNodes("Level");
            foreach (PTXmlNode level in levelNodes)
            {
                string strLevelName = XmlUtil.GetString(level, "Name", "[Unnamed]");
                string strDisplayName = XmlUtil.GetString(level, "DisplayName", "[Unnamed]");
                string strUnityScene = XmlUtil.GetString(level, "UnityScene", string.Empty);
                string strChallengeXmlFile = XmlUtil.GetString(level, "ChallengeXML", string.Empty);
                string strEndlessXmlFile = XmlUtil.GetString(level, "EndlessXML", string.Empty);

                GameDataLevel gameDataLevel = new GameDataLevel(gameDataArea, strLevelName, strDisplayName, strUnityScene, strChallengeXmlFile, strEndlessXmlFile);

                PTXmlNodeList challengeNodes = level.SelectNodes("Challenge");
                foreach (PTXmlNode challenge in challengeNodes)
                {
                    // Defaults for absent attributes: ShootingGallery mode, scene 0, time limit 0,
                    // player hit points used, hit point limit -1, grenades allowed, not dev-only,
                    // locked at start, and a null theme tune.
                    string strGameMode = XmlUtil.GetString(challenge, "GameMode", "ShootingGallery");
                    string strID = XmlUtil.GetString(challenge, "ID", string.Empty);
                    int iScene = XmlUtil.GetInt(challenge, "Scene", 0);
                    string strChallengeName = XmlUtil.GetString(challenge, "Name", string.Empty);
                    string strPic = XmlUtil.GetString(challenge, "Pic", string.Empty);
                    string strStageGroup = XmlUtil.GetString(challenge, "StageGroup", string.Empty);
                    bool bUnlockedAtStart = XmlUtil.GetBool(challenge, "UnlockedAtStart", false);
                    bool bUseStageResults = XmlUtil.GetBool(challenge, "UseStageResults", false);
                    string strThemeTune = XmlUtil.GetString(challenge, "ThemeTune", null);
                    float fTimeLimit = XmlUtil.GetFloat(challenge, "TimeLimit", 0f);
                    bool bUsePlayerHitPoints = XmlUtil.GetBool(challenge, "UsePlayerHitpoints", true);
                    bool bCoinRush = XmlUtil.GetBool(challenge, "CoinRush", false);
                    int iPlayerHitPointLimit = XmlUtil.GetInt(challenge, "PlayerHitpointLimit", -1);
                    bool bAllowGrenades = XmlUtil.GetBool(challenge, "AllowGrenades", true);
                    string strPostEffect = XmlUtil.GetString(challenge, "PostEffect", string.Empty);
                    bool bDevOnly = XmlUtil.GetBool(challenge, "DevOnly", false);

                    // Only the exact string "EndlessChallenge" selects endless mode. Any other
                    // value, including a different case, gives ShootingGallery.
                    EGameMode gameMode = EGameMode.ShootingGallery;
                    if (strGameMode == "EndlessChallenge")
                    {
                        gameMode = EGameMode.EndlessChallenge;
                    }

                    GameDataChallenge gameDataChallenge = new GameDataChallenge(gameDataLevel, gameMode, strID, iScene, strChallengeName, strStageGroup, strPic, bUnlockedAtStart, bUseStageResults, strThemeTune, fTimeLimit, bUsePlayerHitPoints, bCoinRush, iPlayerHitPointLimit, strPostEffect, bDevOnly);

                    // Scoring is set only when the element exists. The star thresholds default to
                    // int.MaxValue, the largest int, when their attributes are left out.
                    PTXmlNode scoringNode = challenge.SelectSingleNode("Scoring");
                    if (scoringNode != null)
                    {
                        float fFastestTime = XmlUtil.GetFloat(scoringNode, "FastestTime", 0f);
                        float fSlowestTime = XmlUtil.GetFloat(scoringNode, "SlowestTime", 0f);
                        int iTwoStarScore = XmlUtil.GetInt(scoringNode, "TwoStarScore", int.MaxValue);
                        int iThreeStarScore = XmlUtil.GetInt(scoringNode, "ThreeStarScore", int.MaxValue);

                        gameDataChallenge.SetScoringData(fFastestTime, fSlowestTime, iTwoStarScore, iThreeStarScore);
                    }


                    PTXmlNodeList dialogNodes = challenge.SelectNodes("Dialog");
                    foreach (PTXmlNode dialogNode in dialogNodes)
                    {
                        string strDialogID = XmlUtil.GetString(dialogNode, "ID", string.Empty);
                        string strCondition = XmlUtil.GetString(dialogNode, "Condition", string.Empty);
                        gameDataChallenge.AddDialog(strDialogID, strCondition);
                    }
                    PTXmlNodeList unlockNodes = challenge.SelectNodes("Unlock");
                    foreach (PTXmlNode unlockNode in unlockNodes)
                    {
                        // Unlock elements without an Achievement attribute are skipped.
                        string strAchievement = XmlUtil.GetString(unlockNode, "Achievement", string.Empty);
                        if (strAchievement != string.Empty)
                        {
                            gameDataChallenge.AddAchievementUnlock(strAchievement);
                        }
                    }

                    PTXmlNodeList weaponNodes = challenge.SelectNodes("Weapon");
                    foreach (PTXmlNode weapon in weaponNodes)
                    {
                        // A missing Class attribute passes null to Enum.Parse. The resulting
                        // ArgumentNullException derives from ArgumentException, so it is caught
                        // below like an unknown name.
                        string strClass = XmlUtil.GetString(weapon, "Class", null);
                        EWeaponClass eClass = EWeaponClass.Count;
                        try
                        {
                            // Case-sensitive parse. Ammo is read and the weapon added only when
                            // the class name parses; Ammo defaults to -1.
                            eClass = (EWeaponClass)System.Enum.Parse(typeof(EWeaponClass), strClass);

                            int iAmmo = XmlUtil.GetInt(weapon, "Ammo", -1);
                            gameDataChallenge.AddWeapon(eClass, iAmmo);
                        }
                        catch (System.ArgumentException)
                        {
                            DebugUtil.Assert(false, "GameData: '" + strClass + "' is not a valid weapon class!");
                        }

                        // Pass 0 reads Required children and pass 1 reads Recommended children,
                        // tagging each requirement with that flag. These passes run even when the
                        // class failed to parse, in which case eClass is still EWeaponClass.Count.
                        for (int eSumIndex = 0; eSumIndex < 2; ++eSumIndex)
                        {
                            string strSumType = (eSumIndex == 0) ? "Required" : "Recommended";
                            bool bIsRequired = (eSumIndex == 0) ? true : false;
                            PTXmlNodeList weaponSummaryNodes = weapon.SelectNodes(strSumType);
                            foreach (PTXmlNode weaponSummary in weaponSummaryNodes)
                            {
                                float fDamage = XmlUtil.GetFloat(weaponSummary, "Damage", 0f);
                                float fClip = XmlUtil.GetFloat(weaponSummary, "Clip", 0f);
                                float fRange = XmlUtil.GetFloat(weaponSummary, "Range", 0f);
                                float fZoom = XmlUtil.GetFloat(weaponSummary, "Zoom", 0f);
                                float fReload = XmlUtil.GetFloat(weaponSummary, "Reload", 0f);

                                // A stat of zero means "not given", so only non-zero stats become
                                // requirements. For example, Damage=5 with Clip=0 adds a single
                                // Damage requirement.
                                if (fDamage != 0f)
                                {
                                    gameDataChallenge.AddWeaponRequirement(new GameDataWeaponRequirement(eClass, EWeaponStat.Damage, fDamage, bIsRequired));
                                }
                                if (fClip != 0f)
                                {
                                    gameDataChallenge.AddWeaponRequirement(new GameDataWeaponRequirement(eClass, EWeaponStat.Clip, fClip, bIsRequired));
                                }
                                if (fRange != 0f)
                                {
                                    gameDataChallenge.AddWeaponRequirement(new GameDataWeaponRequirement(eClass, EWeaponStat.Range, fRange, bIsRequired));
                                }
                                if (fZoom != 0f)
                                {
                                    gameDataChallenge.AddWeaponRequirement(new GameDataWeaponRequirement(eClass, EWeaponStat.Zoom, fZoom, bIsRequired));
                                }
                                if (fReload != 0f)
                                {
                                    gameDataChallenge.AddWeaponRequirement(new GameDataWeaponRequirement(eClass, EWeaponStat.Reload, fReload, bIsRequired));
                                }
                            }
                        }
                    }

                    // This runs after every Weapon element, including ones whose class failed to
                    // parse. A challenge that lists only invalid classes therefore also gets the
                    // 100-ammo pistol.
                    if (gameDataChallenge.GetWeapons().Count == 0)
                    {
                        //Always have at least a pistol as the player will just have a punch for a weapon which we don't want
                        gameDataChallenge.AddWeapon(EWeaponClass.Pistol, 100);
                    }

                    PTXmlNode perkNode = challenge.SelectSingleNode("Perks");
                    if (perkNode != null)
                    {
                        // Banned is always passed on, as an empty string when absent. Required is
                        // added only when it is non-empty.
                        string strBanned = XmlUtil.GetString(perkNode, "Banned", string.Empty);
                        gameDataChallenge.SetPerkRestrictions(strBanned);

                        string strRequired = XmlUtil.GetString(perkNode, "Required", string.Empty);
                        if (strRequired != string.Empty)
                        {
                            gameDataChallenge.AddPerkRequirement(strRequired);
                        }
                    }

                    PTXmlNode tutNode = challenge.SelectSingleNode("Tutorial");
                    if (tutNode != null)
                    {
                        string strTutorialID = XmlUtil.GetString(tutNode, "ID", null);
                        gameDataChallenge.SetTutorial(strTutorialID);
                    }
                    PTXmlNode rewardNode = challenge.SelectSingleNode("Reward");
                    if (rewardNode != null)
                    {
                        // Completion and star rewards default to 0 when the element exists without
                        // them.
                        int completion = XmlUtil.GetInt(rewardNode, "Completion", 0);
                        int stars = XmlUtil.GetInt(rewardNode, "Stars", 0);
                        gameDataChallenge.SetRewards(completion, stars);
                    }

                    PTXmlNode energyNode = challenge.SelectSingleNode("Energy");
                    if (energyNode != null)
                    {
                        // Cost defaults to 1 only when an Energy element is present. With no
                        // element, SetEnergyCost is not called at all.
                        int cost = XmlUtil.GetInt(energyNode, "Cost", 1);
                        gameDataChallenge.SetEnergyCost(cost);
                    }

                    PTXmlNode storyNode = challenge.SelectSingleNode("Story");
                    if (storyNode != null)
                    {
                        string strCharacter = XmlUtil.GetString(storyNode, "Character", string.Empty);
                        string strTextKey = XmlUtil.GetString(storyNode, "Text", string.Empty);

                        gameDataChallenge.SetStoryText(strCharacter, strTextKey);
                    }

                    PTXmlNodeList goalNodes = challenge.SelectNodes("Goal");
                    foreach (PTXmlNode goalNode in goalNodes)
                    {
                        // This method does not keep the new goal, so anything that ties it to the
                        // challenge happens inside its constructor.
                        GameDataChallengeGoal goal = new GameDataChallengeGoal(gameDataChallenge, goalNode);
                    }

                    PTXmlNode leaderboardNode = challenge.SelectSingleNode("Leaderboard");
                    if (leaderboardNode != null)
                    {
                        gameDataChallenge.SetLeaderboardName(XmlUtil.GetString(leaderboardNode, "Name", null));
                    }

                    //
                    // Read in New Features
                    //
                    PTXmlNode newFeatureNode = challenge.SelectSingleNode("NewFeature");
                    if (newFeatureNode != null)
                    {
                        // Missing attributes come back null here, unlike most of the reads above,
                        // which default to empty strings.
                        string typeString = XmlUtil.GetString(newFeatureNode, "Type", null);
                        string strPicture = XmlUtil.GetString(newFeatureNode, "Picture", null);
                        string strText1 = XmlUtil.GetString(newFeatureNode, "Text1", null);
                        string strText2 = XmlUtil.GetString(newFeatureNode, "Text2", null);
                        string strText3 = XmlUtil.GetString(newFeatureNode, "Text3", null);
                        
                        GameDataChallengeNewFeature.GameDataChallengeFeatureType eType = GameDataChallengeNewFeature.GameDataChallengeFeatureType.notValid;
                        try
                        {
                            // The parse ignores case. A null or unknown Type throws, the exception
                            // is swallowed, and eType stays notValid.
                            eType = (GameDataChallengeNewFeature.GameDataChallengeFeatureType)System.Enum.Parse(typeof(GameDataChallengeNewFeature.GameDataChallengeFeatureType), typeString, true);
                        }
                        catch (System.Exception)
                        {
                            //Just ignore this exception, there are some unsupported feature types, leave them as not valid because we dont want to show them anyways.
                        }
                        DebugUtil.Assert(eType != GameDataChallengeNewFeature.GameDataChallengeFeatureType.notValid
                                         && strPicture != null
                                         && strPicture != string.Empty
                                         && strText1 != null
                                         && strText1 != string.Empty,
                                         "ERROR getting new feature unlocked in a challenge: invalid parameters");

                        // The feature is attached even when the assert's checks fail, in which
                        // case it carries notValid or null fields.
                        gameDataChallenge.SetNewFeature(new GameDataChallengeNewFeature(eType, strPicture, strText1, strText2, strText3));
                    }

                }
            }
        }

        // Makes the first area current. Indexing throws if no area has been added by this point.
        m_CurrentArea = m_Areas[0];

        // Expects a Dialog element under the root. Each Snippet child becomes one snippet object,
        // kept in document order.
        PTXmlNode dialogNodeRoot = rootNode.SelectSingleNode("Dialog");
        PTXmlNodeList snippetNodes = dialogNodeRoot.SelectNodes("Snippet");
        foreach (PTXmlNode snippet in snippetNodes)
        {
            GameDataDialogSnippet gameDataSnippet = new GameDataDialogSnippet(snippet);
            m_DialogSnippets.Add(gameDataSnippet);
        }

        //Make sure we don't have a weapon recommendation to ignore at the start
        m_RecommendationIgnored = null;
    }

    #region Allow Adding Dynamic Levels
    /// <summary>
    /// Goes through s_Instance, so calling this before any other access also triggers full
    /// initialisation.
    /// </summary>
    static public void AddArea( GameDataArea area )
    {
        s_Instance.m_Areas.Add(area);
    }
    #endregion


    #region Singleton
    public static GameData GetInstance()
    {
        return s_Instance;
    }
    #endregion


    #region Areas

    List<GameDataArea> m_Areas = new List<GameDataArea>();


    public int GetNumAreas()
    {
        return m_Areas.Count;
    }

    /// <summary>
    /// Out-of-range indices, negatives included, return null instead of throwing.
    /// </summary>
    public GameDataArea GetArea( int iArea )
    {
        if (iArea >= 0 && iArea < m_Areas.Count)
        {
            return m_Areas[iArea];
        }
        else
        {
            return null;
        }
    }

    //
    // Currently (force) uses first area as the current
    //
    GameDataArea m_CurrentArea;
    public GameDataArea GetCurrentArea()
    {
        return m_CurrentArea;
    }

    #endregion


    #region Star Gates

    /// <summary>
    /// Indexed by list position. It is filled from the save on load or through RegisterStarGate.
    /// </summary>
    List<GameDataStarGate> m_StarGates = new List<GameDataStarGate>();

    #endregion



    #region CurrentMapCenter

    /// <summary>
    /// Public map camera target, starting at the origin. It is not saved here.
    /// </summary>
    public Vector3 m_v3DMapCamTarget = new Vector3(0.0f, 0.0f, 0.0f);

    #endregion CurrentMapCenter



    #region Challenges
    /// <summary>
    /// The challenge being played right now, which may be an endless one.
    /// </summary>
    GameDataChallenge m_CurrentChallenge;
    /// <summary>
    /// The last non-endless challenge set, or null. Save stores this one as "CurrentChallenge".
    /// </summary>
    GameDataChallenge m_FocusChallenge;

    /// <summary>
    /// Endless challenges update only the current challenge. For example, setting story mission M
    /// and then an endless run leaves focus on M while current is the endless run. Passing null
    /// clears both.
    /// </summary>
    public void SetCurrentChallenge( GameDataChallenge chal )
    {
        m_CurrentChallenge = chal;
        if (chal == null || chal.GetGameMode() != EGameMode.EndlessChallenge)
        {
            m_FocusChallenge = chal;
        }
    }


    public GameDataChallenge GetCurrentChallenge()
    {
        return m_CurrentChallenge;
    }

    public GameDataChallenge GetFocusChallenge()
    {
        return m_FocusChallenge;
    }

    /// <summary>
    /// Throws if no current challenge is set.
    /// </summary>
    public bool IsDailyPlay()
    {
        return GetCurrentChallenge().GetGameMode() == EGameMode.EndlessChallenge;
    }

    #endregion



    /// <summary>
    /// Resets all progress. It wipes PlayerPrefs and the save interface, resets in-memory counters
    /// and IAP/VIP state, and commits. It then resets per-challenge progress, star gates, snippets
    /// and each sub-object before rebuilding the map.
    /// </summary>
    public void ClearSave()
    {
        #region pt.prefs
        // Deleting all PlayerPrefs also removes the VIP level and points, because they are stored
        // there directly.
        PlayerPrefs.DeleteAll();

        s_SaveGameInterface.ClearAll();
        #endregion

        m_CurrentChallenge = m_FocusChallenge = null;
        UIScreen_ChallengeMap.s_bFocusOnCurrentChallenge = true;

        m_iMissionsComplete = 0;
        m_iTotalMissionsComplete = 0;
        m_bUnlockCheat = false;

        // Uses device time, not UtcNow as the field initialiser does. Since the record was just
        // erased, the next GetDateTimeFirstPlayed call stores this value.
        m_TimeFirstPlayed = PTServerTime.GetDeviceDateTime();
        m_VersionFirstPlayed = PTVersionBinding.AppVersion;
        #region In-App purchase data
        m_bIsSpecialAgent = false;
        m_VipLebelPoint = 0;
        m_VipLevel = 0;

        PTInAppPurchasing.ClearSave();
        #endregion

        // Called after the stores are wiped, so achievements write their current state into the
        // empty store.
        PTAchievements.GetInstance().Save();

        // Writes made after this Commit, such as the star gate count below, are committed by the
        // next ConfirmSave.
        s_SaveGameInterface.Commit();
        GetEnergy().Reset( true );

        //
        // Clear Progress Data
        //
        foreach (GameDataArea area in m_Areas)
        {
            foreach (GameDataLevel level in area.GetLevels())
            {
                foreach (GameDataChallenge challenge in level.GetChallenges())
                {
                    // Clears per-challenge progress in memory. Debug areas are included here,
                    // unlike in Save and load.
                    challenge.ResetProgress();
                }
            }
        }

        //
        // Star Gates
        //
        SaveInt("Stargate.Count", 0);
        // The count is zeroed in storage and the list emptied. Gates come back through
        // RegisterStarGate.
        m_StarGates.Clear();

        #region Reset dialog snippets
        foreach (GameDataDialogSnippet snippet in m_DialogSnippets)
        {
            snippet.ResetProgress();
        }
        #endregion

        // Rebuilds the list of new snippets from the reset snippet state.
        CheckDialogSnippetUnlocks();

        //
        // Store
        //
        m_StoreData.ResetProgress();

        //
        // Player Data
        //
        m_PlayerData = new GameDataPlayer();

        //
        // Perks
        //
        m_PerkData = new GameDataPerks();

        //
        // Daily Challenge Data
        //
        m_DailyData.ResetProgress();

        //
        // Co-op Data
        //
        m_CoopData.ResetProgress();

        // By this point player and perk data have been replaced with new objects, while store,
        // daily and co-op data were reset in place. References to the old player or perk objects
        // taken earlier are no longer the ones this instance holds.
        UIScreen_ChallengeMap.PrepareMap(true);

        //Make sure we don't have a weapon recommendation to ignore any more
        m_RecommendationIgnored = null;

        //
        // Last Challenge Completed
        //
        GetPlayerData().SetLastChallengeCompleted( string.Empty );
        #region XML version Ctrl
        XmlVersionCtrl.deleteAllXml();
        #endregion
    }

    /// <summary>
    /// Empties the hierarchy from the inside out: each challenge's goal list, then each area's
    /// level list, then the area list. It acts on the lists the getters return.
    /// </summary>
    void ClearUpGameData()
    {
        //
        // Clear up game data
        //
        foreach (GameDataArea area in m_Areas)
        {
            for (int i = 0, j = area.GetNumLevels(); i < j; ++i)
            {
                GameDataLevel level = area.GetLevel(i);

                for (int k = 0, l = level.GetNumChallenges(); k < l; ++k)
                {
                    GameDataChallenge challenge = level.GetChallenge(k);
                    List<GameDataChallengeGoal> goals = challenge.GetGoals();
                    goals.Clear();

                }
            }

            List<GameDataLevel> levels = area.GetLevels();
            levels.Clear();
        }
        m_Areas.Clear();
    }

    /// <summary>
    /// Stamps the current version and clears the out-of-date flag. No Commit is made here.
    /// </summary>
    public void UpdateSaveVer()
    {
        SaveInt(c_SaveVerIdent, c_CurrentSaveVer);
        m_SaveVerOutOfDate = false;
    }

    /// <summary>
    /// Writes the full save, then commits once at the end. In order it covers IAP/VIP data, the
    /// save version, the mission total, first-played data, energy, an index of non-Debug areas and
    /// levels, per-challenge progress, the focus challenge, star gates, snippets, each sub-object,
    /// achievements, sound and analytics.
    /// </summary>
    public void Save()
    {
        #region save in-App purchase data
        PTInAppPurchasing.Save();

        SaveBool(c_SpecialAgent, m_bIsSpecialAgent);
        // VIP values bypass the save interface and go to PlayerPrefs directly. ClearSave's
        // PlayerPrefs.DeleteAll is what erases them.
        PlayerPrefs.SetInt(c_VipLevel, m_VipLevel);
        PlayerPrefs.SetFloat(c_VipLevelPoint, m_VipLebelPoint);
        #endregion

        //
        // Save Ver ID
        //
        SaveInt(c_SaveVerIdent, c_CurrentSaveVer);

        SaveInt("GameData.TotalMissionsComplete", m_iTotalMissionsComplete);

        // The getters may write these keys themselves when absent. The explicit writes make sure
        // both keys exist after every Save.
        SaveString("TimeFirstPlayed", GetDateTimeFirstPlayed().Ticks.ToString());
        SaveString("VersionFirstPlayed", GetVersionFirstPlayed().ToString());


        //
        // Save Energy
        //
        Debug.Log(string.Empty);
        m_Energy.Save();

        //
        // Arrange all save data directly under the key, so we can remove whole chunks if necessary
        //

        //
        // Register the number of non-debug areas
        //
        int iAreaIdx = 0;
        // This first pass only counts non-Debug areas, so "NumAreas" matches the contiguous
        // Area0.. keys written in the next pass. For example, areas [Main, Debug, Extra] give
        // NumAreas 2, with Area0=Main and Area1=Extra.
        foreach (GameDataArea area in m_Areas)
        {
            if (area.GetName() != "Debug")
            {
                ++iAreaIdx;
            }
        }

        //
        // Make sure we don't save areas/levels twice
        //
        List<string> lAreaNames = new List<string>();
        string strKey = string.Empty;

        SaveInt("NumAreas", iAreaIdx);
        iAreaIdx = 0;
        foreach (GameDataArea area in m_Areas)
        {
            if (area.GetName() != "Debug")
            {
                // Duplicate names are only asserted. The duplicate is still written under its own
                // index.
                DebugUtil.Assert(!lAreaNames.Contains(area.GetName()), "ERROR saving GameData - non-unique area name found: " + area.GetName());
                lAreaNames.Add(area.GetName());

                strKey = "Area" + iAreaIdx;
                SaveString(strKey, area.GetName());
                ++iAreaIdx;


                //
                // Make sure we don't save levels twice
                //
                List<string> lLevelNames = new List<string>();

                int iNumLevels = area.GetNumLevels();

                // Keys are built from the area name. An area "Main" with three levels writes
                // "Main.NumLevels"=3 and "Main.Level0" to "Main.Level2" holding the level names.
                strKey = area.GetName() + ".NumLevels";
                SaveInt(strKey, iNumLevels);

                for (int iLevelIdx = 0; iLevelIdx < iNumLevels; ++iLevelIdx)
                {
                    GameDataLevel level = area.GetLevel(iLevelIdx);

                    DebugUtil.Assert(!lLevelNames.Contains(level.GetName()), "ERROR saving GameData - non-unique level name found: " + level.GetName() + " in area " + area.GetName());
                    lLevelNames.Add(level.GetName());

                    strKey = area.GetName() + ".Level" + iLevelIdx;
                    SaveString(strKey, level.GetName());


                    //
                    // Challenge ID's
                    //
                    List<string> lChallengeNames = new List<string>();

                    int iNumChallenges = level.GetNumChallenges();

                    // Appends to the level key, so level index 1 of "Main" stores its challenge
                    // count under "Main.Level1.NumChallenges".
                    strKey += ".NumChallenges";
                    SaveInt(strKey, iNumChallenges);


                    // This loop writes nothing. It only asserts that challenge IDs are unique
                    // within the level, because progress below is keyed by ID.
                    for (int iMissionIdx = 0; iMissionIdx < iNumChallenges; ++iMissionIdx)
                    {
                        GameDataChallenge challenge = level.GetChallenge(iMissionIdx);

                        DebugUtil.Assert(!lChallengeNames.Contains(challenge.GetID()), "ERROR saving GameData - non-unique challenge name found: " + challenge.GetID() + " in level " + level.GetName() + " in area " + area.GetName());
                        lChallengeNames.Add(challenge.GetID());
                    }
                }
            }
        }

        //
        // Save completed challenges as areas/levels require challenges to have been complete for unlocking
        //
        foreach (GameDataArea area in m_Areas)
        {
            if (area.GetName() != "Debug")
            {
                for (int i = 0, j = area.GetNumLevels(); i < j; ++i)
                {
                    GameDataLevel level = area.GetLevel(i);
                    for (int k = 0, l = level.GetNumChallenges(); k < l; ++k)
                    {
                        GameDataChallenge challenge = level.GetChallenge(k);

                        // The progress key is area.level.challengeID, for example
                        // "Main.Docks.C01". LoadSaveInternal builds the same key, so renaming an
                        // area, level or ID in the XML leaves the old progress under a key nothing
                        // reads.
                        string strChallengeKey = area.GetName()
                                               + "." + level.GetName()
                                               + "." + challenge.GetID();

                        challenge.Save(strChallengeKey);
                    }
                }
            }
        }

        //
        // Challenge Stuff
        //
        string strChallengeID = string.Empty;
        // The focus challenge is stored, not the current one, so an endless run in progress is
        // never saved as current. A null focus stores an empty string.
        if (m_FocusChallenge != null)
        {
            strChallengeID = m_FocusChallenge.GetID();
        }
        SaveString("CurrentChallenge", strChallengeID);

        //
        // Star Gates
        //
        SaveInt("Stargate.Count", m_StarGates.Count);
        // The count written first lets LoadSaveInternal recreate that many gates by position.
        for (int i = 0; i < m_StarGates.Count; ++i)
        {
            m_StarGates[i].Save();
        }

        //
        // Save Dialog Snippets
        //
        foreach (GameDataDialogSnippet snippet in m_DialogSnippets)
        {
            snippet.Save();
        }

        //
        // Save Store Data
        //
        m_StoreData.Save();

        //
        // Save Player Data
        //
        m_PlayerData.Save();

        //
        // Save Perk Data
        //
        m_PerkData.Save();

        //
        // Save Daily Challenge Data
        //
        m_DailyData.Save();

        //
        // Save Co-op Data
        //
        m_CoopData.Save();

        //
        // Achievements
        //
        PTAchievements achievements = PTAchievements.GetInstance();
        if (achievements != null)
        {
            achievements.Save();
        }

        //
        // Save Sound and Vibration settings
        //
        SoundManager.Save();

        PTAnalytics.Save();

        // Only a true value is written here.
        if (m_bUnlockCheat)
        {
            SaveBool("Debug.UnlockAll", true);
        }


        // A single commit covers everything written above.
        ConfirmSave();

    }

    /// <summary>
    /// Writes player data, then store data, and commits.
    /// </summary>
    public void SaveStoreData()
    {
        GetInstance().GetPlayerData().Save();
        GetInstance().GetStoreData().Save();

        ConfirmSave();
    }

    public void SaveDailyData()
    {
        m_DailyData.Save();
        ConfirmSave();
    }

    public void SaveCoopData()
    {
        m_CoopData.Save();
        ConfirmSave();
    }

    /// <summary>
    /// Writes player data, energy, sound settings and analytics, then commits. Challenge progress
    /// and the sub-objects not named here are left untouched.
    /// </summary>
    public void SavePlayerData()
    {
        m_PlayerData.Save();
        m_Energy.Save();
        SoundManager.Save();
        PTAnalytics.Save();

        ConfirmSave();
    }

    /// <summary>
    /// Called at the end of every Save variant. It can also be called alone after separate Save*
    /// writes.
    /// </summary>
    public static void ConfirmSave()
    {
        s_SaveGameInterface.Commit();
    }


    /// <summary>
    /// Set only by LoadSaveInternal, for saves of version 3 or lower.
    /// </summary>
    public bool IsSaveOutOfDate()
    {
        return m_SaveVerOutOfDate;
    }


    /// <summary>
    /// Picks which store to read. If the key-value file loads, its contents are read directly;
    /// otherwise the PlayerPrefs-based interface is read and the data migrated. Either way the
    /// static interface ends on the key-value store.
    /// </summary>
    public void LoadSaveGame()
    {
        bool erase = false;
        bool log = false;

        PTKeyValueStore keyValueStore = new PTKeyValueStore( c_SaveFileName );
        PTKeyValueStoreSaveGame keyValueStoreSaveGame = new PTKeyValueStoreSaveGame(keyValueStore);

        // Here erase means "the key-value file loaded". It is reused below to hold whether
        // LoadSaveInternal found a versioned save.
        erase = keyValueStore.Load();

        if( !erase )
        {
            // Previous save game to be migrated.
            s_SaveGameInterface = new PTPlayerPrefsSaveGame();
            // log marks a migration from the PlayerPrefs store.
            log = true;
        }
        else
        {
            // We found an existing save game as expected.
            s_SaveGameInterface = keyValueStoreSaveGame;
        }


        // Perform the load.
        erase = LoadSaveInternal();


        // Special tasks when migrating.
        if(log)
        {
            // Only on migration: analytics are handed the new store, and server time and energy
            // are reset.
            PTAnalytics.MigrateToSaveGameV6( keyValueStoreSaveGame );
            PTServerTime.Reset();
            m_Energy.Reset(false);
        }

        // Switch back to the key-value store.
        s_SaveGameInterface = keyValueStoreSaveGame;


        // Save the game.
        if(log || !erase)
        {
            // Runs when migrating or when no versioned save was found. A loaded file with a saved
            // version writes nothing, a loaded file without one saves once, and a migration saves
            // twice.
            Save();

            // Migration, erase save data.
            if(log)
            {
                // The second migration pass writes through a wrapper around the key-value store,
                // after which the interface is pointed back at the store.
                s_SaveGameInterface = new PTErasePlayerPrefsSaveGameInterface( keyValueStoreSaveGame );
                Save();

                // Switch back to the key-value store.
                s_SaveGameInterface = keyValueStoreSaveGame;
            }
        }
    }

    /// <summary>
    /// Returns true when a save-version record exists and progress was restored, and false when
    /// none is found. IAP/VIP values, energy creation and sound settings are handled in both cases,
    /// before the version check.
    /// </summary>
    private bool LoadSaveInternal()
    {
        bool log = false;

        #region the in-App purchase data
        m_bIsSpecialAgent = LoadBool(c_SpecialAgent, false);
        m_VipLevel = PlayerPrefs.GetInt( c_VipLevel,0);
        m_VipLebelPoint = PlayerPrefs.GetFloat( c_VipLevelPoint,0);
        PTInAppPurchasing.Load();

        #endregion

        // Created only once. Its own Load runs further down, and only when a save exists.
        if (m_Energy == null)
        {
            m_Energy = new Energy();
        }

        SoundManager.Load();

        if (HasRecord(c_SaveVerIdent))
        {
            //
            // Check Save Ver ID
            //
            int iLoadedSaveVer = LoadInt(c_SaveVerIdent, 0);
            // Versions other than 6 get a closer look. Version 3 and below set the out-of-date
            // flag, while 4, 5 or anything above 6 load without it. For example, a loaded 2 is
            // flagged and a loaded 5 is not.
            if (iLoadedSaveVer != c_CurrentSaveVer)
            {
                if (iLoadedSaveVer == 4)
                {
                   log = true;
                }
                else if (iLoadedSaveVer <= 3)
                {
                    //
                    // Save is out of date - inform the user and reset save game!
                    //
                    m_SaveVerOutOfDate = true;
                }
            }


            m_iTotalMissionsComplete = LoadInt("GameData.TotalMissionsComplete", 0);

            // These getters read the stored values and store defaults for any that are missing.
            m_TimeFirstPlayed = GetDateTimeFirstPlayed();
            m_VersionFirstPlayed = GetVersionFirstPlayed();


            //
            // Energy
            //
            m_Energy.Load();
           

            //
            // Challenge Stuff
            //
            foreach (GameDataArea area in m_Areas)
            {
                // Debug areas are skipped on load as on save, so their challenges keep their XML
                // state.
                if (area.GetName() != "Debug")
                {
                    for (int i = 0, j = area.GetNumLevels(); i < j; ++i)
                    {
                        GameDataLevel level = area.GetLevel(i);
                        for (int k = 0, l = level.GetNumChallenges(); k < l; ++k)
                        {
                            GameDataChallenge challenge = level.GetChallenge(k);

                            //
                            // Load Progress Data
                            //
                            string strKey = area.GetName()
                                          + "." + level.GetName()
                                          + "." + challenge.GetID();
                            // Uses the same area.level.challengeID key that Save writes.
                            challenge.Load(strKey);
                        }
                    }
                }
            }

            //
            // Load Dialog Snippets
            //
            foreach (GameDataDialogSnippet snippet in m_DialogSnippets)
            {
                snippet.Load();
            }

            // FindChallengeByID searches every area, Debug included. An empty stored ID matches
            // only a challenge whose own ID is empty, and otherwise gives null.
            string strCurrentChalID = LoadString("CurrentChallenge", string.Empty);
            m_CurrentChallenge = FindChallengeByID( strCurrentChalID );
            // Focus and current both start from the same saved ID.
            m_FocusChallenge = m_CurrentChallenge;

            //
            // Star Gates
            //
            int iNumStarGates = LoadInt("Stargate.Count", 0);
            for (int i = 0; i < iNumStarGates; ++i)
            {
                // Each gate is created with its position as index and -1 stars required, then
                // loads its own state.
                GameDataStarGate stargate = new GameDataStarGate(i, -1);
                stargate.Load();
                m_StarGates.Add(stargate);
            }


            //
            // Load Store Data
            //
            m_StoreData.Load();

            //
            // Load Player Data
            //
            m_PlayerData.Load();

            //
            // Load Perk Data
            //
            m_PerkData.Load();

            //
            // Load Daily Challenge Data
            //
            m_DailyData.Load();

            //
            // Load Co-op data
            //
            m_CoopData.Load();

            //
            // Achievements
            //
            PTAchievements achievements = PTAchievements.GetInstance();
            if (achievements != null)
            {
                achievements.Load();
            }


            // Sound settings load a second time here, after the earlier unconditional load.
            SoundManager.Load();

            PTAnalytics.Load();

            m_bUnlockCheat = LoadBool("Debug.UnlockAll", false);

            return true;
        }
        else
        {
            // No previous save games found.
            return false;
        }
    }

    #region Dialog Snippets

    /// <summary>
    /// Every snippet from the XML, in document order. It is the master list for all the lookups
    /// below.
    /// </summary>
    List<GameDataDialogSnippet> m_DialogSnippets = new List<GameDataDialogSnippet>();

    /// <summary>
    /// Snippets that are unlocked but not yet displayed, rebuilt by CheckDialogSnippetUnlocks.
    /// GetNewDialogSnippets hands out this same list.
    /// </summary>
    List<GameDataDialogSnippet> m_UnlockedSnippets = new List<GameDataDialogSnippet>();

    /// <summary>
    /// Each snippet gets its unlock check before being tested. A snippet that is unlocked and
    /// already displayed is left out, while one unlocked and not yet displayed is listed.
    /// </summary>
    public void CheckDialogSnippetUnlocks()
    {
        //
        // Check for newly unlocked dialog snippets
        //
        m_UnlockedSnippets.Clear();

        foreach (GameDataDialogSnippet snippet in m_DialogSnippets)
        {
            snippet.CheckForUnlock();
            if (snippet.IsUnlocked())
            {
                if (!snippet.HasBeenDisplayed())
                {
                    m_UnlockedSnippets.Add(snippet);
                }
            }
        }
    }

    /// <summary>
    /// Acts on the first snippet with a matching ID and returns its result. An unknown ID returns
    /// false.
    /// </summary>
    public bool UnlockAndDisplaySnippet(string strSnippetID, bool bForceEvenIfAlreadyDisplayed = false)
    {
        foreach (GameDataDialogSnippet snippet in m_DialogSnippets)
        {
            if (snippet.GetID() == strSnippetID)
            {
                return snippet.UnlockAndDisplay(bForceEvenIfAlreadyDisplayed);
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike UnlockAndDisplaySnippet this keeps scanning, so every snippet sharing the ID is
    /// marked. The new-snippet list is not rebuilt here.
    /// </summary>
    public void MarkSnippetAsDisplayed(string strSnippetID)
    {
        foreach (GameDataDialogSnippet snippet in m_DialogSnippets)
        {
            if (snippet.GetID() == strSnippetID)
            {
                snippet.MarkSnippetAsDisplayed();
            }
        }
    }

    #endregion

    /// <summary>
    /// Ownership is decided by substring matching on store item IDs: true for the first owned
    /// weapon whose ID contains "Premium".
    /// </summary>
    public bool AnyPremiumWeaponsOwned()
    {
        List<GameDataStoreWeaponItem> weapons = m_StoreData.GetWeapons();
        foreach (GameDataStoreWeaponItem tweapon in weapons)
        {
            if (tweapon.IsOwned())
            {
                if( tweapon.GetID().Contains("Premium"))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Both substrings must appear, in any position within the ID.
    /// </summary>
    public bool AnyT2PremiumWeaponsOwned()
    {
        List<GameDataStoreWeaponItem> weapons = m_StoreData.GetWeapons();
        foreach (GameDataStoreWeaponItem tweapon in weapons)
        {
            if (tweapon.IsOwned())
            {
                if(tweapon.GetID().Contains("Premium") && tweapon.GetID().Contains("Tier2"))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool AnyT3PremiumWeaponsOwned()
    {
        List<GameDataStoreWeaponItem> weapons = m_StoreData.GetWeapons();
        foreach (GameDataStoreWeaponItem tweapon in weapons)
        {
            if (tweapon.IsOwned())
            {
                if( tweapon.GetID().Contains("Premium") && tweapon.GetID().Contains("Tier3"))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Matches any owned ID containing "Tier2", premium or not.
    /// </summary>
    public bool AnyTier2WeaponsOwned()
    {
        List<GameDataStoreWeaponItem> weapons = m_StoreData.GetWeapons();
        foreach (GameDataStoreWeaponItem tweapon in weapons)
        {
            if (tweapon.IsOwned())
            {
                if (tweapon.GetID().Contains("Tier2"))
                {
                    return true;
                }
            }
        }

        return false;
    }

    #region Star Gates
    /// <summary>
    /// An index at or beyond the count appends a new gate rather than filling that slot, so a
    /// gate's own index and its list position can differ. With 2 gates, registering index 5 puts it
    /// at position 2, and a later call with index 2 updates that same gate.
    /// </summary>
    public void RegisterStarGate( int iIdx, int iStarsReqd )
    {
        if (iIdx >= m_StarGates.Count)
        {
            m_StarGates.Add(new GameDataStarGate(iIdx, iStarsReqd));
        }
        else
        {
            m_StarGates[iIdx].SetStarsReqd(iStarsReqd);
        }
    }

    /// <summary>
    /// Looks the gate up by list position. An out-of-range index asserts, then the list indexer
    /// throws.
    /// </summary>
    public GameDataStarGate GetStarGate( int iIdx )
    {
        DebugUtil.Assert(iIdx >= 0 && iIdx < m_StarGates.Count, "Invalid StarGate index");
        return m_StarGates[iIdx];
    }
    #endregion

        /// <summary>
        /// Searches areas, levels and challenges in order and returns the first hit. Exact ID
        /// equality always matches. With bPartial, any ID containing the input also matches, so an
        /// empty input with bPartial returns the very first challenge.
        /// </summary>
        public GameDataChallenge FindChallengeByID( string strInput, bool bPartial=false )
    {
        foreach (GameDataArea area in m_Areas)
        {
            for (int i = 0, j = area.GetNumLevels(); i < j; ++i)
            {
                GameDataLevel level = area.GetLevel(i);
                for (int k = 0, l = level.GetNumChallenges(); k < l; ++k)
                {
                    GameDataChallenge challenge = level.GetChallenge(k);

                    if( (bPartial && challenge.GetID().Contains( strInput ))
                     || challenge.GetID() == strInput)
                    {
                        return challenge;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Same search order and rules as FindChallengeByID, applied to challenge names.
    /// </summary>
    public GameDataChallenge FindChallengeByName(string strInput, bool bPartial = false)
    {
        foreach (GameDataArea area in m_Areas)
        {
            for (int i = 0, j = area.GetNumLevels(); i < j; ++i)
            {
                GameDataLevel level = area.GetLevel(i);
                for (int k = 0, l = level.GetNumChallenges(); k < l; ++k)
                {
                    GameDataChallenge challenge = level.GetChallenge(k);

                    if ((bPartial && challenge.GetName().Contains(strInput))
                     || challenge.GetName() == strInput)
                    {
                        return challenge;
                    }
                }
            }
        }
        return null;
    }

    public GameDataDialogSnippet FindDialogSnippetByID(string strID)
    {
        foreach (GameDataDialogSnippet snippet in m_DialogSnippets)
        {
            if (snippet.GetID() == strID)
            {
                return snippet;
            }
        }
        return null;        
    }

    /// <summary>
    /// Compares GetLevelID, not the level name used by FindLevelByName, and returns the first
    /// match.
    /// </summary>
    public GameDataLevel FindLevelByLevelID(string strLevelName)
    {
        foreach (GameDataArea area in m_Areas)
        {
            for (int i = 0, j = area.GetNumLevels(); i < j; ++i)
            {
                GameDataLevel level = area.GetLevel(i);

                if (level.GetLevelID() == strLevelName)
                {
                    return level;
                }
            }
        }
        return null;
    }

    public GameDataLevel FindLevelByName(string strLevelName)
    {
        foreach (GameDataArea area in m_Areas)
        {
            for (int i = 0, j = area.GetNumLevels(); i < j; ++i)
            {
                GameDataLevel level = area.GetLevel(i);

                if (level.GetName() == strLevelName)
                {
                    return level;
                }
            }
        }
        return null;
    }

    public GameDataArea FindAreaByName(string strAreaName)
    {
        foreach (GameDataArea area in m_Areas)
        {
            if (area.GetName() == strAreaName)
            {
                return area;
            }
        }
        return null;
    }

	/// <summary>
	/// Unlocks every challenge, Debug areas included, and makes every known star gate accessible
	/// and unlocked. It then drops pending new snippets, rebuilds the map and saves, which writes
	/// "Debug.UnlockAll".
	/// </summary>
	public void UnlockAll()
    {
        foreach (GameDataArea area in m_Areas)
        {
            for (int i = 0, j = area.GetNumLevels(); i < j; ++i)
            {
                GameDataLevel level = area.GetLevel(i);

                for (int k = 0, l = level.GetNumChallenges(); k < l; ++k)
                {
                    GameDataChallenge challenge = level.GetChallenge(k);
                    challenge.SetUnlocked( true );
                }
            }
        }

        foreach (GameDataStarGate gate in m_StarGates)
        {
            gate.SetAccessible(true);
            gate.SetUnlocked(true);
        }

        m_bUnlockCheat = true;
        m_UnlockedSnippets.Clear();

        UIScreen_ChallengeMap.PrepareMap(true);

        Save();
    }

    /// <summary>
    /// Returns the live list, so a later CheckDialogSnippetUnlocks or UnlockAll changes what the
    /// caller holds.
    /// </summary>
    public List<GameDataDialogSnippet> GetNewDialogSnippets()
    {
        return m_UnlockedSnippets;
    }

    public bool HasSnippetBeenDisplayed( string strID )
    {
        foreach (GameDataDialogSnippet snippet in m_DialogSnippets)
        {
            if (snippet.GetID() == strID)
            {
                return snippet.HasBeenDisplayed();
            }
        }

        return false;
    }

    /// <summary>
    /// Does nothing for null or already unlocked challenges. The highest-level record is updated
    /// only on a real unlock, using the challenge's scene number.
    /// </summary>
    public void UnlockChallenge( GameDataChallenge chal )
    {
        if (chal != null && !chal.IsUnlocked())
        {
            chal.SetUnlocked(true);
            GetPlayerData().SetHighestLevelUnlocked(chal.GetSceneNumber());
        }
    }

    /// <summary>
    /// Counts three possible stars per non-endless challenge across all areas, Debug included. For
    /// example, 10 challenges of which 2 are endless give 24.
    /// </summary>
    public int GetTotalStarsInGame()
    {
        int iTotalStarsInGame = 0;
        foreach (GameDataArea area in m_Areas)
        {
            foreach (GameDataLevel level in area.GetLevels())
            {
                foreach (GameDataChallenge challenge in level.GetChallenges())
                {	
                    // Don't add for daily challenge
                    if (challenge.GetGameMode() != EGameMode.EndlessChallenge)
                    {
                        iTotalStarsInGame += 3;
                    }
                }
            }
        }
        return iTotalStarsInGame;
    }

    /// <summary>
    /// Sums best stars over every challenge, endless ones included, unlike the maximum computed
    /// above.
    /// </summary>
    public int GetTotalCurrentStars()
    {
        int iTotalCollectedStars = 0;
        foreach (GameDataArea area in m_Areas)
        {
            foreach (GameDataLevel level in area.GetLevels())
            {
                foreach (GameDataChallenge challenge in level.GetChallenges())
                {
                    iTotalCollectedStars += challenge.GetBestStars();
                }
            }
        }
        return iTotalCollectedStars;
    }

    /// <summary>
    /// Counts only challenges flagged for mission totals. A mission counts as completed at 1 star,
    /// or at 3 with b3StarOnly. Best stars of 0, 2 and 3 give 2 completed normally and 1 with
    /// b3StarOnly, with iTotalMissions 3 either way.
    /// </summary>
    public int GetMissionsCompleted( out int iTotalMissions, bool b3StarOnly )
    {
        int iMissionsCompleted = 0;
        int iNumStarsNeeded = b3StarOnly ? 3 : 1;
        iTotalMissions = 0;
        foreach (GameDataArea area in m_Areas)
        {
            foreach (GameDataLevel level in area.GetLevels())
            {
                foreach (GameDataChallenge challenge in level.GetChallenges())
                {
                    if (challenge.IncludeInMissionTotals())
                    {
                        if (challenge.GetBestStars() >= iNumStarsNeeded)
                        {
                            ++iMissionsCompleted;
                        }

                        ++iTotalMissions;
                    }
                }
            }
        }
        return iMissionsCompleted;
    }

    /// <summary>
    /// Adds the best score of each counted mission that has at least one star. Zero-star attempts
    /// add nothing.
    /// </summary>
    public int GetTotalMissionScore()
    {
        int iTotalMissionScore = 0;
        foreach (GameDataArea area in m_Areas)
        {
            foreach (GameDataLevel level in area.GetLevels())
            {
                foreach (GameDataChallenge challenge in level.GetChallenges())
                {
                    if (challenge.IncludeInMissionTotals())
                    {
                        if (challenge.GetBestStars() > 0)
                        {
                            iTotalMissionScore += challenge.GetBestScore();
                        }
                    }
                }
            }
        }
        return iTotalMissionScore;
    }

    /// <summary>
    /// Each challenge is cleared by setting its priority value to 0.
    /// </summary>
    public void ClearPriorityMissions()
    {
        foreach (GameDataArea area in m_Areas)
        {
            foreach (GameDataLevel level in area.GetLevels())
            {
                foreach (GameDataChallenge challenge in level.GetChallenges())
                {
                    challenge.SetAsPriorityMission(0);
                }
            }
        }
    }

    public int GetNumActivePriorityMissions()
    {
        int iNumPriorityMissions = 0;

        foreach (GameDataArea area in m_Areas)
        {
            foreach (GameDataLevel level in area.GetLevels())
            {
                foreach (GameDataChallenge challenge in level.GetChallenges())
                {
                    if (challenge.IsPriorityMission())
                    {
                        iNumPriorityMissions++;
                    }
                }
            }
        }

        return iNumPriorityMissions;
    }

    public List<GameDataChallenge> GetPriorityMissions()
    {
        List<GameDataChallenge> priorityMissions = new List<GameDataChallenge>();

        foreach (GameDataArea area in m_Areas)
        {
            foreach (GameDataLevel level in area.GetLevels())
            {
                foreach (GameDataChallenge challenge in level.GetChallenges())
                {
                    if (challenge.IsPriorityMission())
                    {
                        priorityMissions.Add(challenge);
                    }
                }
            }
        }
        return priorityMissions;
    }

    /// <summary>
    /// The value comes from the store item behind the perk, read for the given stat.
    /// </summary>
    public float GetPerkStatValue(EPerk ePerk, EPerkStat eStat)
    {
        float fValue = m_PerkData.GetPerk(ePerk).GetStoreItem().GetCurrentStatValue(eStat);
        return fValue;
    }

    /// <summary>
    /// Sub-objects created in Initialise. Player and perk data are replaced on ClearSave, and the
    /// others are reset in place.
    /// </summary>
    GameDataPlayer m_PlayerData;
    GameDataPlayerStats m_PlayerStats;
    GameDataOnlineChallengeRewards m_Rewards;
    GameDataLoadingTips m_Tips;
    GameDataPerks m_PerkData;
    GameDataStore m_StoreData;
    GameDataEnemy m_EnemyData;
    GameDataDailyChallenge m_DailyData;
    GameDataCoopChallenge m_CoopData;

    Energy m_Energy;

    public GameDataPlayer GetPlayerData()
    {
        return m_PlayerData;
    }

    public GameDataPlayerStats GetPlayerStats()
    {
        return m_PlayerStats;
    }

    public GameDataOnlineChallengeRewards GetRewards()
    {
        return m_Rewards;
    }

    public GameDataLoadingTips GetLoadingTips()
    {
        return m_Tips;
    }

    public GameDataPerks GetPerkData()
    {
        return m_PerkData;
    }

    public GameDataStore GetStoreData()
    {
        return m_StoreData;
    }

    public GameDataEnemy GetEnemyData()
    {
        return m_EnemyData;
    }

    public GameDataDailyChallenge GetDailyData()
    {
        return m_DailyData;
    }

    public GameDataCoopChallenge GetCoopData()
    {
        return m_CoopData;
    }

    #region InApp Purchases
    /// <summary>
    /// The special-agent flag persists through the save interface. VIP level and points persist
    /// through PlayerPrefs.
    /// </summary>
    bool m_bIsSpecialAgent = false;
    int m_VipLevel = 0;
    /// <summary>
    /// VIP points build up from purchase prices and are capped at 128.
    /// </summary>
    float m_VipLebelPoint = 0f;

    /// <summary>
    /// Items with an Invalid currency type are deals or currency packs that apply themselves
    /// through Buy; any other subtype with that type grants nothing. Other items add item.Value of
    /// item.Type to the player's currency. VIP points are added in every case, and the energy
    /// re-event is skipped when restoring purchases.
    /// </summary>
    public void PurchaseMade(string strID, bool restorePurchase = false)
    {
        IAPItem item = PTInAppPurchasing.GetIAPItem(strID);
        if (item.Type == ECurrencyType.Invalid)
        {
            if (item.SubType == EIAPSubType.Deal)
            {
                IAPDealItem tempItem = item as IAPDealItem;
                if (tempItem != null)
                {
                    tempItem.Buy();
                }
            }
            else if (item.SubType == EIAPSubType.CurrencyPack)
            {
                IAPCurrencyPackItem tempItem = item as IAPCurrencyPackItem;
                if (tempItem != null)
                {
                    tempItem.Buy();
                }
            }
        }
        else
        {
            GameData.GetInstance().GetPlayerData().AddCurrency(item.Type, item.Value);
        }

        AddVipPoint( strID );
        if( !restorePurchase )
            ReEvent();
    }

    /// <summary>
    /// Adds the product's price string, parsed with the current culture, while points are at or
    /// below the cap, then clamps to 128. The tier follows: 12 and up gives 1, 68 and up gives 2,
    /// 128 gives 3. For example, 10 points plus "4.99" gives 14.99 and tier 1. This method only
    /// ever raises the tier.
    /// </summary>
    public void AddVipPoint(string strID)
    {
        if (m_VipLebelPoint <= 128f)
        {
            m_VipLebelPoint += float.Parse(PTInAppPurchasing.GetProductPrice(strID));
            m_VipLebelPoint = System.Math.Min( m_VipLebelPoint, 128f );   
        }

        if (m_VipLebelPoint >= 12f)
        {
            m_VipLevel = 1;
        }

        if (m_VipLebelPoint >= 68f)
        {
            m_VipLevel = 2;
        }

        if (m_VipLebelPoint >= 128f)
        {
            m_VipLevel = 3;
        }
    }

    /// <summary>
    /// Keeps the current energy amount across a reset. It reads the amount, resets energy with
    /// false (ClearSave passes true), then refills with the saved amount tagged "PurchaseMade".
    /// </summary>
    public void ReEvent()
    {
        int iSaveEventCount = GetEnergy().GetCurrentEnergy();
        GetEnergy().Reset(false);
        GetEnergy().RefillEvent(iSaveEventCount, "PurchaseMade");
    }

    public bool IsSpecialAgent()
    {
        return m_bIsSpecialAgent;
    }

    public int VipLevel()
    {
        return m_VipLevel;
    }

    /// <summary>
    /// Progress within the current tier: the points minus that tier's lower bound, or 60 at the
    /// cap. It pairs with the widths from GetVipEveryLevelPoint, so 30 points gives 18 of 56, 100
    /// gives 32 of 60, and 128 gives 60 of 60.
    /// </summary>
    public float GetVipUpLevelPoint()
    {
        float point = m_VipLebelPoint;

        if (m_VipLebelPoint >= 12f)
        {
            point = m_VipLebelPoint - 12f;
        }

        if (m_VipLebelPoint >= 68f)
        {
            point = m_VipLebelPoint - 68f;
        }

        if (m_VipLebelPoint >= 128f)
        {
            point = 60f;
        }
        return point;
    }

    /// <summary>
    /// Width of the current tier: 12 below 12 points, 56 (68-12) from 12 points, and 60 (128-68)
    /// from 68 points.
    /// </summary>
    public float GetVipEveryLevelPoint()
    {
        float point = 12f;

        if (m_VipLebelPoint < 12f)
        {
            point = 12f;
        }

        if (m_VipLebelPoint >= 12f)
        {
            point = 56f;
        }

        if (m_VipLebelPoint >= 68f)
        {
            point = 60f;
        }

        return point;
    }
    #endregion

    //For daily play need to set the seed env
    // --we start by keeping the seed somewhere simple like game data
    //   this should be refactored---in the end we need to be able to support concurrent
    //   challenges that get handed off between the different mechanism states 
    //   to accept results and report leader boards etc (ie set seed for PerkLogic.GenerateRandoChallenge so the player can have 
    //   the same generated stages as the leaderboard data.
    public int GetRNGSeed()
    {
        // Requires a current challenge. Endless runs take the daily data's seed. Any other
        // challenge uses its three-star score threshold, so a given challenge always yields the
        // same seed.
        GameDataChallenge cur = GetCurrentChallenge();
        if (cur.GetGameMode() == EGameMode.EndlessChallenge)
        {
            return m_DailyData.GetCurrentSeed();
        }
        else
        {
            return cur.GetScoringData().m_iThreeStarScore ;   
        }
    }
}
