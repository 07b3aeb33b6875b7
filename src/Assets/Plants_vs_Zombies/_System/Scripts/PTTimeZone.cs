/*
 * Holds a fixed app version label and fetches the system time zone's UTC offset for a given time.
 */
using System;
using UnityEngine;

public static class IOSVersionClass
{
    static public string IOSAppVersion = "僵尸杀手 v1.0.1";
}

public class PTTimeZone
{
    public static TimeSpan GetUtcOffset(DateTime time)
    {
        return TimeZone.CurrentTimeZone.GetUtcOffset(time);    
    }
}
