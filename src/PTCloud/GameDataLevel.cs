/*
 * Holds one level inside an area: its names, its challenge list and the names of its challenge and
 * endless XML resources. Constructing a level registers it with its area, challenges are appended
 * through AddChallenge, and the unlock and new-content queries are derived from those challenges.
 * The XML loaders read TextAssets from Resources on demand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameDataLevel
{
	GameDataArea		m_Area;

	string				m_strName;
	string				m_strDisplayName;
	string				m_strLevelID;
	string				m_strChallengesXMLFile;
	string				m_strEndlessXMLFile;
	
	List<GameDataChallenge> m_Challenges = new List<GameDataChallenge>();
	
	public GameDataLevel(GameDataArea area, string strName, string strDisplayName, string strLevelID, string strChallengesXML, string strEndlessXML)
	{		
		m_Area = area;
		
		m_strName = strName;
		m_strDisplayName = strDisplayName;
		m_strLevelID = strLevelID;
		m_strChallengesXMLFile = strChallengesXML;
		m_strEndlessXMLFile = strEndlessXML;
	
		// Registration happens inside the constructor, so creating a level is enough to add it to
		// the area.
		m_Area.AddLevel(this);
	}
	
	public void AddChallenge(GameDataChallenge chl)
	{
		m_Challenges.Add(chl);
	}
	
	public string GetName()
	{
		return m_strName;
	}
	
	public string GetDisplayName()
	{
		return Text.Get( m_strDisplayName );
	}

	public string GetDisplayNameForDialogue()
	{
		return Text.Get( m_strDisplayName + "_DIALOGUE" );
	}
	
	public int GetNumChallenges()
	{
		return m_Challenges.Count;
	}
	
	public GameDataChallenge GetChallenge(int iChallenge)
	{
		// An out-of-range index returns null instead of throwing.
		if( iChallenge >= 0 && iChallenge < m_Challenges.Count )
		{
			return m_Challenges[ iChallenge ];
		}
		return null;
	}
	
	public List<GameDataChallenge> GetChallenges()
	{
		// Returns the live list, so callers that change it change this level's challenges.
		return m_Challenges;
	}
	
	public string GetLevelID()
	{
		return m_strLevelID;
	}
	
	/// <summary>
	/// A level counts as unlocked when any of its challenges is unlocked. A level without
	/// challenges is never unlocked.
	/// </summary>
	public bool IsUnlocked()
	{
		foreach(GameDataChallenge chal in m_Challenges)
		{
			if(chal.IsUnlocked())
				return true;
		}
		
		return false;
	}

	public bool IsAnythingNew()
	{
		foreach(GameDataChallenge chal in m_Challenges)
		{
			if(chal.IsNewlyUnlocked())
				return true;
		}
		return false;
	}

	public TextAsset LoadChallengesXML()
	{
		string strResourceFilePath = "LevelXML/" + m_strChallengesXMLFile;
		// The path is relative to a Resources folder and has no extension. The as-cast yields null
		// when nothing is found, which triggers the assert.
		TextAsset LevelXml = Resources.Load(strResourceFilePath) as TextAsset;
		DebugUtil.Assert( LevelXml != null, "Failed to load '"+strResourceFilePath+".xml'" );
		
		return LevelXml;
	}

	public TextAsset LoadEndlessXML()
	{
		string strResourceFilePath = "LevelXML/" + m_strEndlessXMLFile;
		TextAsset LevelXml = Resources.Load(strResourceFilePath) as TextAsset;
		DebugUtil.Assert( LevelXml != null, "Failed to load '"+strResourceFilePath+".xml'" );

		return LevelXml;
	}
	
}
