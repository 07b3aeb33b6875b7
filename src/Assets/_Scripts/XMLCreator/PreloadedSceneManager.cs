/*
 * Keeps three UI and global scenes loaded additively and persistent across level loads. Call
 * Process repeatedly until it returns true. On its first call the manager registers the scenes and
 * remembers the first "[SceneDebug]" object. Each PreloadedScene then loads its scene once, waits
 * until the scene's root object exists, marks that root DontDestroyOnLoad and destroys any other
 * "[SceneDebug]" copies. The global info bar is hidden once, on the first call where every scene
 * reports loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PreloadedSceneManager
{
    private static string         s_LogPrefix                = "PreloadedScene";
    private static bool           s_bInitialized             = false;
    private static bool           s_bDoneOneTimeSceneInit    = false;
    private static List<PreloadedScene> s_Scenes                   = new List<PreloadedScene>();
    private static GameObject     s_SceneDebugObjectToKeep   = null;
    
    public static void Log( string strString = "" )
    {
        Debug.Log( strString );
    }
    
    public static bool Process()
    {
        bool bIsLoading = false;

        // This runs on every call, including calls made after every scene has loaded.
        PerformanceManager.SetTextureQualityForUI();
        
        // The scene list is built only once, so repeated calls never add duplicate entries.
        if ( s_bInitialized == false )
        {
            s_Scenes.Add( new PreloadedScene( "Global", "[Global]" ) );
            s_Scenes.Add( new PreloadedScene( "HUD", "[HUD]"  ) );
            s_Scenes.Add( new PreloadedScene( "InGameUI", "[InGameUI]"  ) );
            
            // The object found here is the only "[SceneDebug]" that PreloadedScene.Process spares;
            // if none exists at this point, every copy found later is destroyed.
            s_SceneDebugObjectToKeep = GameObject.Find( "[SceneDebug]" );
            
            s_bInitialized = true;
        }

        // Every scene is processed on each call, so all of them progress together; one unfinished
        // scene keeps the result false.
        foreach ( PreloadedScene prSceneData in s_Scenes ) {
            if ( !prSceneData.Process() ) {
                bIsLoading = true;
            }
        }
        
        // The latch keeps the info bar from being hidden again on later calls that also find
        // everything loaded.
        if ( bIsLoading == false && s_bDoneOneTimeSceneInit == false )
        {
            PTGlobalInfoBar.GetInstance().Hide( true );
            s_bDoneOneTimeSceneInit = true;
        }
        
        return !bIsLoading;
    }
    
    public static GameObject GetSceneDebugObjectToKeep()
    {
        return s_SceneDebugObjectToKeep;
    }
}

/// <summary>
/// Tracks one additively loaded scene, identified by the name of its root GameObject.
/// m_bLoadedAdditive records that the load was requested, and m_bIsLoaded records that the root was
/// found and handled.
/// </summary>
public class PreloadedScene {
    public bool   m_bIsLoaded;
    public bool   m_bLoadedAdditive;
    public string m_strSceneName;
    public string m_strRootNode;
    
    public PreloadedScene( string strSceneName, string strRootNode )
    {
        m_strSceneName = strSceneName;
        m_strRootNode  = strRootNode;
    }

    public bool Process()
    {
        // Once a scene is loaded, each later call only logs and returns true.
        if ( m_bIsLoaded ) {
            PreloadedSceneManager.Log( m_strSceneName+" already loaded " + DateTime.Now.ToString() );
            return m_bIsLoaded;
        }
        
        GameObject rootObj = GameObject.Find( m_strRootNode );
        bool bOk = rootObj != null;
        
        // The load is requested at most once. If the root is still missing after the request, the
        // method returns false, and later calls retry only the lookup.
        if ( bOk == false && m_bLoadedAdditive == false ) {
            PreloadedSceneManager.Log( "about to load "+m_strSceneName+" " + DateTime.Now.ToString() );
            Application.LoadLevelAdditive( m_strSceneName );
            m_bLoadedAdditive = true;
            rootObj = GameObject.Find( m_strRootNode );
            bOk = rootObj != null;
        }

        if ( bOk ) {
            
            // Only roots that this object loaded are made persistent; a root that was already
            // present in the scene is left as it is.
            if (m_bLoadedAdditive) {
                UnityEngine.Object.DontDestroyOnLoad(rootObj);
            }
            
            GameObject sceneDebugObjectToKeep = PreloadedSceneManager.GetSceneDebugObjectToKeep();
            
            // All GameObjects are collected first, and every duplicate "[SceneDebug]" object is
            // destroyed after the scan.
            UnityEngine.Object[] rootObjects = UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
            List<GameObject> sceneDebugObjects = new List<GameObject>();
            foreach (GameObject obj in rootObjects) {
                if (obj != sceneDebugObjectToKeep && obj.name == "[SceneDebug]") {
                    sceneDebugObjects.Add(obj);
                }
            }
            
            foreach (GameObject obj in sceneDebugObjects) {
                UnityEngine.Object.DestroyImmediate( obj );
            }
            
            m_bIsLoaded = true;
            return m_bIsLoaded;
        }
        
        return bOk;
    }
}
