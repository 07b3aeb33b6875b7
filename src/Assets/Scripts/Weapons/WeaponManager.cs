/*
 * A lazily created singleton registry of weapons. Each entry pairs a store item's prefab name and
 * ID with the weapon prefab and gun model loaded from Resources. LoadWeapons fills the registry
 * for the current play mode and picks a default weapon. InitWeapons then instantiates each entry
 * under a persistent [WeaponManager] root and initialises its Weapon script. CleanUp hides the
 * instances and FlushWeapons discards the whole registry. LoadWeapon deduplicates by prefab name,
 * so a weapon requested twice shares one entry, and the lookups scan the list linearly by prefab
 * name or ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeaponManager
{
    protected List<WeaponManagerWeapon> m_LoadedWeapons;
    protected WeaponManagerWeapon m_DefaultWeapon;
    protected GameObject m_WeaponManagerRoot;

    /// <summary>
    /// Protected, so instances come from GetInstance or from a subclass.
    /// </summary>
    protected WeaponManager()
    {
        m_LoadedWeapons = new List<WeaponManagerWeapon>();
    }

    private static WeaponManager s_Instance = null;

    public static WeaponManager GetInstance ()
    {
        if (s_Instance == null)
        {
            s_Instance = new WeaponManager();
        }
        return s_Instance;
    }

    public void LoadWeapons()
    {
        // The root exists before any weapon is instantiated and is kept across scene loads, so
        // instances parented to it by InitWeapons survive scene changes too.
        CreateRootNode();
        UnityEngine.Object.DontDestroyOnLoad(m_WeaponManagerRoot);
        
        // load challenge data from the game
        GameDataChallenge challenge = GameData.GetInstance().GetCurrentChallenge();
        // Daily play loads a single weapon with 9999 ammo as the default; otherwise each challenge
        // weapon class is resolved to the player's active weapon for that class.
        if (GameData.GetInstance().IsDailyPlay() == true)
        {
            // load the daily weapon
            GameDataStoreWeaponItem weapon = GameData.GetInstance().GetDailyData().GetCurrentWeapon();
            WeaponManagerWeapon loadedWeapon = LoadWeapon(weapon);
            loadedWeapon.m_iInitialAmmo = 9999;
            m_DefaultWeapon = loadedWeapon;
        }
        else
        {
            // load the required weapons
            List<GameDataChallengeWeapon> theWeapons = challenge.GetWeapons();
            int iWpn = 0;
            foreach (GameDataChallengeWeapon thisWeapon in theWeapons)
            {
                GameDataStoreWeaponItem weapon = GameData.GetInstance().GetPlayerData().GetActiveWeapon(thisWeapon.m_eWeaponClass);
                DebugUtil.Assert(weapon != null, "Player has no active weapon of class '" + thisWeapon.m_eWeaponClass.ToString() + "'");

                // load the weapon

                WeaponManagerWeapon loadedWeapon = LoadWeapon(weapon);

                // allowed to fail silently (for test weapons that arent in hud pictures yet)
                if (loadedWeapon != null)
                {
                    // If two challenge classes resolve to the same prefab, they share one entry
                    // and the later class's starting ammo replaces the earlier one.
                    loadedWeapon.m_iInitialAmmo = thisWeapon.m_iStartingAmmo;
                }

                // init the default weapon
                if (iWpn == 0)
                {
                    // the first weapon is our default one
                    m_DefaultWeapon = loadedWeapon;
                }
                // iWpn counts list positions, so only the weapon at index 0 of the challenge list
                // becomes the default.
                iWpn++;
            }
        }
    }

    private void CreateRootNode ()
    {
        // Reuses an existing [WeaponManager] object found by name, so repeated calls from
        // LoadWeapons and LoadAndInitFrontEndWeapon do not make duplicates.
        m_WeaponManagerRoot = GameObject.Find("[WeaponManager]");
        if (m_WeaponManagerRoot == null)
        {
            m_WeaponManagerRoot = new GameObject("[WeaponManager]");
        }
    }

    public WeaponManagerWeapon LoadWeapon (GameDataStoreWeaponItem storeWpn)
    {        
        // The prefab name is the cache key; storeWpn is dereferenced before any check, so it must
        // not be null.
        string strWeapon = storeWpn.GetWeaponPrefabName();

        // if the weapon is already in memory then we can return it
        WeaponManagerWeapon loadedWeapon = GetWeapon(strWeapon);
        if (loadedWeapon != null)
        {
            return loadedWeapon;
        }

        // create the class to hold the weapon
        loadedWeapon = new WeaponManagerWeapon();

        // load the weapon prefab from the resources
        string prefabPath = "GunPrefabs/" + strWeapon;
        // For a prefab name Rifle the paths are GunPrefabs/Rifle and
        // GunPrefabs/GunModels/GunModel_Rifle.
        string modelPrefabPath = "GunPrefabs/GunModels/GunModel_" + strWeapon;
        loadedWeapon.m_Prefab = Resources.Load(prefabPath) as GameObject;
        loadedWeapon.m_ModelPrefab = Resources.Load(modelPrefabPath) as GameObject;
        loadedWeapon.m_strPrefabName = strWeapon;
        loadedWeapon.m_Instance = null;
        loadedWeapon.m_FrontEndWeapon = null;
        loadedWeapon.m_WeaponScript = null;
        loadedWeapon.m_strWeaponID = storeWpn.GetID();
        DebugUtil.Assert(loadedWeapon.m_Prefab != null, "WeaponManager: Failed to load '" + prefabPath + "'");
        Debug.Log("WeaponManager: Loaded '" + prefabPath + "'");
        // A missing model prefab is only logged; LoadAndInitFrontEndWeapon later returns null for
        // such a weapon.
        if (loadedWeapon.m_ModelPrefab == null)
        {
            Debug.Log("WeaponManager: WARNING: '" + modelPrefabPath + "' does not exist!");
        }
        else
        {
            Debug.Log("WeaponManager: Loaded '" + modelPrefabPath + "'");
        }

        // keep track
        m_LoadedWeapons.Add(loadedWeapon);
       
        return loadedWeapon;
    }

    public void InitWeapons ()
    {
        // Running this again destroys each existing instance and builds a fresh one; the root must
        // already exist (from LoadWeapons or LoadAndInitFrontEndWeapon) for the parenting below.
        foreach (WeaponManagerWeapon thisWeapon in m_LoadedWeapons)
        {
            // visible or not, create the weapon
            if (thisWeapon.m_Instance)
            {
                // destroy the current
                GameObject.Destroy(thisWeapon.m_Instance);
            }
            thisWeapon.m_Instance = GameObject.Instantiate(thisWeapon.m_Prefab) as GameObject;
            thisWeapon.m_Instance.name = thisWeapon.m_strPrefabName;
            thisWeapon.m_Instance.transform.parent = m_WeaponManagerRoot.transform;
            thisWeapon.m_WeaponScript = thisWeapon.m_Instance.GetComponent<Weapon>();
            DebugUtil.Assert(thisWeapon.m_WeaponScript != null, "WeaponManager: Weapon script not found");
            // The model prefab, which may be null, is passed on as the reload animation before
            // Init runs.
            thisWeapon.m_WeaponScript.SetReloadAnimPrefab(thisWeapon.m_ModelPrefab);

            // set the initial ammo count as prescribed
            if (thisWeapon.m_iInitialAmmo >= 0)
            {
                // New entries start at 0, so any entry whose ammo LoadWeapons never set still
                // overrides the script's own value, with 0.
                thisWeapon.m_WeaponScript.m_InitialAmmo = thisWeapon.m_iInitialAmmo;
            }

            // and call init on the weapon
            thisWeapon.m_WeaponScript.Init (thisWeapon.m_strWeaponID);
        }
    }

    public FrontEndWeaponModel LoadAndInitFrontEndWeapon (GameDataStoreWeaponItem w)
    {
        CreateRootNode();

        // we only need the reload animation
        WeaponManagerWeapon theWeapon = LoadWeapon(w);
        if (theWeapon == null || theWeapon.m_ModelPrefab == null)
        {
            // cant be a front weapon
            return null;
        }

        // Cached on the entry, so repeated calls return the same model object.
        if (theWeapon.m_FrontEndWeapon != null)
        {
            // already created
            return theWeapon.m_FrontEndWeapon;
        }

        theWeapon.m_FrontEndWeapon = new FrontEndWeaponModel(theWeapon);
        return theWeapon.m_FrontEndWeapon;
    }


    public void FlushWeapons ()
    {
        m_DefaultWeapon = null;

        // remove all prefabs and instances
        foreach (WeaponManagerWeapon thisWeapon in m_LoadedWeapons)
        {
            // Only instantiated entries have their references cleared, but Clear drops every
            // entry, so the next LoadWeapon reloads everything from Resources.
            if (thisWeapon.m_Instance != null)
            {
                thisWeapon.m_WeaponScript = null;
                thisWeapon.m_Prefab = null;
                thisWeapon.m_ModelPrefab = null;
                thisWeapon.m_FrontEndWeapon = null;
                GameObject.Destroy(thisWeapon.m_Instance);
                thisWeapon.m_Instance = null;
            }
        }

        // remove the list
        m_LoadedWeapons.Clear();
    }

    public void CleanUp ()
    {
        // Unlike FlushWeapons, this keeps the registry and prefabs and only deactivates instances,
        // so InitWeapons can rebuild them without reloading.
        m_DefaultWeapon = null;

        // remove all instances
        foreach (WeaponManagerWeapon thisWeapon in m_LoadedWeapons)
        {
            if (thisWeapon.m_Instance != null)
            {
                thisWeapon.m_Instance.SetActive(false);
            }
        }
    }

    private WeaponManagerWeapon GetWeapon (string strWeapon)
    {
        foreach (WeaponManagerWeapon thisWeapon in m_LoadedWeapons)
        {
            // Returns the first match; LoadWeapon keeps prefab names unique, so there is at most
            // one.
            if (thisWeapon.m_strPrefabName == strWeapon)
            {
                return thisWeapon;
            }
        }

        return null;
    }

    public string GetDefaultWeaponPrefabName ()
    {
        // Reads the first registered entry, which is m_DefaultWeapon only if nothing was loaded
        // before it; an empty list throws ArgumentOutOfRangeException.
        return m_LoadedWeapons[0].m_strPrefabName;
    }

    public string GetDefaultWeaponID ()
    {
        return m_LoadedWeapons[0].m_strWeaponID;
    }

    public Weapon GetDefaultWeapon ()
    {
        // m_DefaultWeapon is null before LoadWeapons and after CleanUp or FlushWeapons, and its
        // script is null until InitWeapons runs.
        return m_DefaultWeapon.m_WeaponScript;
    }

    public Weapon GetWeaponByPrefabName (string strWeapon)
    {
        foreach (WeaponManagerWeapon thisWeapon in m_LoadedWeapons)
        {
            if (thisWeapon.m_strPrefabName == strWeapon)
            {
                return thisWeapon.m_WeaponScript;
            }
        }

        return null;
    }

    public Weapon GetWeaponByID(string strWeaponID)
    {
        foreach (WeaponManagerWeapon thisWeapon in m_LoadedWeapons)
        {
            // IDs are not kept unique, so the first entry with this ID wins.
            if (thisWeapon.m_strWeaponID == strWeaponID)
            {
                return thisWeapon.m_WeaponScript;
            }
        }
        return null;
    }

    public GameObject GetRootNode ()
    {
        return m_WeaponManagerRoot;
    }

    public void DebugLogWeaponsLoaded ( string strMessage )
    {
        // FindObjectsOfTypeAll also returns inactive objects and loaded prefab assets, so the
        // logged names can include prefabs as well as instances.
        GameObject[] allObjects = Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[];
        strMessage += ":  ";
        foreach (GameObject go in allObjects)
        {      
            Weapon w = go.GetComponent<Weapon>();
            if (w != null)
            {
                strMessage += go.name + ", ";
            }
        }
        Debug.Log(strMessage);
    }
}

/// <summary>
/// One registry entry; m_Instance, m_WeaponScript and m_FrontEndWeapon are filled in later by
/// InitWeapons and LoadAndInitFrontEndWeapon.
/// </summary>
public class WeaponManagerWeapon
{
    public string m_strWeaponID;
    public string m_strPrefabName;
    public GameObject m_Prefab;
    public GameObject m_ModelPrefab;
    public GameObject m_Instance;
    public FrontEndWeaponModel m_FrontEndWeapon;
    public Weapon m_WeaponScript;
    /// <summary>
    /// Copied into the Weapon script by InitWeapons when it is zero or more.
    /// </summary>
    public int m_iInitialAmmo;
}
