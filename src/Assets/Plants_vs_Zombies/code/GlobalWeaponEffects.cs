/*
 * Spawns named weapon effects, such as tracers and impact effects, from a prefab list configured
 * on the single scene instance. Awake stores that instance statically, and InitPools pre-fills
 * PTPoolManager pools for the flagged entries. Each Spawn helper goes through Instantiate, which
 * finds the entry by name and then either takes a pooled object or makes a new copy. Most of the
 * impact helpers attach the spawned object to a given parent so that it moves with the object that
 * was hit, and some of them also vary the sound pitch.
 */
using UnityEngine;

public class GlobalWeaponEffects : MonoBehaviour
{
    [System.Serializable]
    public class GlobalWeaponEffectDef
    {
        public string Name;
        public GameObject Prefab;
        public bool UsePoolManager;
        public int InitialPoolSize;
    }

    private static GlobalWeaponEffects s_Instance = null;

    public GlobalWeaponEffectDef[] PrefabList;

    /// <summary>
    /// Registering in Awake means that the Start methods of objects present at scene load can
    /// already call InitPools or the Spawn helpers.
    /// </summary>
    public void Awake() 
    {
        DebugUtil.Assert(s_Instance == null, "Trying to create >1 instance of GlobalsWeaponEffects!");
        s_Instance = this;
    }  

    public static void InitPools()
    {
        DebugUtil.Assert(s_Instance != null, "GlobalsWeaponEffects not yet created!");
        foreach( GlobalWeaponEffectDef prefab in s_Instance.PrefabList)
        {
            // Entries with no prefab, no pooling flag or a negative size are skipped, while a size
            // of 0 still reaches InitPool.
            if( prefab.Prefab != null && 
                prefab.UsePoolManager && 
                prefab.InitialPoolSize >= 0 )
            {
                PTPoolManager.InitPool( prefab.Prefab, prefab.InitialPoolSize );
            }
        }
    }

    public static void SpawnTracer( Vector3 vSrc, Vector3 vDst ) 
    {
        // The Tracer prefab must carry a PTTracer component, and Init receives both the start
        // point and the end point.
        GameObject obj = GlobalWeaponEffects.Instantiate( "Tracer", vSrc, Quaternion.identity );
        PTTracer tracer = obj.GetComponent<PTTracer>();
        tracer.Init(vSrc, vDst);
    }
    public static void SpawnImpactEffect( Vector3 vPos, Quaternion qOrient, PhysicMaterial mtl ) 
    {
        GameObject obj  = GlobalWeaponEffects.Instantiate( "BulletImpact_Standard", vPos, qOrient);
    }

    public static void SpawnMetalImpactEffect( Vector3 vPos, Quaternion qOrient, PhysicMaterial mtl, GameObject parent  ) 
    {
        GameObject obj  = GlobalWeaponEffects.Instantiate( "MetalImpact_Hit", vPos, qOrient);
        if( obj != null )
        {
            // Parenting makes the effect follow the hit object's transform, so parent must be
            // non-null.
            obj.transform.parent = parent.transform;
            
            AudioSource src = obj.GetComponent<AudioSource>();
            // Random.Range with floats picks a value from 0.8 to 1.2 inclusive, which shifts each
            // hit's pitch by up to 20% either side of normal, so the prefab needs an AudioSource.
            src.pitch = Random.Range(0.8f, 1.2f);
        }
    }

    public static void SpawnZombieImpactEffect( Vector3 vPos, Quaternion qOrient, PhysicMaterial mtl, GameObject parent ) 
    {
        GameObject obj  = GlobalWeaponEffects.Instantiate( "ZombieImpact_Hit", vPos, qOrient);
        if( obj != null )
        {
            obj.transform.parent = parent.transform;
        }
    }    

    public static void SpawnZombieKillShotImpactEffect( Vector3 vPos, Quaternion qOrient, PhysicMaterial mtl, GameObject parent ) 
    {
        // The kill-shot effect uses the same parenting and pitch variation as the metal hit, but a
        // different prefab name.
        GameObject obj  = GlobalWeaponEffects.Instantiate( "ZombieImpact_Kill", vPos, qOrient);
        if( obj != null )
        {
            obj.transform.parent = parent.transform;
            
            AudioSource src = obj.GetComponent<AudioSource>();
            src.pitch = Random.Range(0.8f, 1.2f);
        }
    }    

    public static void SpawnZombieHeadPopImpactEffect( Vector3 vPos, Quaternion qOrient, GameObject parent ) 
    {
        GameObject obj  = GlobalWeaponEffects.Instantiate( "ZombieImpact_HeadPop", vPos, qOrient);
        if( obj != null )
        {
            obj.transform.parent = parent.transform;
        }
    }    
    
    public static GameObject   FindByName(string strPrefab)
    {
        GlobalWeaponEffectDef theDef = s_Instance.Find( strPrefab );
        return theDef.Prefab;
    }

    public static GameObject   Instantiate(string strPrefab, Vector3 vPos, Quaternion qRot ) 
    {
        GlobalWeaponEffectDef theDef = s_Instance.Find( strPrefab );
        // Unknown names assert in Find and return null here, so the helpers that check obj for
        // null simply spawn nothing.
        if( theDef == null )
        {
            return null;
        }
        
        if( theDef.UsePoolManager )
        {
            return PTPoolManager.AllocFromPool( theDef.Prefab, vPos, qRot );
        }
        
        return Object.Instantiate( theDef.Prefab, vPos, qRot ) as GameObject;
    }

    private GlobalWeaponEffectDef Find( string strPrefab )
    {
        int iSize = PrefabList.Length;
        for( int i = 0 ; i < iSize ; ++i )
        {
            // The match is exact and case-sensitive, and the first matching entry wins.
            if( this.PrefabList[i].Name == strPrefab )
            {
                return this.PrefabList[i];
            }
        }
        DebugUtil.Assert( false, "GlobalPrefabs - '" + strPrefab + "' not found" ); 
        return null;
    }
}
