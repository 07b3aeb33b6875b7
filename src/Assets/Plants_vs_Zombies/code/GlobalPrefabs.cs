/*
 * Looks up prefabs by name in an inspector-filled list held by the single scene instance, and
 * creates copies either from PTPoolManager pools or by plain instantiation. Start stores that
 * instance in a static field, so InitPools, FindByName and Instantiate depend on it having run.
 * InitPools pre-fills pools for the entries flagged for pooling, and Instantiate then takes those
 * entries from their pool.
 */
using UnityEngine;

public class GlobalPrefabs : MonoBehaviour
{
    [System.Serializable]
    public class GlobalPrefabDef
    {
        public string Name;
        public GameObject Prefab;
        public bool UsePoolManager;
        public int InitialPoolSize;
    }


    public GlobalPrefabDef[] PrefabList;

    private static GlobalPrefabs s_Instance = null;


    public void Start() 
    {
        DebugUtil.Assert(s_Instance == null, "Trying to create >1 instance of GlobalPrefabs!");
        s_Instance = this;
    }

    public static void         InitPools() 
    {
        DebugUtil.Assert(s_Instance != null, "GlobalPrefabs not yet created!");
        foreach( GlobalPrefabDef prefab in s_Instance.PrefabList)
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

    public static GameObject   FindByName( string strPrefab ) 
    {
        GlobalPrefabDef theDef = s_Instance.Find( strPrefab );
        return theDef.Prefab;
    }

    public static GameObject   Instantiate( string strPrefab, Vector3 vPos, Quaternion qRot ) 
    {
        GlobalPrefabDef theDef = s_Instance.Find( strPrefab );
        // Find asserts and returns null for an unknown name, so the caller gets null instead of an
        // object.
        if( theDef == null )
        {
            return null;
        }
        
        // Pooled entries come through PTPoolManager.AllocFromPool instead of a fresh copy, which
        // relies on InitPools having set the pool up.
        if( theDef.UsePoolManager )
        {
            return PTPoolManager.AllocFromPool( theDef.Prefab, vPos, qRot );
        }
        
        return Object.Instantiate( theDef.Prefab, vPos, qRot ) as GameObject;
    }

    private GlobalPrefabDef Find( string strPrefab )
    {
        int iSize = PrefabList.Length;
        for( int i = 0 ; i < iSize ; ++i )
        {
            // The match is exact and case-sensitive, and when names repeat the first entry in the
            // list wins.
            if( this.PrefabList[i].Name == strPrefab )
            {
                return this.PrefabList[i];
            }
        }
        DebugUtil.Assert( false, "GlobalPrefabs - '" + strPrefab + "' not found" ); 
        return null;
    }
}
