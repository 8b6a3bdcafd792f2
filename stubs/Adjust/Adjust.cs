// Stand-in for the Adjust SDK entry point (com.adjust.sdk.Adjust): the attribution service isn't rebuilt, so events go nowhere.
namespace com.adjust.sdk
{
    public static class Adjust
    {
        public static void trackEvent(AdjustEvent adjustEvent)
        {
        }
    }
}
