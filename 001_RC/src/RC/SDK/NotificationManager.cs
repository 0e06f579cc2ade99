using System;
using System.Collections.Generic;
using UnityEngine;

namespace RC.SDK
{
    /// <summary>
    /// Local notifications, kept in PlayerPrefs as "id|due time (UTC ticks)". A notification
    /// counts as received once its due time has passed, also across restarts, until it is
    /// cancelled or the received ones are cleared.
    /// </summary>
    public static class NotificationManager
    {
        private const string PREFS_KEY = "LocalNotifications";

        /// <summary>
        /// Schedules one notification after the given seconds. An id already scheduled is moved
        /// to the new time, so only one notification per id is ever pending.
        /// </summary>
        public static void SetOnesNotification(string id, string text, double seconds)
        {
            var all = load();
            all[id] = DateTime.UtcNow.AddSeconds(seconds);
            save(all);
        }

        public static void CancelNotificationBuId(string id)
        {
            var all = load();
            if (all.Remove(id))
                save(all);
        }

        public static string[] GetAllReceivedNotifiactionID()
        {
            return received(load()).ToArray();
        }

        public static void ClearReceivedLocalNotifications()
        {
            var all = load();
            foreach (var id in received(all))
                all.Remove(id);
            save(all);
        }

        /// <summary>
        /// Called as the app goes to the background: writes the pending notifications to disk so
        /// they outlive the process.
        /// </summary>
        public static void UpdateLocalNotifications()
        {
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The icon badge belongs to the device's launcher; this build has no launcher icon, so
        /// there is no badge to clear.
        /// </summary>
        public static void ClearApplicationBage()
        {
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
}
