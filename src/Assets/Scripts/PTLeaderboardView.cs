/*
 * Requests and holds one page of leaderboard rows for the UI. RequestData builds the full
 * leaderboard id from the base id and partition, then clears old rows. OnDataRecieved accepts only
 * a response whose requestId matches, fills rows, merges friend details, trims to m_iMaxRecords
 * around the local player and logs an analytics event. Update keeps avatars in step with the
 * friends list, and HasChanged tells the UI to redraw once per change.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PTLeaderboardView : MonoBehaviour
{
	public enum EView
	{
		TopScores,
		MyScore,
		Friends
	}
	
	// Methods
	public void RequestData(string strPartitionValue)
	{
		// A null value reuses the last stored partition, so a repeat request can pass null.
		if(strPartitionValue != null)
		{
			m_strPartitionValue = strPartitionValue;
		}
		else
		{
			strPartitionValue = m_strPartitionValue;
		}
		
		// The selected view is read before the login check, but it is stored in m_eView only when
		// logged in.
		EView eView = GameData.GetInstance().GetPlayerData().GetSelectedLeaderboardView();
		
		// Rows are cleared and m_bHasData drops to false even when logged out, so the UI then
		// shows no data.
		Reset();
		
		if(PTBackEnd.IsLoggedIn())
		{
			string strPartitionalLeaderboardId;
			
			if(m_strPartitionName != null && m_strPartitionName != String.Empty)
			{
				// Example: with the default fields and the value abc, the id becomes
				// LB_DailyChallenge.date.abc. An empty or null partition name uses the base id
				// alone.
				strPartitionalLeaderboardId = String.Format("{0}.{1}.{2}", m_strLeaderboardID, m_strPartitionName, strPartitionValue);
			}
			else
			{
				strPartitionalLeaderboardId = m_strLeaderboardID;
			}
			
			m_strFullLeaderboardID = strPartitionalLeaderboardId;
			m_eView = eView;
			
			DebugUtil.Assert(m_strRequestID != null, "Request ID is null!");
		}
	}
	
	void OnDataRecieved(IDictionary<string, object> response)
	{
		// Clear the data - it's okay to return early if we don't get a response
		Reset();
		
		// Rows are already cleared, so an error, missing data or a mismatched request leaves an
		// empty list that is still flagged as valid data below.
		if(!response.ContainsKey("error")
		 && response.ContainsKey("data"))
		{
		    bool bDataIsForUs = false;
		    
            if(response.ContainsKey("requestId"))
            {
                string strRequestId = (string)(response["requestId"]);
                // A response with no requestId, or with another request's id, is ignored.
                bDataIsForUs = m_strRequestID == strRequestId;
            }
		    
		    if(bDataIsForUs)
            {
				IList returnedLeaderboardData = (IList)(response["data"]);
				
				// These stay at -1 in the analytics fields when the local player is not among the
				// rows.
				int localPlayerIndex		= -1;
				int localPlayerScore		= -1;
				int localPlayerRank			= -1;
				
				int numFriendsOnLeaderboard = 0;
				int totalLeaderboardSize	= 0;
				
				foreach(IDictionary<string, object> userData in returnedLeaderboardData)
				{
					PTLeaderboardUser leaderboardUser	= new PTLeaderboardUser();
					
					leaderboardUser.strUID				= PTBackEndUtil.GetString(userData, "userId",   leaderboardUser.strUID);
					leaderboardUser.strDisplayName		= PTBackEndUtil.GetString(userData, "userName", leaderboardUser.strDisplayName);
					leaderboardUser.iRank				= PTBackEndUtil.GetLong( userData, "rank", leaderboardUser.iRank);
					leaderboardUser.iScore				= PTBackEndUtil.GetLong( userData, "score", leaderboardUser.iScore);
					leaderboardUser.iLevel				= PTBackEndUtil.GetLong( userData, "level", leaderboardUser.iLevel);
					leaderboardUser.iDefaultAvatar		= PTBackEndUtil.GetInt(userData, "avatar", leaderboardUser.iDefaultAvatar);
					leaderboardUser.texAvatar			= PTBackEnd.GetDefaultAvatar(leaderboardUser.iDefaultAvatar);
					
					leaderboardUser.bIsLocalPlayer		= leaderboardUser.strUID == PTBackEnd.GetUserID();
					
					if(leaderboardUser.bIsLocalPlayer)
					{
						localPlayerIndex	= m_Data.Count;
						localPlayerScore	= (int)leaderboardUser.iScore;
						localPlayerRank		= (int)leaderboardUser.iRank;
					}
					
					// Check if this user is a friend
					PTBackEndFriend aFriend = PTBackEnd.GetFriends().GetFriendByUserID(leaderboardUser.strUID);
					if(aFriend != null)
					{
						leaderboardUser.strFacebookID	= aFriend.strFacebookID;
						leaderboardUser.strGameCenterID	= aFriend.strGameCenterID;
						leaderboardUser.texAvatar		= aFriend.texAvatar;
						leaderboardUser.iDefaultAvatar	= aFriend.iDefaultAvatar;
						// The friend's avatar replaces the default one, and the level takes the
						// larger of the leaderboard and friend-list progress.
						leaderboardUser.iLevel			= Mathf.Max((int)leaderboardUser.iLevel, aFriend.iProgressLevel);
						
						leaderboardUser.bIsFriend		= true;
						
						// The local player is also an entry in the friends list, so it is left out
						// of the friend count.
						if(!leaderboardUser.bIsLocalPlayer)
						{
							numFriendsOnLeaderboard++;
						}
					}
					
					m_Data.Add(leaderboardUser);
				}
				
			    if(m_eView == EView.Friends)
			    {
					// For the friends view the size is just the number of returned rows. Other
					// views take the rank of the first entry in last, or 0 if that list is absent
					// or empty.
					totalLeaderboardSize = m_Data.Count;
				}
				else
				{
					if(response.ContainsKey("last"))
					{
						IList dataListLast = (IList)(response["last"]);
						if(dataListLast.Count > 0)
						{
							IDictionary<string, object> userData = (IDictionary<string, object>)(dataListLast[0]);
							
							totalLeaderboardSize = PTBackEndUtil.GetInt(userData, "rank", 0);
						}
					}
				}
			    
				// Cull data to fit the max size that we have the UI set up to show
				while(m_Data.Count > m_iMaxRecords)
				{
					// The trim keeps the local player visible. If the player lies in the first
					// half, rows drop from the end; otherwise they drop from the front and the
					// index follows. Example: 10 rows, a maximum of 8 and the player at index 7
					// give two front removals, leaving the player at index 5 of 8. With no local
					// player, the last m_iMaxRecords rows remain.
					if(localPlayerIndex >= 0 && localPlayerIndex < (m_Data.Count / 2))
					{
						m_Data.RemoveAt(m_Data.Count - 1);
					}
					else
					{
						m_Data.RemoveAt(0);
						localPlayerIndex--;
					}
				}
				
				// Log the PlayerScore event to analytics
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				parameters.Add("LeaderboardID",	m_strFullLeaderboardID.ToString());
				parameters.Add("LBView",		m_eView.ToString());
				parameters.Add("LBFriends",		numFriendsOnLeaderboard.ToString());
				parameters.Add("TotalFriends",	PTBackEnd.GetFriends().GetNumFriends().ToString());
				parameters.Add("LBSize",		totalLeaderboardSize.ToString());
				parameters.Add("LBPosition",	localPlayerRank.ToString());
				parameters.Add("PlayerScore",	localPlayerScore.ToString());
				parameters.Add("LogInMethod",	PTBackEnd.GetLoginType());
				parameters.Add("Cheater",		(PTCheatDetection.HasEverBeenFlaggedACheat()) ? "1" : "0");
				PTAnalytics.LogEventWithParameters("G_Leaderboard", parameters);
			}
		}
		
		// Set on every path, including ignored responses, so IsDataValid turns true once any
		// response arrives.
		m_bHasData = true;
		m_bDataChanged = true;
	}
	
	void Update()
	{
		for(int i=0, lenI=m_Data.Count; i<lenI; i++)
		{
			PTLeaderboardUser user = m_Data[i];
			
			// Always update the picture for the local player of friends
			if((m_Data[i].bIsFriend == true) || (m_Data[i].bIsLocalPlayer == true))
			{
				PTBackEndFriend matchingFriend = PTBackEnd.GetFriends().GetFriendByUserID(user.strUID);
				if(matchingFriend != null)
				{
					Texture2D friendTexture = matchingFriend.texAvatar;
					
					if(user.texAvatar != friendTexture)
					{
						user.texAvatar = friendTexture;
						m_bDataChanged = true;
					}
				}
			}
			else
			{
				// Non-friends just get the default avatar icon
				Texture2D texDefault = PTBackEnd.GetDefaultAvatar(user.iDefaultAvatar);

				// Others are set to the default avatar for their index. m_bDataChanged is raised
				// only when the texture actually differs.
				if(user.texAvatar != texDefault)
				{
					user.texAvatar = texDefault;
					m_bDataChanged = true;
				}
			}
		}
	}
	
	public void Reset()
	{
		m_Data.Clear();
		m_bDataChanged = true;
		m_bHasData = false;
	}
	
	public bool HasChanged()
	{
		// Read-and-clear: this returns true once per batch of changes, then false until the next
		// change.
		if(m_bDataChanged)
		{
			m_bDataChanged = false;
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public bool IsDataValid()
	{
		return m_bHasData;
	}
	
	public List<PTLeaderboardUser> GetData()
	{
		return m_Data;
	}

	// Members - Public
	public string	m_strLeaderboardID			= "LB_DailyChallenge";
	public string	m_strPartitionName			= "date";
	/// <summary>
	/// Upper bound on kept rows, enforced by the trim in OnDataRecieved.
	/// </summary>
	public int		m_iMaxRecords				= 8;

	// Members - Protected
	protected bool							m_bHasData;
	protected bool							m_bDataChanged				= true;
	protected List<PTLeaderboardUser>		m_Data						= new List<PTLeaderboardUser>();
	protected string						m_strPartitionValue			= String.Empty;
	protected string						m_strFullLeaderboardID		= String.Empty;
	protected string						m_strRequestID				= String.Empty;
	protected EView							m_eView;
}

/// <summary>
/// Single leaderboard row. The placeholder UID and name remain when the response lacks userId or
/// userName, and the level defaults to 1.
/// </summary>
public class PTLeaderboardUser
{
	public long 												iRank;
	public long 												iScore;
	public bool													bIsLocalPlayer;
	public bool													bIsFriend;

	public int													iDefaultAvatar;
	public Texture2D											texAvatar;
	
	public string												strUID						= "NULL";
	public string												strDisplayName				= "UNKNOWN";
	public long													iLevel						= 1;
	public string												strFacebookID				= String.Empty;
	public string												strGameCenterID				= String.Empty;
}
