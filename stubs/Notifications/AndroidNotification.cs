// Stand-in for Unity's Android notification (Unity.Notifications.Android.AndroidNotification).
using System;

namespace Unity.Notifications.Android
{
    /// <summary>
    /// A class; Unity's AndroidNotification is a struct.
    /// </summary>
    public class AndroidNotification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime FireTime { get; set; }
        public string LargeIcon { get; set; }
    }
}
