// Stand-in for the Umeng analytics SDK (replacement for running the game outside Unity): logs the events that it would send.
using System.Collections.Generic;
using UnityEngine;

namespace Umeng
{
    public class Analytics
    {
        protected Analytics()
        {
        }

        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            Record("Start " + appKey + " " + channelId);
        }

        public static void SetLogEnabled(bool value)
        {
        }

        public static void Event(string eventId, Dictionary<string, string> attributes)
        {
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<string, string> attribute in attributes)
            {
                pairs.Add(attribute.Key + "=" + attribute.Value);
            }
            Record("Event " + eventId + " " + string.Join(",", pairs));
        }

        protected static void Record(string entry)
        {
            Debug.Log("Umeng: " + entry);
        }
    }
}
