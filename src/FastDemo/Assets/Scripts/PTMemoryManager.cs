/*
 * Persists across scene loads and, on each memory warning, logs an analytics event at most once a
 * minute. The event gives the allocated memory in 50 MB buckets and the device memory size.
 */
using System;
using System.Collections.Generic;
using ValmerelGames;
using UnityEngine;

public class PTMemoryManager : MonoBehaviour
{
    static DateTime s_TimeLastWarningFlagged = DateTime.Now;

    void Start()
    {
        // Overwrites sky_static.log with this object's name followed by a newline.
        sky_static.log = base.name + "\n";
        DontDestroyOnLoad( this );
    }

    public void ReceivedMemoryWarning( string message )
    {
        TimeSpan	spanMinutes = TimeSpan.FromMinutes( 1.0 );  // do not count memory warnings more often than this
        // The last-warning time is set when the type is initialised, so warnings within a minute
        // of that are dropped as well.
        if ( (s_TimeLastWarningFlagged + spanMinutes) < DateTime.Now )
        {
            Dictionary<string, string>  Params = new Dictionary<string, string>();
            string      strMemorySize = "< 50 MB";

            // Later checks overwrite earlier ones, so the highest threshold passed wins. For
            // example, 120 MB gives 100-150 MB, and exactly 50 MB stays "< 50 MB" because each
            // test is strict.
            if ( Profiler.GetTotalAllocatedMemory() > (50u * 1024u * 1024u) )
            {
                strMemorySize = "50-100 MB";
            }
            if ( Profiler.GetTotalAllocatedMemory() > (100u * 1024u * 1024u) )
            {
                strMemorySize = "100-150 MB";
            }
            if ( Profiler.GetTotalAllocatedMemory() > (150u * 1024u * 1024u) )
            {
                strMemorySize = "150-200 MB";
            }
            if ( Profiler.GetTotalAllocatedMemory() > (200u * 1024u * 1024u) )
            {
                strMemorySize = "> 200 MB";
            }

            Params.Add( "MemoryUsed", strMemorySize );
            Params.Add( "DeviceMemoryMB", SystemInfo.systemMemorySize.ToString() );
            PTAnalytics.LogEventWithParameters( "S_LowMemory", Params );
            s_TimeLastWarningFlagged = DateTime.Now;
        }
    }
}
