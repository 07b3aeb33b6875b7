using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Handles push notification registration and local notification scheduling.
/// </summary>
public class PTNotifications : MonoBehaviour
{
    /// <summary>
    /// Static, so it lasts for the whole process and is shared by every instance. Once it is set,
    /// RegisterForRemoteNotificationsBravaDex does nothing for the rest of the session.
    /// </summary>
    private static bool CheckThisSession = false;

    /// <summary>
    /// PlayerPrefs key for the last device token. The checks below treat any non-empty value here
    /// as already registered.
    /// </summary>
    private static string strPrefDeviceTokenCache = "DeviceTokenCache";
    /// <summary>
    /// These must match the alert button labels exactly, because alertButtonClickedEvent compares
    /// the clicked text with == (ordinal, case-sensitive).
    /// </summary>
    private static string strButtonAccept = "OK";
    private static string strButtonDecline = "Don't Allow";

    public static void Log(string strString = "")
    {
    }

    void Start()
    {
        // Keeps this object alive across scene loads, so OnApplicationPause keeps rescheduling
        // notifications after the first scene is gone.
        DontDestroyOnLoad(transform.gameObject);

        // Forced, so the request goes through even on a first run with no cached token.
        RegisterForRemoteNotificationsOfficial(true);
    }

    /// <summary>
    /// Determines if this code is running in an ios8+ environment.
    /// Returns false if this is not the case
    /// </summary>
    /// <returns>If this is ios8 or greater</returns>
    public static bool NewerThanIOS8()
    {
        bool newerThanIOS8 = false;
        string strOpSys = SystemInfo.operatingSystem;

        // Lower-cased so the match on "iphone os" does not depend on how the platform capitalises
        // the name.
        strOpSys = strOpSys.ToLower();
        if (!string.IsNullOrEmpty(strOpSys) && strOpSys.Contains("iphone os"))
        {   
            PTVersionNumber firstIOS8Version = new PTVersionNumber(8, 0, 0, 0, false);

            PTVersionNumber deviceVersion = PTVersionNumber.ConvertFromString(strOpSys);

            if (deviceVersion > firstIOS8Version || deviceVersion == firstIOS8Version)
            {
                newerThanIOS8 = true;
            }
        }
        
        return newerThanIOS8;
    }

    public static void RegisterForRemoteNotificationsOfficial(bool forceRequest = false)
    {
        // Without forceRequest, the call only goes ahead when a token has already been cached.
        if (!string.IsNullOrEmpty(GetCachedDeviceToken()) || forceRequest)
        {
            Debug.Log("*** Register Call");
        }
    }

    private static void remoteRegistrationSucceededEvent(string deviceToken)
    {
        Debug.Log("remoteRegistrationSucceeded with deviceToken: " + deviceToken);

        // The token is sent to the backend before it is cached. Once it is cached, unforced
        // registration calls and ShouldShowPushPopup treat the player as registered.
        PTBackEnd.GameSparksPushRegistrationRequest(deviceToken);

        SetCachedDeviceToken(deviceToken);
    }

    private static void remoteRegistrationFailedEvent(string error)
    {
        Log("remoteRegistrationFailed : " + error);
    }

    /// <summary>
    /// Registers for remote notifications.
    /// </summary>
    public static void RegisterForRemoteNotificationsBravaDex(string messageTitle, string messageBody)
    {
        // Every path through the branches below sets the flag, so these checks run once per
        // session.
        if (!CheckThisSession)
        {
            // Ask upgraders for permission to register - or new users
            if (WouldHaveBeenPresentedWithPopUp() ||
                !string.IsNullOrEmpty(GetCachedDeviceToken()))
            {
                //Get the device token
                RegisterForRemoteNotificationsOfficial(true);

                CheckThisSession = true;
            }
            else if (string.IsNullOrEmpty(GetCachedDeviceToken())) // Don't have a device token yet
            {
                CheckThisSession = true;
            }
        }
    }

