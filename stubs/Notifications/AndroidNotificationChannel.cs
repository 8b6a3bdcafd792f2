// Stand-in for Unity's Android notification channel (Unity.Notifications.Android.AndroidNotificationChannel).
namespace Unity.Notifications.Android
{
    /// <summary>
    /// Only High; Unity also defines None, Low, Default.
    /// </summary>
    public enum Importance
    {
        High
    }

    public class AndroidNotificationChannel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Importance Importance { get; set; }
        public string Description { get; set; }
    }
}
