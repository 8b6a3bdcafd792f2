using System;
using PlayFab.ClientModels;

namespace SyvaNix.SomethingIO.Cloud
{
    /// <summary>
    /// The store's view of one catalog item, cached on disk between sessions. An item with a
    /// real-money price ("RM", in cents) is an in-app purchase; any other is sold for soft
    /// currency ("CO").
    /// </summary>
    [Serializable]
    public class ItemPreview
    {
        private const string RealMoney = "RM";

        public string ItemId;
        public string ItemClass;
        public string DisplayName;
        public string StoreId;
        public string VirtualCurrencyName;
        public int VirtualCurrencyPrice;
        public bool IsInAppPurchase;
        public bool IsConsumable;
        public bool IsBundle;
        public CatalogItemBundleInfo Bundle;

        /// <summary>
        /// The store's price text for an in-app purchase, set once the billing store is ready.
        /// </summary>
        public string LocalizedPrice { get; set; }

        public ItemPreview()
        {
        }

        public ItemPreview(CatalogItem item)
        {
            uint price = 0;

            ItemId = item.ItemId;
            ItemClass = item.ItemClass;
            DisplayName = item.DisplayName;
            IsInAppPurchase = item.VirtualCurrencyPrices != null && item.VirtualCurrencyPrices.TryGetValue(RealMoney, out price);
            VirtualCurrencyName = IsInAppPurchase ? RealMoney : VirtualCurrencyEnum.CO.ToString();

            if (!IsInAppPurchase)
                item.VirtualCurrencyPrices?.TryGetValue(VirtualCurrencyName, out price);

            VirtualCurrencyPrice = (int)price;
            IsConsumable = item.Consumable?.UsageCount > 0;
            IsBundle = item.Bundle != null;
            Bundle = item.Bundle;
        }
    }
}
