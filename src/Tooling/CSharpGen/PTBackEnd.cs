using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System;
using System.Text;
using System.Globalization;


/// <summary>
/// Static front for the backend; all state is static and this single component exists so Unity
/// calls Update and OnApplicationPause, which tick the stats, time, rewards and friends services.
/// </summary>
public class PTBackEnd : MonoBehaviour
{
	/************* Private *************/

	private static string		s_LogPrefix = "PTBackEnd";
	private static PTBackEnd	s_Instance = null;

	/// <summary>
	/// Stays true until the first successful authentication of this app session, so first-login
	/// stat sync runs once per session.
	/// </summary>
	private static bool			s_bFirstLogIn = true;             // Is this a new or existing user
	private static bool			s_bLoginRequested = false;        // Has the user trying to login via the UI (or logged in automatically at app startup)
	/// <summary>
	/// Starts far in the past so the first reconnect check passes at once.
	/// </summary>
	private static DateTime     s_NextConnectAttemptTime = new DateTime(2000, 1, 1);        // The prev time we attempted to connect
	private static DateTime     s_NextLoginAttemptTime = new DateTime(2000, 1, 1);			// The prev time we attempted to login
	private static int			s_iNumLoginAttempts = 0;
	/// <summary>
	/// Automatic login requests stop once s_iNumLoginAttempts reaches this.
	/// </summary>
	private static int			s_iMaxLoginAttempts = 3;             // Max number of times should try and login each time R.T. without success
	private static bool			s_bIsSupported = false;				// Is the backend enabled
	
	// Global Challenge Manager
	private static bool			s_bGlobalChallengeEnabled = false;   // Is the global challenge enabled, based on number of zombies killed

	// User info
	private static bool			s_bIsLoggedIn = false;				// Is this device logged in
	private static bool			s_bHasBeenLoggedIn = false;			// If lost connection, it will try and relogin using these credentials
	private static bool			s_bConnectedViaFB = false;			// Connected to GS via facebook
	private static bool			s_bIsAnonymous = false;				// Is the user connected anonymously (no FB, or Game Center login)
	private static int			s_iNumAuthAttempts = 0;				// The number of times GS has been autheticated over this app session
	private static float        s_fUserNameUpgradeCheckTimer = 0.0f;// Timer to decide when to next check to see if we can upgrade an anonymous username
    private const float         c_fUserNameUpgradeCheckFreq = 30.0f;// How often to check for user name upgrade - 30 seconds
	private static string       s_strUserDisplayName	= "[UNINITIALIZED]";// The users display name
	private static string       s_strUserID				= "[UNINITIALIZED]";// The users unique user ID
	private const string        c_AnonymousDisplayName	= "Agent #";		// The user name prefix when anonymous

	private static PTBackEndStats	 s_BackEndStats = new PTBackEndStats();		// Backend stat management class
	private static PTBackEndFriends  s_BackEndFriends = new PTBackEndFriends();	// Backend friend management class
	private static PTBackEndTime	 s_BackEndTime = new PTBackEndTime();	    // Backend time sync management class
	private static PTBackEndRewards  s_BackEndRewards = new PTBackEndRewards();	// Backend rewards management class
	private bool pushDeviceTokenSent = false;

	private static bool s_bRequestUpdateDailyChallengeState = true;
	private static bool s_bRequestUpdateCoopChallengeState = true;
	private static int s_iRequestUpdateCoopChallengeScore = 0;
	private static int s_iRequestUpdateCoopChallengeIdx = 0;
	public static void Log(string strString = "")
	{
		Debug.Log(strString);
	}
	
	/// <summary>
	/// Repeated calls reuse the existing component, so there is only ever one PTBackEnd GameObject.
	/// </summary>
	private static void CreateInstance()
	{
		if(s_Instance == null)
		{
			GameObject go = new GameObject("[PTBackEnd]");
			s_Instance = go.AddComponent<PTBackEnd>();
		}
	}
	
	/// <summary>
	/// The instance must exist before SetRefreshRates is called on it; until Init has run the
	/// interval table is null and GetRefreshInterval throws.
	/// </summary>
	public static void Init()
	{
		// If the server settings file hasn't been loaded, then default values will be used
		if(!PTServerSettings.GetInstance().HasSettings())
		{
			Debug.Log("Server settings not available - defaults will apply");
		}
		
		CreateInstance();
		s_Instance.SetRefreshRates();
	}
	
	private static Texture2D[]		s_aMedalTextures = null;

