using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Counts app starts, estimated sessions and active play time, and sends analytics events. The
/// static getters return zero or TimeSpan.Zero until Start has set s_Instance.
/// </summary>
public class PTAnalytics : MonoBehaviour
{
	//debug logging
	public static void Log(string strString = "")
	{
	}
	
	// Events
	
	// Converted Vars
	
	private DateTime m_StartTime;
	private DateTime m_PauseTime;
	private int m_iPauses;
	private bool m_bPaused;
	
	// How many times the app has been started
	private static int s_iAppStarts = 0;
	// Estimated sessions are incremented on every start, and every time a pause has lasted more than 60 seconds (see Start() and OnApplicationPause())
	private static int s_iEstSessions = 0;
	/// <summary>
	/// A resume counts as a new session only when the pause lasted strictly longer than this. A
	/// pause of exactly 60 seconds does not count.
	/// </summary>
	private int m_iMaxPauseDuringSession = 60; // 60 seconds of pause means the player has moved to a new session
	// How much time the player has spent in the game overall (in ticks)
	private static TimeSpan s_TotalActiveTime = new TimeSpan(0);
	// Used to check that only one instance is created
	private int m_iInstantiations;
	
	// Static pointer to this instance, used when later accessing public data.
	private static PTAnalytics s_Instance = null;
	
	/// <summary>
	/// Returns 0 until Start has run, even if Load has already read a saved count.
	/// </summary>
	public static int GetNumAppStarts()
	{
		if (s_Instance == null) return 0;
		
		return s_iAppStarts;
	}
	
	public static int GetNumEstSessions()
	{
		if (s_Instance == null) return 0;
		
		return s_iEstSessions;
	}
	
	public static TimeSpan GetTimeSinceAppStart()
	{
		if (s_Instance == null) return TimeSpan.Zero;
		
		// Generate a duration since the app has started
		return DateTime.UtcNow - s_Instance.m_StartTime;
	}
	
	public static TimeSpan GetTotalActiveTime()
	{
		if (s_Instance == null) return TimeSpan.Zero;
		
		return s_TotalActiveTime;
	}
	
	void Start()
	{
		Log("instantiations " + m_iInstantiations);
		m_iInstantiations++;
		DebugUtil.Assert(m_iInstantiations == 1, "multiple instantiations " + m_iInstantiations);
		
		// Store the static pointer to this instance
		s_Instance = this;
		
		// Keeps this component, and its m_StartTime, alive across scene loads, so
		// GetTimeSinceAppStart is always measured from the first Start.
		DontDestroyOnLoad(this);
		
		// Create a randomised SubID, based on a hash of the device and current time
		string strSubID = MathUtil.Md5Sum(SystemInfo.deviceUniqueIdentifier + DateTime.Now.ToString());
		
		// The same SubID goes into both S_Start and S_Host, so the two events can be matched up.
		Dictionary<string, string> eventParams = new Dictionary<string, string>();
		eventParams.Add("DateFirstPlayed", GameData.GetInstance().GetDateTimeFirstPlayed().ToString("d"));
		eventParams.Add("VersionFirstPlayed", GameData.GetInstance().GetVersionFirstPlayed());
		eventParams.Add("CurrentVersion", PTVersionBinding.AppVersion);
		eventParams.Add("SubID", strSubID);
		
		m_StartTime = DateTime.UtcNow;
		
		// Both counters are incremented before they are added to the parameters, so S_Start
		// reports counts that include this start.
		s_iEstSessions++;
		s_iAppStarts++;
		
		eventParams.Add("AppStarts", s_iAppStarts.ToString());
		eventParams.Add("EstSessions", s_iEstSessions.ToString());
		eventParams.Add("TotalActiveTime", s_TotalActiveTime.TotalSeconds.ToString());
		
		if (PTCheatDetection.IsDeviceCracked())
		{
			LogEvent("S_Jailbroken");
		}
		
		if (Debug.isDebugBuild)
		{
			LogEvent("S_Developer");
		}
		
		// UJEvent sends each name at most once, so this fires only on the first start that records
		// it.
		UJEvent("J_01_Start");
		
		LogEventWithParameters("S_Start", eventParams);
		
		SendHostEvent(strSubID);

		GameData.GetInstance().SavePlayerData();
	}
	
