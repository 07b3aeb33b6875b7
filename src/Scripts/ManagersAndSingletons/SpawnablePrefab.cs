using UnityEngine;
using System.Collections.Generic;

//////////////////////////////////////////////////////////////////////////////////
// Created by SpawnablePrefabManager for each loaded prefab definition.
public class SpawnablePrefab
{
	public string strName;
	public string strResourceFileName;
	public GameObject prefab;
	public int iNumToPreInstantiate;
	public int iTexturesLoaded;
	
	public List<SpawnablePrefabTextureSwaps> textureSwaps = new List<SpawnablePrefabTextureSwaps>();
	
	/// <summary>
	/// The path is relative to a Resources folder. strName keeps only the file name, so look-ups by
	/// name ignore subfolders.
	/// </summary>
	public SpawnablePrefab(PTSpawnablePrefabDef def)
	{
		// load the prefab (but don't instantiate it!)
		string strFileName = "SpawnablePrefabs/" + def.ResourceFileName;
		
		strName = System.IO.Path.GetFileName(def.ResourceFileName);
		strResourceFileName = def.ResourceFileName;
		iNumToPreInstantiate = def.NumToPreInstantiate;

		GameObject prefabTemp = Resources.Load(strFileName) as GameObject;
		prefab = prefabTemp as GameObject;
		DebugUtil.Assert(prefab != null, "Failed to load '" + strFileName + "'!");

		// load all the texture swaps for each one (but don't instantiate them!)
		// For each texture swapper in the prefab
		foreach (PTSpawnablePrefabTextureSwapper swapper in def.TextureSwappers)
		{			
			// texture swap for this particular id
			SpawnablePrefabTextureSwaps texgroup = new SpawnablePrefabTextureSwaps();
			
			texgroup.strID = swapper.IDString;	// used by challenge stage behavior "SpawnerSetTexture"

			foreach (PTSpawnablePrefabTexture tex in swapper.Textures)
			{
				// Textures above the current GPU level are skipped. A swap group can end up empty,
				// yet it is still added.
				if(PerformanceManager.GetGPUPerfLevel() >= tex.MinimumSpecToLoad)
				{
					strFileName = "SpawnablePrefabs/" + swapper.TexturePath + "/" + tex.ResourceFileName;
		
					Texture texture = Resources.Load(strFileName) as Texture;
		
					DebugUtil.Assert(texture != null, "Failed to load texture swap '"+ strFileName +"'");
					texgroup.textures.Add(texture);
					// This counts loaded textures across all swappers of this prefab.
					++iTexturesLoaded;
				}
			}
			
			textureSwaps.Add(texgroup);
		}
	}

}
