/*
 * Builds a shop entry for one skin from its data element, copying quality, rarity, category,
 * base-pack flag and sort order, and works out its store state. Init fills it from a catalog
 * preview. The constructor fills it from a data element, loads a saved base-pack flag and sets a
 * price by rarity. GetState checks selection first, then ownership or base pack, then mission
 * completion.
 */
using PlayFab.ClientModels;
using UnityEngine;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Systems;
using UniRx;

namespace SyvaNix.SomethingIO.Items
{
    /// <summary>
    /// Shop entry for one skin; fields come either from Init with a preview or from the constructor
    /// with a data element.
    /// </summary>
    public class SkinItem : BaseStoreItem
    {
        public SkinDataElement skinDataElement;
        public ItemQuality Quality { get; private set; }
        public SkinRarity Rarity { get; private set; }
        public SkinCategory Category { get; private set; }
        public bool FromBox { get; private set; }
        public int SortingOrder { get; private set; }
        public bool IsOnlyForRealMoney { get; private set; }
        /// <summary>A skin sold only for real money comes with the starter pack.</summary>
        public bool FromStarterPack => IsOnlyForRealMoney;

        public int itemPrice;
        public string itemName;

        public override void Init(ItemPreview ip)
        {
            // Set before base.Init because GetState and GetSprite both dereference
            // skinDataElement, so it must match the preview's id.
            skinDataElement = ItemsData.skins.Find(s => s.skindId == ip.ItemId);
            base.Init(ip);
            // Looked up by Id, the value after base.Init, rather than by the preview's ItemId.
            SkinDataElement sd = ItemsData.skins.Find(s => s.skindId == Id);
            Quality = sd.quality;
            Rarity = sd.rarity;
            Category = sd.category;
            FromBox = sd.skinFromBasePack;
            SortingOrder = sd.sortingOrder;
            // Real-money-only when the preview is an in-app purchase or for the one hard-coded id;
            // FromStarterPack mirrors this flag.
            IsOnlyForRealMoney = ItemPreview.IsInAppPurchase || Id == "B07";
        }

        /// <summary>
        /// Works the state out again from the current inventory, selection and mission, keeps it
        /// and returns it.
        /// </summary>
        public ItemStoreState CheckCurrentState()
        {
            State = GetState(Mission);
            return State;
        }

        protected override ItemStoreState GetState(Mission mission)
        {
            // Ownership means any inventory entry with this Id.
            var skinItem = InventoryProvider.Items.Find(i => i.ItemId == Id);

            bool isContainsSkin = skinItem != null;
            bool IsSkinFromBasePack = skinDataElement.skinFromBasePack;
            Debug.Log("zys12------------------------------:0004:" + IsSkinFromBasePack.ToString());
            // Selection wins over everything, so a selected skin reports Selected even when owned.
            if (UserDataProvider.SkinID.Value == skinDataElement.skindId) return ItemStoreState.Selected;
            
            // Owned or base-pack skins count as Opened regardless of mission or price.
            if (isContainsSkin || IsSkinFromBasePack) return ItemStoreState.Opened;
            if (mission != null && mission.IsCompleted) return ItemStoreState.Opened;
            // Both remaining paths return Unlocked, so price and a missing or incomplete mission
            // do not change the result.
            if (mission == null && itemPrice > 0) return ItemStoreState.Unlocked;

            return ItemStoreState.Unlocked;
        }

        /// <summary>
        /// The id argument is ignored; the icon comes from the stored data element.
        /// </summary>
        protected override Sprite GetSprite(string id) => skinDataElement.skinIcon;

        public SkinItem(SkinDataElement skinDataElement)
        {
            this.skinDataElement = skinDataElement;
            // Needs StoreProvider.CatalogItems to already hold the loaded catalog.
            ItemPreview = StoreProvider.CatalogItems.Value.Find(ip => ip.ItemId == skinDataElement.skindId);
            // Only a skin not yet marked base-pack asks the save system, and the answer is written
            // back onto the data element, so FromBox reflects saved state.
            if (!skinDataElement.skinFromBasePack)
            {
                skinDataElement.skinFromBasePack = Systems.SaveSystem.LoadStoreSkin(skinDataElement.skindId);
            }
            Quality = skinDataElement.quality;
            Rarity = skinDataElement.rarity;
            Category = skinDataElement.category;
            FromBox = skinDataElement.skinFromBasePack;
            SortingOrder = skinDataElement.sortingOrder;
            // Price by rarity: Best 30000, Top 20000, Epic 50000, Uncommon 10000, and any other
            // rarity 500.
            if (skinDataElement.rarity == SkinRarity.Best)
            {
                itemPrice = 30000;
            }
            else if (skinDataElement.rarity == SkinRarity.Top)
            {
                itemPrice = 20000;
            }
            else if (skinDataElement.rarity == SkinRarity.Epic)
            {
                itemPrice = 50000;
            }
            else if (skinDataElement.rarity == SkinRarity.Uncommon)
            {
                itemPrice = 10000;
            }
            else
            {
                itemPrice = 500;
            }
            // This path never marks a skin as real-money-only, unlike Init.
            IsOnlyForRealMoney = false;
            State = ItemStoreState.Unlocked;
            
            // Replaces the preset Unlocked at once; GetState relies on skinDataElement being set
            // above.
            State = GetState(Mission);
            Icon = GetSprite(skinDataElement.skindId);
        }

        /// <summary>
        /// Leaves every field at its default, so Init must run before GetState or GetSprite, which
        /// both read skinDataElement.
        /// </summary>
        public SkinItem()
        {
        }
    }
}
