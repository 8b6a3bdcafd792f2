// Stand-in for Unity's Android notification center (Unity.Notifications.Android.AndroidNotificationCenter): records channels and scheduled notifications.
using System.Collections.Generic;

namespace Unity.Notifications.Android
{
    public static class AndroidNotificationCenter
    {
        public static readonly Dictionary<string, AndroidNotificationChannel> Channels =
            new Dictionary<string, AndroidNotificationChannel>();

        public static readonly Dictionary<int, AndroidNotification> Scheduled =
            new Dictionary<int, AndroidNotification>();

        // Ids start at 1, so a stored 0 (nothing saved yet) never names a notification.
        private static int _lastId;

        public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
        {
            Channels[channel.Id] = channel;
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
