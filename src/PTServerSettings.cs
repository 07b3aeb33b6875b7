/*
 * A lazily created, scene-persistent singleton component holds the remotely configured settings.
 * DownloadIfDue starts a coroutine that fetches a JSON file from the server root. UpdateSettings
 * then either replaces the settings and caches them locally, or, on error, loads the cached file
 * when nothing is held in memory. Every attempt stamps the attempt time, and together with a
 * refresh interval read from the settings themselves, that time throttles the next download. The
 * typed getters forward to the current Settings with this build's platform and region, or return
 * the caller's default when no settings are loaded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;


class PTServerSettings : MonoBehaviour
{
    private static string s_LogPrefix = "PTServerSettings";
    public static void Log(string strString = "")
    {
        Debug.Log(strString);
    }

	// singleton
	private static PTServerSettings s_Instance = null;
	
	/// <summary>
	/// This is passed as the platform argument to every typed getter, so platform-specific values
	/// are resolved for this platform.
	/// </summary>
	public const string CurrentPlatform = "android";
    static AndroidJavaClass m_deviceStatusInterfaceClass = new AndroidJavaClass("com.bravadex.deviceutility.DeviceUtility");
	
	private Settings m_CurrentSettings;
	private bool m_bDownloading = false;
	/// <summary>
	/// Stays true until the first download coroutine finishes, so the first UpdateSettings call
	/// hands true to PTBackEnd.
	/// </summary>
	private bool m_bFirstDownload = true;
	private bool m_bRefreshSettings = true;
	private TimeSpan m_SettingsRefreshTimeSpan = new TimeSpan(0, 5, 0); //! 5 minutes default cool downs
	/// <summary>
	/// The start value lies far in the past, so the time check passes on the first call that has
	/// connectivity.
	/// </summary>
	private DateTime m_dtTimeOfLastDownload = new DateTime(1970, 1, 1); //! never downloaded

	private const string m_S3ServerSettingsFilePath = "minstate.json";
	private const string m_S3ServerSettingsFilePath_Dev = "minstate_dev.json";
	private const string m_localFilename = "ServerSettings.txt";
	private const string m_localFilename_Dev = "ServerSettings_dev.txt";
	
	private string m_strSourceInfo = "None";

    public static bool Initialised()
    {
        if(s_Instance != null)
        {
            return true;
        }
        return false;
    }

	private string GetLocalFilename()
	{
		return m_localFilename;
	}
	
	private string GetS3FileName()
	{
        return m_S3ServerSettingsFilePath;
	}

	public void DownloadIfDue()
	{
		if(m_bRefreshSettings && Application.internetReachability != NetworkReachability.NotReachable)
		{
			// bRefreshNeeded covers empty settings even before the interval has passed. Both
			// conditions are gated on no download being in flight, so at most one coroutine runs
			// at a time.
			bool bRefreshNeeded = m_CurrentSettings == null && !m_bDownloading;
			bool bTimePassed = PTServerTime.GetDeviceDateTimeUTC() > m_dtTimeOfLastDownload + m_SettingsRefreshTimeSpan;
			if((bRefreshNeeded || bTimePassed) && !m_bDownloading)
			{
				m_bDownloading = true;
				// The flag is set before the coroutine starts and cleared only at the end of
				// UpdateSettings.
				StartCoroutine(DownloadSettings());
			}
		}
	}

	private IEnumerator DownloadSettings()
	{
		WWW request = new WWW(ServerAddressRoot.URL + "/" + GetS3FileName());
		// Yielding the WWW suspends the coroutine until the request completes, whether it
		// succeeded or not.
		yield return request;
		UpdateSettings(request);
		m_bFirstDownload = false;
	}

	// singleton
	public static PTServerSettings GetInstance()
	{
		if(s_Instance == null)
		{
			// DontDestroyOnLoad keeps the object across scene loads, so the instance and its
			// settings survive level changes.
			GameObject obj = new GameObject("[" + "PTServerSettings" + "]");
			obj.AddComponent<PTServerSettings>();
			DontDestroyOnLoad(obj);
			s_Instance = obj.GetComponent<PTServerSettings>();
		}
		
		return s_Instance;
	}

	public string GetDebugString()
	{
		return m_strSourceInfo + "\n(Next check: " + (m_dtTimeOfLastDownload + m_SettingsRefreshTimeSpan) + ")";
	}

	public void UpdateSettings(WWW request)
	{
		bool bDownloadFailed = false;
		// Any non-empty error string counts as a failed download.
		if(request == null || !string.IsNullOrEmpty(request.error) || bDownloadFailed)
		{
			if(request == null)
			{
				Log("settings download failed, no network connectivity");
			}
			else
			{
				Log("settings download failed, error: " + request.error);
				if(!bDownloadFailed) { Log(request.error); }
			}
			Log ("Loading cached settings: " + GetLocalFilename());

			// didnt download load from local if there is one,
			// note - only reset the settings to load from file if there is a properly cached version in memory
			if(m_CurrentSettings == null)
			{
				Settings s = new Settings();
				if(s.Load(GetLocalFilename()))
				{
					m_strSourceInfo = "Cached File";
					m_CurrentSettings = s;
				}
			}
			
			// set the time at which we last tried to download settings
			m_dtTimeOfLastDownload = PTServerTime.GetDeviceDateTimeUTC();
		}
		else
		{			
			m_strSourceInfo = "Downloaded at " + PTServerTime.GetDeviceDateTimeUTC().ToString();
			Log("settings downloaded");
			// The downloaded text is parsed into new settings and written to the local cache
			// before the refresh interval is read from them.
			m_CurrentSettings = new Settings(request.text);
			m_CurrentSettings.Save(GetLocalFilename());
			UpdateRefreshRate();
			m_dtTimeOfLastDownload = PTServerTime.GetDeviceDateTimeUTC();
		}
        
        PTBackEnd.UpdateBackEndSupported(m_bFirstDownload);
		m_bDownloading = false;		
	}
	
	public string GetRegion()
	{
		string reg = "86";
		return reg;
	}
	
	private void UpdateRefreshRate()
	{
		if(HasSettings())
		{
			// The interval can be tuned from the settings themselves; the five-minute fallback
			// matches the field's start value.
			m_SettingsRefreshTimeSpan = GetTimeSpan("Settings.RefreshTimeSpan", new TimeSpan(0, 5, 0));
		}
	}
	
	public Settings GetCurrentSettings()
	{
		return m_CurrentSettings;
	}
	
	public bool HasSettings()
	{
		if(m_CurrentSettings != null)
		{
			return true;
		}		
		return false;
	}
	
	public PTVersionNumber GetVersionNumber(string key, PTVersionNumber defaultValue)
	{
		if(m_CurrentSettings != null)
		{
			return m_CurrentSettings.GetVersionNumber(key, defaultValue, CurrentPlatform, GetRegion());
		}
		return defaultValue;
	}
	
	public bool IsUpdateAvailable()
	{
		bool forceUpdate = false;
		bool storeUpdate = false;
		
		// check version number
		
		PTVersionNumber currentVersion = PTVersionNumber.GetCurrentVersionNumber();
		// Passing the current version as the default makes a missing LatestVersion compare equal,
		// which reports no update.
		PTVersionNumber latestVersion  = GetVersionNumber("LatestVersion", currentVersion);
		
		if(!currentVersion.NotSet())
		{
			if(latestVersion > currentVersion)
			{
				// we have a new version, set it to new
				forceUpdate = true;
			}
			else if(latestVersion == currentVersion)
			{
				// versions are the same
			}
			else if(latestVersion < currentVersion)
			{
				// weird might be in testing, current number version is newer than release
			}
		}
		
		// check if we want to notify of store version being available
		if(forceUpdate == true)
		{
			storeUpdate = true;
		}
		
		return storeUpdate;
	}
	
	public bool GetBool(string key, bool defaultValue)
	{
		if(m_CurrentSettings != null)
		{
            return m_CurrentSettings.GetBool(key, defaultValue, CurrentPlatform, GetRegion());
		}

        Debug.Log("xyz m_CurrentSettings is null - value name = " + key + "   Default value = " + defaultValue);

		return defaultValue;
	}
	
	public int GetInt(string key, int defaultValue)
	{
		if(m_CurrentSettings != null)
		{
			return m_CurrentSettings.GetInt(key, defaultValue, CurrentPlatform, GetRegion());
		}
		return defaultValue;
	}
	
	public string GetString(string key, string defaultValue)
	{
		if(m_CurrentSettings != null)
		{
			return m_CurrentSettings.GetString(key, defaultValue, CurrentPlatform, GetRegion());
		}
		return defaultValue;
	}
	
	public DateTime GetDateTime(string key, DateTime defaultValue)
	{
		if(m_CurrentSettings != null)
		{
			return m_CurrentSettings.GetDateTime(key, defaultValue, CurrentPlatform, GetRegion());
		}
		return defaultValue;
	}
	
	public float GetFloat(string key, float defaultValue)
	{
		if(m_CurrentSettings != null)
		{
			return m_CurrentSettings.GetFloat(key, defaultValue, CurrentPlatform, GetRegion());
		}
		return defaultValue;
	}
	
	public TimeSpan GetTimeSpan(string key, TimeSpan defaultValue)
	{
		if(m_CurrentSettings != null)
		{
			return m_CurrentSettings.GetTimeSpan(key, defaultValue, CurrentPlatform, GetRegion());
		}
		return defaultValue;
	}

}