	private static TimeSpan[] s_aStateRefreshIntervals = null;
	/// <summary>
	/// Each value indexes s_aStateRefreshIntervals and Count sizes it, so Count must stay last and
	/// every new value needs an entry in SetRefreshRates.
	/// </summary>
	public enum	ERefreshInterval
	{
		RetryConnect,
		RetryLogin,
		FriendsList,
		Rewards,
		RewardsFrequent,
		ZombieKillCount,
		CoopChallengeState,
		DailyChallengeState,
		AvatarRequest,
		Count
	}

	public enum GameSparksActivationStatus
	{
		Unset,
		Active,
		Blocked_FromServerSettings,
		Blocked_FromUpdate,
		Blocked_FromProgress,
		Blocked_FromCheating,
		Blocked_FromJailBreak
	}

    public GameSparksActivationStatus gameSparksActivationStatus = GameSparksActivationStatus.Active;

	private void SetRefreshRates()
	{
		// Any slot not assigned below keeps TimeSpan.Zero.
		s_aStateRefreshIntervals = new TimeSpan[(int)ERefreshInterval.Count];
		
		// Server settings
		s_aStateRefreshIntervals[(int)ERefreshInterval.RetryConnect] 		= PTServerSettings.GetInstance().GetTimeSpan("RetryConnect.RefreshTimeSpan", new TimeSpan(0, 0, 15));
		s_aStateRefreshIntervals[(int)ERefreshInterval.RetryLogin] 			= PTServerSettings.GetInstance().GetTimeSpan("RetryLogin.RefreshTimeSpan", new TimeSpan(0, 0, 30));
		s_aStateRefreshIntervals[(int)ERefreshInterval.FriendsList] 		= PTServerSettings.GetInstance().GetTimeSpan("FriendsList.RefreshTimeSpan", new TimeSpan(0, 15, 0));
		s_aStateRefreshIntervals[(int)ERefreshInterval.Rewards] 			= PTServerSettings.GetInstance().GetTimeSpan("Rewards.RefreshTimeSpan", new TimeSpan(0, 10, 0));
		s_aStateRefreshIntervals[(int)ERefreshInterval.ZombieKillCount] 	= PTServerSettings.GetInstance().GetTimeSpan("GlobalZombieKillCount.RefreshTimeSpan", new TimeSpan(0, 1, 0));
		s_aStateRefreshIntervals[(int)ERefreshInterval.CoopChallengeState] 	= PTServerSettings.GetInstance().GetTimeSpan("CoOpChallenge.RefreshTimeSpan", new TimeSpan(0, 0, 30));
		s_aStateRefreshIntervals[(int)ERefreshInterval.DailyChallengeState] = PTServerSettings.GetInstance().GetTimeSpan("DailyChallenge.RefreshTimeSpan", new TimeSpan(0, 0, 30));
		s_aStateRefreshIntervals[(int)ERefreshInterval.AvatarRequest] 		= PTServerSettings.GetInstance().GetTimeSpan("AvatarRequest.RefreshTimeSpan", new TimeSpan(0, 2, 0));
		
		// RewardsFrequent gets no minimum below, so a server value is used as given.
		s_aStateRefreshIntervals[(int)ERefreshInterval.RewardsFrequent] 	= PTServerSettings.GetInstance().GetTimeSpan("RewardsFrequent.RefreshTimeSpan", new TimeSpan(0, 0, 30));
		
		// Floors clamp server values upwards, e.g. a 2 second RetryConnect from settings becomes 5
		// seconds; larger values are kept.
		SanityCheckRefreshRate(ERefreshInterval.RetryConnect, 			new TimeSpan(0, 0, 5));
		SanityCheckRefreshRate(ERefreshInterval.RetryLogin, 			new TimeSpan(0, 0, 10));
		SanityCheckRefreshRate(ERefreshInterval.FriendsList, 			new TimeSpan(0, 2, 0));
		SanityCheckRefreshRate(ERefreshInterval.Rewards, 				new TimeSpan(0, 2, 0));
		SanityCheckRefreshRate(ERefreshInterval.ZombieKillCount, 		new TimeSpan(0, 0, 15));
		SanityCheckRefreshRate(ERefreshInterval.CoopChallengeState, 	new TimeSpan(0, 0, 15));
		SanityCheckRefreshRate(ERefreshInterval.DailyChallengeState, 	new TimeSpan(0, 0, 15));
		SanityCheckRefreshRate(ERefreshInterval.AvatarRequest, 			new TimeSpan(0, 0, 30));
	}
	
	/// <summary>
	/// Only raises an interval to the floor, never lowers it.
	/// </summary>
	private void SanityCheckRefreshRate(ERefreshInterval eRefresh, TimeSpan ts)
	{
		if(s_aStateRefreshIntervals[(int)eRefresh] < ts)
		{
			s_aStateRefreshIntervals[(int)eRefresh] = ts;
		}
	}
	
