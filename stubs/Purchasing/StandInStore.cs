// Stand-in store's test hook (not a Unity IAP type): what was asked.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class StandInStore
    {
        /// <summary>Product ids passed to InitiatePurchase, in order.</summary>
        public static readonly List<string> Purchases = new List<string>();

        static StandInStore()
        {
            Engine.Resetting += Purchases.Clear;
        }
    }
}
