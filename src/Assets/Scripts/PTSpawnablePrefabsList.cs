/*
 * Serializable asset data: a list of prefab resources, each with a pre-instantiation count and
 * texture swappers that map an ID and texture path to alternative textures gated by a minimum
 * performance level.
 */
using UnityEngine;
using System;

public class PTSpawnablePrefabsList : ScriptableObject
{
	public PTSpawnablePrefabDef[] SpawnableResources;
}

[Serializable]
public class PTSpawnablePrefabDef
{
	public string ResourceFileName;
	public int NumToPreInstantiate;
	public PTSpawnablePrefabTextureSwapper[] TextureSwappers;
}

[Serializable]
public class PTSpawnablePrefabTextureSwapper
{
	public string IDString;
	public string TexturePath;
	public PTSpawnablePrefabTexture[] Textures;
}

[Serializable]
public class PTSpawnablePrefabTexture
{
	public string ResourceFileName;
	public PerformanceManager.EPerformanceLevel MinimumSpecToLoad;
};
