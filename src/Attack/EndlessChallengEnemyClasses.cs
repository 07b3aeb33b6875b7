using System;
using UnityEngine;
using System.Collections.Generic;

/////////////////////////////////////////////////////
// Target spawner object
/////////////////////////////////////////////////////
internal class EndlessChallengeTargetSpawner
{
	public GameObject m_GameObject;
	public PTShootableSpawner m_SpawnerScript;
}

/////////////////////////////////////////////////////
// Waveset Cluster Object
/////////////////////////////////////////////////////
internal class EndlessChallengeWaveSetCluster
{
	public string							m_strClusterID;			// the name of the cluster
	public List<EndlessChallengeWaveSet>	m_Sets = new List<EndlessChallengeWaveSet>();
	public GameObject						m_SceneNode;			// the scene node for the cluster
}

/////////////////////////////////////////////////////
// Waveset Cluster Transitions 
/////////////////////////////////////////////////////
internal class EndlessChallengeWaveSetClusterTransition
{
	public string	m_strDestCluster;		// the name of the cluster to transition to
	public string	m_strDestCamera;		// the camera to transition to on that cluster
	public string	m_strAnim;				// the camera transition animation

	public AnimationClip	m_Anim;			// the anim object once we send the node to the cluster setup
	
	public EndlessChallengeWaveSetCluster	m_DestCluster;		// the cluster object that is being transitioned to
	public EndlessChallengeWaveSet			m_DestWaveSet;		// the wave set with which this transition is associated
	
	public float	m_fBlendInTime = 0.5f;
	public float	m_fBlendOutTime = 0.5f;
	
	public void Init(List<EndlessChallengeWaveSetCluster> clusters, Animation anm)
	{
		foreach(EndlessChallengeWaveSetCluster c in clusters)
		{
			if(c.m_strClusterID == m_strDestCluster)
			{
				m_DestCluster = c;
				// Every wave set in the matching cluster needs a camera. If several cameras share
				// the name, the last one wins.
				foreach(EndlessChallengeWaveSet ws in c.m_Sets)
				{
					if(ws.m_Camera.name == m_strDestCamera)
					{
 						m_DestWaveSet = ws;
					}
				}
				// m_DestWaveSet is not cleared first, so a value from an earlier Init call would
				// pass this check.
				if(m_DestWaveSet == null)
				{
					DebugUtil.Assert(false, "CameraTransitions: Can't find WaveSet with camera '"+m_strDestCamera+"' in cluster '"+m_strDestCluster+"'");
				}
			}
		}
		// Only asserted. On failure the destination stays null and execution continues.
		DebugUtil.Assert(m_DestCluster != null, "Failed to find transition destination cluster: '"+m_strDestCluster+"'");

		// The last clip with a matching name wins.
		foreach(AnimationState a in anm)
		{
			if(a.clip.name == m_strAnim)
			{
				m_Anim = a.clip;
			}
		}
		DebugUtil.Assert(m_Anim != null, "Failed to find camera anim: '"+m_strAnim+"'");
	}
}

/////////////////////////////////////////////////////
// Wave Set Object
/////////////////////////////////////////////////////
internal class EndlessChallengeWaveSet
{
	public int							m_iWaveSetIndex;
	public GameObject					m_Camera;
	public EndlessChallengeWaveSetCluster	m_Cluster;
	
	public bool						m_bDynamicCam;
	public string					m_strDynamicCamAnim;
	public AnimationClip			m_DynamicCamAnim;
	public EndlessChallengeWaveSet	m_DynamicWaveSet;
	
	public List<EndlessChallengeWave>	m_Waves = new List<EndlessChallengeWave>();
	public List<EndlessChallengeWave>	m_ValidWavesWithoutPrespawns = new List<EndlessChallengeWave>();
	public List<EndlessChallengeWave>	m_ValidWavesWithPrespawns = new List<EndlessChallengeWave>();
	public List<EndlessChallengeWave>	m_BossWaves = new List<EndlessChallengeWave>();
	public int							m_iMinWaves = 1;
	public int							m_iMaxWaves = 1;
	public int							m_iNumWaves = 1;
	