	public static TimeSpan GetRefreshInterval(ERefreshInterval eType)
	{
		return s_aStateRefreshIntervals[(int)eType];
	}

	// Use this for initialization
	void Start()
	{
	}
	
	// Is the backend supported right now?
	public static bool IsSupported()
	{
		return s_bIsSupported;
	}

	// Sets whether the backend is supported. Useful to disable for testing
	public static void SetSupported(bool bSupported)
	{
		s_bIsSupported = bSupported;
	}

	public static bool ShouldEnableGameSparks()
	{
		return false;
	}

	/// <summary>
	/// Acts only when support changes; when enabled on app startup the login request is left to be
	/// made later rather than here.
	/// </summary>
	public static void UpdateBackEndSupported(bool bOnAppStartup = false)
	{
		bool bOldSupport = IsSupported();
		bool bNewSupport = ShouldEnableGameSparks();
		
		if(bNewSupport && !bOldSupport)
		{
			SetSupported(true);
			Init();
			// Request back end login unless we have just loaded the app (login will be lazy during the main menu)
			if(!bOnAppStartup)
			{
				RequestLogin();
			}
		}
		else if(!bNewSupport && bOldSupport)
		{
			if(IsLoggedIn())
			{
			}
			// Disable the backend
			SetSupported(false);
		}
	}

	public static void GameSparksPushRegistrationRequest (string deviceToken)
	{
		if (IsLoggedIn () && IsSupported ()) {
			UnityEngine.Debug.Log ("gs Sending Device APN Token to GameSparks value : " + deviceToken); 
			PTNotifications.SetCachedDeviceToken (deviceToken);
		}
	}

	/// <summary>
	/// True once logged in, supported and a non-empty cached device token exists; Update stores the
	/// result so the check stops after the first success.
	/// </summary>
	private static bool GameSparksPushRegistrationRequest(){
		bool success = false;
		if (IsLoggedIn () && IsSupported ()) {
			
			if (!string.IsNullOrEmpty(PTNotifications.GetCachedDeviceToken())){
			    string deviceToken = PTNotifications.GetCachedDeviceToken();
				if (!string.IsNullOrEmpty(deviceToken)) {
					UnityEngine.Debug.Log ("gs Sending Device APN Token to GameSparks value : " + deviceToken);
					PTNotifications.SetCachedDeviceToken(deviceToken);
		            success = true;
				}else if(!string.IsNullOrEmpty(PTNotifications.GetCachedDeviceToken())){
					UnityEngine.Debug.Log ("Sending cached Device APN Token to GameSparks- value from notificationservices in: " + PTNotifications.GetCachedDeviceToken());
					success = true;
				}
				
			}else if(!string.IsNullOrEmpty(PTNotifications.GetCachedDeviceToken())){
				success = true;
			}
		}
		return success;
	}

	// Request a connection/login to backend
	public static void RequestLogin()
	{
		s_bLoginRequested = true;
	}

	private static void AttemptLogin()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if(IsSupported ())
		{
			// Determine whether we should be checking for a GS reconnect
			if(s_bHasBeenLoggedIn && PTInternet.IsConnected() && DateTime.UtcNow > s_NextConnectAttemptTime)
			{
				Debug.Log("Attempting to reconnect to GS!");
				
				// Update next login retry time based on refresh settings		
				s_NextConnectAttemptTime = DateTime.UtcNow + GetRefreshInterval(ERefreshInterval.RetryConnect);
			}
			
			// Determine whether we need to login
			if(s_bLoginRequested)
			{
			}
			else if(DateTime.Now > s_NextLoginAttemptTime && s_iNumLoginAttempts < s_iMaxLoginAttempts) // Maximim of N automatic login requests before the system is disabled
			{
				// Automatic requests are capped at s_iMaxLoginAttempts (3) so a failing login does
				// not repeat forever.
				RequestLogin();
			}
			
			// Update this backend an all its services
			s_BackEndStats.Update();
			s_BackEndTime.Update();
			s_BackEndRewards.Update();
		}
		