    /// <summary>
    /// Returns whether this user would have been presented with the custom in-game
    /// notification prompt at startup. Instead we show it at a later stage, but
    /// we still want to presend them with the iOS system popup at the right time.
    /// We're doing this because the popups are quite irritating, and a repeat of the
    /// question box at a relevant time (towards the end of onboarding) might get more YES answers.
    /// </summary>
    /// <returns>If the user would have been presented with the in-game notification pop-up at startup</returns>
    private static bool WouldHaveBeenPresentedWithPopUp()
    {
        bool wouldHavePopup = true;

        // Find out when the first version of the game the player has played was
        PTVersionNumber firstPopUpVersion = new PTVersionNumber(1, 4, 0, 0, false);

        string strFirstPlayed = GameData.GetInstance().GetVersionFirstPlayed();

        PTVersionNumber firstVersion = firstPopUpVersion;

        if (!string.IsNullOrEmpty(strFirstPlayed))
        {
            firstVersion = PTVersionNumber.ConvertFromString(strFirstPlayed);
        }

        Debug.Log("!!! Current version number = " + PTVersionNumber.GetCurrentVersionNumberStr());
        Debug.Log("!!! First version number = " + firstVersion.ToString());

        // The starting version is the one we want to be = or version.
       if (firstVersion > firstPopUpVersion || firstVersion == firstPopUpVersion)
        {
            // The important thing here is that this was the user's first version of the game
            // when they'd expect to get the iOS popup - so we don't show it again
            wouldHavePopup = false;
        }
        
        return wouldHavePopup;
    }

    private static void alertButtonClickedEvent(string text)
    {
        Log("Cutstom push notiification alert button clicked: " + text);

        if (text == strButtonAccept)
        {
            // This will display the iOS push notification opt-in
            // which presents the user with two buttons: "Don't Allow" and "OK"
            RegisterForRemoteNotificationsOfficial(true);
        }
        else if (text == strButtonDecline)
        {
        }
    }

    /// <summary>
    /// Null gives an empty string. Example: bytes 0xAB, 0x01 become "AB-01" from BitConverter, then
    /// "ab01" after the string overload.
    /// </summary>
    public static string CleanDeviceToken(byte[] deviceToken)
    {
        string cleanedToken = string.Empty;

        if (deviceToken != null)
        {
            // Just convert it to string
            cleanedToken = BitConverter.ToString(deviceToken);

            // And clean it up
            cleanedToken = CleanDeviceToken(cleanedToken);
        }

        return cleanedToken;
    }

    /// <summary>
    /// Null or empty input gives an empty string, never null.
    /// </summary>
    public static string CleanDeviceToken(string deviceToken)
    {
        string cleanedToken = string.Empty;

        if (!string.IsNullOrEmpty(deviceToken))
        {
            // Lower-case it and strip all -
            cleanedToken = deviceToken.ToLower().Replace("-", string.Empty);
        }

        return cleanedToken;
    }

    public static string GetCachedDeviceToken()
    {
        string strToken = string.Empty;

        // The empty-string default means a missing key and an empty stored token both read as "no
        // token".
        strToken = PlayerPrefs.GetString(strPrefDeviceTokenCache, strToken);

        return strToken;
    }

    public static void SetCachedDeviceToken(string deviceToken)
    {
        PlayerPrefs.SetString(strPrefDeviceTokenCache, deviceToken);
    }

    public static bool ShouldShowPushPopup()
    {
        bool popup = true;

        // Only need to show the popup the first time.
        // Even then just if we don't have a key set at all (i.e. never showed it)
        string strNotifKey = string.Empty;

        // Once a token is cached, the popup is not shown again.
        if (!string.IsNullOrEmpty(GetCachedDeviceToken()) ||
            !string.IsNullOrEmpty(strNotifKey))
        {
            popup = false;
        }

        return popup;
    }

    #region Local Notifications

