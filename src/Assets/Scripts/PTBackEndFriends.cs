using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PTBackEndFriends
{
	// Constructor
	public PTBackEndFriends()
	{
		// Set up the refresh intervals so we're not triggering the retrieval as soon as the game is loaded
		m_NextFriendsListRefresh	= DateTime.Now;
		m_NextAvatarCheck			= DateTime.Now;
		m_NextAvatarRecievedCheck	= DateTime.Now;
	}
	
	
	// Methods
	public void RefreshFriendsList(bool bRefreshExternalFriends = false)
	{
		// Mark that we want to try to refresh next update
		m_bRefreshRequested			= true;
		m_bRefreshExternalFriends	= bRefreshExternalFriends;
		
		// Set that we shouldn't automatically request it next update
		m_NextFriendsListRefresh	= DateTime.Now + PTBackEnd.GetRefreshInterval(PTBackEnd.ERefreshInterval.FriendsList);
		
	}
	
	public void Update()
	{
		// Request an update of the friends list if we haven't done so in a while
		if(DateTime.Now > m_NextFriendsListRefresh)
		{
			RefreshFriendsList(true);
		}
		

		if(m_bRefreshExternalFriends)
		{
			
			m_bRefreshExternalFriends = false;
			
		}
		
		// Try to perform any external friend list processing (if applicable)
		if(m_bRefreshRequested)
		{
			bool bProcessingExternalFriends = false;				// NO FACEBOOK IN THIS GAME
			
			// If we're not processing external friends, or we're ready to begin processing (and we're not already fetching)
			if(!bProcessingExternalFriends)
			{
				// Reset refresh flag
				m_bRefreshRequested = false;
				GetFriendsList();
			}
		}
		
		// Update avatar images every so often if we're awaiting any
		if(m_bAwaitingAvatars)
		{
			if(DateTime.Now > m_NextAvatarCheck)
			{
				m_NextAvatarCheck = DateTime.Now + PTBackEnd.GetRefreshInterval(PTBackEnd.ERefreshInterval.AvatarRequest);
				GetAvatarPics();
			}
			
			if(DateTime.Now > m_NextAvatarRecievedCheck)
			{
				m_NextAvatarRecievedCheck = DateTime.Now + c_fAvatarRecieveInterval;
				GetAvatarPics(true);
			}
		}
		
	}
	
	public void GetFriendsList()
	{
		string		strFriendsJson		= new string(' ', 0);
		List<string> m_facebookFriends = new List<string>();
		
		if(PTBackEnd.IsLoggedIn())
		{
		}
	}
	
	public void OnRecievedFriends(IDictionary<string, object> response)
	{
		m_FriendsByFurthestChallenge.Clear();
		m_Friends.Clear();
		
		// Add LocalPlayer to front of friends list
		PTBackEndFriend localFriend = new PTBackEndFriend();
		localFriend.strUID				= PTBackEnd.GetUserID();
		localFriend.strDisplayName		= PTBackEnd.GetUserDisplayName();
		localFriend.strFacebookID		= PTBackEnd.GetUserFacebookID();
		localFriend.strGameCenterID		= PTBackEnd.GetUserGameCenterID();
		localFriend.iProgressChallenge	= GameData.GetInstance().GetPlayerData().GetHighestLevelUnlocked();
		localFriend.iProgressLevel		= GameData.GetInstance().GetPlayerData().GetCurrentLevel() + 1;
		localFriend.iDefaultAvatar		= GameData.GetInstance().GetPlayerData().GetSelectedAvatar();
		localFriend.AssignDefaultAvatar();
		localFriend.bIsLocalPlayer		= true;
		
		m_Friends.Add(localFriend);
		
		// Keep track of the furthest level that a friend (and the local player) has progressed to
		int iFurthestChallengeProgressed = localFriend.iProgressChallenge;
		
		// Add data to the returned dictionary
		if(response.ContainsKey("scriptData"))
		{
			IDictionary<string, object> scriptData = (IDictionary<string, object>)response["scriptData"];
			if(scriptData != null && scriptData.ContainsKey("friends"))
			{
				IList friendsData = (IList)scriptData["friends"];
				foreach(IDictionary<string, object> frndData in friendsData)
				{
					// Add friend to friends list
					PTBackEndFriend			newFriend	= new PTBackEndFriend();
					
					newFriend.strUID					= PTBackEndUtil.GetString(frndData	, "userId"				, newFriend.strUID);				// Get friend's User ID
					newFriend.strDisplayName			= PTBackEndUtil.GetString(frndData	, "userName"			, newFriend.strDisplayName);		// Get friend's display name
					newFriend.strFacebookID				= PTBackEndUtil.GetString(frndData	, "facebookId"			, newFriend.strFacebookID);			// Get friend's Facebook ID
					newFriend.strGameCenterID			= PTBackEndUtil.GetString(frndData	, "gameCenterId"		, newFriend.strGameCenterID);		// Get friend's Game Center ID
					
					newFriend.iProgressChallenge		= PTBackEndUtil.GetInt(frndData		, "progressChallenge"	, newFriend.iProgressChallenge);	// Get friend's Challenge progress
					newFriend.iProgressLevel			= PTBackEndUtil.GetInt(frndData		, "progressLevel"		, newFriend.iProgressLevel);	// Get friend's Level progress
					newFriend.iDefaultAvatar			= PTBackEndUtil.GetInt(frndData		, "avatar"				, newFriend.iDefaultAvatar);		// Get friend's default avatar
					
					newFriend.bIsLocalPlayer			= false;
					newFriend.AssignDefaultAvatar();

					
					// Add friend to friends list
					m_Friends.Add(newFriend);
					
					// Update furthest progress
					iFurthestChallengeProgressed = Mathf.Max(iFurthestChallengeProgressed, newFriend.iProgressChallenge);
				}
			}
		}
		
		// Refresh avatar pictures for new friends if necessary
		GetAvatarPics();
		
		// Bin friends by the biggest scene they have reached
		iFurthestChallengeProgressed = Mathf.Min(iFurthestChallengeProgressed, 1000);
		List<PTBackEndFriendOnMap> tempList = new List<PTBackEndFriendOnMap>();
		for(int i=1;i<=iFurthestChallengeProgressed;i++)
		{
			tempList.Clear();
			
			for(int j=0, lenJ=m_Friends.Count; j<lenJ; j++)
			{
				// Don't show yourself on the map :-P
				if(!m_Friends[j].bIsLocalPlayer)
				{
					if(m_Friends[j].iProgressChallenge == i)
					{
						tempList.Add(new PTBackEndFriendOnMap(m_Friends[j]));
					}
				}
			}
			
			if(tempList.Count > 0)
			{
				m_FriendsByFurthestChallenge[i] = tempList.ToArray();
			}
		}
		
	}
	
	public int GetNumFriends()
	{
		return m_Friends.Count;
	}
	
	public List<PTBackEndFriend> GetFriends()
	{
		return m_Friends;
	}
	
	public PTBackEndFriend GetFriendByUserID(string strUID)
	{
		for(int i=0, lenI=m_Friends.Count; i<lenI; i++)
		{
			if(m_Friends[i].strUID == strUID)
			{
				return m_Friends[i];
			}
		}
		
		return null;
	}
	
	protected void GetAvatarPics(bool bOnlyCheckForRecieved = false)
	{
		int iFriendCount		= m_Friends.Count;
		int iAvatarsMissing		= 0;
		
		for(int i=0; i<iFriendCount; ++i)
		{
			PTBackEndFriend aFriend	= m_Friends[i];
			
			// Check if we have the avatar picture yet
			if(aFriend.texAvatar == null || aFriend.bHasDefaultAvatar)
			{
			    if (aFriend.strGameCenterID != string.Empty)
			    {
			    }
			}
			
			if(aFriend.texAvatar == null || aFriend.bHasDefaultAvatar)
			{
				iAvatarsMissing++;
			}
		}
		
		m_bAwaitingAvatars = iAvatarsMissing > 0;
	}
	
	public PTBackEndFriendOnMap[] GetFriendsAtScene(int iScene)
	{
		PTBackEndFriendOnMap[] friends = null;
		m_FriendsByFurthestChallenge.TryGetValue(iScene, out friends);
		
		return friends;
	}
	
	public void OnPlayerAvatarChanged(int iNewIdx)
	{
		foreach(PTBackEndFriend aFriend in m_Friends)
		{
			if(aFriend.bIsLocalPlayer)
			{
				aFriend.iDefaultAvatar = iNewIdx;
				
				// Update icon if necessary
				if(aFriend.bHasDefaultAvatar)
				{
					aFriend.AssignDefaultAvatar();
				}
			}
		}
	}
	
	public void DisplayScoreBeatenPopups()
	{
		foreach(PTBackEndFriend aFriend in m_Friends)
		{
			if(aFriend.strScoreBeatMission != null)
			{
				GameDataChallenge pChallenge = GameData.GetInstance().FindChallengeByID(aFriend.strScoreBeatMission, false);
				if(pChallenge != null)
				{
					string strTitle = string.Format(Text.Get("STR_SCOREBEAT"), aFriend.strDisplayName);
					string strMessage = string.Format(Text.Get("STR_SCOREBEATMISSION"), pChallenge.GetName());
					PTAchievements.GetInstance().AddFriendScoreBeatPopUp(strTitle, strMessage, aFriend.texAvatar);
				}
				aFriend.strScoreBeatMission = null;
			}
		}
	}
	
	public void SetScoreBeat(string strFriendId, string strChallenge)
	{
		foreach(PTBackEndFriend aFriend in m_Friends){
			if(aFriend.strUID == strFriendId){
				aFriend.strScoreBeatMission = strChallenge;
				Debug.Log("Friend's score beat: " + aFriend.strUID);
			}
		}
	}
	
	// Members - Protected
	protected List<PTBackEndFriend>			m_Friends				= new List<PTBackEndFriend>();
	
	protected DateTime						m_NextFriendsListRefresh;
	protected DateTime						m_NextAvatarCheck;
	protected bool							m_bAwaitingAvatars;
	protected DateTime						m_NextAvatarRecievedCheck;
	protected TimeSpan						c_fAvatarRecieveInterval = new TimeSpan(0, 0, 2);
	
	protected bool							m_bRefreshExternalFriends;
	
	protected bool							m_bRefreshRequested;
	
	// Set of all the friends on each level, prevents us from recalculating several times
	Dictionary<int, PTBackEndFriendOnMap[]> m_FriendsByFurthestChallenge = new Dictionary<int, PTBackEndFriendOnMap[]>();
}
