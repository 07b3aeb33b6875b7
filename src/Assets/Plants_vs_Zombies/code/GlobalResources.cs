/*
 * Maps names to inspector-assigned assets of any type through the single scene instance that Start
 * stores statically, so FindByName depends on that Start having run.
 */
using UnityEngine;

public class GlobalResources : MonoBehaviour
{
    [System.Serializable]
    public class GlobalResourceDef
    {
        public string Name;
        public Object Obj;
    }


    public GlobalResourceDef[] ResourceList;

    private static GlobalResources s_Instance = null;


    public void Start() 
    {
        DebugUtil.Assert(s_Instance == null, "Trying to create >1 instance of GlobalPrefabs!");
        s_Instance = this;
    }

    public static Object FindByName( string strResource ) 
    {
        GlobalResourceDef theDef = s_Instance.Find( strResource );
        return theDef.Obj;
    }

    private GlobalResourceDef Find( string strResource )
    {
        int iSize = ResourceList.Length;
        for( int i = 0 ; i < iSize ; ++i )
        {
            // The match is exact and case-sensitive, duplicate names return the first entry, and a
            // missing name asserts and yields null.
            if( this.ResourceList[i].Name == strResource )
            {
                return this.ResourceList[i];
            }
        }
        DebugUtil.Assert( false, "GlobalResource - '" + strResource + "' not found" ); 
        return null;
    }
}