	public float	m_fBlendInTime = 0.2f;
	public float	m_fBlendOutTime = 0.2f;
	
	public List<EndlessChallengeWaveSetClusterTransition>	m_Transitions = new List<EndlessChallengeWaveSetClusterTransition>();
	
	public void AnimSetup(Animation anm)
	{
		// The last clip with a matching name wins. The result is only asserted, not otherwise
		// checked.
		foreach(AnimationState a in anm)
		{
			if(a.clip.name == m_strDynamicCamAnim)
			{
				m_DynamicCamAnim = a.clip;
			}
		}
		DebugUtil.Assert(m_DynamicCamAnim != null, "Failed to find camera anim: '"+m_strDynamicCamAnim+"'");
	}
	
	/////////////////////////////////////////////////////
	// Find Waves Valid for a given stage
	/////////////////////////////////////////////////////
	public bool DetermineValidWaves(int iCurrentStage)
	{
		// The lists are rebuilt on each call, so they reflect only the stage passed in.
		m_ValidWavesWithoutPrespawns.Clear();
		m_ValidWavesWithPrespawns.Clear();
		m_BossWaves.Clear();
				
		// mark valid waves in this waveset
		foreach (EndlessChallengeWave wave in m_Waves)
		{
			// The stage range is inclusive at both ends.
			if( iCurrentStage>=wave.m_iMinStage && 
				iCurrentStage<=wave.m_iMaxStage)
			{
				// Boss waves go only into the boss list, even if they also have prespawns.
				if( wave.m_bBoss )
				{
					m_BossWaves.Add(wave);
				}
				else if( !wave.m_bHasPrespawns )
				{
					m_ValidWavesWithoutPrespawns.Add(wave);
				}
				else
				{
					m_ValidWavesWithPrespawns.Add(wave);
				}
			}
		}

		// if no waves were found
		if( m_ValidWavesWithoutPrespawns.Count==0 )
		{
			return false;
		}
		return true;
	}
	
	/////////////////////////////////////////////////////
	// get a random wave from the list of valid waves in this array
	/////////////////////////////////////////////////////
	public EndlessChallengeWave GetRandomWave(PTRandom rng, bool bAllowPrespawns, bool bAllowBoss, bool bPrespawnTest)
	{
		// testing for bosses: 0 = boss
		if( bAllowBoss && 
			m_BossWaves.Count>0 )
		{
			// Both draws happen before the check, so the rng advances twice whether or not a boss
			// is returned.
			int b = rng.Range(0,2);
			int i = rng.Range(0,m_BossWaves.Count);
			// A boss is returned only when b is 0; otherwise the normal picks below run.
			if( b==0 )
			{
				return m_BossWaves[ i ];
			}
		}

		// prespawns test picks from the prespawn waves
		if( bPrespawnTest &&
			m_ValidWavesWithPrespawns.Count>0 )
		{
			int iPrespawnRand = rng.Range(0,m_ValidWavesWithPrespawns.Count);
			return m_ValidWavesWithPrespawns[ iPrespawnRand ];
		}

		if( bAllowPrespawns==false )
		{
			// This list is non-empty only when DetermineValidWaves returned true for the current
			// stage.
			int iWaveRand = rng.Range(0,m_ValidWavesWithoutPrespawns.Count);
			return m_ValidWavesWithoutPrespawns[ iWaveRand ];
		}

		// get a random wave
		int iPrespawnMod = 2;	// how much to favor non prespawns
		// Each prespawn wave gets iPrespawnMod slots against one slot per non-prespawn wave. With
		// 3 non-prespawn and 2 prespawn waves this gives 3 + 2*2 = 7 slots.
		int iRandMax = m_ValidWavesWithoutPrespawns.Count + 
					   (m_ValidWavesWithPrespawns.Count * iPrespawnMod);

		// generate a number between 0 and this value
		int iRand = rng.Range(0,iRandMax);
		if( iRand<m_ValidWavesWithoutPrespawns.Count )
		{
			// using the number of valid waves without prespawns wave selected
			return m_ValidWavesWithoutPrespawns[ iRand ];
		}

		// find the correct wave / 2
		iRand = (iRand-m_ValidWavesWithoutPrespawns.Count) / 2;
		return m_ValidWavesWithPrespawns[ iRand ];
	}
}

