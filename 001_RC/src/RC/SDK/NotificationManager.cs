using UnityEngine;

namespace RC.SDK
{
    /// <summary>
    /// Local notifications, held by the device's notification manager (AndroidNotificationManager):
    /// it schedules and cancels them, and one counts as received once its due time has passed, until
    /// it is cancelled or the received ones are cleared.
    /// </summary>
    public static class NotificationManager
    {
        /// <summary>
        /// Schedules one notification after the given seconds. An id already scheduled is moved
        /// to the new time, so only one notification per id is ever pending.
        /// </summary>
        public static void SetOnesNotification(string id, string text, double seconds)
        {
            AndroidNotificationManager.ScheduleLocalNotification(id, seconds);
        }

        public static void CancelNotificationBuId(string id)
        {
            AndroidNotificationManager.CancelLocalNotification(id);
        }

        public static string[] GetAllReceivedNotifiactionID()
        {
            return AndroidNotificationManager.GetReceivedNotificationIds();
        }

        public static void ClearReceivedLocalNotifications()
        {
            AndroidNotificationManager.ClearReceivedNotifications();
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
    }
}
