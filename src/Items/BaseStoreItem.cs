/*
 * Base for store entries built from a PlayFab ItemPreview. Init stores the preview, then asks the
 * subclass for the item's state and icon, so any data those calls read must be ready before
 * base.Init runs. Id, name, price and existence come from the preview and fall back to empty or
 * zero when it is null. Services are resolved from App.Common on every access rather than cached.
 * Purchase hands the preview and the success event to the store's purchase command.
 */
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Managers;
using PlayFab.ClientModels;
using System;
using UnityEngine;

namespace SyvaNix.SomethingIO.Items
{
    public abstract class BaseStoreItem
    {
        public ItemPreview ItemPreview { get; protected set; }
        protected CMissionController MissionProvider     => App.Common.Resolve<CPlayFabManager>().Missions;
        protected CUserInventory InventoryProvider       => App.Common.Resolve<CPlayFabManager>().UserInventory;
        protected CStoreController StoreProvider => App.Common.Resolve<CPlayFabManager>().Store;
        protected CUserDataManager UserDataProvider     => App.Common.Resolve<CUserDataManager>();
        protected ItemsData ItemsData                    => App.Common.Resolve<CMain>().ItemsData.Value;

        /// <summary>
        /// Finds the progress entry whose reward is this item. It is null when progress is not
        /// loaded or when no mission rewards this item.
        /// </summary>
        public Mission Mission => MissionProvider.MissionsProgress?.Value?.Find (m => m.RewardId == Id);
        public string Id => ItemPreview == null ? string.Empty : ItemPreview.ItemId;
        public string DisplayName => ItemPreview?.DisplayName ?? string.Empty;
        public int Price => ItemPreview == null ? 0 : ItemPreview.VirtualCurrencyPrice;
        public bool IsExists => ItemPreview != null;
        
        public ItemStoreState State { get; set; }
        public Sprite Icon { get; protected set; }

        public event Action OnItemPurchaseSuccess;

        public virtual void Init(ItemPreview ip)
        {
            ItemPreview = ip;
            // State and Icon are computed after ItemPreview is set, because GetState and GetSprite
            // read Id.
            State = GetState(Mission);
            Icon = GetSprite(Id);
        }

        public void Purchase()
        {
            Debug.Log("zys16----------------------------------:006");
            // Without a store controller, the method returns without starting a purchase.
            if (StoreProvider == null)
            {
                Debug.Log("zys16----------------------------------:007");
                if (!IsExists)
                {
                    Debug.Log("zys16----------------------------------:008");
                }
                return;
            }

            Debug.Log("zys16----------------------------------:009");
            PurchaseData purchaseData = new PurchaseData()
            {
                ItemPreview = ItemPreview,
                OnSuccess = OnItemPurchaseSuccess,
                OnError = null
            };

            Debug.Log("zys16----------------------------------:010");
            StoreProvider.PurchaseItem.Execute(purchaseData);
            Debug.Log("zys16----------------------------------:011");
        }

        protected abstract ItemStoreState GetState(Mission mission);
        protected abstract Sprite GetSprite(string id);
    }
}
