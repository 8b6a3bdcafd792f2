/*
 * Store entry for a map, built either from a PlayFab preview or from a map entry in ItemsData. Its
 * state comes from the user's selected map scene, ownership in the inventory and the entry's
 * base-pack flag. A map that is not selected, not owned and not from the base pack is Unlocked,
 * never Locked. Both paths copy quality, sort order and scene from the entry.
 */
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Managers;
using PlayFab.ClientModels;
using UnityEngine;

namespace SyvaNix.SomethingIO.Items
{
    public class MapItem : BaseStoreItem
    {
        public MapDataElement mapDataElement;

        public ItemQuality Quality { get; private set; }
        public int SortingOrder { get; private set; }
        public Scenes Scene { get; private set; }

        public MapItem()
        {
        }

        public MapItem(MapDataElement mapDataElement)
        {
            this.mapDataElement = mapDataElement;
            // This writes the flag on the passed entry object itself, so any other code holding
            // the same entry sees the change. On this path GetState therefore yields only Selected
            // or Opened.
            mapDataElement.mapFromBasePack = true;
            Quality = mapDataElement.quality;
            SortingOrder = mapDataElement.sortingOrder;
            Scene = mapDataElement.scene;
            // The icon lookup throws if no map has this id, because GetMapSpriteById uses its Find
            // result directly.
            Icon = GetSprite(mapDataElement.mapId);

            State = ItemStoreState.Locked;
            // MapItem's GetState ignores its mission argument, so the state depends only on
            // selection, inventory and the base-pack flag.
            State = GetState(Mission);
        }

        public override void Init(ItemPreview ip)
        {
            // The entry is set before base.Init because GetState reads mapDataElement; a preview
            // id with no matching map makes GetState throw.
            mapDataElement = ItemsData.maps.Find((MapDataElement m) => m.mapId == ip.ItemId);
            base.Init(ip);

            Quality = mapDataElement.quality;
            SortingOrder = mapDataElement.sortingOrder;
            Scene = mapDataElement.scene;
        }

        protected override ItemStoreState GetState(Mission mission)
        {
            Debug.Log("zys10---------------------:0001");
            var isMapItemExistsInInventory = InventoryProvider.Items.Find((ItemInstance i) => i.ItemId == Id) != null;
            Debug.Log("zys10---------------------:0002:" + isMapItemExistsInInventory.ToString());

            Debug.Log("MapDataElement mapDataElement = base.ItemsData.maps.Find((MapDataElement i) => i.mapId == base.Id);");
            Debug.Log("zys10---------------------:0003:" + Scene);
            // Reads the field assigned in the constructor or Init.
            var isFromBasePack = mapDataElement.mapFromBasePack;
            Debug.Log("zys10---------------------:0004:" + isFromBasePack.ToString());
            Debug.Log("zys10---------------------:0005");

            ItemStoreState state;

            // Selection is compared by scene, not by id, so two entries that share a scene would
            // both show as Selected.
            if (UserDataProvider.SelectedMap.Value == mapDataElement.scene)
            {
                Debug.Log("zys10---------------------:0006");
                state = ItemStoreState.Selected;
            }
            else if (isMapItemExistsInInventory || isFromBasePack)
            {
                Debug.Log("zys10---------------------:0007");
                state = ItemStoreState.Opened;
            }
            else
            {
                Debug.Log("zys10---------------------:0008");
                state = ItemStoreState.Unlocked;
            }

            Debug.Log("zys10---------------------:0009");
            return state;
        }

        protected override Sprite GetSprite(string id)
        {
            return ItemsData.GetMapSpriteById(id);
        }
    }
}