	void Update()
	{
		// m_bPaused is set in OnApplicationPause, so time spent in the background is not added.
		if (!m_bPaused)
		{
			// Generate a duration in ticks since the last frame (supports both slow mo and speeded up time)
			TimeSpan deltaTime = TimeSpan.FromSeconds(RealTime.deltaTime);
			s_TotalActiveTime += deltaTime;
		}
	}
	
	void OnApplicationPause(bool bPaused)
	{
		
		// Create a randomised SubID, based on a hash of the device and current time
		string strSubID = MathUtil.Md5Sum(SystemInfo.deviceUniqueIdentifier.ToString() + DateTime.Now.ToString());
		
		Dictionary<string, string> eventParams = new Dictionary<string, string>();
		eventParams.Add("Paused", bPaused ? "1" : "0");
		
		// Get current menu system name
		UIScreen screen = UIScreenManager.GetInstance().GetCurrentScreen();
		eventParams.Add("UIScreen", (screen != null) ? screen.GetName() : "Null");
		
		eventParams.Add("SubID", strSubID);
		
		// Add global stats data
		eventParams.Add("TotalActiveTime", s_TotalActiveTime.TotalSeconds.ToString());
		eventParams.Add("EstSessions", s_iEstSessions.ToString());
		
		// Get total time since app was started
		TimeSpan timeSinceAppStart = DateTime.UtcNow - m_StartTime;
		eventParams.Add("TimeSinceAppStart", timeSinceAppStart.TotalSeconds.ToString());
		
		// Did we pause at all during this session?
		if (m_iPauses > 0)
		{
			// Get total time since the app was last paused
			TimeSpan timeSinceLastPause = DateTime.UtcNow - m_PauseTime;
			eventParams.Add("TimeSinceLastPause", timeSinceLastPause.TotalSeconds.ToString());
			
			// On resume, m_PauseTime is still the moment the pause began, so the gap is the pause
			// length. For example, a 90 second pause is more than 60, so EstSessions goes up by
			// one.
			if (!bPaused)
			{
				// Did we pause a long while ago? If so, count this as a new session!
				if (timeSinceLastPause.TotalSeconds > m_iMaxPauseDuringSession)
				{
					s_iEstSessions++;
					GameData.GetInstance().SavePlayerData();
				}
			}
			
		}
		
		LogEventWithParameters("S_Pause", eventParams);
		
		SendHostEvent(strSubID);
		
		// Updated after the event is logged, so TimeSinceLastPause above is measured from the
		// previous pause.
		m_bPaused = bPaused;
		
		if (bPaused)
		{
			m_iPauses++;
			m_PauseTime = DateTime.UtcNow;
		}
	}

	private void SendHostEvent (string subID)
	{
		Dictionary<string, string> eventParams = new Dictionary<string, string>();
		
		eventParams.Add("SubID", subID);
		eventParams.Add("TotalRamMB", SystemInfo.systemMemorySize.ToString());
		
		LogEventWithParameters("S_Host", eventParams);
	}

	public static void LogEvent(string strEventName)
	{
		Dictionary<string, string> eventParams = new Dictionary<string, string>();
		
		// UTC time in the same format that LogEventWithParameters adds.
		eventParams.Add("Time", DateTime.UtcNow.ToString("yyyyMMdd HH:mm:ss"));
		Umeng.Analytics.Event(strEventName, eventParams);
	}

	public static void LogEventWithParameters(string strEventName, Dictionary<string, string> eventParams)
	{
		// Up to 9 caller parameters. Time is added on top of them, making 10.
		DebugUtil.Assert(eventParams.Count <= 9, "too many parameters 9 + time is the current maximum.");
		
		Dictionary<string, string> workingParams = new Dictionary<string, string>();
		
		// A Time value supplied by the caller is kept. Otherwise the current UTC time is added.
		if (!eventParams.ContainsKey("Time"))
		{
			workingParams.Add("Time", DateTime.UtcNow.ToString("yyyyMMdd HH:mm:ss"));
		}
		
		foreach (KeyValuePair<string, string> kvp in eventParams)
		{
			workingParams.Add(kvp.Key, kvp.Value);
		}
		
		Log(strEventName);
		Umeng.Analytics.Event(strEventName, workingParams);
	}

