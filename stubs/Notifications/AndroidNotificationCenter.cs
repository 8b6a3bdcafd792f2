// Stand-in for Unity's Android notification center (Unity.Notifications.Android.AndroidNotificationCenter): keeps the scheduled notifications.
using System.Collections.Generic;

namespace Unity.Notifications.Android
{
    public static class AndroidNotificationCenter
    {
        public static readonly Dictionary<int, AndroidNotification> Scheduled =
            new Dictionary<int, AndroidNotification>();

        // Ids start at 1, so a stored 0 (nothing saved yet) never names a notification.
        private static int _lastId;

        /// <summary>Only Android shows a channel; here nothing does.</summary>
        public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
        {
        }

        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            var id = ++_lastId;
            Scheduled[id] = notification;
            return id;
        }

        public static void CancelNotification(int id)
        {
            Scheduled.Remove(id);
        }
    }
}
