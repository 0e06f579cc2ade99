// Stand-in for the Android local-notification plug-in (static AndroidNotificationManager): the device's holder of the
// game's local notifications. Each is kept with its due time in PlayerPrefs ("LocalNotifications", entries
// "id|due time (UTC ticks)"); once its due time has passed it counts as received, also across restarts, until it is
// cancelled or the received ones are cleared.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AndroidNotificationManager
{
    private const string PREFS_KEY = "LocalNotifications";

    /// <summary>Schedules a notification after the given seconds; an id already scheduled is moved to the new time.</summary>
    public static void ScheduleLocalNotification(string id, double seconds)
    {
        var all = load();
        all[id] = DateTime.UtcNow.AddSeconds(seconds);
        save(all);
    }

    public static void CancelLocalNotification(string id)
    {
        var all = load();
        if (all.Remove(id))
            save(all);
    }

    /// <summary>Cancels every notification, pending or received.</summary>
    public static void CancelAll()
    {
        save(new Dictionary<string, DateTime>());
    }

    public static string[] GetReceivedNotificationIds()
    {
        return received(load()).ToArray();
    }

    public static void ClearReceivedNotifications()
    {
        var all = load();
        foreach (var id in received(all))
            all.Remove(id);
        save(all);
    }

    private static List<string> received(Dictionary<string, DateTime> all)
    {
        var ids = new List<string>();
        foreach (var item in all)
        {
            if (item.Value <= DateTime.UtcNow)
                ids.Add(item.Key);
        }
        return ids;
    }

    private static Dictionary<string, DateTime> load()
    {
        var all = new Dictionary<string, DateTime>();
        foreach (var entry in PlayerPrefsX.GetStringArray(PREFS_KEY))
        {
            int split = entry.LastIndexOf('|');
            long ticks;
            if (split >= 0 && long.TryParse(entry.Substring(split + 1), out ticks))
                all[entry.Substring(0, split)] = new DateTime(ticks, DateTimeKind.Utc);
        }
        return all;
    }

    private static void save(Dictionary<string, DateTime> all)
    {
        var entries = new List<string>();
        foreach (var item in all)
            entries.Add(item.Key + "|" + item.Value.Ticks);
        PlayerPrefsX.SetStringArray(PREFS_KEY, entries.ToArray());
    }
}