/////////////////////////////////////////////////////
// Endless challenge Wave Object
/////////////////////////////////////////////////////
internal class EndlessChallengeWave
{
	public float						m_fDelayBeforeNextWave = 0.0f;
	public bool							m_bBoss;					// wave is a boss wave
	public bool							m_bHasPrespawns;			// wave is a prespawns wave
	public int							m_iMinStage;
	public int							m_iMaxStage;
	public int							m_iMinTargets;
	public int							m_iMaxTargets;
	public int							m_iMinJeopardyTargets;
	public int							m_iMaxJeopardyTargets;
	public float 						m_fSpawnTogether = 0.0f;
	public float						m_fBaseDelay = 0.0f;
	public List<EndlessChallengeSpawner>	m_SpawnerList = new List<EndlessChallengeSpawner>();
}

/////////////////////////////////////////////////////
// Spawner Object
/////////////////////////////////////////////////////
internal class EndlessChallengeSpawner
{
	public bool						m_bPickup = false;
	public bool						m_bSpawnedPickup = false;
	public List<EndlessChallengeSpawn>	m_TargetList = new List<EndlessChallengeSpawn>();
	public List<EndlessChallengeSpawn>	m_JeopardyTargetList = new List<EndlessChallengeSpawn>();

	///////////////////////////////////////////////////////
	// find a random target in the target list and return it
	///////////////////////////////////////////////////////
	public EndlessChallengeSpawn SelectRandomTarget( PTRandom rng )
	{
		// Returns null for an empty list, so callers must handle a spawner with no targets.
		if(m_TargetList.Count==0)
		{
			return null;
		}

		// get a random target in the target list
		int t = rng.Range(0,m_TargetList.Count);
		return m_TargetList[t];
	}

	///////////////////////////////////////////////////////
	// find a random JEOPARDY target in the target list and return it
	///////////////////////////////////////////////////////
	public EndlessChallengeSpawn SelectRandomJeopardyTarget( PTRandom rng )
	{
		// Returns null for an empty jeopardy list.
		if(m_JeopardyTargetList.Count==0)
		{
			return null;
		}

		// get a random target in the target list
		int t = rng.Range(0,m_JeopardyTargetList.Count);
		return m_JeopardyTargetList[t];
	}
}

/////////////////////////////////////////////////////
// Spawn Object
/////////////////////////////////////////////////////
internal class EndlessChallengeSpawn
{
	// these are all of the values that can be setup in the wave file
	public string						m_strName;
	public string						m_strSpawnObject;
	public string						m_strAnimation;
	public int							m_iLevel;
	public int							m_iScore;
	public int							m_iRocketBurst;
	public float						m_fSpeed;
	public float						m_fDelay;
	public float						m_fKnockBack;
	public float						m_fFireDelay;
	public bool							m_bRequired;
	public bool							m_bAffectsCamLook;
	public bool							m_bPreSpawned;
	public int							m_iFriendly;
	
	// these are the values setup internally by the code
	public bool							m_bSpawned = false;
	public float						m_fTimeToSpawn = 0.0f;
	public float						m_fSpeedToSpawn;
	
	public PTShootableGameObject		m_shootable;
	
	public bool							m_bKilled = false;		// has this target been killed?
	public bool							m_bFriendly = false;	// converted by using pickup
}
