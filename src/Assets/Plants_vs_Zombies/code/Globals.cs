/*
 * Holds process-wide game state in static fields: the next and current scene, the stage group,
 * front-end flags, a weapon override, and the debug and pooling switches. Most members are plain
 * getters and setters. The scene helpers record the current scene name, reset Time.timeScale to 1
 * and then hand off to Unity's level loading. SetNextLevel ties a challenge to the next scene and
 * stage group, and RunLoadingScreen refreshes the server settings and festive-event checks before
 * switching to the loading screen scene.
 */
using UnityEngine;

public class Globals : MonoBehaviour 
{
	private static string s_LogPrefix = "Globals";

	public const string SCENE_LOADING_SCREEN = "LoadingScreen";
    public const string SCENE_FRONT_END      = "FrontEnd";
    
    /// <summary>
    /// Starting at the front end means that a GetNextScene call made before any SetNextScene
    /// returns SCENE_FRONT_END.
    /// </summary>
    private static string s_strNextScene     = Globals.SCENE_FRONT_END;
    /// <summary>
    /// The field stays empty until LoadScene or LoadSceneAsync runs, and RunLoadingScreen never
    /// sets it.
    /// </summary>
    private static string s_strCurrentScene  = string.Empty;
    private static string s_strStageGroup    = string.Empty;
    private static bool   s_bHaveBeenInFE    = false;
	public static string  s_strOverrideWeapon;
    public static int     s_iOverrideWeaponAmmo = -1;
    
    public static string  s_strFirstFrontEndScreen;
    
    public static bool    s_bObjectPoolingEnabled = true;
	public static bool    s_bCheatEnabled;
    public static bool    s_bDebugRenderingEnabled = false;
    public static bool    s_bDebugInfoEnabled = false;
    public static bool    s_bIsFPSCountEnabled = true;
    public static bool    s_bNGUIEnabled = true;
    
    public static bool    s_bLevelStartedFromFrontEnd = false;

	public static void Log (string strString = "")
	{
		Debug.Log( strString );
	}
    
    
    public static bool IsUnityPro()
    {
        // Returns whatever SystemInfo.supportsRenderTextures reports on the running device.
        return SystemInfo.supportsRenderTextures;
    }
    
    public static bool HaveBeenInFE()
    {
        return s_bHaveBeenInFE;
    }
    
    public static void SetHaveBeenInFE( bool bFE )
    {
        s_bHaveBeenInFE = bFE;
    }
    
	public static string GetCurrentScene()
	{
		return s_strCurrentScene;
	}

	public static string GetNextScene()
	{	
		// Each read also appends the scene name and a newline to sky_static.log.
		sky_static.log = sky_static.log + "getnextscene" + s_strNextScene + "\n";
		return s_strNextScene;
	}
    
    public static void SetNextScene(string strScene)
    {
        s_strNextScene = strScene;
    }
	
    public static void SetNextLevel(GameDataChallenge chal)
    {
        // The challenge's level ID is used as the scene name and its stage group is stored for
        // GetStageGroup, but nothing is loaded yet.
        GameData.GetInstance().SetCurrentChallenge( chal );
        SetNextScene( chal.GetLevelID() );
        SetStageGroup( chal.GetStageGroup() );
    }
    
	public static void LoadScene(string strScene)
	{
        s_strCurrentScene = strScene;
        
        // Time.timeScale persists across level loads, so a paused or slowed game (timeScale 0 or
        // 0.5) would otherwise carry its speed into the new scene.
        Time.timeScale = 1;
        Application.LoadLevel(strScene);
	}
    
    
    public static AsyncOperation LoadSceneAsync(string strScene )
    {
        // The current scene is recorded as soon as the load starts, before the returned operation
        // completes.
        s_strCurrentScene = strScene;
        
        Time.timeScale = 1;
        AsyncOperation async = Application.LoadLevelAsync(strScene);
        return async;
    }
    
    public static void RunLoadingScreen()
    {
        PTServerSettings serverSettings = PTServerSettings.GetInstance();
        serverSettings.DownloadIfDue();
        
        FestiveEventManager fem = FestiveEventManager.GetInstance();
        // The festive check is skipped when no FestiveEventManager instance exists, but the server
        // settings download check always runs first.
        if( fem != null )
        {
            fem.CheckForFestiveEvent();
        }
        
        // This loads by name directly and, unlike LoadScene, changes neither s_strCurrentScene nor
        // Time.timeScale.
        Application.LoadLevel( SCENE_LOADING_SCREEN );
        
        
    }
    
    
    public static void SetStageGroup( string strStageGroup )
    {
        s_strStageGroup = strStageGroup;
    }
    
    public static string GetStageGroup()
    {
        return s_strStageGroup;
    }
    
    
    public static void SetFirstFrontEndScreen( string strScreen )
    {
        s_strFirstFrontEndScreen = strScreen;
    }
    
    public static string GetFirstFrontEndScreen()
    {
        return s_strFirstFrontEndScreen;
    }
    
    public static void SetCheatEnabled(bool bEnabled)
	{
		s_bCheatEnabled = bEnabled;
	}

	public static bool IsCheatEnabled()
	{
		return s_bCheatEnabled;
	}
    
    
    public static void SetDebugRenderingEnabled(bool bEnabled)
    {
        s_bDebugRenderingEnabled = bEnabled;
    }
    
    public static bool DebugRenderingEnabled()
    {
        return s_bDebugRenderingEnabled;
    }

    public static void SetDebugInfoEnabled(bool bEnabled)
    {
        s_bDebugInfoEnabled = bEnabled;
    }

    public static bool DebugInfoEnabled()
    {
        return s_bDebugInfoEnabled;
    }
    
    
    public static bool ObjectPoolingEnabled()
    {
        return s_bObjectPoolingEnabled;
    }
    
    public static void SetObjectPoolingEnabled( bool bEnable )
    {
        s_bObjectPoolingEnabled = bEnable;
    }
    
    public static bool LevelStartedFromFrontEnd()
    {
        return s_bLevelStartedFromFrontEnd;
    }
    
    public static void SetLevelStartedFromFrontEnd(bool bFE)
    {
        s_bLevelStartedFromFrontEnd = bFE;
    }
        
    public static bool IsFPSCountEnabled()
    {
        // FPS counting needs both its own flag (true by default) and debug info (false by
        // default), so it stays off until SetDebugInfoEnabled(true) is called.
        return s_bIsFPSCountEnabled && s_bDebugInfoEnabled;
    }
}
