// Stand-in store's test hooks (not a Unity IAP type): prices, the payment switch, and what was asked.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class StandInStore
    {
        public const decimal DefaultPrice = 1.99m;

        /// <summary>Only a test's own call sets this: when false (the default) every purchase fails as PaymentDeclined.</summary>
        public static bool PaymentsApproved;

        /// <summary>Price in USD by product id, read when UnityPurchasing.Initialize runs; others cost DefaultPrice.</summary>
        public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();

        /// <summary>Product ids passed to InitiatePurchase, in order.</summary>
        public static readonly List<string> Purchases = new List<string>();

        /// <summary>Product ids passed to ConfirmPendingPurchase, in order.</summary>
        public static readonly List<string> Confirmed = new List<string>();

        static StandInStore()
        {
            Engine.Resetting += () =>
            {
                PaymentsApproved = false;
                Prices.Clear();
                Purchases.Clear();
                Confirmed.Clear();
            };
        }

        internal static decimal PriceOf(string id)
        {
            return Prices.TryGetValue(id, out var price) ? price : DefaultPrice;
        }
    }
}
