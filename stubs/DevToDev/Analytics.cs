// Stand-in for DevToDev's analytics entry point (DevToDev.Analytics): records every event and payment asked for.
using System.Collections.Generic;

namespace DevToDev
{
    public static class Analytics
    {
        public static readonly List<(string Name, CustomEventParams Params)> CustomEvents =
            new List<(string Name, CustomEventParams Params)>();

        public static readonly List<(string TransactionId, float Price, string ProductId, string Currency)> RealPayments =
            new List<(string TransactionId, float Price, string ProductId, string Currency)>();

        public static void CustomEvent(string eventName)
        {
            CustomEvents.Add((eventName, null));
        }

        public static void CustomEvent(string eventName, CustomEventParams eventParams)
        {
            CustomEvents.Add((eventName, eventParams));
        }

        public static void RealPayment(string transactionId, float inAppPrice, string inAppName, string inAppCurrencyISOCode)
        {
            RealPayments.Add((transactionId, inAppPrice, inAppName, inAppCurrencyISOCode));
        }
    }
}
