/*
 * Runs a randomized endless shooting challenge. Initialize seeds a random generator from the game
 * data, equips the daily weapon and calls ParseWaveScript, which builds clusters, wave sets,
 * waves, spawners and targets from the level's XML. InitStage and InitWave then use that data to
 * pick a cluster, a wave set and a wave, choose which spawners fire, and schedule each target's
 * spawn time in m_CurrentWaveSpawnList. UpdateGameMode runs each frame: it spawns due targets,
 * detects a cleared wave, holds the transition while coins, projectiles, the kill cam or aiming
 * are active, and then calls AdvanceToNextWave, which starts another wave or ends the stage. Hit
 * and miss callbacks update score data and can end the stage, and a static continue record written
 * at every wave start lets a checkpoint restart resume the same stage, wave set and cluster.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class GameModeEndlessChallenge : GameMode
{
    /// <summary>
    /// Seconds a cleared wave's transition may be held while the player keeps aiming. InitWave
    /// resets the timer to this, and UpdateGameMode counts it down only while the kill cam is not
    /// active.
    /// </summary>
    private const float c_fMaxHoldWaveTime = 4.0f;
    /// <summary>
    /// Seconds the transition may be held while coins are still active or waves remain in the
    /// current set. It counts down only outside the kill cam; once it goes below zero, coins no
    /// longer hold the transition.
    /// </summary>
    private const float c_fMaxHoldWaveForCoinsTime = 2.0f;

    // Pickups
    private const float c_fPickupDropChanceInitial = 0.25f;
    /// <summary>
    /// Added to the drop chance by AdvanceToNextWave while no pickup has spawned yet in the run.
    /// For example, starting at 0.25, two waves without a pickup raise it to 0.5 and then 0.75.
    /// </summary>
    private const float c_fPickupDropChanceIncrement1 = 0.25f;
    /// <summary>
    /// Per-wave growth of the drop chance once at least one pickup has spawned, half the earlier
    /// step, so further pickups become likely more slowly.
    /// </summary>
    private const float c_fPickupDropChanceIncrement2 = 0.125f;
    /// <summary>
    /// Cap on pickups for the whole run; m_iNumPickupsSpawned is reset only in Initialize, not per
    /// stage.
    /// </summary>
    private const int c_iPickupMaxTotal = 3;

    /// <summary>
    /// Debug hook: only when the level was not started from the front end, a cluster whose ID
    /// equals this becomes the starting cluster and turns on single-cluster debugging.
    /// </summary>
    public string m_ClusterToTest = string.Empty;
    /// <summary>
    /// With single-cluster debugging and a non-empty value, only wave sets whose camera object has
    /// exactly this name are valid choices.
    /// </summary>
    public string m_CameraToTest = string.Empty;
    /// <summary>
    /// Zero-based stage index a fresh (non-restart) run starts at.
    /// </summary>
    public int m_InitialStage = 0;
    /// <summary>
    /// Seconds between a stage result being set and the stage being marked finished. Player death
    /// replaces it with 3.0 and bad hits or missed targets with 1.5.
    /// </summary>
    public float m_EndOfStageDelay = 1.2f;
    /// <summary>
    /// Passed to the daily data's SetSeed when the level is launched directly rather than from the
    /// front end.
    /// </summary>
    public int m_iDateAdjust = 0;
    /// <summary>
    /// Added to every non-prespawned target's spawn time in InitWave.
    /// </summary>
    public float m_StartOfWaveDelay = 0.5f;
    /// <summary>
    /// Extra start delay added to the first spawn slot of a wave whose wave set switched camera
    /// within the cluster.
    /// </summary>
    public float m_StartOfWaveDelayOnCameraChange = 0.5f;
    /// <summary>
    /// In single-cluster debugging, this both requests prespawned targets and requires a wave that
    /// has them.
    /// </summary>
    public bool m_PrespawnTest = false; // HACK
    /// <summary>
    /// Holds the Animation used for cluster transitions: each transition's Init receives it, and
    /// InitWaveSet blends the camera along it.
    /// </summary>
    public GameObject m_CameraPaths;    // Hack

    /// <summary>
    /// Set by InitWave when m_ClusterToTest matches; it then stops the random starting cluster pick
    /// and all cluster transitions.
    /// </summary>
    bool m_bSingleClusterDebugging = false;

    /// <summary>
    /// Waves left in the current stage, decremented once per InitWave. AdvanceToNextWave ends the
    /// stage when it reaches zero or below.
    /// </summary>
    private int m_iWavesInThisStage;
    private int m_iCurrentWave;

    // Resources
    private List<EndlessChallengeWaveSetCluster>    m_WaveSetClusters = new List<EndlessChallengeWaveSetCluster>();
    /// <summary>
    /// Cluster the next wave set must belong to; null until the first InitWave picks one, and
    /// InitWaveSet relies on it being set.
    /// </summary>
    private EndlessChallengeWaveSetCluster          m_CurrentWaveSetCluster;
    /// <summary>
    /// Transition chosen at a stage start. InitWave uses it to restrict wave sets to its
    /// destination camera, and InitWaveSet consumes it for the blended camera move and then clears
    /// it.
    /// </summary>
    private EndlessChallengeWaveSetClusterTransition m_CurrentClusterTransition = null;
    /// <summary>
    /// Every wave set across all clusters in XML order; each set's m_iWaveSetIndex equals its
    /// position here, so m_iCurrentWaveSet indexes this list directly.
    /// </summary>
    private List<EndlessChallengeWaveSet>           m_WaveSets = new List<EndlessChallengeWaveSet>();
    /// <summary>
    /// Targets scheduled for the current wave, rebuilt by every InitWave and scanned by
    /// UpdateGameMode, OnTargetHit and OnTargetMissed.
    /// </summary>
    private List<EndlessChallengeSpawn>             m_CurrentWaveSpawnList = new List<EndlessChallengeSpawn>();
    /// <summary>
    /// Wrappers around the scene's spawner components, rebuilt in InitWaveSet after the cluster's
    /// scene node is enabled.
    /// </summary>
    private List<EndlessChallengeTargetSpawner>     m_SpawnerList = new List<EndlessChallengeTargetSpawner>();
    /// <summary>
    /// Distinct scene nodes referenced by clusters; several clusters may name the same node.
    /// </summary>
    private List<GameObject>                        m_StageSceneNodes = new List<GameObject>();
    private int                         m_iCurrentWaveSet = 0;
    /// <summary>
    /// Waves left in the current wave set. Zero or below makes InitWave pick a new set, and
    /// AllowKillCam is true only at exactly zero.
    /// </summary>
    private int                         m_iWavesInThisSet;
    /// <summary>
    /// Targets actually spawned in this wave; the wave cannot count as cleared until this reaches
    /// the spawn list's size.
    /// </summary>
    private int                         m_iWaveTargetsSpawned = 0;
    private EndlessChallengeWave        m_CurrentWave = null;
    /// <summary>
    /// Waves cleared over the whole run. InitWave treats zero as the first wave set of the run and
    /// picks a starting cluster only then.
    /// </summary>
    private int                         m_iWavesCleared = 0;
    /// <summary>
    /// Zero-based wave number inside the current stage, used for logging, continue data and the
    /// prespawn rule in InitWave.
    /// </summary>
    private int                         m_iStageWave = 0;
    /// <summary>
    /// Elapsed challenge time, copied to ScoreData every frame and restored from it on a checkpoint
    /// restart.
    /// </summary>
    private float                       m_fChallengeTimer = 0.0f;
    /// <summary>
    /// Copied from the wave's DelayAfterWave; UpdateGameMode uses at least 0.1 seconds.
    /// </summary>
    private float                       m_fDelayBetweenWaves;
    /// <summary>
    /// Countdown between a wave being counted as cleared and AdvanceToNextWave. A positive value
    /// also stops the clear branch from running again.
    /// </summary>
    private float                       m_fNextWaveTimer = 0.0f;
    private float                       m_fWaveTimer = 0.0f;
    private float                       m_fHoldWaveTransitionTimer = 0.0f;
    private float                       m_fHoldWaveTransitionForCoinsTimer = 0.0f;
    /// <summary>
    /// Countdown run by UpdateGameMode once a stage result is set; it is only decremented while the
    /// player is not aiming.
    /// </summary>
    private float                       m_fEndOfStageTimer = 0.0f;
    /// <summary>
    /// Defaults used only if the XML has no Length node.
    /// </summary>
    private int                         m_iWavesPerStage = 3;
    private int                         m_iTotalStages = 3;
    private ScoreData m_ScoreData = null;
    /// <summary>
    /// Every random choice in this mode (cluster, transition, wave set, wave count, spawners,
    /// pickups, timing, enemy level) draws from this one generator.
    /// </summary>
    private PTRandom                    m_Random;
    /// <summary>
    /// Set only when InitWaveSet switches to a different camera inside the same cluster; InitWave
    /// clears it at the start and then reads it to add m_StartOfWaveDelayOnCameraChange.
    /// </summary>
    private bool                        m_bCameraJustChanged = false;
    /// <summary>
    /// Camera last switched to by InitWaveSet; null means no wave set has run yet, which selects
    /// the plain animated switch.
    /// </summary>
    private GameObject                  m_CurrentCamera = null;

    /// <summary>
    /// Static, so it outlives this game mode instance. InitWave rewrites it at every wave start,
    /// and a checkpoint restart reads it back in InitStage and InitWave.
    /// </summary>
    private static EndlessChallengeContinueData s_ContinueData;

    /// <summary>
    /// Enemy level range, variance and boss level from the Weapon/EnemyLevel node matching the
    /// current weapon; CalcEnemyLevel and SpawnTarget use them.
    /// </summary>
    private int m_iEnemyLevelMin = 0;
    private int m_iEnemyLevelMax = 0;
    private int m_iEnemyLevelVariance = 0;
    private int m_iEnemyLevelBoss = 0;
    /// <summary>
    /// Per-Z timings from the same EnemyLevel node, exposed through GetFastTimePerZ and
    /// GetSlowTimePerZ.
    /// </summary>
    private float m_fFastTimePerZ = 0.0f;
    private float m_fSlowTimePerZ = 0.0f;
    /// <summary>
    /// Probability in 0..1 that an unused pickup spawner drops its pickup in a wave; it is reset in
    /// Initialize and raised by AdvanceToNextWave.
    /// </summary>
    private float m_fPickupDropChance;
    private int m_iNumPickupsSpawned = 0;

    static string s_LogPrefix = "DailyPlay";
    /// <summary>
    /// All logging in this mode goes through here to Unity's Debug.Log.
    /// </summary>
    public static void Log(string strString = "")
    {
        Debug.Log(strString);
    }

    /// <summary>
    /// The order of steps matters: the generator is seeded before any random pick, ScoreData is set
    /// up before InitStage (which calls m_ScoreData.SetActiveStage), and the hitpoints and timer
    /// are set after the stage and first wave are initialised.
    /// </summary>
    public override void Initialize()
    {
        // Seed the RNG
        if (!Globals.LevelStartedFromFrontEnd())
        {
            // When the level is launched directly, the daily seed and weapons have not been
            // prepared by the front end, so they are set up here before the seed is read.
            GameData.GetInstance().GetDailyData().SetSeed(m_iDateAdjust, true);

            // Make sure weapons are loaded
            WeaponManager.GetInstance().LoadWeapons();
            WeaponManager.GetInstance().InitWeapons();
        }

        int iSeed = GameData.GetInstance().GetRNGSeed();

        Log("Random seed set to " + iSeed.ToString());
        // The signed seed is cast to uint, so a negative seed becomes a large unsigned value.
        m_Random = new PTRandom((uint)iSeed, false);
        m_Random.MakeMoreRandom();

        // Base initialize
        base.Initialize();

        // A stage of -1 keeps UpdateGameMode's stage guard false; if the wave script fails to
        // parse it stays -1 and the per-frame logic never runs.
        m_iCurrentStage = -1;

        m_fChallengeTimer = 0.0f;

        // Trigger the daily challenge weapon
        string strWeaponID = GameData.GetInstance().GetDailyData().GetCurrentWeapon().GetID();

        m_Gameplay.GetPlayer().SwitchWeapon(strWeaponID, 0);

        Weapon currentweapon = m_Gameplay.GetPlayer().GetWeapon();
        // The daily weapon never runs out of ammo during the challenge.
        currentweapon.EnableInfiniteAmmo();

        // Get Parsed Wave Script from Level Object

        if (ParseWaveScript(Globals.GetStageGroup()))
        {        
            // Restarting at a checkpoint? Call this statement at the beginning of the stage
            bool bRestart = ScoreData.IsRestartingFromCheckpoint();
            // A fresh run replaces this with m_InitialStage below, and on a restart InitStage
            // takes the stage from the continue data instead.
            m_iCurrentStage = ScoreData.GetStageToStartFrom();

            if (bRestart == false)
            {
                ScoreData.Init(1, true);
                m_ScoreData = ScoreData.GetInstance();

                m_ScoreData.Reset(0);
                m_iCurrentStage = m_InitialStage;

                // The continue count resets on a fresh run and goes up by one on each checkpoint
                // restart.
                s_ContinueData.m_iNumContinues = 0;
            }
            else
            {
                ScoreData.Init(1, false);
                m_ScoreData = ScoreData.GetInstance();

                s_ContinueData.m_iNumContinues++;
            }

            m_iCurrentWaveSet = 0;
            ScoreData.SetStageToStartFrom(0);

            // With bRestart true, InitStage and InitWave restore stage, wave, wave set and cluster
            // from s_ContinueData.
            InitStage(bRestart);

            m_fPickupDropChance = c_fPickupDropChanceInitial;
            m_iNumPickupsSpawned = 0;

            GameDataChallenge challengeData = GameData.GetInstance().GetCurrentChallenge();
            int iHP = GameData.GetInstance().GetPlayerData().GetStartingHitpoints();

            // A restart, or a challenge that does not use the player's hitpoints, always starts
            // with exactly 1 hitpoint.
            if (bRestart || !challengeData.GetUsePlayerHitpoints())
            {
                iHP = 1;            
            }

            m_ScoreData.SetHitpoints(iHP);

            if (!bRestart)
            {
                m_fChallengeTimer = 0.0f;
                m_ScoreData.SetStageTimer(0.0f);
                m_ScoreData.SetStageStartTimer(0.0f);
            }
            else
            {
                // On a restart the challenge timer resumes from the time stored in ScoreData
                // instead of zero.
                m_fChallengeTimer = m_ScoreData.GetStageTimer();
            }       
        }
        else
        {
            DebugUtil.Assert(false, "Failed to load wave script!");
        }

        GameData.GetInstance().GetCoopData().OnChallengeStarted();
    }

    /// <summary>
    /// Fills the cluster, wave set, wave, spawner and target lists from the current level's endless
    /// XML. It returns true when m_WaveSets holds at least one set, and false on a load failure or
    /// when the root node is missing.
    /// </summary>
    bool ParseWaveScript(string strStageGroup = "Easy")
    {
        // LOAD XML FROM LEVEL
        GameDataLevel levelData = GameData.GetInstance().GetCurrentChallenge().GetLevel();
        TextAsset waveAsset; 

        waveAsset = levelData.LoadEndlessXML();
        int iTargets = 0;


        if (waveAsset != null)
        {
            // Create doc
            PTXmlDocument Config = new PTXmlDocument();

            // Any exception while reading the XML text makes parsing fail with an assert and
            // return false.
            try
            {
                StringReader Reader = new StringReader(waveAsset.text);

                Config.Load(Reader);
            }
            catch
            {
                DebugUtil.Assert(false, "GameModeEndlessChallenge: Unable to load wave script");
                return false;
            }

            PTXmlNode Root = Config.SelectSingleNode("EndlessChallenge");
            if (Root == null)
            {
                return false;
            }

            DebugUtil.Assert(Root != null, "GameModeEndlessChallenge: Couldn't find root node");

            // Stage scene nodes
            GameObject zonesObj = GameObject.Find("[Zones]");
            PTXmlNodeList waveSetClusters = Root.SelectNodes("WaveSetCluster");
            foreach (PTXmlNode clusterNode in waveSetClusters)
            {
                string strSceneNode = XmlUtil.GetString(clusterNode, "SceneNode", string.Empty);
                GameObject sceneNode = null;

                if (zonesObj != null)
                {
                    sceneNode = SceneUtil.FindChildGameObject(zonesObj, strSceneNode, false);
                }

                if (sceneNode == null)
                {
                    sceneNode = GameObject.Find(strSceneNode);
                }

                if (sceneNode != null)
                {
                    // Contains keeps one entry per node when several clusters share a scene node.
                    if (!m_StageSceneNodes.Contains( sceneNode ))
                    {
                        m_StageSceneNodes.Add( sceneNode );
                    }
                }
            }

            // Make sure all stage scene nodes are off
            foreach (GameObject sceneNode in m_StageSceneNodes)
            {
                // Every node starts inactive, and InitWaveSet later enables only the current
                // cluster's node.
                sceneNode.SetActive(false);
            }

            // Number of Stages and Waves
            PTXmlNode lengthNode = Root.SelectSingleNode("Length");
            if (lengthNode != null)
            {
                // Missing attributes default to 1; without a Length node the field defaults of 3
                // stages and 3 waves stay.
                m_iTotalStages = XmlUtil.GetInt(lengthNode, "Stages", 1);
                m_iWavesPerStage = XmlUtil.GetInt(lengthNode, "WavesPerStage", 1);
            }

            Log("Challenge has " + m_iTotalStages.ToString() + " stages of " + m_iWavesPerStage.ToString() + " waves");

            // Load enemy info
            PTXmlNodeList weaponNodes = Root.SelectNodes("Weapon");
            // Weapon nodes are matched by comparing their Class attribute with the enum name of
            // the current weapon's class.
            EWeaponClass eWC = GameData.GetInstance().GetDailyData().GetCurrentWeapon().GetWeaponClass();

            string strWeapon = GameData.GetInstance().GetDailyData().GetCurrentWeapon().GetID();
            foreach (PTXmlNode currentWeaponNode in weaponNodes)
            {
                string strClass = XmlUtil.GetString(currentWeaponNode, "Class", string.Empty);

                if (strClass == eWC.ToString())
                {
                    PTXmlNodeList enemyLevelNodes = currentWeaponNode.SelectNodes("EnemyLevel");

                    // Resetting to zero makes the assert below fire when no EnemyLevel node
                    // matches this weapon.
                    m_iEnemyLevelMin = m_iEnemyLevelMax = 0;

                    foreach (PTXmlNode currentEnemyLevelNode in enemyLevelNodes)
                    {
                        string strWeaponTier = XmlUtil.GetString(currentEnemyLevelNode, "WeaponTier", "-");

                        // A node matches when the weapon ID contains its WeaponTier text. A
                        // missing attribute gives "-", and if several nodes match, the last one
                        // wins.
                        if (strWeapon.Contains(strWeaponTier))
                        {
                            m_iEnemyLevelMin = XmlUtil.GetInt(currentEnemyLevelNode, "LevelMin", 1);
                            m_iEnemyLevelMax = XmlUtil.GetInt(currentEnemyLevelNode, "LevelMax", 1);
                            m_iEnemyLevelVariance = XmlUtil.GetInt(currentEnemyLevelNode, "LevelVariance", 0);
                            m_iEnemyLevelBoss = XmlUtil.GetInt(currentEnemyLevelNode, "LevelBoss", 1);

                            m_fFastTimePerZ = XmlUtil.GetFloat(currentEnemyLevelNode, "FastTimePerZ", 1.0f);
                            m_fSlowTimePerZ = XmlUtil.GetFloat(currentEnemyLevelNode, "SlowTimePerZ", 5.0f);
                        }
                    }
                }
            }
            DebugUtil.Assert((m_iEnemyLevelMin > 0) && (m_iEnemyLevelMax > 0), "Enemy level range not found!");

            // Load wave sets
            waveSetClusters = Root.SelectNodes("WaveSetCluster");
            foreach (PTXmlNode clusterNode in waveSetClusters)
            {
                EndlessChallengeWaveSetCluster cluster = new EndlessChallengeWaveSetCluster();
                m_WaveSetClusters.Add(cluster);

                cluster.m_strClusterID = XmlUtil.GetString(clusterNode, "ID", string.Empty);

                string strSceneNode = XmlUtil.GetString(clusterNode, "SceneNode", string.Empty);
                // Looked up in m_StageSceneNodes by name, because the nodes are now inactive and
                // GameObject.Find would not find them.
                cluster.m_SceneNode = FindStageSceneNode(strSceneNode);
                DebugUtil.Assert( cluster.m_SceneNode != null,
                    "GameModeEndlessChallenge:  Scene Node '" + strSceneNode + "' not found!");

                PTXmlNodeList waveSetNodes = clusterNode.SelectNodes("WaveSet");
                foreach (PTXmlNode waveSetNode in waveSetNodes)
                {
                    EndlessChallengeWaveSet waveSet = new EndlessChallengeWaveSet();
                    // Records the set's position in m_WaveSets, which InitWave's random pick
                    // returns as the new m_iCurrentWaveSet.
                    waveSet.m_iWaveSetIndex = m_WaveSets.Count;
                    waveSet.m_Cluster = cluster;
                    cluster.m_Sets.Add( waveSet );
                    m_WaveSets.Add( waveSet );

                    // Parse Transitions
                    PTXmlNodeList transitionNodes = waveSetNode.SelectNodes("Transition");
                    foreach (PTXmlNode transitionNode in transitionNodes)
                    {
                        EndlessChallengeWaveSetClusterTransition transition = new EndlessChallengeWaveSetClusterTransition();
                        waveSet.m_Transitions.Add(transition);
                        transition.m_strDestCluster = XmlUtil.GetString(transitionNode, "DestinationCluster", string.Empty);
                        transition.m_strDestCamera = XmlUtil.GetString(transitionNode, "DestinationCamera", string.Empty);
                        transition.m_strAnim = XmlUtil.GetString(transitionNode, "Animation", string.Empty);
                        transition.m_fBlendInTime = XmlUtil.GetFloat(transitionNode, "BlendIn", 1.0f);
                        transition.m_fBlendOutTime = XmlUtil.GetFloat(transitionNode, "BlendOut", 1.0f);
                    }

                    // The camera is searched under the cluster's scene node first, then by global
                    // name.
                    string strCamera = XmlUtil.GetString(waveSetNode, "Camera", string.Empty);
                    waveSet.m_Camera = null;
                    if (cluster.m_SceneNode != null)
                    {
                        waveSet.m_Camera = SceneUtil.FindChildGameObject(cluster.m_SceneNode, strCamera, false);
                    }
                    if (waveSet.m_Camera == null)
                    {
                        waveSet.m_Camera = GameObject.Find(strCamera);
                    }
                    DebugUtil.Assert(waveSet.m_Camera != null,
                        "GameModeEndlessChallenge:  Camera '" + strCamera + "' not found!");
                    // Cameras not tagged MainCamera are deactivated until a wave set switches to
                    // them.
                    if (waveSet.m_Camera.tag != "MainCamera")
                    {
                        waveSet.m_Camera.SetActive(false);
                    }

                    waveSet.m_iMinWaves = XmlUtil.GetInt(waveSetNode, "MinWaves", 1);
                    waveSet.m_iMaxWaves = XmlUtil.GetInt(waveSetNode, "MaxWaves", 1);

                    waveSet.m_bDynamicCam = XmlUtil.GetBool(waveSetNode, "DynamicCam", false);
                    waveSet.m_DynamicCamAnim = null;

                    // Dynamic cameras need an Animation component on the camera object; AnimSetup
                    // is expected to fill m_DynamicCamAnim, which the assert checks.
                    if (waveSet.m_bDynamicCam)
                    {
                        waveSet.m_strDynamicCamAnim = XmlUtil.GetString(waveSetNode, "CamAnim", string.Empty);
                        waveSet.m_fBlendInTime = XmlUtil.GetFloat(waveSetNode, "BlendIn", 0.2f);
                        waveSet.m_fBlendOutTime = XmlUtil.GetFloat(waveSetNode, "BlendOut", 0.2f);

                        waveSet.AnimSetup(waveSet.m_Camera.GetComponent<Animation>());
                        DebugUtil.Assert(waveSet.m_DynamicCamAnim != null,
                            "GameModeEndlessChallenge:  No anim found on Dynamic Camera '" + strCamera + "'!");
                    }
                    
                    PTXmlNodeList waveNodes = waveSetNode.SelectNodes("Wave");
                    foreach (PTXmlNode waveNode in waveNodes)
                    {
                        EndlessChallengeWave wave = new EndlessChallengeWave();
                        waveSet.m_Waves.Add(wave);
                        wave.m_bHasPrespawns = false;

                        // Stages
                        wave.m_iMinStage = XmlUtil.GetInt(waveNode, "MinStage", 1) - 1;
                        wave.m_iMaxStage = XmlUtil.GetInt(waveNode, "MaxStage", 1000000) - 1;

                        wave.m_iMinTargets = XmlUtil.GetInt(waveNode, "MinTargets", 0);
                        wave.m_iMaxTargets = XmlUtil.GetInt(waveNode, "MaxTargets", 0);
                        wave.m_iMinJeopardyTargets = XmlUtil.GetInt(waveNode, "MinJeopardyTargets", 0);
                        wave.m_iMaxJeopardyTargets = XmlUtil.GetInt(waveNode, "MaxJeopardyTargets", 0);
                        // Probability from 0 to 1 that InitWave advances the schedule by
                        // BaseTargetDelay after each target.
                        wave.m_fSpawnTogether = XmlUtil.GetFloat(waveNode, "SpawnTogether", 0.0f);
                        wave.m_fBaseDelay = XmlUtil.GetFloat(waveNode, "BaseTargetDelay", 1.0f);
                        wave.m_fDelayBeforeNextWave = XmlUtil.GetFloat(waveNode, "DelayAfterWave", 1.0f);
                        wave.m_bBoss = XmlUtil.GetBool(waveNode, "Boss", false);
                        PTXmlNodeList spawnerNodes = waveNode.SelectNodes("Spawner");
                        foreach (PTXmlNode spawnerNode in spawnerNodes)
                        {
                            EndlessChallengeSpawner newSpawner = new EndlessChallengeSpawner();                
                            wave.m_SpawnerList.Add(newSpawner);

                            string strName = XmlUtil.GetString(spawnerNode, "Name", string.Empty);

                            // m_bSpawnedPickup persists on this object for the whole run, so each
                            // pickup spawner can drop its pickup at most once.
                            newSpawner.m_bPickup = XmlUtil.GetBool(spawnerNode, "Pickup", false);
                            newSpawner.m_bSpawnedPickup = false;

                            PTXmlNodeList spawnNodes = spawnerNode.SelectNodes("Target");
                            foreach (PTXmlNode spawnNode in spawnNodes)
                            {
                                EndlessChallengeSpawn newSpawn = new EndlessChallengeSpawn();
                                newSpawn.m_strName = strName;
                                newSpawn.m_strAnimation = XmlUtil.GetString(spawnNode, "Animation", string.Empty);
                                newSpawn.m_strSpawnObject = XmlUtil.GetString(spawnNode, "Spawn", string.Empty);
                                newSpawn.m_iRocketBurst = XmlUtil.GetInt(spawnNode, "RocketBurst", 2);
                                newSpawn.m_fSpeed = XmlUtil.GetFloat(spawnNode, "Speed", 1.0f);
                                newSpawn.m_fDelay = XmlUtil.GetFloat(spawnNode, "Delay", 1.0f);
                                newSpawn.m_fKnockBack = XmlUtil.GetFloat(spawnNode, "KnockBack", 0.35f);
                                newSpawn.m_fFireDelay = XmlUtil.GetFloat(spawnNode, "FireDelay", 3.0f);
                                // The Jeopardy attribute sets m_bFriendly, which decides below
                                // whether the target goes to the jeopardy list or the normal list.
                                newSpawn.m_bFriendly = XmlUtil.GetBool(spawnNode, "Jeopardy", false);
                                newSpawn.m_bPreSpawned = XmlUtil.GetBool(spawnNode, "Prespawned", false);
                                newSpawn.m_bRequired = XmlUtil.GetBool(spawnNode, "Required", true);
                                newSpawn.m_iFriendly = XmlUtil.GetInt(spawnNode, "Friendly", 0);

                                // A wave counts as having prespawns if any of its targets is
                                // prespawned; the wave set's validity lists use this flag.
                                wave.m_bHasPrespawns |= newSpawn.m_bPreSpawned;
                                
                                // The literal "Default" is stored as an empty spawn object name
                                // before it is passed to the spawner.
                                if (newSpawn.m_strSpawnObject == "Default")
                                {
                                    newSpawn.m_strSpawnObject = string.Empty;
                                }

                                // Runtime fields start cleared; InitWave and UpdateGameMode fill
                                // them for each wave that uses this target.
                                newSpawn.m_fTimeToSpawn = 0.0f;
                                newSpawn.m_fSpeedToSpawn = newSpawn.m_fSpeed;
                                newSpawn.m_bSpawned = false;
                                newSpawn.m_shootable = null;
                                newSpawn.m_bKilled = false;
                                newSpawn.m_bAffectsCamLook = true;
                                newSpawn.m_iScore = 0;
                                
                                if (newSpawn.m_bFriendly)
                                {
                                    newSpawner.m_JeopardyTargetList.Add(newSpawn);
                                }
                                else
                                {
                                    newSpawner.m_TargetList.Add(newSpawn);
                                }

                                iTargets++;
                            }
                        }
                    }
                }
            }

            // Turn off all stage scene nodes again
            if (zonesObj != null)
            {
                int iNumChildren = zonesObj.transform.childCount;
                for (int iChild = 0; iChild < iNumChildren; iChild++)
                {
                    GameObject child = zonesObj.transform.GetChild(iChild).gameObject;
                    child.SetActive(false);
                }
            }

            // Parse dynamic camera transitions
            foreach (EndlessChallengeWaveSetCluster cluster in m_WaveSetClusters)
            {
                foreach (EndlessChallengeWaveSet waveSet in cluster.m_Sets)
                {
                    foreach (EndlessChallengeWaveSetClusterTransition transition in waveSet.m_Transitions)
                    {
                        transition.Init( m_WaveSetClusters, m_CameraPaths.GetComponent<Animation>() );
                    }
                }
            }

            Log("GameModeEndlessChallenge: " + m_WaveSets.Count + " wave sets loaded");
        }
        return m_WaveSets.Count > 0;
    }

    /// <summary>
    /// The kill cam is allowed only during the last wave of the current wave set.
    /// </summary>
    public override bool AllowKillCam()
    {
        return m_iWavesInThisSet == 0;
    }

    /// <summary>
    /// Linear search by exact name over the collected scene nodes; returns null if none matches.
    /// </summary>
    GameObject FindStageSceneNode(string strName)
    {
        foreach (GameObject sceneNode in m_StageSceneNodes)
        {
            if (sceneNode.name == strName)
            {
                return sceneNode;
            }
        }
        return null;
    }

    /// <summary>
    /// On a checkpoint restart the stage and stage wave come from s_ContinueData; otherwise the
    /// stage wave restarts at 0. Either way the stage gets the full m_iWavesPerStage count, and
    /// InitWave is called with bNewStage true, so a cluster transition can happen here.
    /// </summary>
    protected override void InitStage(bool bUseContinueData = false)
    {
        if (bUseContinueData)
        {
            m_iCurrentStage = s_ContinueData.m_iStage;
            m_iStageWave = s_ContinueData.m_iStageWave;
        }
        else
        {
            m_iStageWave = 0;
        }
        m_iWavesInThisStage = CalcWavesInStage(m_iCurrentStage);

        // The first wave is set up before ScoreData and Gameplay hear about the new stage.
        InitWave(true, bUseContinueData);
        m_ScoreData.SetActiveStage(m_iCurrentStage);

        m_Gameplay.OnStageStart();

        m_eStageResult = EStageResult.None;
        // Clearing the result re-enables spawning in UpdateGameMode, and the end-of-stage
        // countdown restarts from its default.
        m_fEndOfStageTimer = m_EndOfStageDelay;

        // Base
        base.InitStage(bUseContinueData);
    }

    /// <summary>
    /// Returns the same per-stage wave count for every stage.
    /// </summary>
    int CalcWavesInStage(int iStage)
    {
        return m_iWavesPerStage;
    }

    /// <summary>
    /// Activates the chosen wave set. Its wave count comes from the m_iNumWaves rolled in InitWave,
    /// m_CurrentWaveSetCluster must already be set, and the camera is switched in one of four ways
    /// depending on the current state.
    /// </summary>
    void InitWaveSet()
    {
        EndlessChallengeWaveSet newWaveSet = m_WaveSets[m_iCurrentWaveSet];

        m_iWavesInThisSet = newWaveSet.m_iNumWaves;

        Log("New WaveSet, " + m_iWavesInThisSet.ToString() + " wave(s), ("
            + "Cluster '" + newWaveSet.m_Cluster.m_strClusterID + "', "
            + "Camera '" + newWaveSet.m_Camera.name + "'");

        if (newWaveSet.m_ValidWavesWithoutPrespawns.Count == 0)
        {
            DebugUtil.Assert(false, "Current waveset has no valid waves for this stage number!");
        }

        // Hide/Show stage scene nodes
        GameObject sceneNode = m_CurrentWaveSetCluster.m_SceneNode;
        // Other clusters' nodes are turned off, but a node equal to the current one is skipped, so
        // a shared node is not switched off and on again.
        foreach (EndlessChallengeWaveSetCluster cluster in m_WaveSetClusters)
        {
            if (cluster.m_SceneNode != sceneNode)
            {
                EnableSceneNode(cluster.m_SceneNode, false);
            }
        }
        EnableSceneNode(sceneNode, true);

        // Collect spawners
        m_SpawnerList.Clear();
        // FindObjectsOfType returns only active objects, so collecting after the scene node is
        // enabled picks up the current cluster's spawners.
        PTShootableSpawner[] spawners = FindObjectsOfType(typeof(PTShootableSpawner)) as PTShootableSpawner[];
        foreach (PTShootableSpawner spawner in spawners)
        {
            EndlessChallengeTargetSpawner targetSpawner = new EndlessChallengeTargetSpawner();
            targetSpawner.m_SpawnerScript = spawner;
            targetSpawner.m_GameObject = spawner.gameObject;
            m_SpawnerList.Add(targetSpawner);
        }

        // Set cameras
        if (m_CurrentCamera == null)
        {
             SwitchCamera(m_WaveSets[m_iCurrentWaveSet].m_Camera, ECameraAnimation.Animate);
             m_CurrentCamera = m_WaveSets[m_iCurrentWaveSet].m_Camera;
        }
        else if (m_CurrentClusterTransition != null)
        {
            // A pending cluster transition moves the camera along m_CameraPaths with the
            // transition's animation and blend times, and is consumed here.
            m_Gameplay.GetPlayer().InitAnimBlendedCamera(m_CameraPaths, m_CurrentClusterTransition.m_Anim, 
                m_CurrentClusterTransition.m_fBlendInTime, m_CurrentClusterTransition.m_fBlendOutTime);
            SwitchCamera(m_WaveSets[m_iCurrentWaveSet].m_Camera, ECameraAnimation.AnimBlended);
            m_CurrentClusterTransition = null;
        }
        else if (m_CurrentCamera != m_WaveSets[m_iCurrentWaveSet].m_Camera)
        {
            // A camera change inside the same cluster either plays the set's own camera animation
            // (dynamic camera) or blends directly. Only this branch sets m_bCameraJustChanged.
            if (m_WaveSets[m_iCurrentWaveSet].m_bDynamicCam)
            {
                m_Gameplay.GetPlayer().InitAnimBlendedCamera (m_WaveSets[m_iCurrentWaveSet].m_Camera, 
                    m_WaveSets[m_iCurrentWaveSet].m_DynamicCamAnim,
                    m_WaveSets[m_iCurrentWaveSet].m_fBlendInTime, 
                    m_WaveSets[m_iCurrentWaveSet].m_fBlendOutTime);
                SwitchCamera(m_WaveSets[m_iCurrentWaveSet].m_Camera, ECameraAnimation.AnimBlended);
            }
            else
            {
                SwitchCamera(m_WaveSets[m_iCurrentWaveSet].m_Camera, ECameraAnimation.Blend);            
            }
            m_CurrentCamera = m_WaveSets[m_iCurrentWaveSet].m_Camera;
            m_bCameraJustChanged = true;
        }
    }

    /// <summary>
    /// Chooses the next wave. When a new wave set is needed, it first picks the cluster and set,
    /// then rolls pickups, picks spawners and targets, and schedules spawn times. The wave is
    /// counted against the set and stage at the end, so the counts read earlier still include this
    /// wave.
    /// </summary>
    void InitWave(bool bNewStage, bool bUseContinueData = false)
    {
        Log("InitWave " + (m_iCurrentStage + 1).ToString() + "-" + (m_iStageWave + 1).ToString());
        Log("(Pickups spawned: " + m_iNumPickupsSpawned + ", Drop chance: " + m_fPickupDropChance + ")");
        
        m_bCameraJustChanged = false;
        bool bPrespawnTargets = false;
        bool bFinalBoss = false;
        bool bPrespawnNeeded = false;
        bool doTransition = false;
        if (m_CurrentWaveSetCluster != null)
        {
            // A cluster transition is only considered at a stage start, when a cluster is already
            // active and the current set defines transitions.
            doTransition = m_WaveSets[m_iCurrentWaveSet].m_Transitions.Count > 0  && bNewStage;
        }

        // A new wave set is chosen when the current set is used up or a transition is due.
        if (m_iWavesInThisSet <= 0 || doTransition)
        {
            // New waveset!
            List<EndlessChallengeWaveSet> validWaveSets = new List<EndlessChallengeWaveSet>();
            bool fNewCluster = false;

            // First waveset, init some stuff
            if (m_iWavesCleared == 0)
            {
                int iStartingCluster = 0;

                if (bUseContinueData)
                {
                    iStartingCluster = s_ContinueData.m_iCurrentWaveSetCluster;
                    m_iWavesCleared = s_ContinueData.m_iWavesCleared;
                }
                else
                {
                    // Find starting cluster via debug cluster if we're single-cluster testing
                    if (!Globals.LevelStartedFromFrontEnd())
                    {
                        // If several clusters share the tested ID, the last one wins.
                        for (int iCluster = 0; iCluster < m_WaveSetClusters.Count; ++iCluster)
                        {
                            if (m_WaveSetClusters[iCluster].m_strClusterID == m_ClusterToTest)
                            {
                                m_bSingleClusterDebugging = true;
                                iStartingCluster = iCluster;
                            }
                        }
                    }

                    if (!m_bSingleClusterDebugging)
                    {
                        // Random index into the cluster list; the same Range(0, Count) pattern is
                        // used for every list pick in this method.
                        iStartingCluster = m_Random.Range( 0, m_WaveSetClusters.Count );
                    }
                }
                m_CurrentWaveSetCluster = m_WaveSetClusters[ iStartingCluster ];
                fNewCluster = true;

            }
            else if (doTransition && !m_bSingleClusterDebugging)
            {
                EndlessChallengeWaveSet curWaveSet = m_WaveSets[m_iCurrentWaveSet];

                // Check if there's a transition available from this wave set
                if (curWaveSet.m_Transitions.Count > 0)
                {
                    // Picks one of the set's transitions uniformly, and the destination cluster
                    // becomes current.
                    int iTransition = m_Random.Range(0, curWaveSet.m_Transitions.Count);
                    m_CurrentClusterTransition = curWaveSet.m_Transitions[iTransition];

                    Log("Cluster Transition: '" + m_CurrentWaveSetCluster.m_strClusterID + "' to '"
                        + m_CurrentClusterTransition.m_strDestCluster + " (" + m_CurrentClusterTransition.m_strDestCamera + ")'");

                    m_CurrentWaveSetCluster = m_CurrentClusterTransition.m_DestCluster;
                    fNewCluster = true;
                }
            }

            // Remembered so the pick below can avoid repeating the same wave set twice in a row.
            int iLastWaveSet   = m_iCurrentWaveSet;

            // Determine valid waves for each wave set
            foreach (EndlessChallengeWaveSet waveSet in m_WaveSets)
            {
                // Each set rebuilds its valid waves for the current stage index; sets with no
                // valid waves are skipped below.
                waveSet.DetermineValidWaves(m_iCurrentStage);
            }

            if (bUseContinueData)
            {
                // A restart reuses the exact stored wave set and skips the random selection.
                m_iCurrentWaveSet = s_ContinueData.m_iCurrentWaveSet;
            }
            else
            {
                // Find a valid waveset
                foreach (EndlessChallengeWaveSet waveSet in m_WaveSets)
                {
                    if (waveSet.m_ValidWavesWithoutPrespawns.Count > 0
                        && waveSet.m_Cluster == m_CurrentWaveSetCluster)
                    {
                        // Pick a random number of waves
                        int iMaxWaves = MathUtil.Min(waveSet.m_iMaxWaves, m_iWavesInThisStage);
                        waveSet.m_iNumWaves = m_Random.Range(waveSet.m_iMinWaves, iMaxWaves + 1);

                        // Determine validity in this context
                        if (m_bSingleClusterDebugging && m_CameraToTest != string.Empty)
                        {
                            // Make sure this is the camera we're testing (single cluster debugging)
                            if (m_CameraToTest == waveSet.m_Camera.name)
                            {
                                validWaveSets.Add(waveSet);
                            }
                        }
                        else if ((m_iWavesInThisStage > waveSet.m_iNumWaves) // Avoid jarring transitions at end of stage
                            || (waveSet.m_Transitions.Count > 0) // Guarantee there will be a transition out
                            || (m_iCurrentStage == (m_iTotalStages - 1)))    // Special case: allow sub-optimal wave numbers if on final stage
                        {
                            // While a transition is pending, only the set whose camera name
                            // matches the transition's destination camera can be chosen.
                            if (m_CurrentClusterTransition == null ||
                                 m_CurrentClusterTransition.m_strDestCamera == waveSet.m_Camera.name)
                            {
                                // If this transition has a dynamic camera, delay the transition for 1 wave, 
                                // so the zone box change plays while the BG is still on camera.
                                if (!waveSet.m_bDynamicCam || (m_iWavesInThisStage == 1))
                                {
                                    validWaveSets.Add(waveSet);
                                }
                            }
                        }
                    }
                }

                DebugUtil.Assert(validWaveSets.Count > 0, "No valid wavesets! (No transitions out of this cluster?)");

                // Pick a random waveset, trying not to pick the same one twice in a row
                int iTries = 5;         // But don't allow an infinite loop if there's just one waveset
                // Up to five draws look for a set other than the last one. Because the index still
                // equals iLastWaveSet when the loop starts, at least one draw always happens; with
                // a single valid set that matches the last one, every draw returns it and it is
                // kept.
                if (fNewCluster)
                {
                    iTries = 1;         // Always allow transitions into new clusters
                }
                
                // First try to find a new waveset, but settle for this one
                for (; (m_iCurrentWaveSet == iLastWaveSet) && (iTries > 0); iTries--)
                {
                    m_iCurrentWaveSet = validWaveSets[m_Random.Range(0, validWaveSets.Count)].m_iWaveSetIndex;
                }
            }

            if (m_bSingleClusterDebugging)
            {
                bPrespawnNeeded = m_PrespawnTest;
                bPrespawnTargets = m_PrespawnTest;
            }
            else
            {
                bPrespawnNeeded = false;
                // Prespawned targets are allowed only when the set changed inside the same cluster
                // partway through a stage.
                bPrespawnTargets = iLastWaveSet != m_iCurrentWaveSet && !fNewCluster && m_iStageWave != 0;
            }

            // The final boss applies only to the last wave of the final stage; m_iWavesInThisStage
            // has not yet been decremented for this wave, so 1 means this is the last.
            bFinalBoss = ((m_iWavesInThisStage == 1) && (m_iCurrentStage == (m_iTotalStages - 1)));

            InitWaveSet();
        }

        // Saved before this wave's counters are decremented, so a restart replays this wave from
        // the same set.
        StoreContinueData();

        // Pick a random wave
        EndlessChallengeWaveSet ws = m_WaveSets[m_iCurrentWaveSet];
        m_CurrentWave = ws.GetRandomWave(m_Random, bPrespawnTargets, bFinalBoss, bPrespawnNeeded);

        // Randomize spawns
        List<EndlessChallengeSpawner> remainingSpawnerList = new List<EndlessChallengeSpawner>();
        List<EndlessChallengeSpawner> remainingJeopardySpawnerList = new List<EndlessChallengeSpawner>();
        List<EndlessChallengeSpawner> pickUpSpawnerList = new List<EndlessChallengeSpawner>();

        // First, pick all pickups (so pickup counting doesn't fall to the later spawns)        
        foreach (EndlessChallengeSpawner spawnerDefinition in m_CurrentWave.m_SpawnerList)
        {
           if (spawnerDefinition.m_bPickup && !spawnerDefinition.m_bSpawnedPickup)
            {
                // For example, with a drop chance of 0.5 and fewer than three pickups so far, a
                // roll of 0.3 adds the pickup; a roll of 0.7 skips it for this wave.
                if ( m_Random.Range( 0.0f, 1.0f ) < m_fPickupDropChance &&
                    m_iNumPickupsSpawned < c_iPickupMaxTotal )
                {
                    pickUpSpawnerList.Add( spawnerDefinition );

                    m_fPickupDropChance = -c_fPickupDropChanceIncrement2;
                    m_iNumPickupsSpawned++;
                    spawnerDefinition.m_bSpawnedPickup = true;
                }
            }
            else
            {
                if (spawnerDefinition.m_JeopardyTargetList.Count > 0)
                {
                    remainingJeopardySpawnerList.Add(spawnerDefinition);
                }
                if (spawnerDefinition.m_TargetList.Count > 0)
                {
                    remainingSpawnerList.Add(spawnerDefinition);
                }                
            }
        }

        int iNumTargets = m_Random.Range(m_CurrentWave.m_iMinTargets, m_CurrentWave.m_iMaxTargets);
        int iNumJeopardyTargets = m_Random.Range(m_CurrentWave.m_iMinJeopardyTargets, m_CurrentWave.m_iMaxJeopardyTargets);
        // At least one target is requested, and jeopardy targets are kept below the normal target
        // count. For example, 2 targets with 4 jeopardy rolled gives 1 jeopardy target.
        if (iNumTargets <= 0)
        {
            iNumTargets = 1;
        }
        if (iNumJeopardyTargets >= iNumTargets)
        {
            iNumJeopardyTargets = iNumTargets - 1;
        }

        m_CurrentWaveSpawnList.Clear();

        // Find jeopardy targets
        for (int iTarget = 0; iTarget < iNumJeopardyTargets; ++iTarget)
        {
            // Each spawner is used at most once per wave; taking it for a jeopardy target also
            // removes it from the normal list. If spawners run out, fewer targets are scheduled
            // without error.
            if (remainingJeopardySpawnerList.Count > 0)
            {
                int iSpawner = m_Random.Range(0, remainingJeopardySpawnerList.Count);
                EndlessChallengeSpawner spawnerDefinition = remainingJeopardySpawnerList[iSpawner];
                remainingJeopardySpawnerList.Remove(spawnerDefinition);
                if (remainingSpawnerList.Contains(spawnerDefinition))
                {
                    remainingSpawnerList.Remove( spawnerDefinition );
                }
                m_CurrentWaveSpawnList.Add(spawnerDefinition.SelectRandomJeopardyTarget(m_Random));
            }
        }

        // Other targets
        for (int iTarget = 0; iTarget < iNumTargets; ++iTarget)
        {
            if (remainingSpawnerList.Count > 0)
            {
                int iSpawner = m_Random.Range(0, remainingSpawnerList.Count);
                EndlessChallengeSpawner spawnerDefinition = remainingSpawnerList[iSpawner];
                remainingSpawnerList.Remove(spawnerDefinition);
                m_CurrentWaveSpawnList.Add(spawnerDefinition.SelectRandomTarget(m_Random));
            }
        }

        // Add pickups last
        for ( int iPickup = 0; iPickup < pickUpSpawnerList.Count; ++iPickup)
        {
            m_CurrentWaveSpawnList.Add( pickUpSpawnerList[ iPickup ].SelectRandomTarget( m_Random ));
        }


        // Randomize spawn time
        float fSpawnTime = 0.0f;
        float fSpawnTimeInc = m_CurrentWave.m_fBaseDelay;
        if (m_bCameraJustChanged)
        {
            fSpawnTime += m_StartOfWaveDelayOnCameraChange;
        }
        float fSPDefault = m_StartOfWaveDelay;
        foreach (EndlessChallengeSpawn spawn in m_CurrentWaveSpawnList)
        {
            spawn.m_bSpawned = false;
            spawn.m_fTimeToSpawn = (!spawn.m_bPreSpawned) ? (fSpawnTime + fSPDefault + spawn.m_fDelay) : 0f;
            spawn.m_fSpeedToSpawn = spawn.m_fSpeed;
            if (m_Random.Range(0.0f, 1.0f) > 1.0f - m_CurrentWave.m_fSpawnTogether)
            {
                fSpawnTime += fSpawnTimeInc;
            }
        }
        // Per-wave counters and hold timers are reset here, and this wave is counted against the
        // remaining set and stage totals.
        m_iWaveTargetsSpawned = 0;
        m_fWaveTimer = 0.0f;
        m_fDelayBetweenWaves = m_CurrentWave.m_fDelayBeforeNextWave;
        m_fHoldWaveTransitionTimer = c_fMaxHoldWaveTime;
        m_fHoldWaveTransitionForCoinsTimer = c_fMaxHoldWaveForCoinsTime;
        m_iWavesInThisSet--;
        m_iWavesInThisStage--;
    }

    void WaveCompleteAdvance()
    {
    }

    /// <summary>
    /// Marks the stage finished. Only on the final stage does it drop the combo and end the level,
    /// which AdvanceToNextStage detects through IsLevelFinished.
    /// </summary>
    void EndStage()
    {
        // End this stage
        m_bStageFinished = true;

        if (m_iCurrentStage >= (m_iTotalStages - 1))
        {
            Gameplay.GetInstance().GetComboSystem().DropCombo();
            EndLevel();
        }
    }

    /// <summary>
    /// Success reports the win to the daily data, calculates the results and posts the total score
    /// to the back end. Any other result calculates the failure results and reports a loss.
    /// </summary>
    void EndLevel()
    {
        m_bLevelFinished = true;

        if (m_eStageResult == EStageResult.Success)
        {
            GameModeShootingGallery.Log("Level Finished - Success!");
            GameData.GetInstance().GetDailyData().OnChallengeEnded(true);

            ScoreData.GetInstance().CalculateResultsOnSuccess();

            int score = ScoreData.GetInstance().GetOverallResults().m_iTotalScore;
            PTBackEnd.PostDailyChallengeScore(score);
        }
        else
        {
            GameModeShootingGallery.Log("Level Finished - Failure!");
            ScoreData.GetInstance().CalculateResultsOnFailure();
            GameData.GetInstance().GetDailyData().OnChallengeEnded(false);
        }
    }

    /// <summary>
    /// Does nothing while a modal dialog is open, not even the base update. Otherwise it checks for
    /// death, advances the challenge timer, spawns due targets, handles wave completion and
    /// transition holds, and runs the post-stage countdown.
    /// </summary>
    public override void UpdateGameMode(float fTimeStep)
    {
        // Always true, so active coins hold the transition whenever the coin hold timer has not
        // yet gone below zero.
        bool bHoldWaveTransitionForCoins = true;

        if (UIScreenManager.GetInstance().IsModalDialogActive() == true)
        {
            return;
        }

        // Base
        base.UpdateGameMode(fTimeStep);

        if ((m_iCurrentStage >= 0) && (m_iCurrentWave >= 0) && !IsStageFinished())
        {
            if (m_Gameplay.GetPlayer().IsDead())
            {
                // The longer 3-second delay and hiding the HUD apply only when SetStageEnded
                // returns true.
                if (SetStageEnded(EStageResult.PlayerDead, false))
                {
                    m_fEndOfStageTimer = 3.0f;
                    m_Gameplay.GetHUD().Hide(false);
                }
            }

            // Timing, spawning and wave logic run only in the gameplay state, while unpaused, and
            // before a stage result is set.
            if ((m_iCurrentStage >= 0) && m_Gameplay.IsInGameplayState() && !m_Gameplay.IsPaused() && !IsStageEnded())
            {
                // Track Timer
                float fCurrentTimer = m_fChallengeTimer + fTimeStep;

                m_fChallengeTimer = fCurrentTimer;
                m_ScoreData.SetStageTimer(m_fChallengeTimer);

                // Spawn stuff
                m_fWaveTimer += fTimeStep;
                for (int iSpawnInfo = 0; iSpawnInfo < m_CurrentWaveSpawnList.Count; ++iSpawnInfo)
                {
                    EndlessChallengeSpawn spawnInfo = m_CurrentWaveSpawnList[iSpawnInfo];
                    if (!spawnInfo.m_bSpawned && m_fWaveTimer >= spawnInfo.m_fTimeToSpawn)
                    {
                        // If no free matching spawner exists, the target stays unspawned and is
                        // retried on the next frame; the wave cannot clear until it spawns.
                        if ( SpawnTarget(spawnInfo) )
                        {
                            spawnInfo.m_bSpawned = true;
                            m_iWaveTargetsSpawned++;

                            // Determine whether or not this target is required for surge completion or not
                            PTShootableGameObject shootable = spawnInfo.m_shootable;
                            // The friendly flag is refreshed from the spawned object. Spawns that
                            // produced no shootable (pickups) are marked as not required.
                            if (shootable != null)
                            {
                                spawnInfo.m_bFriendly = shootable.IsFriendly();
                            }
                            else
                            {
                                spawnInfo.m_bRequired = false;
                            }
                        }
                    }
                }

                // Wave complete?
                m_iTargetsUp = 0;
                // Completion is checked only after the intro camera has finished and every
                // scheduled target has spawned.
                if (m_Gameplay.GetPlayer().GetIntroCameraTimeLeft() == 0.0f
                    && (m_iWaveTargetsSpawned >= m_CurrentWaveSpawnList.Count))
                {
                    for (int iTarget = 0; iTarget < m_SpawnerList.Count; ++iTarget)
                    {
                        EndlessChallengeTargetSpawner curTarget = m_SpawnerList[iTarget];
                        if (curTarget.m_SpawnerScript.IsTargetUp(false)) // Ignore waypointers
                        {
                            m_iTargetsUp++;
                        }
                    }
                
                    if (m_iTargetsUp == 0)
                    {
                        // Final kill cam pause
                        bool bPlayerInKillCam = m_Gameplay.GetPlayer().KillCam_IsActive();

                        // Post-Surge Coin pause
                        bool bHoldWaveTransition = m_Gameplay.GetEntityManager().GetNumActiveCoins() > 0
                            || m_iWavesInThisSet > 0;

                        // Holding for the end of kill cam / coins
                        bool bStillHoldingForTransition = m_Gameplay.GetEntityManager().GetNumActiveProjectiles() > 0
                            || bPlayerInKillCam; ;

                        // Hold the transition for X seconds if player leaves coins uncollected
                        if (bHoldWaveTransition)
                        {
                            // For example, with the 2-second coin hold, the hold ends after 2
                            // seconds spent outside the kill cam, even if coins remain.
                            if (m_fHoldWaveTransitionForCoinsTimer >= 0.0f)
                            {
                                bStillHoldingForTransition |= bHoldWaveTransitionForCoins;
                            }
                            
                            if (!bPlayerInKillCam)
                            {
                                m_fHoldWaveTransitionForCoinsTimer -= fTimeStep;
                            }
                        }

                        if (!bPlayerInKillCam)
                        {
                            m_fHoldWaveTransitionTimer -= fTimeStep;
                        }

                        // Aiming holds the transition for up to the 4-second aim hold.
                        if (m_Gameplay.GetPlayer().IsAiming() || m_Gameplay.GetPlayer().IsAimed())
                        {
                            // Player is still holding down the shoot button after a surge's targets are down
                            if ( m_fHoldWaveTransitionTimer > 0.0f )
                            {
                                bStillHoldingForTransition = true;
                            }
                            
                            // This block prevents us from canceling the zone transition animation if player
                            // is holding down the fire button.  If we're ready to transition now, do it.
                            if ( m_fNextWaveTimer <= 0.0f )
                            {
                                // Disallow shooting yet, and wait for player to release the shoot button
                                m_Gameplay.GetPlayer().SetShootingAllowed(false);
                            }
                        }
                        else if (!m_Gameplay.GetPlayer().IsZoomed())
                        {
                            // Re-allow shooting (player can never get back to normal state
                            // if we don't allow it until wave transition is over)
                            m_Gameplay.GetPlayer().SetShootingAllowed(true);
                        }

                        // Count down next wave timer
                        if (m_fNextWaveTimer > 0.0f)
                        {
                            // The delay between waves is frozen during the kill cam. When it
                            // reaches zero and nothing holds, the next wave starts and shooting is
                            // allowed again.
                            if (!bPlayerInKillCam)
                            {
                                m_fNextWaveTimer = MathUtil.Max(0.0f, m_fNextWaveTimer - fTimeStep);
                                if (m_fNextWaveTimer <= 0.0f && !bStillHoldingForTransition)
                                {
                                    AdvanceToNextWave();

                                    // Allow the player to shooty thingies now
                                    m_Gameplay.GetPlayer().SetShootingAllowed(true);
                                }
                            }
                        }
                        else if (!bStillHoldingForTransition)
                        {
                            // First frame with no targets up and nothing holding: the wave counts
                            // as cleared and the delay timer starts. For example, a DelayAfterWave
                            // of 0 still gives 0.1 seconds.
                            m_Gameplay.GetEntityManager().OnEndOfWave();

                            Log("Wave " + (m_iCurrentStage + 1).ToString() + "-"
                                + (m_iStageWave + 1).ToString() + " Cleared!");
                            

                            m_iWavesCleared++;
                            m_iStageWave++;

                            m_fNextWaveTimer = MathUtil.Max(0.1f, m_fDelayBetweenWaves);
                        }
                    }
                }
            }

            // Post-Stage
            if (m_eStageResult != EStageResult.None)
            {
                if (!m_Gameplay.GetPlayer().IsAiming())
                {
                    m_fEndOfStageTimer -= Time.deltaTime;
                }

                if (m_fEndOfStageTimer <= 0)
                {
                    if (m_eStageResult != EStageResult.Success)
                    {
                        EndLevel();
                    }

                    m_fEndOfStageTimer = 0.0f;
                    m_bStageFinished = true;
                }
            }
        }
    }

    /// <summary>
    /// EndStage runs first, so on the final stage the level ends and no further stage is started.
    /// Otherwise the stage index is incremented and InitStage sets up its first wave.
    /// </summary>
    public override void AdvanceToNextStage()
    {
        EndStage();

        if (!IsLevelFinished())
        {
            // Advance
            base.AdvanceToNextStage();

            m_iCurrentStage++;
            Log("Advancing to Stage " + (m_iCurrentStage + 1).ToString());

            m_Gameplay.GetHUD().LockScoreboxes(true);

            InitStage();
        }
    }

    /// <summary>
    /// Raises the pickup drop chance, then either ends the stage, setting Success only if no
    /// failure result was set, or starts another wave in the same stage with bNewStage false, so no
    /// cluster transition happens mid-stage.
    /// </summary>
    public void AdvanceToNextWave()
    {
        if (m_iNumPickupsSpawned == 0)
        {
            m_fPickupDropChance += c_fPickupDropChanceIncrement1;
        }
        else
        {
            m_fPickupDropChance += c_fPickupDropChanceIncrement2;
        }

        if (m_iWavesInThisStage <= 0)
        {
            if (m_eStageResult == EStageResult.None)
            {
                m_eStageResult = EStageResult.Success;
            }

            EndStage();
        }
        else
        {
            InitWave( false );
        }
    }

    /// <summary>
    /// Interpolates between the minimum and maximum level by stage progress, adds a random offset
    /// within half the variance either way, then rounds and clamps. For example, min 2, max 10, 3
    /// stages and stage 1 give 6; a variance of 4 gives ±2, so 4 to 8.
    /// </summary>
    int CalcEnemyLevel()
    {
        int iTotalStages = m_iTotalStages;

        float fLerpStage = (float)m_iCurrentStage / (float)(iTotalStages - 1);

        float fVariance = (float)m_iEnemyLevelVariance * 0.5f;
        float fRandom = m_Random.Range(-fVariance, fVariance);

        float fLevel = Mathf.Lerp((float)m_iEnemyLevelMin, (float)m_iEnemyLevelMax, fLerpStage) + fRandom;

        return Mathf.Clamp( Mathf.RoundToInt(fLevel), m_iEnemyLevelMin, m_iEnemyLevelMax);
    }

    /// <summary>
    /// Spawns the target at the first free spawner whose name matches. A boss wave always uses the
    /// boss level instead of CalcEnemyLevel. Only non-friendly shootables count as spawned targets
    /// in the score. Returns false when no spawner is free, so UpdateGameMode leaves the target
    /// pending.
    /// </summary>
    bool SpawnTarget( EndlessChallengeSpawn spawn )
    {
        EndlessChallengeTargetSpawner inactiveSpawner = FindInactiveSpawner( spawn.m_strName );
        if (inactiveSpawner != null)
        {
            int iLevel = CalcEnemyLevel();
            if (m_CurrentWave.m_bBoss)
            {
                iLevel = m_iEnemyLevelBoss;
            }

            GameObject newObject = inactiveSpawner.m_SpawnerScript.Spawn(
                spawn.m_fSpeedToSpawn,
                spawn.m_fKnockBack,
                spawn.m_fFireDelay,
                spawn.m_strAnimation,
                spawn.m_strSpawnObject,
                iLevel, spawn.m_iScore,
                spawn.m_iRocketBurst,
                spawn.m_bRequired,
                spawn.m_bAffectsCamLook,
                spawn.m_iFriendly);            
                       
            spawn.m_shootable = newObject.GetComponent<PTShootableGameObject>();
            if (spawn.m_shootable != null)
            {
                if (!spawn.m_shootable.IsFriendly())
                {
                    m_ScoreData.AddTargetsSpawned(1);
                }
            }
            else
            {
                PTPickUp pickup = newObject.GetComponent<PTPickUp>();
                DebugUtil.Assert(pickup != null, "** Spawned object is not a PTShootable or PTPickup! **");
            }

            return true;
        }
        else
        {
            Log("GameModeEndlessChallenge: No inactive spawner found matching '" + spawn.m_strName + "'!");
            return false;
        }
    }

    /// <summary>
    /// Returns the first spawner, in collection order, whose GameObject name contains the given
    /// text and which reports it can spawn now; otherwise returns null.
    /// </summary>
    EndlessChallengeTargetSpawner FindInactiveSpawner( string strNameMatch )
    {
        foreach( EndlessChallengeTargetSpawner targetSpawner in m_SpawnerList)
        {
            bool bStringMatch = targetSpawner.m_GameObject.name.Contains( strNameMatch );
            if (bStringMatch && targetSpawner.m_SpawnerScript.CanSpawnTarget())
            {
                return targetSpawner;
            }
        }

        // No match
        return null;
    }

    public bool IsStageEnded()
    {
        return m_eStageResult != EStageResult.None;
    }

    /// <summary>
    /// Non-friendly hits add score, co-op events, challenge goals and combo kills. A friendly hit
    /// ends the stage as a civilian or bad-target hit with a 1.5-second delay and drops the combo.
    /// The matching spawn is marked killed and its reference cleared, so a later miss callback for
    /// that object does not match it.
    /// </summary>
    public override void OnTargetHit( PTShootableGameObject shootable )
    {
        bool bIsPerfectHit = shootable.WasPerfectHit();
        int iScoreValue = shootable.GetScore();

        if (!shootable.IsFriendly())
        {
            m_ScoreData.AddTargetsKilled(1);

            if (shootable is PTShootableWaypointedCharacter)
            {
                if ( shootable.WasHeadShot() && shootable.WasAimedHit() )
                {
                    // Coop challenge -> "Headshots"
                    GameData.GetInstance().GetCoopData().RegisterEvent( GameDataCoopChallengeType.Headshots, 1 );
                }
                m_ScoreData.AddZombiesKilled(1);
            }

            if (shootable.GetChallengeTag() == "Target")
            {
                GameData.GetInstance().GetCoopData().RegisterEvent( GameDataCoopChallengeType.BreakTargets, 1 );
            }

            m_ScoreData.ChallengeGoals_OnTargetHit(shootable);

           
            if (bIsPerfectHit)
            {
                m_ScoreData.AddPerfectHits(1);
            }     

            AddKillToCombo(shootable, iScoreValue);
        }
        else
        {
            // Civilian or bad target hit
            if (shootable.GetComponent<PTShootableWaypointedCharacter>())
            {
                SetStageEnded(EStageResult.CivilianHit, false);
            }
            else
            {
                SetStageEnded(EStageResult.BadTargetsHit, false);
            }
            m_fEndOfStageTimer = 1.5f;

            m_Gameplay.GetHUD().SpawnScoreFloater(
                shootable.GetCenterPosInWorldCoords(), null,
                EScoreFloaterType.BadHit );

            Gameplay.GetInstance().GetComboSystem().DropCombo();
        }

        // Update internal state
        foreach (EndlessChallengeSpawn spawn in m_CurrentWaveSpawnList)
        {
            if ( spawn.m_shootable == shootable )
            {
                spawn.m_bKilled = true;
                spawn.m_shootable = null;
            }
        }
    }

    /// <summary>
    /// A special despawn marks the target killed with no penalty. A required, non-friendly target
    /// that leaves unhit shows a miss and ends the stage, with the 1.5-second delay applied only if
    /// SetStageEnded returns true.
    /// </summary>
    public override void OnTargetMissed( PTShootableGameObject shootable, bool bSpecialDespawn )
    {
        foreach (EndlessChallengeSpawn spawn in m_CurrentWaveSpawnList)
        {
            if (spawn.m_shootable == shootable)
            {
                if (bSpecialDespawn)
                {
                    spawn.m_bKilled = true;
                }
                else if (spawn.m_bRequired && !shootable.IsFriendly())
                {
                    m_Gameplay.GetHUD().SpawnScoreFloater(
                        shootable.GetCenterPosInWorldCoords(),
                        null, EScoreFloaterType.Miss);

                    if (SetStageEnded(EStageResult.TargetsMissed, false))
                    {
                        m_fEndOfStageTimer = 1.5f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Challenge goals see every bonus object; the combo check and hit count apply only to
    /// non-friendly objects worth more than zero.
    /// </summary>
    public override void OnBonusObjectShot( PTShootableGameObject obj )
    {
        base.OnBonusObjectShot(obj);

        ScoreData.GetInstance().ChallengeGoals_OnBonusObjectHit(obj);

        if (!obj.IsFriendly())
        {
            int iScoreValue = obj.GetScore();
            if (iScoreValue > 0)
            {
                CheckForBonusObjectComboAction(obj, iScoreValue);
                ScoreData.GetInstance().AddBonusObjectHits(1);
            }
        }
    }

    /// <summary>
    /// Records where the run stands at the start of the current wave, so a checkpoint restart can
    /// rebuild the same stage, wave, wave set and cluster.
    /// </summary>
    public void StoreContinueData()
    {
        s_ContinueData.m_iStage = m_iCurrentStage;
        s_ContinueData.m_iStageWave = m_iStageWave;
        s_ContinueData.m_iWavesCleared = m_iWavesCleared;
        s_ContinueData.m_iCurrentWaveSet = m_iCurrentWaveSet;
        s_ContinueData.m_iCurrentWaveSetCluster = 0;
        s_ContinueData.m_iStageNumWaves = m_iWavesInThisStage + m_iStageWave + 1; // Total number of waves to clear the stage
        
        // The cluster is stored as its index in m_WaveSetClusters, found by reference; it stays 0
        // if the current cluster is not in the list.
        int iCluster = 0;
        foreach (EndlessChallengeWaveSetCluster cluster in m_WaveSetClusters)
        {
            if (cluster == m_CurrentWaveSetCluster)
            {
                s_ContinueData.m_iCurrentWaveSetCluster = iCluster;
            }
            ++iCluster;
        }
    }

    /// <summary>
    /// Gives other code read access to the record written by StoreContinueData.
    /// </summary>
    public static EndlessChallengeContinueData GetContinueData()
    {
        return s_ContinueData;
    }

    /// <summary>
    /// Value from the matched EnemyLevel node: 1.0 if its attribute is missing, 0 if no node
    /// matched.
    /// </summary>
    public float GetFastTimePerZ()
    {
        return m_fFastTimePerZ;
    }

    /// <summary>
    /// Value from the matched EnemyLevel node: 5.0 if its attribute is missing, 0 if no node
    /// matched.
    /// </summary>
    public float GetSlowTimePerZ()
    {
        return m_fSlowTimePerZ;
    }
}
