/*
 * Asks a time server for the time every UpdateInterval seconds and stores the result in
 * PlayerPrefs under currentDateTime, where GetInternetTime and the sign-in screen read it. The
 * static flag records whether the last parsed response succeeded. Awake seeds a default so the key
 * always parses.
 */
using UnityEngine;
using System;
using System.Collections;

public class NetTimeUtil : MonoBehaviour
{
    private const string CURRENTDATETIME = "currentDateTime";
    DateTime serverDateTime; // storage of result

    private string timeURL = ServerAddressRoot.TimeURL + string.Empty;
    private const string DEFAULT_DATE_STRING = "01/01/0001 00:00:00";

    private float UpdateInterval = 30.0f;

    public static bool flag = false;
    /// <summary>
    /// Returns the stored time without contacting the server, together with the shared flag.
    /// </summary>
    public static DateTime GetInternetTime(out bool success)
    {        
        success = flag;
        return DateTime.Parse(PlayerPrefs.GetString(CURRENTDATETIME));
    }

    void Awake()
    {
        if (PlayerPrefs.GetString(CURRENTDATETIME) == string.Empty || PlayerPrefs.GetString(CURRENTDATETIME) == null)
        {
            PlayerPrefs.SetString(CURRENTDATETIME, DEFAULT_DATE_STRING);
        }
        timeURL = ServerAddressRoot.TimeURL + string.Empty;

        UpdateTime();
    }

    IEnumerator GetDateTimeInternet()
    {
        WWW www = new WWW(timeURL);
        yield return www;

        ParseDateTime(www);
    }

    void ParseDateTime(WWW www)
    {
        string timeInfo = www.text;
        // An empty response leaves both the flag and the stored time as they were.
        if(timeInfo == null || timeInfo == string.Empty)
        {
            return ;
        }
        // The response is read as seconds: three zeros make milliseconds, and times 10000 makes
        // 100 ns ticks added to the base's file time. For example, "1000" gives 10,000,000,000
        // ticks, 1000 seconds after the base.
        timeInfo += "000";
        long lgTime = 0;
        try
        {
            lgTime = long.Parse(timeInfo);
            DateTime time1970 = DateTime.Parse("01/01/1970 08:00:00");
            serverDateTime = DateTime.FromFileTimeUtc((lgTime * 10000) + time1970.ToFileTimeUtc());
            flag = true;
            PlayerPrefs.SetString(CURRENTDATETIME, serverDateTime.ToString());

            Debug.Log("======================Time from Internet:" + serverDateTime.ToString());
        }
        catch (Exception)
        {
            Debug.LogError("Error occured: NetTimeUtil.cs -> GetTime()");
            flag = false;
            PlayerPrefs.SetString(CURRENTDATETIME, "01/01/1970 08:00:00");
        }
    }

    void UpdateTime()
    {
        StartCoroutine("GetDateTimeInternet");
        // Rescheduling itself through Invoke keeps a request going out every interval.
        Invoke("UpdateTime", UpdateInterval);
    }
}