	public static void UJEvent(string strEventName, Dictionary<string, string> eventParams = null)
	{
		// The record is what makes the event one-shot. Any later call with the same name returns
		// here.
		if (GameData.HasRecord("UJEvent." + strEventName)) return;
			
		GameData.SaveBool("UJEvent." + strEventName, true);
		
		if (eventParams == null)
		{
			LogEvent(strEventName);
		}
		else
		{
			LogEventWithParameters(strEventName, eventParams);
		}
		
		// Immediately save - UJ events are important...
		GameData.ConfirmSave();
	}
	
	public static bool HasFiredUJEvent(string strEventName)
	{
		if (GameData.HasRecord("UJEvent." + strEventName)) return true;
		
		return false;
	}
	
	public static void Load()
	{
		s_iAppStarts = GameData.LoadInt( "PTAnalytics.AppStarts", 0 );
		s_iEstSessions = GameData.LoadInt( "PTAnalytics.EstSessions", 0 );
		
		string strActiveTicks = GameData.LoadString( "PTAnalytics.TotalActiveTime", null );
		long activeTicks = 0;
		// A missing or empty string means zero ticks. A non-numeric string makes Convert.ToInt64
		// throw.
		if (strActiveTicks != null && strActiveTicks.CompareTo(string.Empty) != 0)
		{
			activeTicks = Convert.ToInt64(strActiveTicks);
		}
		
		// Save writes Ticks as a decimal string. For example, "600000000" reads back as 60
		// seconds.
		s_TotalActiveTime = TimeSpan.FromTicks(activeTicks);
	}
	
	public static void Save()
	{
		GameData.SaveInt("PTAnalytics.AppStarts", s_iAppStarts);
		GameData.SaveInt("PTAnalytics.EstSessions", s_iEstSessions);
		GameData.SaveString("PTAnalytics.TotalActiveTime", s_TotalActiveTime.Ticks.ToString());
	}
	
	/// <summary>
	/// Moves each listed UJEvent flag that exists into the new save and deletes its PlayerPrefs
	/// key. Names not in this list are left untouched.
	/// </summary>
	public static void MigrateToSaveGameV6(PTKeyValueStoreSaveGame newSave)
	{
		string[] strRecordNames = {	"UJEvent.J_01_Start", 
									"UJEvent.J_04_FELoaded", 
		"UJEvent.J_05_ClickFirstButton", 
		"UJEvent.J_06_ClickBeginMission", 
		"UJEvent.J_07_BarnStart", 
		"UJEvent.J_08_Barn1Stage1Complete", 
		"UJEvent.J_09_Barn1Stage2Complete", 
		"UJEvent.J_10_EndFirstMission", 
		"UJEvent.J_11_ReturntoFEPostBarn", 
		"UJEvent.J_12_Stables1Start", 
		"UJEvent.J_13_Stables1Complete", 
		"UJEvent.J_14_ReturnToFEPostStables1", 
		"UJEvent.J_15_Farm1Start", 
		"UJEvent.J_16_Farm1Complete", 
		"UJEvent.J_17_ReturnToFEPostFarm1", 
		"UJEvent.J_18_ZoomUpgradePurchased", 
		"UJEvent.J_19_Barn2Start", 
		"UJEvent.J_20_Barn2Complete", 
		"UJEvent.J_21_Stables2Start", 
		"UJEvent.J_22_Stables2Complete", 
		"UJEvent.J_23_Farm2Start", 
		"UJEvent.J_24_Farm2Complete", 
		"UJEvent.J_25_Stables3Start", 
		"UJEvent.J_26_Stables3Complete"};
		
		foreach (string strRecordName in strRecordNames)
		{
			if (GameData.HasRecord(strRecordName))
			{
				// Read before DeleteKey, because the value is gone afterwards.
				bool val = GameData.LoadBool(strRecordName, false);
				PlayerPrefs.DeleteKey(strRecordName);
				newSave.SetBool(strRecordName, val);
			}
		}
		
	}
	
}
