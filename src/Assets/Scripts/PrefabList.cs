/*
 * Indexes inspector-listed prefabs by name at Start and optionally pre-fills their pools;
 * GetPrefab returns the matching prefab or null, and finds nothing before Start has run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PrefabList : MonoBehaviour
{
	public PrefabListDef[] prefabs;
	
	Dictionary< string, PrefabListDef > m_Prefabs = new Dictionary<string, PrefabListDef>();

	void Start()
	{
		foreach ( PrefabListDef def in prefabs )
		{
			DebugUtil.Assert( def.Prefab != null, "PrefabList: NULL prefab!" );
			if ( def.Prefab != null )
			{
				// Dictionary.Add throws on a duplicate prefab name, which ends the loop, so later
				// entries are neither indexed nor pooled.
				m_Prefabs.Add( def.Prefab.name, def );
				
				// Init pools only if wanted.
				if ( def.UsePoolManager && (def.InitialPoolSize > 0) )
				{
					PTPoolManager.InitPool( def.Prefab, def.InitialPoolSize );
				}
			}
		}
	}
	
	public GameObject GetPrefab( string strName )
	{
		PrefabListDef prefabdef = null;
		if ( m_Prefabs.TryGetValue( strName, out prefabdef) )
		{
			return prefabdef.Prefab;
		}
		
		return null;
	}
}

[Serializable]
public class PrefabListDef
{
	public GameObject Prefab;
	public bool UsePoolManager;
	public int InitialPoolSize;
}