		// IsLoggedIn is false while unsupported, so this block also needs the backend to be
		// supported.
		if(IsLoggedIn())
		{
			s_BackEndFriends.Update();
			
			// Attempt to upgrade user name
			if(s_bIsAnonymous)
			{
				// The timer starts at 0, so the first anonymous frame checks at once, then every
				// 30 seconds.
				s_fUserNameUpgradeCheckTimer -= Time.deltaTime;
				if(s_fUserNameUpgradeCheckTimer < 0.0f)
				{
					s_fUserNameUpgradeCheckTimer = c_fUserNameUpgradeCheckFreq;
					CheckForUserNameUpgrade();
				}
			}
			
			// Refresh daily/coop challenge states
			if(s_bRequestUpdateDailyChallengeState && IsSyncedTimeValid())
			{
				// Waits for a valid synced time; clearing the flag afterwards means one request
				// per RequestUpdateDailyChallengeState call.
				UpdateDailyChallengeState();
				s_bRequestUpdateDailyChallengeState = false;
			}
			
			if(s_bRequestUpdateCoopChallengeState && IsSyncedTimeValid())
			{
				GameDataCoopChallenge coopData = GameData.GetInstance().GetCoopData();
				// With no active co-op challenge only a refresh (0 events) is sent and the
				// accumulated count is dropped below.
				if(!coopData.IsChallengeActive(false))
				{
					UpdateCoopChallengeState(0);
				}
				else
				{
					UpdateCoopChallengeState(s_iRequestUpdateCoopChallengeScore);
				}
				
				// Reset after sending so the same events are not sent twice.
				s_iRequestUpdateCoopChallengeScore = 0;
				s_bRequestUpdateCoopChallengeState = false;
			}
			// Once true it is never retried for this component.
			if(!pushDeviceTokenSent){
				pushDeviceTokenSent = GameSparksPushRegistrationRequest();
			}
		}
	}

	/// <summary>
	/// A "userId" key is the only test of success; its absence is treated as failed authentication.
	/// </summary>
	private static void OnGSAuthenticated(IDictionary<string, object> response)
	{
		// Check for validity
		if(response.ContainsKey("userId"))
		{
			// Logged in OK!
			s_bIsLoggedIn = true;
			s_bHasBeenLoggedIn = true;

            if(response.ContainsKey("displayName"))
			{
				s_strUserDisplayName = (string) response["displayName"];
			}
			else
			{
				// With no display name from the server a generated one is used at once and a
				// rename is requested.
				s_strUserDisplayName = GenerateDisplayName();
				RequestChangeDisplayName(s_strUserDisplayName);
			}

			// A non-string "userId" value throws InvalidCastException.
			s_strUserID = (string) response["userId"];

			Log("Authenticated as '" + s_strUserDisplayName + "' (UID:" + s_strUserID + ")");
			s_iNumAuthAttempts = 0;
			
			// Only sync award stats once (when the login count is equal to one)
			if(s_bFirstLogIn)
			{
				// Runs once per app session, since the flag is static and never set back to true.
				s_BackEndStats.OnFirstLogin();
			   	s_bFirstLogIn = false;
			}
		
			// Sync time
			CheckTime();
			// On initial login an invalid name is replaced with a generated one before the
			// anonymous check.
			CheckForUserNameUpgrade(true);
			RequestUpdateCoopChallengeState();
			
			// Refresh friend's list
			s_BackEndFriends.RefreshFriendsList(false);
			
			// Once-off score sync to GS leaderboards
			GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
			if(!playerData.HasSyncedGSScores())
			{
				// The flag is set only after SyncGSScores returns, so if it throws the sync is
				// tried again on the next login.
				SyncGSScores();
				playerData.SetSyncedGSScores();
			}
			
			// Set GS player language
			SetGameSparksLanguage();
			SetGameSparksPlayerActive();
		}
		else
		{
			s_bIsLoggedIn = false;
			Log("Authentication failed");

			// Check for a possible FB auth timing window pre cache
            if(s_bConnectedViaFB && s_iNumAuthAttempts < 2)
			{
				// Retries only for Facebook logins and only while fewer than 2 auth attempts are
				// counted.
				RequestLogin();
            }
			
		}
	}

    private static void SetGameSparksLanguage()
    {
        SystemLanguage sysLang = Application.systemLanguage;
        string lang = PTLocalisation.GetLanguageCode(sysLang);

    }

	private static void SetGameSparksPlayerActive()
	{
		
	}

	/// <summary>
	/// Only the last requested name is held; OnDisplayNameChanged copies it into the display name.
	/// </summary>
	public static void RequestChangeDisplayName(string strNewName)
	{
		s_tmpDisplayName = strNewName;
	}
	
	private static void OnDisplayNameChanged(IDictionary<string, object> response)
	{
		s_strUserDisplayName = s_tmpDisplayName;
	}
	static string s_tmpDisplayName = string.Empty;

	/// <summary>
	/// Random.Range on ints excludes the maximum, so the suffix is 0 to 99998, padded to five
	/// digits: 42 gives "Agent #00042".
	/// </summary>
	private static string GenerateDisplayName()
	{
		string name = GetSocialNetworkName();
		if (name != null) {
			return name;
		} else {
			int rnd = UnityEngine.Random.Range (0, 99999);	
			return string.Format ("{0}{1}", c_AnonymousDisplayName, rnd.ToString ("D5"));
		}

	}
	
	public static string GetSocialNetworkName()
	{
		return null;
	}
	
	// Needs to replicate the server side validation
	public static bool	ValidateUserName(string strName)
	{
		if(strName == null)
		{
			return false;
		}
		
		string strLower = strName.ToLower();
		string strValidChars = " 0123456789abcdefghijklmnopqrstuvwxyz-+=!()#*.,;:àèìòùáéíóúëïüâêîôûçßäöü¡¿ñ";
		for(int i = 0 ; i < strName.Length ; ++i)
		{
			if(!strValidChars.Contains(strLower[i].ToString()))
			{
				return false;
			}
		}
		
		return true;
	}

	// Check username validity and try to upgrade
	private static void CheckForUserNameUpgrade(bool bInitialLogin = false)
	{
		// On initial login check if we need to auto generate a name (player has no fb/gc login)
		if(bInitialLogin && !ValidateUserName(s_strUserDisplayName))
		{
			RequestChangeDisplayName(GenerateDisplayName());
			return;
		}
		
		// Attempt to update from auto generated name
		if(s_strUserDisplayName.Contains(c_AnonymousDisplayName))
		{
			// GUID name, see if it can be upgraded
			s_bIsAnonymous = true;
			
			string strName = GetSocialNetworkName();
			if(strName != null)
			{
				RequestChangeDisplayName(strName);
			}
		}
		else
		{
			// Normal name deselect anonymous mode
			s_bIsAnonymous = false;
		}
	}
	
	/// <summary>
	/// Returns false while unsupported even if s_bIsLoggedIn is still true from an earlier login.
	/// </summary>
	public static bool IsLoggedIn()		 
	{ 
		if(!IsSupported())
		{
			return false;
		}
		return s_bIsLoggedIn; 
	}
	
	public static bool IsUsingFacebook()	
	{ 
		if(!IsSupported())
		{
			return false;
		}
		return s_bConnectedViaFB; 
	}

	public static string GetUserID()	 
	{ 
		return s_strUserID;	
	}
	public static string GetUserDisplayName() 
	{ 
		return s_strUserDisplayName; 
	}
	public static string GetUserFacebookID()
	{
		return String.Empty; 
	}
	public static string GetUserGameCenterID()
	{
		return String.Empty; 
	}

	public static string GetLoginType()
	{
		return "Device";
	}
	
	public static void DisplayGenericNetworkError()
	{
		string msg = Text.Get("STR_NETWORKPROBLEM_GENERIC");
		string title = Text.Get("STR_NETWORKPROBLEM");
		UIScreen_Dialog_MessageBox.GetInstance().ShowMessageBox(title, msg, EMessageBoxButtons.OkOnly, null, SoundManager.ESound.UI_Navigate);
	}
	// ############################ Stats access ############################ //
	
	public static void RecordZombiesKilled(int iCount)
	{
		// Kills are dropped, not queued, while the backend is unsupported.
		if(IsSupported() == true)
		{
			s_BackEndStats.RecordZombiesKilled(iCount);
		}
	}

	public static PTBackEndStats GetStats()
	{
		return s_BackEndStats;
	}
	
	public static PTBackEndFriends GetFriends()
	{
		return s_BackEndFriends;
	}
	
	public static PTBackEndRewards GetRewards()
	{
		return s_BackEndRewards;
	}
	
	public static PTBackEndTime GetTime()
	{
		return s_BackEndTime;
	}
	
	public static void CheckTime()
	{
		s_BackEndTime.CheckTime();
	}
	
	public static bool IsSyncedTimeValid()
	{
		return s_BackEndTime.IsSyncedTimeValid();
	}
	
	//########## App Suspend/Restore handling	


	// Pause/Restore only Android
	void OnApplicationPause(bool bPaused)
	{
		// On resume, reconnect is delayed 5 seconds and the co-op state is queued for refresh; on
		// pause the time check is invalidated so the synced time is checked again.
		if(!bPaused)
		{
			// Now that we are back in the game - connect to the backend again
			s_NextConnectAttemptTime = DateTime.UtcNow + new TimeSpan(0, 0, 5);
			CheckTime();
			RequestUpdateCoopChallengeState();
		}
		else
		{
			s_BackEndTime.InvalidateTimeCheck();
		}
	}
	
	//########## Avatars

	public static Texture2D GetDefaultAvatar(int iIndex)
	{
		return GameData.GetInstance().GetPlayerData().GetAvatarImage(iIndex);
	}
	
	//########## Popup notifiers
	
	public static void DisplayNotificationPopups()
	{
		s_BackEndFriends.DisplayScoreBeatenPopups();
		GameData.GetInstance().GetCoopData().DisplayProgressPopup();
	}
	
	//########## Leaderboard Progress C.F. Score
	
	public static void PostProgressUpdate()
	{
		if(IsLoggedIn ())
		{
		}
	}
	
	private static void	OnUpdatedProgress(IDictionary<string, object> response)
	{
	}
	
	//########## Score submission (uses GS leaderboards)
	
	public static void PostScore(int iScore)
	{
		if(IsLoggedIn())
		{
			// Get list of friend UIDs
			List<string> liFriends = new List<string>();
			List<PTBackEndFriend> liAllFriends = s_BackEndFriends.GetFriends();
			foreach(PTBackEndFriend friend in liAllFriends)
			{
				liFriends.Add(friend.strUID);
			}
			
			// Gen short and long IDs
			GameDataChallenge currentChallenge = GameData.GetInstance().GetCurrentChallenge();
			string strChallengeID = currentChallenge.GetID();
			string strLeaderboardID = currentChallenge.GetNameID();

		}
	}

	private static void OnScorePosted(IDictionary<string, object> response)
	{
		// The response contains scriptData? we will name which friends scores we have just beaten
		if(!response.ContainsKey("error") && response.ContainsKey("scriptData"))
		{
			IDictionary<string, object> dict = (IDictionary<string, object>) response["scriptData"];
			if(dict.ContainsKey("friendsOvertaken"))
			{
				IList<object> list = dict["friendsOvertaken"] as IList<object>;
				foreach (object obj in list)
				{
					string strFriendUID = obj as string;
					if(strFriendUID != null)
					{
						// The same "challengeID" from scriptData is used for every overtaken
						// friend.
						string strChallengeID = PTBackEndUtil.GetString(dict, "challengeID", null);
						s_BackEndFriends.SetScoreBeat(strFriendUID, strChallengeID);
					}
				}
			}
		}
	}

	//########## Priority Mission cleared

	public static void PostPriorityMissionCleared()
	{
		if(IsLoggedIn())
		{
			string strChallengeID = GameData.GetInstance().GetCurrentChallenge().GetID();
		}
	}

	//######### Daily Challenge
	public static void PostDailyChallengeScore(int iScore)
	{
		if(IsLoggedIn())
		{
			// Always use server date to protect againt time cheats
			string strDate = GameData.GetInstance().GetDailyData().GetCurrentDateInLBFormat();
			
			// Get list of friend UIDs
			List<string> liFriends = new List<string>();
			List<PTBackEndFriend> liAllFriends = s_BackEndFriends.GetFriends();
			foreach(PTBackEndFriend friend in liAllFriends)
			{
				liFriends.Add(friend.strUID);
			}
			
			// Gen short and long IDs
			GameDataChallenge currentChallenge = GameData.GetInstance().GetCurrentChallenge();
			string strChallengeID = currentChallenge.GetID();
			string strLeaderboardID = currentChallenge.GetNameID();
		}
	}
	
	private static void OnDailyChallengeScorePosted(IDictionary<string, object> response)
	{
		if(!response.ContainsKey("error") && response.ContainsKey("scriptData"))
		{
			IDictionary<string, object> dict = (IDictionary<string, object>) response["scriptData"];
			// Missing keys read as 0.
			int iPlayerScore = PTBackEndUtil.GetInt(dict, "dcScore", 0);
			int iPlayerRank = PTBackEndUtil.GetInt(dict, "dcRank", 0);
			int iTotalNumberOfEntries = PTBackEndUtil.GetInt(dict, "dcNumEntries", 0);
			GameData.GetInstance().GetDailyData().OnProgressRecieved(iPlayerScore, iPlayerRank, iTotalNumberOfEntries);
		}
	}
	
	// if iEventCount is > 0 the server will update progress, else this is a refresh 
	public static void UpdateCoopChallengeState(int iEventCount = 0)
	{
		if(IsLoggedIn())
		{
			int iThisIndex = GameData.GetInstance().GetCoopData().GetCurrentChallengeIndex();
			
			if(iEventCount > 0)
			{
				// Get list of friend UIDs
				List<string> liFriends = new List<string>();
				List<PTBackEndFriend> liAllFriends = s_BackEndFriends.GetFriends();
				foreach(PTBackEndFriend friend in liAllFriends)
				{
					liFriends.Add(friend.strUID);
				}
				
				// Gen short and long IDs
				GameDataChallenge currentChallenge = GameData.GetInstance().GetCurrentChallenge();
				string strChallengeID = currentChallenge.GetID();
				string strLeaderboardID = currentChallenge.GetNameID();

			}
		}
	}
	
	// Gets called from event increments (whilst playing the game) on the main thread - to fire off real requests use the other method
	public static void RequestUpdateCoopChallengeState(int iEventCount = 0)
	{
		int iThisIndex = GameData.GetInstance().GetCoopData().GetCurrentChallengeIndex();
		
		s_bRequestUpdateCoopChallengeState = true;
		
		if(iThisIndex != s_iRequestUpdateCoopChallengeIdx)
		{
			s_iRequestUpdateCoopChallengeIdx = iThisIndex;
			s_iRequestUpdateCoopChallengeScore = iEventCount;
		}
		else
		{
			s_iRequestUpdateCoopChallengeScore += iEventCount;
		}
	}
	
	public static void OnGotCoopChallengeState(IDictionary<string, object> response)
	{
		if(!response.ContainsKey("error") && response.ContainsKey("scriptData"))
		{
			IDictionary<string, object> dict = (IDictionary<string, object>) response["scriptData"];
			
			// Missing keys keep these defaults: 0, empty or false.
			GameDataCoopChallengeState dcState = default(GameDataCoopChallengeState);
			
			dcState.iCoopChallengeIdx = PTBackEndUtil.GetInt(dict, "challengeIdx", 0);
			dcState.strChallengeID = PTBackEndUtil.GetString(dict, "challengeId", string.Empty);
			string strStartDate = PTBackEndUtil.GetString(dict, "startDate", string.Empty);
			string strEndDate = PTBackEndUtil.GetString(dict, "endDate", string.Empty);
			dcState.iCurrentSeed = PTBackEndUtil.GetInt(dict, "seed", 0);
			dcState.iEventCount = PTBackEndUtil.GetInt(dict, "eventCount", 0);
			dcState.iEventsNeeded = PTBackEndUtil.GetInt(dict, "eventsNeeded", 0);
			dcState.bPrevChallengeEnabled = PTBackEndUtil.GetBool(dict, "prevActive", false);
			dcState.bIsChallengeActive = PTBackEndUtil.GetBool(dict, "active", false);
			dcState.iPlayerScore = PTBackEndUtil.GetInt(dict, "playerScore", 0);
			dcState.iPlayerRank = PTBackEndUtil.GetInt(dict, "playerRank", 0);
			dcState.iTotalRanked = PTBackEndUtil.GetInt(dict, "numLeaderboardEntries", 0);
			dcState.eType = GameDataCoopChallengeType.Count;
			
			// Both dates must match the exact pattern with a literal T and no zone; if either
			// fails to parse, the challenge is marked inactive.
			if(!DateTime.TryParseExact(strEndDate, "yyyy-MM-dd\\THH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dcState.dtChallengeEndTime) ||
				!DateTime.TryParseExact(strStartDate, "yyyy-MM-dd\\THH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dcState.dtChallengeStartTime))
			{
				dcState.bIsChallengeActive = false;
			}
			else
			{
				Log("Got Co-op challenge state, EndTime = " + dcState.dtChallengeEndTime.ToString());
			}
		}
	}
	
	public static void UpdateDailyChallengeState()
	{
		if(IsLoggedIn())
		{
			int iChallengeIdx = GameData.GetInstance().GetCoopData().GetCurrentChallengeIndex();
		}
	}
	
	public static void RequestUpdateDailyChallengeState()
	{
		s_bRequestUpdateDailyChallengeState = true;
	}
	
	public static void OnGotDailyChallengeState(IDictionary<string, object> response)
	{
		if(!response.ContainsKey("error") && response.ContainsKey("scriptData"))
		{
			IDictionary<string, object> dict = (IDictionary<string, object>) response["scriptData"];
			
			// Set the state-driving data able to load/synch daily challenge
			GameDataDailyChallenge dailyGameData = GameData.GetInstance().GetDailyData();
			GameDataDailyChallengeState dailyGSData = default(GameDataDailyChallengeState);
			
			dailyGSData.iPlayerScore = PTBackEndUtil.GetInt(dict, "dcScore", 0);
			dailyGSData.iPlayerRank = PTBackEndUtil.GetInt(dict, "dcRank", 0);
			dailyGSData.iTotalRanked = PTBackEndUtil.GetInt(dict, "dcNumEntries", 0);
			dailyGSData.bIsChallengeActive = PTBackEndUtil.GetBool(dict, "active", false);
			dailyGSData.iSeed = PTBackEndUtil.GetInt(dict, "seed", 0);
			dailyGSData.strDate = PTBackEndUtil.GetString(dict, "dateString", string.Empty);
			string strEndTime = PTBackEndUtil.GetString(dict, "endDate", string.Empty);
			// End date uses the T pattern, while "dateString" must be exactly eight digits, day,
			// month, year.
			if(!DateTime.TryParseExact(strEndTime, "yyyy-MM-dd\\THH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dailyGSData.dtEndTime) ||
				!DateTime.TryParseExact(dailyGSData.strDate, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dailyGSData.dtDate))
			{
				dailyGSData.bIsChallengeActive = false;
			}
			
			// Clear/default daily challenge data (keep best scores etc)
			dailyGameData.ResetAllowedContent();

			// Lists of missions & weapons that are permitted for todays DC
			int iNumLoaded = 0;
			int iNumWeaponsLoaded = 0;
			
			List<string> missionIDs = PTBackEndUtil.GetStringList(dict, "missions");
			foreach(string strChID in missionIDs)
			{
				// Lookup the challenge in the game data
				GameDataChallenge gameChallenge = GameData.GetInstance().FindChallengeByID(strChID, false);
				if(gameChallenge != null)
				{
					dailyGameData.AddAllowedChallenge(gameChallenge);
					++iNumLoaded;
				}
				else // Failover invalid game content (some missing levels/missions)
				{
					Debug.Log("Daily Challenge: '" + strChID + "' not found, disabling challenge!");
					dailyGSData.bIsChallengeActive = false;
				}
			}
			
			if(dict.ContainsKey("weapons"))
			{
				IList<object> listKeys = dict["weapons"] as IList<object>;
				foreach(object obj in listKeys)
				{
					IDictionary<string, object> weaponsByClassDict = obj as IDictionary<string, object>;
					if(weaponsByClassDict != null)
					{
						string strClassType = PTBackEndUtil.GetString(weaponsByClassDict, "class", string.Empty);
						List<string> weaponIDs = PTBackEndUtil.GetStringList(weaponsByClassDict, "weapons");
						
						EWeaponClass eWeaponClassType = EWeaponClass.Count;
						// Class names are matched case-sensitively against enum names; Count means
						// no match was found.
						for(int eWpnCls = 0 ; eWpnCls < (int)EWeaponClass.Count ; ++eWpnCls)
						{
							if(((EWeaponClass)eWpnCls).ToString() == strClassType)
							{
								eWeaponClassType = (EWeaponClass)eWpnCls;
							}
						}
						
						if(eWeaponClassType == EWeaponClass.Count)
						{
							Debug.Log("Daily Challenge: Weapon class '" + strClassType + "' not found, disabling challenge!");
							dailyGSData.bIsChallengeActive = false;
							// An unknown class skips only its own weapon list.
							continue;
						}
						
						foreach(string strID in weaponIDs)
						{
							// Lookup the weapon in the game data
							GameDataStoreWeaponItem gameData = GameData.GetInstance().GetStoreData().GetWeapon(strID);
							if(gameData != null)
							{
								dailyGameData.AddAllowedWeapon(eWeaponClassType, gameData);
								++iNumWeaponsLoaded;
							}
							else // Failover invalid game content (some missing levels/missions)
							{
								Debug.Log("Daily Challenge: Weapon '" + strID + "' not found, disabling challenge!");
								dailyGSData.bIsChallengeActive = false;
							}
						}
					}
				}
			}
		}
	}
	
	// ########################  Global sync ######################################################## //
	
	private static void SyncGSScores()
	{
		GameData gameData = GameData.GetInstance();

		int iScoreSyncCount = 0;

		IList<object> allScores = new List<object>();
		
		for(int iArea = 0 ; iArea < gameData.GetNumAreas() ; iArea++)
		{ 
			GameDataArea area = gameData.GetArea(iArea);
			
			for(int iLevel = 0 ; iLevel < area.GetNumLevels() ; iLevel++)
			{ 
				GameDataLevel level = area.GetLevel (iLevel);

				for(int iChallenge = 0 ; iChallenge < level.GetNumChallenges() ; iChallenge++)
				{
					GameDataChallenge challenge = level.GetChallenge(iChallenge);
					
					if(challenge.GetGameMode() == EGameMode.ShootingGallery && challenge.IncludeInMissionTotals())
					{
						int iScore = challenge.GetBestScore();
						if(iScore > 0 && iScore < 750000)
						{
							++iScoreSyncCount;
							
							IDictionary<string, object> scoreAndId = new Dictionary<string, object>();
							scoreAndId["ch"] = challenge.GetID();
							scoreAndId["sc"] = iScore;
							
							allScores.Add(scoreAndId);
						}
					}
				}
			}
		}
		
		if(iScoreSyncCount > 0)
		{
		}
	} 
}
