/*
 * Keeps a millisecond offset between the device clock and a reference time, so that callers get a
 * corrected local or UTC time. While the backend reports synced time, the offset comes once from
 * that time. Otherwise the device uptime from MachBinding is compared with the uptime stored at
 * the last reference, which handles restarts and moves the reference forward; the reference point
 * is saved through GameData. Init creates one persistent instance lazily, and after Init or a
 * resume the static getters force an Update before applying the offset.
 */
using System;
using UnityEngine;

/// <summary>
/// Manages device time
/// </summary>
public class PTServerTime : MonoBehaviour
{
    /// <summary>
    /// This sentinel is compared with GetDeviceUptime, and matching it skips every offline uptime
    /// check.
    /// </summary>
    const double c_DeviceUptimeNotSupportedOnThisPlatform = -2;

    public static void Log(string strString = "")
    {
        Debug.Log(strString);
    }

    public static void Init()
    {
        if (s_Instance == null)
        {
            GameObject obj = new GameObject("[PTServerTime]");
            s_Instance = obj.AddComponent<PTServerTime>();
            // The sync is marked as unchecked, and the next getter call is made to run Update at
            // once.
            s_bTimeCheckValid = false;
            s_bNeedsUpdate = true;
        }
    }

    void Start()
    {
        sky_static.log = sky_static.log + name + "\n";
        // Keeping the instance across scene loads lets Update keep running every frame after scene
        // changes.
        DontDestroyOnLoad(this);
    }
    
    void OnApplicationPause(bool bPaused)
    {
        if (!bPaused)
        {
            // On resume the offset is re-derived from the uptime and a fresh sync check is forced.
            s_bTimeCheckValid = false;
            s_bNeedsUpdate = true;
            UpdateLocalClockOffset(GetDeviceUptime());
        }
    }

    static void UpdateLocalClockOffset(double upTime)
    {
        // The last reference is projected forward by the elapsed uptime and compared with the
        // device clock. For example, a reference of 12:00:00 at an uptime of 100 s, read at an
        // uptime of 160 s, gives 12:01:00. If DateTime.UtcNow then reads 12:03:00, the offset is
        // -120000 ms.
        DateTime dOldClockCurrentTime = s_LastValidTime.AddSeconds(upTime - s_LastValidUptime);
        s_dLocalClockOffsetMS = (dOldClockCurrentTime - DateTime.UtcNow).TotalMilliseconds;
    }

    void Update()
    {
        if (PTBackEnd.IsSyncedTimeValid())
        {
            // This runs once per validity window, because s_bTimeCheckValid stays true until a
            // resume or Init clears it.
            if (!s_bTimeCheckValid)
            {
                s_bTimeCheckValid = true;
                s_LastValidTime = PTBackEnd.GetTime().GetCurrentSyncedUTCTime();
                s_LastValidUptime = GetDeviceUptime();
                s_dLocalClockOffsetMS = (s_LastValidTime - DateTime.UtcNow).TotalMilliseconds;
                SaveTimeAndUptime();
            }
        }
        else
        {
            double fDeviceUptime = GetDeviceUptime();
            if (c_DeviceUptimeNotSupportedOnThisPlatform != fDeviceUptime)
            {
                // A stored uptime of 0 means there is no reference yet in this session, so the
                // saved reference is loaded, or the current one is saved if nothing usable was
                // stored.
                if (s_LastValidUptime == 0)
                {
                    if (!LoadTimeAndUptime())
                        SaveTimeAndUptime();
                    UpdateLocalClockOffset(fDeviceUptime);
                }
                // An uptime lower than the stored value means the device restarted, so the device
                // clock becomes the new reference and the offset falls to about 0.
                if (fDeviceUptime < s_LastValidUptime)
                {
                    //DeviceUptimeSLO < storedTimeUpdateSLO
                    //Restarted
                    s_LastValidTime = DateTime.UtcNow;
                    s_LastValidUptime = GetDeviceUptime();
                    SaveTimeAndUptime();
                    UpdateLocalClockOffset(fDeviceUptime);
                }
                // Once the uptime runs more than 10 s past the reference, the reference moves to
                // the device time plus the current offset. The offset therefore carries over: at
                // -120000 ms the new reference is the device UTC time minus 2 minutes. This
                // rebasing repeats roughly every 10 s while unsynced.
                if (fDeviceUptime > s_LastValidUptime + 10)
                {
                    //deviceUptimeSLO > SLOAtStoredTimeUpdate + 10
                    //Clock adjusted :-/
                    s_LastValidTime = DateTime.UtcNow;
                    s_LastValidTime = s_LastValidTime.AddMilliseconds(s_dLocalClockOffsetMS);
                    s_LastValidUptime = GetDeviceUptime();
                    SaveTimeAndUptime();
                    UpdateLocalClockOffset(fDeviceUptime);
                }
            }
        }
    }