    /// <summary>
    /// The first key of infoDict names the notification, and its hash becomes the id. Callers here
    /// pass exactly one entry, so that key is well defined. An empty dictionary leaves Current
    /// null, and the hash call below fails.
    /// </summary>
    public static void CreateNotification(string alertTitle, string alertSubText, DateTime fireDate, Dictionary<string, string> infoDict, string tickerText = null)
    {
        // Custom setup
        // We want to get the "key" and make it into the delivery ID so we can cancel with that key
        Dictionary<string, string>.KeyCollection.Enumerator keyEnum = infoDict.Keys.GetEnumerator();
        keyEnum.MoveNext();
        string strDeliveryID = keyEnum.Current;
        // A key of "DeliveryID" means the id comes from its value instead, matching how
        // CancelLocalNotification handles the same pair.
        if (strDeliveryID == "DeliveryID")
        {
            if (infoDict[strDeliveryID] != null)
            {
                strDeliveryID = infoDict[strDeliveryID];
            }
        }

        // This must be derived exactly as in CancelLocalNotification, or a cancel will not find
        // the scheduled notification.
        int iID = strDeliveryID.GetHashCode();
        TimeSpan timeToFire = fireDate - DateTime.Now;
        // Fire times one second or less away, or already past, are dropped without scheduling
        // anything.
        if (timeToFire.TotalSeconds > 1.0f)
        {
            // Seconds from now, rounded to the nearest whole second. For example, two days ahead
            // gives 172800.
            int iTime = Convert.ToInt32(timeToFire.TotalSeconds);
            LocalNotifications.Schedule(iID, iTime, alertTitle, alertSubText, tickerText);
        }
    }

    public static int CancelLocalNotification(string strKey = null, string strValue = null)
    {
        // strKey is required, because a null key would reach GetHashCode below.
        DebugUtil.Assert(strKey != null, "not enough information passed in!");

        int iRet = 0;

        string strDeliveryID = strKey;
        if (strDeliveryID == "DeliveryID")
        {
            if (strValue != null)
            {
                strDeliveryID = strValue;
            }
        }

        int iID = strDeliveryID.GetHashCode();
        iRet = LocalNotifications.Cancel(iID);

        return iRet;
    }


    #endregion

    void Update()
    {
    }

    void OnApplicationPause(bool bPaused)
    {
        // Runs on both pause and resume, since bPaused is not checked. Notifications are
        // rescheduled before the save below, as the note there expects.
        UpdateGunFingerTimedCallbacks();

        // Clear any local notifications that have now fired.  
        // Don't want to accidentally pick them up next time we process the stack
        ClearLocalNotifications();

        // Save all data after scheduling notifications
        if (!GameData.GetInstance().IsSaveOutOfDate())
        {
            GameData.GetInstance().Save();
            GameData.ConfirmSave();
        }
    }

    /// <summary>
    /// Processes the local notifications stored as if they had just appeared. This allows us to support apps
    /// where they are not checked until later.
    /// </summary>
    public static void ProcessLocalNotifications()
    {
    }

    /// <summary>
    /// Processes the remote notifications stored as if they had just appeared. This allows us to support apps
    /// where they are not checked until later.
    /// </summary>
    public static bool ProcessRemoteNotifications()
    {
        bool bRet = false;

        return bRet;
    }

    /// <summary>
    /// Clears any local notifications that have now fired.  
    /// Don't want to accidentally pick them up next time we process the stack.
    /// </summary>
    private static void ClearLocalNotifications()
    {
    }

    void PrintAll()
    {
    }

    #region Gun finger triggers

    //  0 cancel and repost the 48-right-now drop and the 1-week-no-wink drop
    //  1 create a notification for 4 hours before a deal expires
    //  2 create a notification for 1 hour before a deal expires
    // NB NB don't carry 'cancelled' notifications from one session to the next
    void UpdateGunFingerTimedCallbacks()
    {
        // Every key is cancelled before it is recreated, so each key has at most one pending
        // notification. The 48-hour and one-week timers restart from now on every call. These keys
        // must match the infoDict keys used by the Create methods.
        CancelLocalNotification(@"48HR_Callback", null);
        CancelLocalNotification(@"1Week_Callback", null);
        CancelLocalNotification(@"DealRemind", null);
        CancelLocalNotification(@"DealExpiring", null);

        CreateGunFinger48HrNotification();
        CreateGunFinger1WeekNotification();
        CreateGunFingerDealNotifications();
    }

