/*
 * Store entry for a crest. After base initialization, Init copies sort order, quality and the
 * base-pack flag from the matching crest in ItemsData. GetState derives the store state from the
 * selected crest, inventory, base pack, mission and price.
 */
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Data;
using PlayFab.ClientModels;
using UnityEngine;

namespace SyvaNix.SomethingIO.Items
{
    public class CrestItem : BaseStoreItem
    {
        public bool FromBox { get; private set; }
        public int SortingOrder { get; private set; }
        public ItemQuality Quality { get; private set; }
        public bool IsOnlyForRealMoney { get; private set; }

        public override void Init(ItemPreview ip)
        {
            base.Init(ip);

            // Throws if ItemsData has no crest with this id, since the result is used without a
            // null check.
            var crestDataElement = ItemsData.crests.Find((CrestDataElement c) => c.crestId == Id);

            FromBox = crestDataElement.crestFromBasePack;
            SortingOrder = crestDataElement.sortingOrder;
            Quality = crestDataElement.quality;

            // The crest is real-money only when the preview marks an in-app purchase, or for one
            // hard-coded crest id.
            IsOnlyForRealMoney = ip.IsInAppPurchase || Id == "C09";
        }   

        protected override ItemStoreState GetState(Mission mission)
        {
            ItemStoreState state;
            bool isItemExistsInInventory = InventoryProvider.Items.Find((ItemInstance i) => i.ItemId == Id) != null;
            bool isFromBasePack = ItemsData.crests.Find((CrestDataElement c) => c.crestId == Id).crestFromBasePack;

            // Checks run in priority order: the selected crest comes first, then owned or
            // base-pack, then a completed mission, then a priced item with no mission (Unlocked).
            // For example, an unowned crest priced 200 whose mission is still in progress falls
            // through to Locked.
            if (UserDataProvider.CrestID.Value == Id)
            {
                state = ItemStoreState.Selected;
            }
            else if (isItemExistsInInventory || isFromBasePack)
            {
                state = ItemStoreState.Opened;
            }
            else if (mission != null && mission.IsCompleted)
            {
                state = ItemStoreState.Opened;
            }
            else if (mission == null && Price > 0)
            {
                state = ItemStoreState.Unlocked;
            }
            else
            {
                state = ItemStoreState.Locked;
            }

            return state;
        }

        protected override Sprite GetSprite(string id)
        {
            return ItemsData.GetCrestSpriteById(id);
        }

        public CrestItem() { }
    }
}
