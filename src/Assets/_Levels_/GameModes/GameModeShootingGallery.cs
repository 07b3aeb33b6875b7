/*
 * Runs a shooting-gallery challenge. It reads the current level's challenge XML into a list of
 * stages, each holding an ordered list of events (waves, mini dialogs and weapon swaps), then
 * steps through those events frame by frame. Initialize parses the script and calls InitStage,
 * which enables the current stage's scene node, rebuilds the spawner and activater lists from the
 * scene, restores timer, hitpoints and ammo through ScoreData, and starts the first wave with
 * InitWave. UpdateGameMode runs the timer, spawns and activates each wave's targets once the wave
 * timer passes their randomized times, and decides when a wave is clear; AdvanceToNextEvent and
 * EventCompleteAdvance then move on or end the stage. Hit and miss callbacks mark spawn entries
 * and record failures through SetStageEnded, which keeps the first result unless forced, and
 * m_fEndOfStageTimer then counts down before the stage advances or EndStage and EndLevel close the
 * challenge.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;


public class GameModeShootingGallery : GameMode
{
    /// <summary>
    /// Copied into m_fEndOfStageTimer by every InitStage. It is the end delay used when a result is
    /// set by a path that does not assign its own delay.
    /// </summary>
    public float m_EndOfStageDelay = 1.0f;

    /// <summary>
    /// Filled by ParseWaveScript from the selected stage group and indexed by m_iCurrentStage. Each
    /// stage keeps its events in XML order.
    /// </summary>
    private List<ShootingGalleryStage> m_Stages = new List<ShootingGalleryStage> ();
    /// <summary>
    /// Rebuilt by InitStage from every PTShootableSpawner found in the scene.
    /// SelectRandomInactiveSpawner picks from it by name substring.
    /// </summary>
    private List<ShootingGalleryTargetSpawner> m_SpawnerList = new List<ShootingGalleryTargetSpawner> ();
    /// <summary>
    /// Counterpart of m_SpawnerList for PTShootableActivater components, also rebuilt by InitStage.
    /// </summary>
    private List<ShootingGalleryTargetActivater> m_ActivaterList = new List<ShootingGalleryTargetActivater> ();

    /// <summary>
    /// Scene nodes for the stages of every stage group, without duplicates. ParseWaveScript
    /// disables them all, and FindStageSceneNode resolves a stage's node from this list by exact
    /// name.
    /// </summary>
    private List<GameObject> m_StageSceneNodes = new List<GameObject> ();

    /// <summary>
    /// Index into the current stage's m_EventList, counting events of every kind.
    /// </summary>
    private int m_iCurrentEvent;
    /// <summary>
    /// Counts only wave events and is the argument passed to GetWave. It stays on the last started
    /// wave while a non-wave event is current.
    /// </summary>
    private int m_iCurrentWave;
    /// <summary>
    /// Set from the current wave's DelayBeforeNext in InitWave. AdvanceToNextEvent uses it for both
    /// the between-event wait and the end-of-stage delay.
    /// </summary>
    private float m_fDelayBetweenWaves = 1.0f;
    /// <summary>
    /// Decided once in Initialize from the starting stage. False selects the goal-driven branch of
    /// UpdateGameMode, which uses no wave spawning.
    /// </summary>
    private bool m_bUsingSpawnWaves;

    /// <summary>
    /// Reset by InitWave. The wave only counts as fully launched once these two counters reach the
    /// sizes of its spawn and activate lists.
    /// </summary>
    private int m_iWaveTargetsSpawned;
    private int m_iWaveTargetsActivated;
    /// <summary>
    /// Wait before the next event. While it is above zero, UpdateGameMode does not call Process on
    /// the current event.
    /// </summary>
    private float m_fNextWaveTimer;
    /// <summary>
    /// Seconds since InitWave, advanced only while play is running. It is compared against each
    /// entry's randomized spawn or activation time.
    /// </summary>
    private float m_fWaveTimer;
    /// <summary>
    /// Longest time a cleared wave is held back while the player is aiming. The hold timer is not
    /// reduced during a kill cam.
    /// </summary>
    private const float c_fMaxHoldWaveTime = 4.0f;
    private float m_fHoldWaveTransitionTimer;
    /// <summary>
    /// Longest time a cleared wave waits for active coins. Like the aiming hold, it pauses during a
    /// kill cam.
    /// </summary>
    private const float c_fMaxHoldWaveForCoinsTime = 2.0f;
    private float m_fHoldWaveTransitionForCoinsTimer;
    /// <summary>
    /// Countdown that runs once m_eStageResult is set. At zero the stage either advances or ends.
    /// </summary>
    private float m_fEndOfStageTimer;    

    /// <summary>
    /// Counts down from the challenge time limit when m_bUseTimeLimit is set; otherwise it counts
    /// up as elapsed time.
    /// </summary>
    private float m_fTimer;
    private bool m_bUseTimeLimit;

    /// <summary>
    /// Cached ScoreData instance, assigned in Initialize after ScoreData.Init on both the success
    /// and the failure path.
    /// </summary>
    private ScoreData m_ScoreData; 
    /// <summary>
    /// The "[Cutscenes]" object. ParseWaveScript assigns it before waves are read so their Cutscene
    /// names can be resolved under it.
    /// </summary>
    private GameObject m_CutsceneRoot;

    /// <summary>
    /// Tutorial helpers created by InitTutorialPopups, updated each frame by UpdateTutorialPopups
    /// and hidden by HideTutorialPopups. Each one may stay null.
    /// </summary>
    FirstShotHelper m_FirstShotHelper = null;
    AimingHelper m_AimingHelper = null;
    ReloadHelper m_ReloadHelper = null;
    MeleeHelper m_MeleeHelper = null;
        
    
    static private string s_LogPrefix = "GameModeShootingGallery";
    /// <summary>
    /// Writes straight to the Unity console. s_LogPrefix is not prepended, so callers that want a
    /// prefix put it in the message themselves.
    /// </summary>
    static public void Log (string strString = "")
    {
        Debug.Log(strString);
    }

    

    public override void Initialize ()
    {
        base.Initialize();

        // -1 means no stage is running. UpdateGameMode returns early while it is negative, so a
        // failed parse leaves the mode idle.
        m_iCurrentStage = -1;     

        GameData.GetInstance().GetPlayerData().SetPlayerLevelOverride(0);

        // ParseWaveScript returns true only when at least one stage was built.
        if (ParseWaveScript(Globals.GetStageGroup()))
        {
            // Cutscenes get enabled a frame at a time
            DisableCutscenes();

            // A stored start stage lets the challenge begin mid-way. The stored value is reset to
            // 0 right after it is read.
            m_iCurrentStage = ScoreData.GetStageToStartFrom();
            m_iNumStages = m_Stages.Count;
            ScoreData.Init(m_Stages.Count, true);
            m_ScoreData = ScoreData.GetInstance();
            ScoreData.SetStageToStartFrom(0);

            // Clamps the start stage to the last one; for example, with 3 stages a stored value of
            // 5 becomes 2.
            if (m_iCurrentStage >= m_Stages.Count)
            {
                m_iCurrentStage = m_Stages.Count-1;
            }            

            InitStage(true);
            // Only the starting stage decides between wave mode and the goal-driven mode, and
            // InitStage never changes this flag.
            if (m_Stages[m_iCurrentStage].m_EventList.Count > 0)
            {
                m_bUsingSpawnWaves = true;
            }
            else
            {
                // A stage without events gets its camera switched with Animate here, after
                // InitStage has already switched it with AnimateOrBlend.
                SwitchCamera(m_Stages[m_iCurrentStage].m_Camera, ECameraAnimation.Animate);
                m_bUsingSpawnWaves = false;
            }
        }
        else
        {
            // On a failed parse ScoreData still gets one active stage, while m_iCurrentStage stays
            // -1 so no updates run.
            ScoreData.Init(1, true);
            ScoreData.GetInstance().SetActiveStage(0);
            m_ScoreData = ScoreData.GetInstance();
            m_iCurrentStage = -1;
        }
    }

    /// <summary>
    /// Tutorial popups are cleared immediately instead of being left to fade out.
    /// </summary>
    public override void CleanUp()
    {
        base.CleanUp();

        HideTutorialPopups(true);
    }

    // The first activation of a cutscene node causes a 1-frame hitch, so all
    // of the cutscene nodes are disabled until the challenge loads
    private void DisableCutscenes()
    {
        // Turns off the cutscene node of every wave in every stage, then every direct child of the
        // cutscene root, including nodes that no wave uses.
        for (int iStage = 0; iStage < m_iNumStages; ++iStage)
        {
            List<ShootingGalleryEvent> events = m_Stages[iStage].m_EventList;
            foreach (ShootingGalleryEvent evt in events) 
            {
                ShootingGalleryWave wave = evt as ShootingGalleryWave;
                if (wave != null && wave.m_CutsceneNode != null)
                {
                    CutsceneSetActive(wave.m_CutsceneNode, false); 
                }
            }
        }

        // Disable all the cutscenes that weren't in anything
        if (m_CutsceneRoot != null)
        {
            for (int i = 0; i < m_CutsceneRoot.transform.childCount; ++i)
            {
                m_CutsceneRoot.transform.GetChild(i).gameObject.SetActive(false);
            }
        }        
    }

    /// <summary>
    /// Nodes without children are left untouched. Otherwise the node is toggled and each direct
    /// child carrying AnimatedCutsceneObject is toggled through SetActiveSpecial.
    /// </summary>
    private void CutsceneSetActive(GameObject cutsceneNode, bool bActive)
    {
        if (cutsceneNode.transform.childCount > 0)
        {
            cutsceneNode.gameObject.SetActive(bActive);

            for (int i = 0; i < cutsceneNode.transform.childCount; ++i)
            {
                AnimatedCutsceneObject anim = cutsceneNode.transform.GetChild(i).GetComponent<AnimatedCutsceneObject>();
                if (anim != null)
                {
                    anim.SetActiveSpecial(bActive);
                }
            }
        }
    }

    /// <summary>
    /// Builds m_Stages from the challenge XML of the current level and sets up the scene objects
    /// that the stages name. Without an XML file the result depends only on whether m_Stages
    /// already holds stages.
    /// </summary>
    private bool ParseWaveScript(string strStageGroup)
    {
        GameDataLevel level = GameData.GetInstance().GetCurrentChallenge().GetLevel();
        TextAsset xmlFile = level.LoadChallengesXML();
        if(xmlFile)
        {
            int iNumStages = 0;
            int iNumWaves = 0;
            int iNumTargets = 0;

            PTXmlDocument xmlDoc = new PTXmlDocument();
            // A parse error asserts and returns false, so Initialize takes its failure path.
            try
            {
                xmlDoc.Load(new System.IO.StringReader(xmlFile.text));
            }
            catch
            {
                DebugUtil.Assert(false, "GameModeShootingGallery: Unable to load wave script");
                return false;
            }

            // Without a ShootingGallery root element, no stages are built and false is returned.
            PTXmlNode root = xmlDoc.SelectSingleNode("ShootingGallery");
            

            if (root == null)
            {
                return false;
            }

            DebugUtil.Assert(root != null, "GameModeShootingGallery: Couldn't find root node");

            string strRootNodeName = "StageGroup";

            // Find the selected stage group.
            PTXmlNode stageGroupNode = root;
            PTXmlNodeList stageGroupNodes = root.SelectNodes (strRootNodeName);
            DebugUtil.Assert (stageGroupNodes.Count > 0, "GameModeShootingGallery.ParseWaveScript() ERROR <StageGroup> tag(s) not found.");

            // An empty group name picks the first StageGroup; otherwise the Name attribute must
            // match exactly. When nothing matches, stageGroupNode stays the root element, and the
            // later OptionalObject and Stage lookups run on the root.
            foreach (PTXmlNode node in stageGroupNodes) 
            {
                // Default to the first stage group.
                if (strStageGroup == string.Empty)
                {
                    stageGroupNode = node;
                    break;
                }

                string strStageGroupName = XmlUtil.GetString (node, "Name", string.Empty);
                if (strStageGroupName == strStageGroup)
                {
                    stageGroupNode = node;
                    break;
                }
            }

            // Scene nodes are looked up under "[Zones]" first and found globally by name only when
            // that fails.
            GameObject zoneTemplate = GameObject.Find ("[Zones]");

            // Find all the stage nodes for all the stage groups so we can enable/disable them accordingly
            // We are required to do both cause if not we will end up enabling the nodes of both stage groups   
            PTXmlNodeList stageNodes;
            // Collects the scene nodes of every group, not just the selected one, so the loop
            // below can switch off nodes that belong to other groups too.
            foreach (PTXmlNode node in stageGroupNodes) 
            {
                stageNodes = node.SelectNodes("Stage");    
                foreach (PTXmlNode stageNode in stageNodes)
                {
                    string strSceneNode = XmlUtil.GetString(stageNode, "SceneNode", string.Empty);
                    
                    GameObject sceneNodeObj = null;
                    if (zoneTemplate != null)
                    {
                        sceneNodeObj = SceneUtil.FindChildGameObject(zoneTemplate, strSceneNode, false);
                    }
                        
                    if (sceneNodeObj == null)
                    {
                        sceneNodeObj = GameObject.Find(strSceneNode);
                    }
                    
                    // Groups that share a scene node add it only once.
                    if (sceneNodeObj != null && !m_StageSceneNodes.Contains(sceneNodeObj))
                    {
                        m_StageSceneNodes.Add(sceneNodeObj);
                    }
                } 
            }

            // Disable all the stage nodes from all stage groups
            foreach (GameObject stageNode in m_StageSceneNodes)
            {
                // Every stage node starts disabled; InitStage enables only the current stage's
                // node.
                stageNode.SetActive(false);
            }

            //Now Enable the Optional Objects in our stage group
            PTXmlNodeList optionalObjectNodes = stageGroupNode.SelectNodes("OptionalObject");
            // Each OptionalObject of the selected group is looked up by Name under
            // "[OptionalObjects]" and set active only when its Enabled attribute is true. Names
            // that are not found are skipped.
            foreach (PTXmlNode optionalObject in optionalObjectNodes)
                {
                    string category = "[OptionalObjects]";
                    GameObject objToLookWithin = SceneUtil.FindGameObject(category, false);
                    GameObject obj = SceneUtil.FindChildGameObject(objToLookWithin, XmlUtil.GetString(optionalObject, "Name", string.Empty), false);

                    if (obj)
                    {
                        if(XmlUtil.GetBool(optionalObject, "Enabled", false) == true)
                            obj.SetActive(true);
                        else
                            obj.SetActive(false);
                    }
                }






            // Carries the weapon from the latest WeaponSwap into the stages that follow it. For
            // example, if stage 0 contains a WeaponSwap to X, stage 1 records X, while stage 0
            // keeps its earlier value because its weapon is assigned before its own events are
            // read. InitStage equips it only when the challenge starts mid-way.
            string strWeaponID = null;

            // Fill in our currently selected stage group.
            stageNodes = stageGroupNode.SelectNodes("Stage");

            m_CutsceneRoot = SceneUtil.FindGameObject("[Cutscenes]", false);
            
            foreach (PTXmlNode stageNode in stageNodes)
            {
                ShootingGalleryStage stage = new ShootingGalleryStage();
                stage.m_Name = XmlUtil.GetString(stageNode, "Name", string.Empty);
                stage.m_strStageWeapon = strWeaponID;
                m_Stages.Add(stage);
                iNumStages++;

                string strSceneNode = XmlUtil.GetString(stageNode, "SceneNode", string.Empty);
                // Resolved from m_StageSceneNodes, so the node must exist under "[Zones]" or be
                // findable by name in the scene.
                stage.m_SceneNode = FindStageSceneNode(strSceneNode);
                DebugUtil.Assert(stage.m_SceneNode != null, "GameModeShootingGallery:  Stage Node '" + strSceneNode + "' not found!");

                // The camera is searched among the stage node's children first, then globally by
                // name. Cameras not tagged MainCamera start inactive.
                string strCamera = XmlUtil.GetString(stageNode, "Camera", string.Empty);
                stage.m_Camera = null;
                if(stage.m_SceneNode != null)
                {
                    stage.m_Camera = SceneUtil.FindChildGameObject(stage.m_SceneNode, strCamera, false);
                }
                if(stage.m_Camera == null)
                {       
                    stage.m_Camera = GameObject.Find(strCamera);
                }

                DebugUtil.Assert(stage.m_Camera != null, "GameModeShootingGallery:  Camera '" + strCamera + "' not found!");
                if(stage.m_Camera.tag != "MainCamera")
                {
                    stage.m_Camera.SetActive(false);
                }

                // -1 means the stage sets no ammo; InitStage only applies values of 0 or more.
                stage.m_iAmmo = XmlUtil.GetInt(stageNode, "Ammo", -1);
                stage.m_bActiveIntro = XmlUtil.GetBool(stageNode, "ActiveIntro", false);

                // The stage Level is the default for its waves, and a wave's Level is the default
                // for its targets and activations.
                int iStageLevel = XmlUtil.GetInt(stageNode, "Level", 1);



                // Children are read in document order, so the event list keeps the XML order.
                // Elements other than Wave, MiniDialog and WeaponSwap are ignored.
                PTXmlNodeList children = stageNode.ChildNodes;
      
                foreach (PTXmlNode child in children)
                {
                    if(child.Name == "Wave")
                    {
                        PTXmlNode waveNode = child;
                        ShootingGalleryWave wave = new ShootingGalleryWave();
                        // Limits the wait to between 0.25 and 30 seconds; for example, 0.1 becomes
                        // 0.25 and 45 becomes 30.
                        wave.m_fDelayBeforeNextWave = Mathf.Clamp(XmlUtil.GetFloat(waveNode, "DelayBeforeNext", 1.0f), 0.25f, 30f);
                        wave.m_bWaitForPickups = XmlUtil.GetBool(waveNode, "WaitForPickups", false);
                        wave.m_bWaitForCam = XmlUtil.GetBool(waveNode, "WaitForCam", true);
                        int iWaveLevel = XmlUtil.GetInt(waveNode, "Level", iStageLevel);
                        string strCameraNode = XmlUtil.GetString(waveNode, "Camera", string.Empty);
                        wave.m_Camera = null;
                        // A wave camera is searched only under the stage node. When it is left
                        // null, InitWave falls back to the stage camera.
                        if(strCameraNode != null && strCameraNode != string.Empty)
                        {
                            wave.m_Camera = SceneUtil.FindChildGameObject(stage.m_SceneNode, strCameraNode, false);    
                        }

                        string strCutsceneNode = XmlUtil.GetString(waveNode, "Cutscene", string.Empty);
                        
                        // Cutscene names resolve only under the "[Cutscenes]" root; with no root,
                        // the wave has no cutscene.
                        if (strCutsceneNode != string.Empty && m_CutsceneRoot != null) 
                        {
                            wave.m_CutsceneNode = SceneUtil.FindChildGameObject(m_CutsceneRoot, strCutsceneNode, true);
                        }

                        stage.AddEvent(wave);
                        iNumWaves++;

                        PTXmlNodeList targetNodes = waveNode.SelectNodes("Target");
                        foreach (PTXmlNode target in targetNodes)
                        {
                            // One entry per Target element. Attributes fill the design values, and
                            // the runtime fields below are reset. Required defaults to true, so
                            // unnamed targets must be hit unless the XML says otherwise.
                            ShootingGallerySpawn spawn = new ShootingGallerySpawn();
                            wave.m_SpawnList.Add(spawn);
                            spawn.m_strNameToMatch = XmlUtil.GetString(target, "NameMatch", string.Empty);
                            spawn.m_iSpawnLevel = XmlUtil.GetInt(target, "Level", iWaveLevel);
                            spawn.m_iScore = XmlUtil.GetInt(target, "Score", 0);
                            spawn.m_iRocketBurst = XmlUtil.GetInt(target, "RocketBurst", 2);
                            spawn.m_fBaseTimeToSpawn = XmlUtil.GetFloat(target, "Time", 0);
                            spawn.m_fTimeVariance = XmlUtil.GetFloat(target, "TimeVariance", 0);
                            spawn.m_fBaseSpeedToSpawn = XmlUtil.GetFloat(target, "Speed", 1f);
                            spawn.m_fSpeedVariance = XmlUtil.GetFloat(target, "SpeedVariance", 0);
                            spawn.m_fKnockBack = XmlUtil.GetFloat(target, "KnockBack", 0.35f);
                            spawn.m_fFireDelay = XmlUtil.GetFloat(target, "FireDelay", 3f);
                            spawn.m_bRequired = XmlUtil.GetBool(target, "Required", true);
                            spawn.m_bAffectsCamLook = XmlUtil.GetBool(target, "AffectsCamLook", true);
                            spawn.m_iFriendly = XmlUtil.GetInt(target, "Friendly", 0);

                            spawn.m_strAnimation = XmlUtil.GetString(target, "Animation", string.Empty);

                            spawn.m_strSpawnObject = XmlUtil.GetString(target, "Spawn", string.Empty);
                            spawn.m_strTag = XmlUtil.GetString(target, "Tag", null);
                            // An empty Tag becomes null so that SpawnTarget applies a challenge
                            // tag only when one was given.
                            if (spawn.m_strTag == string.Empty)
                            {
                                spawn.m_strTag = null;
                            }
                            // Placeholder runtime values; InitWave randomizes the real spawn time
                            // and speed each time the wave starts.
                            spawn.m_fTimeToSpawn = 0;
                            spawn.m_fSpeedToSpawn = 1f;
                            spawn.m_bSpawned = false;
                            spawn.m_shootable = null;
                            spawn.m_bKilled = false;
                            iNumTargets++;
                        }

                        PTXmlNodeList activateNodes = waveNode.SelectNodes("Activate");
                        // One entry per Activate element, built the same way as Target entries but
                        // with activation settings such as Deactivate, Reload and Health.
                        foreach (PTXmlNode activater in activateNodes)
                        {
                            ShootingGalleryActivate activate = new ShootingGalleryActivate();
                            wave.m_ActivateList.Add(activate);
                            activate.m_strNameToMatch = XmlUtil.GetString(activater, "NameMatch", string.Empty);
                            activate.m_iSpawnLevel = XmlUtil.GetInt(activater, "Level", iWaveLevel);
                            activate.m_iScore = XmlUtil.GetInt(activater, "Score", 0);
                            activate.m_fBaseTimeToActivate = XmlUtil.GetFloat(activater, "Time", 0);
                            activate.m_fTimeVariance = XmlUtil.GetFloat(activater, "TimeVariance", 0);
                            activate.m_fBaseSpeedToActivate = XmlUtil.GetFloat(activater, "Speed", 1f);
                            activate.m_fSpeedVariance = XmlUtil.GetFloat(activater, "SpeedVariance", 0);
                            activate.m_strActivateObject = XmlUtil.GetString(activater, "Object", string.Empty);
                            activate.m_strTag = XmlUtil.GetString(activater, "Tag", null);
                            activate.m_bDeactivate = XmlUtil.GetBool(activater, "Deactivate", false);
                            activate.m_fDeactivateDamagePercentage = XmlUtil.GetFloat(activater, "DamagePercentage", 0);
                            activate.m_fReload = XmlUtil.GetFloat(activater, "Reload", 6f);
                            activate.m_fHealthPercentage = XmlUtil.GetFloat(activater, "Health", 1f);
                            if (activate.m_strTag == string.Empty)
                            {
                                activate.m_strTag = null;
                            }
                            activate.m_fTimeToActivate = 0;
                            activate.m_fSpeedToActivate = 1f;
                            activate.m_bActivated = false;
                            activate.m_shootable = null;
                            activate.m_bKilled = false;
                            iNumTargets++;
                        }
                    }
                    else if (child.Name == "MiniDialog")
                    {
                        // MiniDialog and WeaponSwap events read their own settings from the XML
                        // node.
                        ShootingGalleryMiniDialog miniDlg = new ShootingGalleryMiniDialog(child);
                        stage.AddEvent(miniDlg);
                    }
                    else if (child.Name == "WeaponSwap")
                    {
                        ShootingGalleryWeaponSwap weaponSwap = new ShootingGalleryWeaponSwap(child);
                        stage.AddEvent(weaponSwap);
                        // Later stages in this group inherit this weapon ID through strWeaponID.
                        strWeaponID = weaponSwap.GetWeaponID();
                    }
                }
            }

            Log ("Challenge XML loaded: " + iNumStages.ToString() + " stages, " + iNumWaves.ToString () + " waves, " + iNumTargets.ToString() + " targets");
        }
        // Success means at least one stage exists.
        return (m_Stages.Count > 0);
    }

    /// <summary>
    /// Returns the first collected scene node whose name equals strName exactly, or null when none
    /// does.
    /// </summary>
    private GameObject FindStageSceneNode(string strName)
    {
        foreach(GameObject obj in m_StageSceneNodes)
        {
            if(obj.name == strName)
            {
                return obj;
            }
        }
        return null;
    }

    /// <summary>
    /// Prepares m_iCurrentStage: scene nodes, spawner lists, timer, hitpoints, weapon, ammo and the
    /// first event. bFirstTime is true for the stage the challenge starts on and false for stages
    /// reached through AdvanceToNextStage.
    /// </summary>
    protected override void InitStage(bool bFirstTime)
    {
        // On the first init this may send one PTAnalytics event; the last three branches also
        // attach weapon upgrade stats to the event.
        if (bFirstTime)
        {
            GameDataChallenge challenge = GameData.GetInstance().GetCurrentChallenge();
            if(m_iCurrentStage == challenge.GetID().CompareTo("BarnI"))
            {
                PTAnalytics.UJEvent("J_07_BarnStart");
            }
            else if(m_iCurrentStage == challenge.GetID().CompareTo("StablesI"))
            {
                PTAnalytics.UJEvent("J_12_Stables1Start");
            }
            else if(m_iCurrentStage == challenge.GetID().CompareTo("FarmI"))
            {
                PTAnalytics.UJEvent("J_15_Farm1Start");
            }
            else if(m_iCurrentStage == challenge.GetID().CompareTo("BarnII"))
            {
                PTAnalytics.UJEvent("J_19_Barn2Start");
            }
            else if(m_iCurrentStage == challenge.GetID().CompareTo("StablesII"))
            {
                Dictionary<string, string> args = new Dictionary<string, string>();
                UIScreen_ChallengeResults.AddWeaponUpgradeStats(args);
                PTAnalytics.UJEvent("J_21_Stables2Start", args);
            }
            else if(m_iCurrentStage == challenge.GetID().CompareTo("FarmII"))
            {
                Dictionary<string, string> args = new Dictionary<string, string>();
                UIScreen_ChallengeResults.AddWeaponUpgradeStats(args);
                PTAnalytics.UJEvent("J_23_Farm2Start", args);
            }
            else if(m_iCurrentStage == challenge.GetID().CompareTo("StablesIII"))
            {
                Dictionary<string, string> args = new Dictionary<string, string>();
                UIScreen_ChallengeResults.AddWeaponUpgradeStats(args);
                PTAnalytics.UJEvent("J_25_Stables3Start", args);
            }
        }

    
        if (m_iCurrentStage >= 0)
        {
            GameObject sceneNode = m_Stages[m_iCurrentStage].m_SceneNode;

            // Other stages' nodes are switched off before the current one is enabled. Stages that
            // share the current node are skipped, so the shared node is never turned off.
            foreach (ShootingGalleryStage stage in m_Stages)
            {
                if(stage.m_SceneNode != sceneNode)
                {
                    EnableSceneNode(stage.m_SceneNode, false);
                }
            }

            EnableSceneNode(sceneNode, true);

            m_SpawnerList.Clear();
            // FindObjectsOfType returns only active objects, so the lists are built after the
            // current node is enabled and hold the spawners and activaters that are live for this
            // stage.
            PTShootableSpawner[] spawners = FindObjectsOfType(typeof (PTShootableSpawner)) as PTShootableSpawner[];
            foreach (PTShootableSpawner spawner in spawners)
            {
                ShootingGalleryTargetSpawner StageSpawn = new ShootingGalleryTargetSpawner();
                StageSpawn.m_SpawnerScript = spawner;
                StageSpawn.m_GameObject = spawner.gameObject;
                m_SpawnerList.Add(StageSpawn);
            }

            m_ActivaterList.Clear();
            PTShootableActivater[] activaters = FindObjectsOfType(typeof (PTShootableActivater)) as PTShootableActivater[];
            foreach (PTShootableActivater activater in activaters)
            {
                ShootingGalleryTargetActivater StageActivate = new ShootingGalleryTargetActivater();
                StageActivate.m_ActivaterScript = activater;
                StageActivate.m_GameObject = activater.gameObject;
                m_ActivaterList.Add(StageActivate);
            }

            // Clears the previous stage's result and resets the end delay, so UpdateGameMode
            // starts the stage with no pending outcome.
            m_iCurrentEvent = 0;
            m_iCurrentWave = 0;
            m_eStageResult = EStageResult.None;
            m_fEndOfStageTimer = m_EndOfStageDelay;

            m_ScoreData.SetActiveStage(m_iCurrentStage);

            float fChallengeTimeLimit = GameData.GetInstance().GetCurrentChallenge().GetTimeLimit();
            // A limit above zero makes the timer count down; zero or less makes it count up.
            m_bUseTimeLimit = fChallengeTimeLimit > 0f;
            
            // Hitpoints normally carry over from the previous stage through ScoreData. Stage 0, or
            // any first init, uses the player's starting hitpoints instead.
            int iStartingHitpoints = m_ScoreData.GetHitpoints();
            if (m_iCurrentStage == 0)
            {
                m_fTimer = fChallengeTimeLimit;
                iStartingHitpoints = GameData.GetInstance().GetPlayerData().GetStartingHitpoints();
            }
            else
            {
                float fStoredTime = m_ScoreData.GetStageStartTimer();
                // A stored start time above zero is restored; otherwise m_fTimer keeps the value
                // left by the previous stage.
                if (fStoredTime > 0.0f)
                {
                    m_fTimer = fStoredTime;
                }
            
                if (bFirstTime)
                {
                    iStartingHitpoints = GameData.GetInstance().GetPlayerData().GetStartingHitpoints();
                }
            }

            GameDataChallenge challenge = GameData.GetInstance().GetCurrentChallenge();
            // Challenges that do not use player hitpoints always run with 1.
            if(challenge.GetUsePlayerHitpoints() == false)
            {
                iStartingHitpoints = 1;
            }
            m_ScoreData.SetHitpoints(iStartingHitpoints);

            m_Gameplay.OnStageStart();

            // When the challenge starts mid-way, the player is given the weapon of the latest
            // earlier WeaponSwap.
            if (bFirstTime && m_iCurrentStage > 0)
            {
                if (m_Stages[m_iCurrentStage].m_strStageWeapon != null)
                {
                    m_Gameplay.GetPlayer().SwitchWeapon(m_Stages[m_iCurrentStage].m_strStageWeapon, 0);
                }
            }



            // Set infinite ammo, if appropriate
            Weapon currentWeapon = m_Gameplay.GetPlayer().GetWeapon();
            if(challenge.WeaponHasInfiniteAmmo(currentWeapon.m_Class))
            {
                currentWeapon.EnableInfiniteAmmo();
            }



            // A stage Ammo of 0 or more replaces the ammo on first init and is added on later
            // stages. With no stage Ammo and a mid-way start, the ammo saved at the start of that
            // stage is restored.
            int iStageAmmo = m_Stages[m_iCurrentStage].m_iAmmo;
            if (iStageAmmo >= 0)
            {
                if (bFirstTime)
                {
                    currentWeapon.SetAmmo(iStageAmmo, 0);
                }
                else 
                {
                    currentWeapon.AddAmmo(iStageAmmo);
                }

            }
            else if (bFirstTime && m_iCurrentStage > 0)
            {
                iStageAmmo = m_ScoreData.GetStageStartAmmo();
                currentWeapon.SetAmmo(iStageAmmo, 0);                
            }

            // Immediately reload if players aren't out of ammo
            if (!currentWeapon.IsReloading())
            {
                currentWeapon.Reload(true, false, false, false);
            }

            // Records this stage's starting ammo, time and hitpoints in ScoreData; a later mid-way
            // start reads these values back.
            iStageAmmo = currentWeapon.GetTotalAmmo();

            m_ScoreData.SetStageStartAmmo(iStageAmmo);
            m_ScoreData.SetStageStartTimer(m_fTimer);
            m_ScoreData.SetStageTimer(m_fTimer);
            m_ScoreData.SetStageStartHitpoints(iStartingHitpoints);

            m_iCurrentWave = 0;
            m_iCurrentEvent = 0;
            // A leading wave starts through InitWave, with Animate on the first init and
            // AnimateOrBlend otherwise. A leading non-wave event, or no events at all, uses the
            // stage camera.
            if (m_Stages[m_iCurrentStage].m_EventList.Count > 0)
            {
                if (GetCurrentStageEvent() is ShootingGalleryWave)
                {
                    ShootingGalleryWave wave = GetWave(0);
                    InitWave(wave, bFirstTime ? ECameraAnimation.Animate : ECameraAnimation.AnimateOrBlend);
                }
                else
                {
                    SwitchCamera(m_Stages[m_iCurrentStage].m_Camera, ECameraAnimation.AnimateOrBlend);
                }
            }
            else
            {			
                SwitchCamera(m_Stages[m_iCurrentStage].m_Camera, ECameraAnimation.AnimateOrBlend);
            }
        }

        InitTutorialPopups();
        base.InitStage(bFirstTime);
    }

    /// <summary>
    /// Returns the iWaveNum-th wave of the current stage, counting waves only. For example, with
    /// events [Dialog, Wave, Swap, Wave], GetWave(1) returns the event at index 3. Returns null
    /// when the stage has fewer waves.
    /// </summary>
    private ShootingGalleryWave GetWave(int iWaveNum)
    {
        int iWaveCounter = 0;
        foreach (ShootingGalleryEvent evt in m_Stages[m_iCurrentStage].m_EventList)
        {
            ShootingGalleryWave wave = evt as ShootingGalleryWave;
            if (wave != null)
            {
                if (iWaveNum == iWaveCounter)
                {
                    return wave;                    
                }
                iWaveCounter++;
            }
        }
        return null;
    }

    private void InitWave(ShootingGalleryWave wave, ECameraAnimation eCameraAnimate)
    {
        ShootingGalleryStage stage = m_Stages[m_iCurrentStage];

        // Spawn times are randomized per wave start as max(0, Time ± TimeVariance). For example,
        // Time 2 with variance 0.5 gives 1.5 to 2.5 seconds, and Time 0.2 with variance 0.5 can
        // clamp to 0, which spawns on the first running frame. Speeds are floored at 0.1.
        foreach (ShootingGallerySpawn spawn in wave.m_SpawnList)
        {
            spawn.m_bSpawned = false;
            spawn.m_fTimeToSpawn = MathUtil.Max(0, spawn.m_fBaseTimeToSpawn + Random.Range(-spawn.m_fTimeVariance, spawn.m_fTimeVariance));
            spawn.m_fSpeedToSpawn = MathUtil.Max(0.1f, spawn.m_fBaseSpeedToSpawn + Random.Range(-spawn.m_fSpeedVariance, spawn.m_fSpeedVariance));
        }

        foreach (ShootingGalleryActivate activate in wave.m_ActivateList)
        {
            activate.m_bActivated = false;
            activate.m_fTimeToActivate = MathUtil.Max(0, activate.m_fBaseTimeToActivate + Random.Range(-activate.m_fTimeVariance, activate.m_fTimeVariance));
            activate.m_fSpeedToActivate = MathUtil.Max(0.1f, activate.m_fBaseSpeedToActivate + Random.Range(-activate.m_fSpeedVariance, activate.m_fSpeedVariance));
        }

        m_iWaveTargetsSpawned = 0;
        m_iWaveTargetsActivated = 0;

        // With m_fNextWaveTimer at zero, UpdateGameMode processes the current event again right
        // away.
        m_fWaveTimer = 0.0f;
        m_fDelayBetweenWaves = wave.m_fDelayBeforeNextWave;
        m_fNextWaveTimer = 0.0f;

        Log("Init Wave " + (m_iCurrentWave+1) + ", DelayBeforeNext=" + m_fDelayBetweenWaves);

        GameObject waveCamera = wave.m_Camera;
        // Without its own camera, the wave uses the stage camera and is marked so the end-of-wave
        // camera animation stop is skipped.
        if(waveCamera == null)
        {
            waveCamera = stage.m_Camera;
            wave.m_bWaveCamExists = false;
        }
        SwitchCamera(waveCamera, eCameraAnimate);

        // Turn on the wave's cutscene, if it has one
        if (wave.m_CutsceneNode != null) 
        {
            CutsceneSetActive(wave.m_CutsceneNode, true);
        }

        // Both hold allowances start in full for each wave.
        m_fHoldWaveTransitionTimer = c_fMaxHoldWaveTime;
        m_fHoldWaveTransitionForCoinsTimer = c_fMaxHoldWaveForCoinsTime;
    }

    /// <summary>
    /// Returns null when the stage has no events; otherwise m_iCurrentEvent must be a valid index
    /// into the list.
    /// </summary>
    private ShootingGalleryEvent GetCurrentStageEvent()
    {
        ShootingGalleryEvent evt = null;
        if(m_Stages[m_iCurrentStage].m_EventList.Count > 0)
        {
            evt = m_Stages[m_iCurrentStage].m_EventList[m_iCurrentEvent];
        }
        return evt;
    }

    /// <summary>
    /// Moves to the next event. A wave becomes current through InitWave, while other events wait
    /// for UpdateGameMode to call Process on them. After the last event, the stage is marked a
    /// success unless it already has a result, and EndStage runs.
    /// </summary>
    public void EventCompleteAdvance()
    {
        if(m_iCurrentEvent < m_Stages[m_iCurrentStage].m_EventList.Count-1)
        {
            m_iCurrentEvent++;
            if(GetCurrentStageEvent() is ShootingGalleryWave)
            {
                if(m_iCurrentWave < m_Stages[m_iCurrentStage].m_iNumWaves-1)
                {
                    // Recounts the wave index as the number of waves up to and including the new
                    // event, minus one. For example, [Wave, Dialog, Wave] at event 2 gives 1. The
                    // guard above keeps the index within m_iNumWaves.
                    int iWaveCounter = -1;
                    for(int i = 0; i <= m_iCurrentEvent; ++i)
                    {
                        if(m_Stages[m_iCurrentStage].m_EventList[i] is ShootingGalleryWave)
                        {
                            iWaveCounter++;
                        }
                    }
                    m_iCurrentWave = iWaveCounter;
                }
                ShootingGalleryWave wave = GetWave(m_iCurrentWave);
                InitWave(wave, ECameraAnimation.AnimateOrBlend);
            }
        }
        
        else
        {
            if(m_eStageResult == EStageResult.None)
            {
                m_eStageResult = EStageResult.Success;
            }
            EndStage();
        }
    }

    public override void UpdateGameMode(float fTimeStep)
    {
        // Avoid updating a paused screen
        if (UIScreenManager.GetInstance().IsModalDialogActive())
        {
            return;
        }

        base.UpdateGameMode(fTimeStep);

        // Nothing runs before a stage starts or after it is finished.
        if (m_iCurrentStage < 0 || m_iCurrentWave < 0 || IsStageFinished())
        {
            return;
        }

        // Events are processed only when no between-event wait is pending. A Busy event returns
        // from the whole update, which also pauses the timer, spawning and the end countdown;
        // Finished schedules the next event.
        if (m_fNextWaveTimer <= 0.0f)
        {
            ShootingGalleryEvent evt = GetCurrentStageEvent();
            if (evt != null)
            {
                ShootingGalleryEvent.EState returnState = evt.Process(fTimeStep);
                if (returnState == ShootingGalleryEvent.EState.Busy)
                {
                    // Event requires further processing, return now
                    return;
                }
                if (returnState == ShootingGalleryEvent.EState.Finished)
                {
                    AdvanceToNextEvent();
                }
            }
        }

        // If the player's dead, immediately end the stage and don't process anything else
        if (m_Gameplay.GetPlayer().IsDead())
        {
            if (SetStageEnded(EStageResult.PlayerDead))
            {
                m_fEndOfStageTimer = 3.0f;
                m_Gameplay.GetHUD().Hide(false);
            }
        }

        if (m_iCurrentStage >= 0)
        {
            // NOTE: Haaaackity
            bool isInPlayingState = m_Gameplay.IsInGameplayState();
            // Besides normal play, the timer and spawning also run during a level intro when the
            // stage sets ActiveIntro.
            isInPlayingState |= (m_Gameplay.IsInLevelIntro() && m_Stages[m_iCurrentStage].m_bActiveIntro);

            if (isInPlayingState && !m_Gameplay.IsPaused() && !IsStageEnded())
            {
                // Handle Timer
                float fUpdatedTime = m_bUseTimeLimit ? m_fTimer - fTimeStep : m_fTimer + fTimeStep;

                // The helpers get the new time while m_fTimer still holds the previous frame's
                // value, because m_fTimer is assigned afterwards.
                UpdateTutorialPopups(fUpdatedTime);

                m_fTimer = fUpdatedTime;
                

                // Running out of time uses a zero end delay, so the countdown at the end of this
                // update finishes in the same frame.
                if (m_bUseTimeLimit && m_fTimer <= 0.0f)
                {
                    m_fTimer = 0.0f;
                    if (SetStageEnded(EStageResult.OutOfTime))
                    {
                        m_fEndOfStageTimer = 0f;
                    }
                }

                m_ScoreData.SetStageTimer(m_fTimer);

                // Spawn targets for the current wave
                if (m_bUsingSpawnWaves)
                {
                    // Spawning always runs on the wave at m_iCurrentWave, including while a
                    // non-wave event is current.
                    ShootingGalleryWave wave = GetWave(m_iCurrentWave);

                    m_fWaveTimer += fTimeStep;
                    foreach (ShootingGallerySpawn spawn in wave.m_SpawnList)
                    {
                        // Spawn targets only when the timer has expired
                        if (!spawn.m_bSpawned)
                        {
                            // A due target whose spawner is busy is retried every frame until a
                            // matching spawner is free.
                            if (m_fWaveTimer >= spawn.m_fTimeToSpawn)
                            {
                                bool bSpawned = SpawnTarget(spawn);
                                if (bSpawned)
                                {
                                    spawn.m_bSpawned = true;
                                    m_iWaveTargetsSpawned++;

                                    PTShootableGameObject shootable = spawn.m_shootable;
                                    if (shootable != null)
                                    {
                                        // The friendly flag is cached for CheckRequiredTargetsHit.
                                        // An object spawned without PTShootableGameObject (a
                                        // pickup) is made non-required so it cannot fail that
                                        // check.
                                        spawn.m_bFriendly = shootable.IsFriendly();
                                    }
                                    else
                                    {
                                        spawn.m_bRequired = false;
                                    }
                                }
                            }
                        }
                    }

                    // Activate targets for the current wave
                    foreach (ShootingGalleryActivate activate in wave.m_ActivateList)
                    {
                        // Activate targets only when the timer has expired
                        if (!activate.m_bActivated)
                        {
                            if (m_fWaveTimer >= activate.m_fTimeToActivate)
                            {
                                bool bActivated = ActivateTarget(activate);
                                if (bActivated)
                                {
                                    activate.m_bActivated = true;
                                    m_iWaveTargetsActivated++;
                                }
                            }
                        }
                    }

                    // -1 means the targets have not been counted this frame; the count is only
                    // taken once the whole wave is out.
                    m_iTargetsUp = -1;

                    // With WaitForCam set, the wave is not judged clear until the intro camera has
                    // finished.
                    if (wave.m_bWaitForCam)
                    {
                        wave.m_fCamAnimTimer = m_Gameplay.GetPlayer().GetIntroCameraTimeLeft();
                    }
                    else
                    {
                        wave.m_fCamAnimTimer = 0f;
                    }

                    // The wave is only checked for completion after the camera has finished and
                    // every spawn and activation has happened.
                    if (wave.m_fCamAnimTimer == 0f && m_iWaveTargetsSpawned >= wave.m_SpawnList.Count && m_iWaveTargetsActivated >= wave.m_ActivateList.Count)
                    {
                        m_iTargetsUp = 0;
                        foreach (ShootingGalleryTargetSpawner spawner in m_SpawnerList)
                        {
                            if (spawner.m_SpawnerScript.IsTargetUp(false))
                            {
                                m_iTargetsUp++;
                            }
                        }

                        foreach (ShootingGalleryTargetActivater activator in m_ActivaterList)
                        {
                            if (activator.m_ActivaterScript.IsTargetUp(false))
                            {
                                m_iTargetsUp++;
                            }
                        }

                        // With no target still up, the wave is clear, but several conditions can
                        // hold the move to the next event.
                        if (m_iTargetsUp == 0)
                        {
                            bool bBlockingProgress = false;

                            // If the player is taking a killcam, don't move on to the next wave.
                            bool bInKillCam = m_Gameplay.GetPlayer().KillCam_IsActive();

                            // If we have active coins, don't move to next wave just yet
                            bool bHasActiveCoins = m_Gameplay.GetEntityManager().GetNumActiveCoins() > 0;

                            // Active coins hold the wave while the coin timer is still at or above
                            // zero. For example, the 2 second allowance runs out after 2 seconds
                            // of frames outside any kill cam, after which coins no longer block.
                            if (bHasActiveCoins)
                            {                        
                                // Only hold the transition for live coins for a limited time
                                if (m_fHoldWaveTransitionForCoinsTimer >= 0.0f)
                                {
                                    bBlockingProgress |= true;
                                }

                                if (!bInKillCam)
                                {
                                    m_fHoldWaveTransitionForCoinsTimer -= fTimeStep;
                                }                       
                            }

                            // Active projectiles or a running kill cam always block progress, with
                            // no time limit.
                            bool bHasActiveProjectiles = m_Gameplay.GetEntityManager().GetNumActiveProjectiles() > 0 || bInKillCam; 
                            bBlockingProgress |= bHasActiveProjectiles;

                            // Only wait to advance if there's a pickup that's currently active
                            if (wave.m_bWaitForPickups)
                            {
                                bBlockingProgress |= m_Gameplay.GetEntityManager().GetNumActivePickups() > 0;
                            }

                            // The aiming hold allowance runs out only outside kill cams.
                            if (!bInKillCam)
                            {
                                m_fHoldWaveTransitionTimer -= fTimeStep;
                            }                    

                            // Check to see if the player is zoomed/aiming.
                            // If so, keep the wave in a holding pattern until it's done, until we hit
                            // the time allowance, or until we see that there are no more enemies left alive
                            if (m_Gameplay.GetPlayer().IsAiming() || m_Gameplay.GetPlayer().IsAimed())
                            {                        
                                if (m_fHoldWaveTransitionTimer > 0.0f)
                                {
                                    bBlockingProgress = true;
                                }

                                if (m_fNextWaveTimer <= 0.0f)
                                {
                                    m_Gameplay.GetPlayer().SetShootingAllowed(false);
                                }
                            }
                            else if (!m_Gameplay.GetPlayer().IsZoomed())
                            {                        
                                m_Gameplay.GetPlayer().SetShootingAllowed(true);
                            }

                            // Wait delay if it's set, otherwise, skip ahead

                            if (m_fNextWaveTimer > 0.0f)
                            {
                                // Don't progress waiting timer time if you're in a kill cam.
                                if (!bInKillCam)
                                {                           
                                    m_fNextWaveTimer = MathUtil.Max(0, m_fNextWaveTimer - fTimeStep);
                                    if (m_fNextWaveTimer <= 0f && !bBlockingProgress)
                                    {
                                        EventCompleteAdvance();
                                        m_Gameplay.GetPlayer().SetShootingAllowed(true);
                                    }
                                }
                            }
                            else if (!bBlockingProgress)
                            {                        
                                // If we're on our last round and the player isn't loaded, set a forced reload and don't progress at this point.

                                bool bForcedReloadSet = false;

                                // On the last wave, a reload helper that forces a manual reload
                                // holds the wave clear until the player has reloaded.
                                if (m_ReloadHelper != null && m_ReloadHelper.ForceManualReload() && m_iCurrentWave == m_Stages[m_iCurrentStage].m_iNumWaves - 1
                                &&  !m_Gameplay.GetPlayer().GetWeapon().IsFullyLoaded() && !m_Gameplay.GetPlayer().GetWeapon().IsReloading())
                                {
                                    m_ReloadHelper.SetSpecialForcedReload();
                                    bForcedReloadSet = true;
                                }

                                if (!bForcedReloadSet)
                                {
                                    m_Gameplay.GetEntityManager().OnEndOfWave();

                                    // Manually kill off the cam animation so any kill cams will have a solid cam
                                    // to derive from instead of an animation
                                    if (wave.m_bWaveCamExists && wave.m_Camera.GetComponent<Animation>() != null &&
                                        wave.m_Camera.animation.isPlaying)
                                    {
                                        wave.m_Camera.animation.Stop();
                                    }

                                    Log("GameModeShootingGallery: Stage " + m_iCurrentStage + ", Wave " + m_iCurrentWave + " cleared");
                                    // Starts the between-event wait, or marks the stage a success
                                    // when this was the last event.
                                    AdvanceToNextEvent();
                                }                        
                            }                    
                        }

                        // If the challenge doesn't use player hitpoints and the player is out of ammo, end the stage.
                        else if ( !GameData.GetInstance().GetCurrentChallenge().GetUsePlayerHitpoints() && m_eStageResult == EStageResult.None)
                        {
                            Weapon currentWeapon = Gameplay.GetInstance().GetPlayer().GetWeapon();
                            if (currentWeapon != null)
                            {
                                int iAmmo = currentWeapon.GetTotalAmmo();

                                if (iAmmo <= 0)
                                {
                                    if (SetStageEnded(EStageResult.OutOfAmmo))
                                    {
                                        m_fEndOfStageTimer = 2f;
                                    }
                                }
                            }                                     
                        }

                    }
                }
                else
                {
                    // In non-spawn wave mode (tutorial), we'll check to see if player has completed all required goals or
                    // ran out of ammo            

                    EStageResult goalResult = ScoreData.GetInstance().ChallengeGoals_ShouldChallengeEnd();
                    // In goal-driven mode, ScoreData decides whether the stage ends and with which
                    // result, using a 1 second delay.
                    if (goalResult != EStageResult.None)
                    {
                        m_fEndOfStageTimer = 1.0f;
                        SetStageEnded(goalResult);
                    }
                    else if (m_eStageResult == EStageResult.None)
                    {
                        // If no goal ended the stage, running out of ammo fails it, as in wave
                        // mode.
                        Weapon currentWeapon = Gameplay.GetInstance().GetPlayer().GetWeapon();
                        if(currentWeapon != null)
                        {
                            int iAmmo = currentWeapon.GetTotalAmmo();

                            if (iAmmo <= 0)
                            {
                                if (SetStageEnded(EStageResult.OutOfAmmo))
                                {
                                    m_fEndOfStageTimer = 2f;
                                }
                            }
                        }                                                       
                    }
                }
            }
        }
        
        
        if (m_eStageResult != EStageResult.None)
        {
            // The end countdown uses Time.deltaTime rather than fTimeStep.
            m_fEndOfStageTimer = Mathf.Max(0.0f, m_fEndOfStageTimer - Time.deltaTime);
            if (m_fEndOfStageTimer <= 0.0f)
            {
                // A failed result ends the whole level before EndStage runs.
                if (m_eStageResult != EStageResult.Success)
                {
                    EndLevel();
                }
                m_fEndOfStageTimer = 0.0f;

                // Do a final check to make sure we hit required targets if stage was a success
                if (m_eStageResult == EStageResult.Success && !CheckRequiredTargetsHit())
                {
                    m_eStageResult = EStageResult.TargetsMissed;
                }

				if (m_eStageResult == EStageResult.Success)
                {
                    // At this point the current event is the last one, so EventCompleteAdvance
                    // leads on to EndStage.
                    EventCompleteAdvance(); 
                }
                else
                {
                    EndStage();
                }
            }
        }        
    }

    

    /// <summary>
    /// Marks the stage finished. Only the last stage drops the combo and ends the level, and the
    /// m_bLevelFinished check keeps EndLevel from running twice.
    /// </summary>
    private void EndStage()
    {
        m_bStageFinished = true;

        if (m_iCurrentStage >= m_Stages.Count-1)
        {
            Gameplay.GetInstance().GetComboSystem().DropCombo();

            if (!m_bLevelFinished)
            {

                EndLevel();
            }
        }
    }

    // Ending the level (the whole challenge)
    private void EndLevel()
    {
        // Set before the results are computed, so EndStage will not call EndLevel again.
        m_bLevelFinished = true;
        Log ("GameModeShootingGallery: Level Finished!");

        // A success computes the results, lets every event of every stage react to the level end,
        // posts the total score and reports the mission cleared. Any other result only computes
        // the failure results.
        if (m_eStageResult == EStageResult.Success)
        {
            ScoreData.GetInstance().CalculateResultsOnSuccess();

            // end-of-challenge callback on events
            for (int iEvent = 0; iEvent < m_Stages.Count; ++iEvent)
            {
                List<ShootingGalleryEvent> events = m_Stages[iEvent].m_EventList;
                foreach (ShootingGalleryEvent evt in events) 
                {
                    evt.OnEndLevel();
                }
            }

            int iScore = ScoreData.GetInstance().GetOverallResults().m_iTotalScore;

            // Post our level score.
            PTBackEnd.PostScore(iScore);

            GameData.GetInstance().GetCoopData().OnMissionCleared();
        }
        else
        {
            ScoreData.GetInstance().CalculateResultsOnFailure();
        }
    }

    /// <summary>
    /// Declared with new, so calls made through a base-class reference reach the base version. The
    /// stored text ID and custom delay only apply when no result has been recorded yet.
    /// </summary>
    new public bool TriggerStageFailed(string strTextID, float fFailureDelay)
    {
        if (SetStageEnded(EStageResult.FailureTrigger))
        {
            m_strFailureTriggerTextID = strTextID;
            m_fEndOfStageTimer = fFailureDelay;

            m_Gameplay.GetHUD().Hide(false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The first-shot and aiming helpers are created again on their named stages while the
    /// challenge is not yet completed, and cleared on other stages. The reload and melee helpers
    /// are created once for their challenges and then kept.
    /// </summary>
    public void InitTutorialPopups()
    {
        GameDataChallenge challenge = GameData.GetInstance().GetCurrentChallenge();

        // First-time tutorial - hold shot
        if (m_Stages[m_iCurrentStage].m_Name == "Barn_Stage0" && !challenge.IsCompleted())
        {
            m_FirstShotHelper = new FirstShotHelper();
        }
        else if (m_FirstShotHelper != null)
        {
            m_FirstShotHelper.ClearIfUp(false);
        }

        // First-time tutorial - aiming
        if (m_Stages[m_iCurrentStage].m_Name == "Barn_AimingTutorial" && !challenge.IsCompleted())
        {
            m_AimingHelper = new AimingHelper();
        }
        else if (m_AimingHelper != null)
        {
            m_AimingHelper.ClearIfUp(false);
        }


        // Reload
        if (challenge.GetID() == "BarnI" || challenge.GetID() == "StablesI")
        {
            if (!challenge.IsCompleted())
            {
                if (m_ReloadHelper == null)
                {
                    m_ReloadHelper = new ReloadHelper();
                }
            }
        }

        // Melee
        if (challenge.GetID() == "StablesIII" && !challenge.IsCompleted())
        {
            if (m_MeleeHelper == null)
            {
                m_MeleeHelper = new MeleeHelper(this);
            }
        }
    }


    /// <summary>
    /// bImmediate is passed to each helper's ClearIfUp; helpers that were never created are
    /// skipped.
    /// </summary>
    public void HideTutorialPopups(bool bImmediate)
    {
        if (m_FirstShotHelper != null)
        {
            m_FirstShotHelper.ClearIfUp(bImmediate);
        }

        if (m_AimingHelper != null)
        {
            m_AimingHelper.ClearIfUp(bImmediate);
        }

        if (m_ReloadHelper != null)
        {
            m_ReloadHelper.ClearIfUp(bImmediate);
        }

        if (m_MeleeHelper != null)
        {
            m_MeleeHelper.ClearIfUp(bImmediate);
        }
    }

    private void UpdateTutorialPopups(float fUpdatedTime)
    {
        // Helpers stop updating once the stage has a result.
        if (!IsStageEnded())
        {
            if (m_FirstShotHelper != null)
            {
                m_FirstShotHelper.Update(fUpdatedTime, m_fTimer);
            }

            if (m_AimingHelper != null)
            {
                m_AimingHelper.Update(fUpdatedTime, m_fTimer);
            }

            if (m_ReloadHelper != null)
            {
                m_ReloadHelper.Update(fUpdatedTime, m_fTimer);
            }

            if (m_MeleeHelper != null)
            {
                m_MeleeHelper.Update(fUpdatedTime, m_fTimer);
            }
        }
    }

    /// <summary>
    /// Returns false when any required, non-friendly spawn entry in any wave of the current stage
    /// was never marked killed. Entries that never spawned count as not killed. Activate entries
    /// are not checked.
    /// </summary>
    private bool CheckRequiredTargetsHit()
    {
        // Check to see if we've hit all the targets
        for (int iWave = 0; iWave < m_Stages[m_iCurrentStage].m_iNumWaves; ++iWave)
        {
            ShootingGalleryWave wave = GetWave(iWave);
            foreach (ShootingGallerySpawn spawn in wave.m_SpawnList)
            {
                if (spawn.m_bRequired && !spawn.m_bKilled && !spawn.m_bFriendly)
                {
                    return false;
                }
            }
        }
        return true;
    }

    private void AdvanceToNextEvent()
    {
        // At the last event, the stage is marked a success, with an end delay of at least 1.5
        // seconds; for example, a DelayBeforeNext of 3 gives 3 seconds and one of 0.5 gives 1.5.
        // Otherwise a wait of at least 0.1 seconds makes sure the countdown path in UpdateGameMode
        // calls EventCompleteAdvance.
        if (m_iCurrentEvent >= m_Stages[m_iCurrentStage].m_EventList.Count-1)
        {
            SetStageEnded(EStageResult.Success);
            m_fEndOfStageTimer = Mathf.Max(1.5f, m_fDelayBetweenWaves);
        }
        else
        {
            m_fNextWaveTimer = Mathf.Max(0.1f, m_fDelayBetweenWaves);
        }
    }

    /// <summary>
    /// Runs the base step first, moves to the next stage, optionally locks the scoreboxes, then
    /// calls InitStage with bFirstTime false so hitpoints and time carry over and stage ammo is
    /// added rather than set.
    /// </summary>
    public override void AdvanceToNextStage()
    {
        base.AdvanceToNextStage();

        DebugUtil.Assert(m_iCurrentStage < m_Stages.Count, "GameModeShootingGallery: No next stage to advance to!"); 

        ++m_iCurrentStage;


        GameDataChallenge challenge = GameData.GetInstance().GetCurrentChallenge();
        if( challenge.GetUseStageResults() )
        {
            m_Gameplay.GetHUD().LockScoreboxes(true);
        }
        
        
        InitStage(false);
    }





    
    /// <summary>
    /// Spawns one target on a random free spawner whose name contains the entry's NameMatch.
    /// Returns true even for pickups, which have no shootable component; returns false when no
    /// spawner is free, and UpdateGameMode then retries.
    /// </summary>
    private bool SpawnTarget(ShootingGallerySpawn spawn)
    {
        ShootingGalleryTargetSpawner spawner = SelectRandomInactiveSpawner(spawn.m_strNameToMatch);
        if (spawner != null)
        {
            GameObject spawnedObj = spawner.m_SpawnerScript.Spawn(spawn.m_fSpeedToSpawn, 
                                                                  spawn.m_fKnockBack,
                                                                  spawn.m_fFireDelay,
                                                                  spawn.m_strAnimation,
                                                                  spawn.m_strSpawnObject,
                                                                  spawn.m_iSpawnLevel,
                                                                  spawn.m_iScore,
                                                                  spawn.m_iRocketBurst,
                                                                  spawn.m_bRequired,
                                                                  spawn.m_bAffectsCamLook,
                                                                  spawn.m_iFriendly
                                                                  );
            spawn.m_shootable = spawnedObj.GetComponent<PTShootableGameObject>();

            if (spawn.m_shootable != null)
            {
                if (spawn.m_strTag != null)
                {
                    spawn.m_shootable.SetChallengeTag(spawn.m_strTag);
                }

                // Only non-friendly shootables count toward the targets spawned in ScoreData.
                if (!spawn.m_shootable.IsFriendly())
                {
                    m_ScoreData.AddTargetsSpawned(1);
                }
            }
            else
            {
                PTPickUp pickup = spawnedObj.GetComponent<PTPickUp>();
                DebugUtil.Assert(pickup != null, "** Spawned object is not a PTShootable or PTPickup! **");
            }
            return true;
        }
        Log("GameModeShootingGallery: No inactive spawner found matching '" + spawn.m_strNameToMatch + "'!");
        return false;
    }

    /// <summary>
    /// Activates a scene target on a random free matching activater. Every activated shootable
    /// counts toward the targets spawned, whether friendly or not.
    /// </summary>
    private bool ActivateTarget(ShootingGalleryActivate activate)
    {
        ShootingGalleryTargetActivater activator = SelectRandomInactiveActivater(activate.m_strNameToMatch);
        if (activator != null)
        {
            GameObject activatedObj = activator.m_ActivaterScript.Activate(activate.m_fSpeedToActivate, 
                                                                           activate.m_strActivateObject,
                                                                           activate.m_iSpawnLevel,
                                                                           activate.m_iScore,                                                                           
                                                                           activate.m_bDeactivate,
                                                                           activate.m_fDeactivateDamagePercentage,
                                                                           activate.m_fReload,
                                                                           activate.m_fHealthPercentage);
            activate.m_shootable = activatedObj.GetComponent<PTShootableGameObject>();

            if (activate.m_shootable != null)
            {
                if (activate.m_strTag != null)
                {
                    activate.m_shootable.SetChallengeTag(activate.m_strTag);
                }

                m_ScoreData.AddTargetsSpawned(1);
            }
            DebugUtil.Assert(activate.m_shootable != null, "** Activated object is not a PTShootable! **");
            return true;
        }
        Log("GameModeShootingGallery: No inactive activater found matching '" + activate.m_strNameToMatch + "'!");
        return false;
    }
    
    /// <summary>
    /// Fills the first iNumMatches slots of an array sized to the whole list, then picks one
    /// uniformly; the integer Random.Range excludes the upper bound. An empty NameMatch matches
    /// every spawner, since every string contains the empty string.
    /// </summary>
    private ShootingGalleryTargetSpawner SelectRandomInactiveSpawner(string strNameMatch)
    {
        ShootingGalleryTargetSpawner[] InactiveSpawns = new ShootingGalleryTargetSpawner[m_SpawnerList.Count];
        int iNumMatches = 0;

        foreach (ShootingGalleryTargetSpawner StageSpawn in m_SpawnerList)
        {
            // CanSpawnTarget() also checks against the active object limit
            bool bMatchesName = StageSpawn.m_GameObject.name.Contains(strNameMatch);
            
            if (bMatchesName && StageSpawn.m_SpawnerScript.CanSpawnTarget())
            {                
                InactiveSpawns[iNumMatches] = StageSpawn;
                ++iNumMatches;
            }
        }

        if (iNumMatches == 0)
        {
            return null;
        }

        int iSelectionIndex = Random.Range(0, iNumMatches);
        return InactiveSpawns[iSelectionIndex];
    }

    /// <summary>
    /// Same selection as SelectRandomInactiveSpawner, filtered by CanActivateTarget instead.
    /// </summary>
    private ShootingGalleryTargetActivater SelectRandomInactiveActivater(string strNameMatch)
    {
        ShootingGalleryTargetActivater[] Activaters = new ShootingGalleryTargetActivater[m_ActivaterList.Count];
        int iNumMatches = 0;

        foreach (ShootingGalleryTargetActivater StageActivater in m_ActivaterList)
        {
            bool bMatchesName = StageActivater.m_GameObject.name.Contains(strNameMatch);
            if (bMatchesName && StageActivater.m_ActivaterScript.CanActivateTarget())
            {
                Activaters[iNumMatches] = StageActivater;
                ++iNumMatches;
            }
        }

        if (iNumMatches == 0)
        {
            return null;
        }

        int iSelectionIndex = Random.Range(0, iNumMatches);
        return Activaters[iSelectionIndex];
    }

    /// <summary>
    /// The first result wins. Later calls return false and change nothing, unless bForce overwrites
    /// the result; for example, TargetsMissed followed by a forced CivilianHit becomes CivilianHit.
    /// Callers assign their end delay only when this returns true. Recording a result also starts
    /// hiding the tutorial popups.
    /// </summary>
    public override bool SetStageEnded(EStageResult eResult, bool bForce = false)
    {
        // For the challenge with ID "BarnI", an already recorded success on stage 0 or 1 sends a
        // PTAnalytics event.
        if(m_eStageResult == EStageResult.Success && GameData.GetInstance().GetCurrentChallenge().GetID().CompareTo("BarnI") == 0)
        {
            if(m_iCurrentStage == 0)
            {
                PTAnalytics.UJEvent("J_08_Barn1Stage1Complete");
            }
            else if(m_iCurrentStage == 1)
            {
                PTAnalytics.UJEvent("J_09_Barn1Stage2Complete");
            }
        }

        if (m_eStageResult == EStageResult.None || bForce)
        {
            m_eStageResult = eResult;
            HideTutorialPopups(false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Also declared with new; it is true as soon as any result has been recorded, even before the
    /// end countdown finishes.
    /// </summary>
    new public bool IsStageEnded()
    {
        return (m_eStageResult == EStageResult.None) ? false : true;
    }

 
    public override void OnTargetHit(PTShootableGameObject shootable)
    {  
        bool bPerfectHit = shootable.WasPerfectHit();
        int  iBonusScore = shootable.GetScore();

        // A non-friendly hit updates kill statistics, co-op challenge counts for headshots and the
        // "Target" tag, challenge goals, perfect hits and the combo.
        if (!shootable.IsFriendly())
        {
            m_ScoreData.AddTargetsKilled(1);

            // Check for zombies and count them
            if (shootable is PTShootableWaypointedCharacter)
            {
                // Challenge stats tracking - NIGHTTERROR achievement
                // - Headshots: Observe all characters that are headshot        
                if (shootable.WasHeadShot() && shootable.WasAimedHit())
                {
                    GameData.GetInstance().GetCoopData().RegisterEvent(GameDataCoopChallengeType.Headshots, 1);
                }
                
                m_ScoreData.AddZombiesKilled(1);

            }
            
            if (shootable.GetChallengeTag() == "Target")
            {
                GameData.GetInstance().GetCoopData().RegisterEvent(GameDataCoopChallengeType.BreakTargets, 1);
            }

            m_ScoreData.ChallengeGoals_OnTargetHit(shootable);

            if (bPerfectHit)
            {
                m_ScoreData.AddPerfectHits(1);
            }

            AddKillToCombo(shootable, iBonusScore);
        }
        else
        {    
            // A friendly hit always forces a failure result, overwriting any earlier one.
            // Characters that were not killed by a zombie give CivilianHit, those that were give
            // CivilianDead, and other friendlies give BadTargetsHit. The end delay becomes 1.5
            // seconds and the combo is dropped.
            if (shootable.gameObject.GetComponent<PTShootableWaypointedCharacter>())
            {
                PTShootableWaypointedCharacter human = shootable.gameObject.GetComponent<PTShootableWaypointedCharacter>();

                // if we get shot by the player, only civilians count as questionable kills, other entities like ronins are allowed
                if (!human.WasKilledByZombie())
                {
                    SetStageEnded(EStageResult.CivilianHit, true);                    
                }
                else
                {
                    SetStageEnded(EStageResult.CivilianDead, true);                    
                }
            }
            else
            {
                SetStageEnded(EStageResult.BadTargetsHit, true);                
            }
            m_fEndOfStageTimer = 1.5f;

            m_Gameplay.GetHUD().SpawnScoreFloater(shootable.GetCenterPosInWorldCoords(), 
                                                  null, 
                                                  EScoreFloaterType.BadHit);

            Gameplay.GetInstance().GetComboSystem().DropCombo();
        }

        // Remove from spawn list
        for (int i = 0; i < m_Stages[m_iCurrentStage].m_iNumWaves; i++)
        {
            ShootingGalleryWave wave = GetWave(i);

            foreach (ShootingGallerySpawn spawn in wave.m_SpawnList)
            {
                if (spawn.m_shootable == shootable)
                {
                    spawn.m_bKilled = true;
                    spawn.m_shootable = null;
                }
            }
        }
    }


    /// <summary>
    /// A special despawn marks the entry killed so that CheckRequiredTargetsHit ignores it. A
    /// missed required non-friendly target fails the stage with TargetsMissed after 1.5 seconds.
    /// Other misses are ignored.
    /// </summary>
    public override void OnTargetMissed(PTShootableGameObject shootable, bool bSpecialDespawn)
    {
        for (int i = 0; i < m_Stages[m_iCurrentStage].m_iNumWaves; i++)
        {
            ShootingGalleryWave wave = GetWave(i);
        
            foreach (ShootingGallerySpawn spawn in wave.m_SpawnList)
            {
                if (spawn.m_shootable == shootable)
                {                    
                    if (bSpecialDespawn)
                    {
                        // Avoid the required target setting when despawning it
                        spawn.m_bKilled = true;
                    }
                    else if (spawn.m_bRequired && !shootable.IsFriendly())
                    {
                        m_Gameplay.GetHUD().SpawnScoreFloater(shootable.GetCenterPosInWorldCoords(), 
                                                              null, 
                                                              EScoreFloaterType.Miss);
                        if (SetStageEnded(EStageResult.TargetsMissed))
                        {
                            m_fEndOfStageTimer = 1.5f;
                        }
                    }
                }
            }
        }
    }


    public override void OnBonusObjectShot(PTShootableGameObject obj)
    {
        // Challenge goals see every bonus object hit, friendly or not.
        base.OnBonusObjectShot(obj);

        ScoreData.GetInstance().ChallengeGoals_OnBonusObjectHit(obj);

        // Only non-friendly objects add to the combo and the bonus object hits
        if (!obj.IsFriendly())
        {
            int iBonusScore = obj.GetScore();
            if (iBonusScore > 0)
            {
                CheckForBonusObjectComboAction(obj, iBonusScore);

                ScoreData.GetInstance().AddBonusObjectHits(1);
            }
        }
        else
        {
            // check the special case for the zombie bomb
            if (obj.m_ChallengeTag == "ZomBomb")
            {
                // for the zombie bomb, break it down into two cases, 
                // one where the bomb is overrun by the zombies and killed via insta-kill
                // another where its shot but has a chance to go off exploding the fuse
                GameObject suicideBomberGameobject = obj.gameObject;

                if (suicideBomberGameobject.GetComponent<PTShootableBreakable>().WasInstaKilled())
                {
                    SetStageEnded(EStageResult.ZomBombFuse, true);                    
                }
                else
                {
                    SetStageEnded(EStageResult.ZomBombShot, true);                    
                }            
            }
            // for other friendlies only fail
            else
            {
                // This result is not forced, so an earlier result stays, but the 1.5 second delay
                // is still assigned.
                SetStageEnded(EStageResult.BadTargetsHit);
                m_fEndOfStageTimer = 1.5f;
            }

            m_Gameplay.GetHUD().SpawnScoreFloater(obj.GetCenterPosInWorldCoords(), 
                                                  null, 
                                                  EScoreFloaterType.BadHit);
        }
    }

    /// <summary>
    /// Does nothing unless the aiming tutorial helper exists.
    /// </summary>
    public void PulseAimingTutorialMessage()
    {
        if (m_AimingHelper != null)
        {
            m_AimingHelper.Pulse();
        }
    }

    /// <summary>
    /// Only a live reload helper can force a manual reload; otherwise the answer is false.
    /// </summary>
    public override bool ForceManualReload()
    {
        if (m_ReloadHelper != null)
        {
            return m_ReloadHelper.ForceManualReload();
        }
        return false;
    }
}
