// Stand-in for the phone's local-notification API (replacement for running the game outside Unity): it keeps the
// notifications the game schedules, by id, with their time and text, and shows nothing.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotifications
{
    public class Scheduled
    {
        public int SecondsFromNow;
        public string Title;
        public string Text;
    }

    public static readonly Dictionary<int, Scheduled> Pending = new Dictionary<int, Scheduled>();

    public static void Schedule(int id, int secondsFromNow, string title, string text, string ticker)
    {
        Pending[id] = new Scheduled { SecondsFromNow = secondsFromNow, Title = title, Text = text };
        Debug.Log("Local notification " + id + " in " + secondsFromNow + "s: " + title);
    }

    public static int Cancel(int id)
    {
        return Pending.Remove(id) ? 1 : 0;
    }
}
