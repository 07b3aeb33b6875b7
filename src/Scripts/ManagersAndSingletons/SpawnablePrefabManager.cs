/*
 * A singleton loads the list of spawnable prefab definitions, then LoadPrefabs reads the current
 * challenge XML for Spawn names and loads every definition whose file name starts with one of
 * them, once each. SeedRNG builds two PTRandom generators from the game seed and stage and
 * shuffles every texture-swap group. FindByName and GetTextureSwap then serve the loaded prefabs,
 * and FindByName draws from SpawnRNG. The calls therefore run in the order LoadPrefabs, then
 * SeedRNG, then lookups, and FlushPrefabs resets to an unloaded state.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnablePrefabManager
{
	//set true if initial prefabs are loaded.
	public bool m_bPrefabsLoaded = false;
	
	// set by GameplayState, should be consistent across all challenges for a given stage
	public static PTRandom TexSwapRNG = null;

	// set by GameplayState, should be different between each Challenge
	public static PTRandom SpawnRNG = null;
	
	// For pre-loaded prefabs
	private PTSpawnablePrefabsList m_PrefabsList = null;
	/// <summary>
	/// Every SpawnablePrefab built by LoadPrefabs; FlushPrefabs clears it.
	/// </summary>
	private List<SpawnablePrefab> m_LoadedPrefabs = new List<SpawnablePrefab>();
	/// <summary>
	/// A scratch list reused by FindByName and cleared on each call, so its contents never outlive
	/// a call.
	/// </summary>
	private List<SpawnablePrefab> m_CandidatePrefabs = new List<SpawnablePrefab>();

	// Singleton reference to manager
	protected SpawnablePrefabManager()
	{
		// List of (possibly) loadable prefabs
		m_PrefabsList = Resources.Load("PTSpawnablePrefabsList") as PTSpawnablePrefabsList;
		DebugUtil.Assert(m_PrefabsList != null, "Couldn't load PTSpawnablePrefabsList!");
	}
	private static SpawnablePrefabManager s_Instance=null;

	public static SpawnablePrefabManager GetInstance()
	{
		if (s_Instance == null)
		{
			s_Instance = new SpawnablePrefabManager();
		}
		return s_Instance;
	}
	
	public void LoadPrefabs()
	{
		// The generators are cleared even when the prefabs are already loaded, so SeedRNG must
		// follow every LoadPrefabs call before FindByName is used.
		TexSwapRNG = null;
		SpawnRNG = null;
		
		if(m_bPrefabsLoaded == true) 
		{
			return; // already loaded
		}
		
		List<string> PrefabsUsed = GetChallengePrefabIDsUsed();

		// log
		string LogString = "";
		
		List<PTSpawnablePrefabDef> candidates = new List<PTSpawnablePrefabDef>();
		foreach (string ObjectSpawnerName in PrefabsUsed)
		{
			// make sure we're not loading them all
			DebugUtil.Assert(ObjectSpawnerName != "Zombie", "Spawner set to spawn 'Zombie' - probably a bug! - this will force all Zombie prefabs to be loaded!");			
			
			// not overloaded - load all, even if used multiple times. (or check for overloads)
			candidates.Clear();
			
			foreach (PTSpawnablePrefabDef def in m_PrefabsList.SpawnableResources)
			{
				string name = System.IO.Path.GetFileName(def.ResourceFileName);
				// A prefix match on the file name, so one Spawn name loads every variant sharing
				// that prefix.
				if(name.StartsWith(ObjectSpawnerName))
				{
					candidates.Add(def);
				}
			}

			foreach (PTSpawnablePrefabDef def in candidates)
			{
				// Skips definitions already loaded for an earlier Spawn name, comparing full
				// resource paths.
				if (GetPrefabByFileName(def.ResourceFileName) == null)
				{
					SpawnablePrefab newPrefab = new SpawnablePrefab(def);
					m_LoadedPrefabs.Add(newPrefab);
					LogString +=	"  '" + def.ResourceFileName + "'("+newPrefab.iTexturesLoaded+" texswaps)  ";
				}
			}
		}

		Debug.Log("SpawnablePrefabManager: " + m_LoadedPrefabs.Count + " prefab(s) loaded: " + LogString);
		m_bPrefabsLoaded = true;
	}
	
	// Consistent seed for texture swaps for each challenge
	public void SeedRNG(int iStage)
	{
		int iSeed = GameData.GetInstance().GetRNGSeed();
		
		// E.g. seed 100 on stage 2 gives 2568 for texture swaps and 11456 for spawns; the same
		// seed and stage always give the same pair, and the uint cast wraps negative sums.
		TexSwapRNG = new PTRandom((uint)(iSeed + (iStage * 1234)), false);
		SpawnRNG = new PTRandom((uint)(iSeed + (iStage * 5678)), false);;
		
		// shuffle all textures
		foreach (SpawnablePrefab prefab in m_LoadedPrefabs)
		{
			foreach (SpawnablePrefabTextureSwaps swaps in prefab.textureSwaps)
			{
				swaps.Shuffle();
			}
		}
	}
	
	public void PreInstantiatePrefabs()
	{
		for (int i=0; i<m_LoadedPrefabs.Count; i++)
		{
			int iNum = m_LoadedPrefabs[i].iNumToPreInstantiate;
			if (iNum > 0)
			{
				// Only prefabs with a positive pre-instantiate count get a pool.
				PTPoolManager.InitPool(m_LoadedPrefabs[i].prefab, iNum);
			}
		}
	}
	
	public void FlushPrefabs()
	{
		m_LoadedPrefabs.Clear();
		m_bPrefabsLoaded = false;
		
		TexSwapRNG = null;
		SpawnRNG = null;
	}
	
	private SpawnablePrefab GetPrefabByFileName(string strName)
	{
		for (int i=0; i<m_LoadedPrefabs.Count; i++)
		{
			// comparisons of full file names
			if(m_LoadedPrefabs[i].strResourceFileName == strName)
			{
				return m_LoadedPrefabs[i];	
			}
		}
		return null;
	}	
	
	private SpawnablePrefab GetPrefabByName(string strName)
	{
		for (int i=0; i<m_LoadedPrefabs.Count; i++)
		{
			// comparisons of just the file name. - used for texture swaps
			if(m_LoadedPrefabs[i].strName == strName)
			{
				return m_LoadedPrefabs[i];	
			}
		}
		return null;
	}	
	
	public GameObject FindByName(string strName)
	{
		m_CandidatePrefabs.Clear();

		for (int i=0; i<m_LoadedPrefabs.Count; i++)
		{
			// check 'startswith' to support gundebris/<gunfile.fbx>
			if (m_LoadedPrefabs[i].strName.StartsWith(strName))
			{
				// A prefix match, so a short name collects every loaded variant that starts with
				// it.
				m_CandidatePrefabs.Add(m_LoadedPrefabs[i]);	
			}
		}
		
		if(m_CandidatePrefabs.Count == 0)
			return null;
		else	// choose from the candidate prefabs.
			return m_CandidatePrefabs[SpawnRNG.Range(0, m_CandidatePrefabs.Count)].prefab;
	}
	
	public Texture GetTextureSwap(string strObjName, string strID)
	{
		// An exact file-name match, unlike FindByName; the first swap group with a matching ID
		// supplies the texture, and null is returned when none matches.
		SpawnablePrefab prefab = GetPrefabByName(strObjName);
		DebugUtil.Assert(prefab != null, "Can't find prefab '"+strObjName+"'");
		for (int i=0; i<prefab.textureSwaps.Count; i++)
		{
			if(prefab.textureSwaps[i].strID == strID)
				return prefab.textureSwaps[i].GetShuffledTexture();
		}
		return null;
	}

	// Collects the spawn IDs used by the current challenge XML
	public List<string> GetChallengePrefabIDsUsed()
	{
		List<string> PrefabsUsed = new List<string>();
		
		GameDataChallenge challenge = GameData.GetInstance().GetCurrentChallenge();
		EGameMode mode = challenge.GetGameMode(); 
		
		TextAsset xmlFile = null;
		// Endless challenges use their own XML and root node; other modes use the StageGroup whose
		// Name matches the current challenge.
		if(mode == EGameMode.EndlessChallenge)
		{
			xmlFile = challenge.GetLevel().LoadEndlessXML();
		}
		else
		{
			xmlFile = challenge.GetLevel().LoadChallengesXML();
		}

		PTXmlDocument xmlDoc = new PTXmlDocument();
		try
		{
			xmlDoc.Load(new System.IO.StringReader(xmlFile.text));
		}
		catch
		{
			DebugUtil.Assert(false, "SpawnablePrefabManger: Unable to load challenge XML");
		}
		
		PTXmlNode root = null;
		if(mode == EGameMode.EndlessChallenge)
		{
			root = xmlDoc.SelectSingleNode("EndlessChallenge");
		}
		else
		{
			string strStageGroup = challenge.GetStageGroup();
			root = xmlDoc.SelectSingleNode("ShootingGallery");
	    	root = root.SelectSingleNodeWithAttribute("StageGroup", "Name", strStageGroup);
			DebugUtil.Assert(root != null, "Can't find StageGroup '"+strStageGroup+"' in challenge XML");
		}

		PTXmlNodeList descendantNodeList = root.SelectDescendantNodes("Target");
	    foreach (PTXmlNode node in descendantNodeList)
		{
			// A missing Spawn attribute reads as Default. Default, empty and repeated names are
			// skipped, so each name appears once in the order first seen.
			string strSpawn = XmlUtil.GetString(node, "Spawn", "Default");
	
			if (strSpawn != "Default" && strSpawn != string.Empty && !PrefabsUsed.Contains(strSpawn))
			{
				PrefabsUsed.Add(strSpawn);
			}
		}
		
		return PrefabsUsed;
	}
}