    private static void SaveTimeAndUptime()
    {
        if (GameData.UsingNewSaveGameSystem())
        {
            GameData.SaveDateTime("LastValidTime", s_LastValidTime);
            GameData.SaveFloat("UptimeAtCheck", (int)s_LastValidUptime);
        }
    }

    private static bool LoadTimeAndUptime()
    {
        if (GameData.UsingNewSaveGameSystem())
        {
            s_LastValidTime = GameData.LoadDateTime("LastValidTime", DateTime.UtcNow);
            s_LastValidUptime = GameData.LoadFloat("UptimeAtCheck", 0);
            // A stored uptime of 0 counts as nothing saved, so the current uptime is used and
            // false tells Update to save a fresh reference.
            if (s_LastValidUptime == 0)
                s_LastValidUptime = GetDeviceUptime();
            else
                return true;
        }
        else
        {
            // Without the new save system nothing is read, so the device clock at this moment
            // becomes the reference.
            s_LastValidTime = DateTime.UtcNow;
            s_LastValidUptime = GetDeviceUptime();
        }
        return false;
    }

    public static void Reset()
    {
        // Rebasing on the device clock brings the offset to roughly zero.
        double fDeviceUptime = GetDeviceUptime();
        s_LastValidTime = DateTime.UtcNow;
        s_LastValidUptime = GetDeviceUptime();
        SaveTimeAndUptime();
        UpdateLocalClockOffset(fDeviceUptime);
    }


    //Exists solely for use with PTTimeZone which needs DateTime... 
    //ToLocalTime() doesn't work because xcode/unity suck
    public static DateTime GetDeviceDateTime()
    {
        if (s_Instance == null)
            Init();
        // After Init or a resume, the first getter call runs Update itself so that the offset is
        // current before it is applied.
        if (s_bNeedsUpdate)
        {
            s_bNeedsUpdate = false;
            s_Instance.Update();
        }
        DateTime device = DateTime.Now;
        // The same offset used for UTC is added to local time, so an offset of -120000 ms moves
        // the result two minutes earlier.
        device = device.AddMilliseconds(s_dLocalClockOffsetMS);
        return device;
    }

    public static DateTime GetDeviceDateTimeUTC()
    {
        if (s_Instance == null)
            Init();
        if (s_bNeedsUpdate)
        {
            s_bNeedsUpdate = false;
            s_Instance.Update();
        }
        DateTime device = DateTime.UtcNow;
        device = device.AddMilliseconds(s_dLocalClockOffsetMS);
        return device;
    }

    public static double GetDeviceUptime()
    {
        // The value from MachBinding.Uptime is divided by 1000 to give seconds.
        double fDeviceUpTimeInSeconds = MachBinding.Uptime() / 1000.0;
        return fDeviceUpTimeInSeconds;
    }

    private static string s_LogPrefix = "PTServerTime";

    private static PTServerTime s_Instance = null;
    /// <summary>
    /// The value stays at 1900-01-01 until a sync, a load or a Reset sets a real reference.
    /// </summary>
    public static DateTime s_LastValidTime = DateTime.Parse("1900-01-01");
    public static double s_LastValidUptime = 0;

    private static bool s_bTimeCheckValid = false;
    private static bool s_bNeedsUpdate = true;

    /// <summary>
    /// The getters add this to DateTime.Now or DateTime.UtcNow, and a positive value means the
    /// reference time is ahead of the device clock.
    /// </summary>
    private static double s_dLocalClockOffsetMS = 0.0;
}