    void CreateGunFinger48HrNotification()
    {
        DateTime fireDate = DateTime.Now;
        fireDate = fireDate.AddDays(2.0f);

        Dictionary<string, string> infoDict = new Dictionary<string, string>();
        // Only the key feeds the notification id; the stored fire-time string is not used for it.
        infoDict["48HR_Callback"] = fireDate.ToString();

        int iMsgChoice = UnityEngine.Random.Range(1, 3+1); // 1 ..3 inclusive (adjusting from zero-based)
        // Text entries STR_NOTIFICATION_48HRS1 to STR_NOTIFICATION_48HRS3 must all exist, since
        // any of them can be picked.
        string strMsgStrKey = string.Format("STR_NOTIFICATION_48HRS{0}", iMsgChoice);

        CreateNotification(Text.Get("STR_NOTIFICATION_AN_48HRS_T"),
                           Text.Get("STR_NOTIFICATION_AN_48HRS_B"),
                           fireDate,
                           infoDict,
                           Text.Get(strMsgStrKey));
    }

    void CreateGunFinger1WeekNotification()
    {
        DateTime fireDate = DateTime.Now;
        fireDate = fireDate.AddDays(7.0f);

        Dictionary<string, string> infoDict = new Dictionary<string, string>();
        infoDict["1Week_Callback"] = fireDate.ToString();

        int iMsgChoice = UnityEngine.Random.Range(1, 2+1); // 1 ..2 inclusive (adjusting from zero-based)
        // Likewise, STR_NOTIFICATION_1WEEK1 and STR_NOTIFICATION_1WEEK2 must both exist.
        string strMsgStrKey = string.Format("STR_NOTIFICATION_1WEEK{0}", iMsgChoice);

        CreateNotification(Text.Get("STR_NOTIFICATION_AN_1WEEK_T"),
                           Text.Get("STR_NOTIFICATION_AN_1WEEK_B"),
                           fireDate,
                           infoDict,
                           Text.Get(strMsgStrKey));
    }

    void CreateGunFingerDealNotifications()
    {
        IAPDealItem deal = PTInAppPurchasing.GetAvailableDeal();
        if (deal != null)
        {
            TimeSpan reminderSpan = TimeSpan.FromHours(4f);			// 4 hours notice
            TimeSpan expiringSpan = TimeSpan.FromHours(1f);		// 1 hour notice

            DateTime expiryTime = DateTime.Now;
            // Nothing is scheduled when the deal reports no expiry time.
            if (deal.GetExpiryTime(out expiryTime))
            {
                DateTime fireTime = expiryTime - reminderSpan;
                // Skipped when less than four hours remain. For example, a deal expiring in three
                // hours only gets the one-hour notice.
                if (fireTime > DateTime.Now)
                {
                    Dictionary<string, string> infoDict = new Dictionary<string, string>();
                    infoDict["DealRemind"] = fireTime.ToString();

                    CreateNotification(Text.Get("STR_NOTIFICATION_AN_DEALREMIND_T"),
                                       Text.Get("STR_NOTIFICATION_AN_DEALREMIND_B"),
                                       fireTime,
                                       infoDict,
                                       Text.Get("STR_NOTIFICATION_DEALREMINDTITLE"));
                }

                fireTime = expiryTime - expiringSpan;
                if (fireTime > DateTime.Now)
                {
                    Dictionary<string, string> infoDict = new Dictionary<string, string>();
                    infoDict["DealExpiring"] = fireTime.ToString();

                    CreateNotification(Text.Get("STR_NOTIFICATION_AN_DEALEXPIRING_T"),
                                       Text.Get("STR_NOTIFICATION_AN_DEALEXPIRING_B"),
                                       fireTime,
                                       infoDict,
                                       Text.Get("STR_NOTIFICATION_DEALEXPIRINGTITLE"));
                }
            }
        }
    }

    #endregion //Gun finger triggers
}
