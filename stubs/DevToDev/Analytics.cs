// Stand-in for DevToDev's analytics entry point (DevToDev.Analytics): the analytics service isn't rebuilt, so events and payments go nowhere.
namespace DevToDev
{
    public static class Analytics
    {
        public static void CustomEvent(string eventName)
        {
        }

        public static void CustomEvent(string eventName, CustomEventParams eventParams)
        {
        }

        public static void RealPayment(string transactionId, float inAppPrice, string inAppName, string inAppCurrencyISOCode)
        {
        }
    }
}
