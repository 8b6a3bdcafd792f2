// Stand-in for the Adjust SDK entry point (com.adjust.sdk.Adjust): records every tracked event.
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public static class Adjust
    {
        public static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            TrackedEvents.Add(adjustEvent);
        }
    }
}
