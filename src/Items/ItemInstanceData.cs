/*
 * Serializable record of an inventory item's id and class, built from a PlayFab ItemInstance or
 * from raw values. The viewed and replace flags are auto-properties, which Unity serialization
 * does not store, so only the two public fields persist.
 */
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using PlayFab.ClientModels;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.Items
{
    [System.Serializable]
    public class ItemInstanceData
    {
        public string ItemId;
        public string ItemClass;
        public bool WasViewedByPlayer { get; set; }
        public bool NeedToBeReplaced { get; set; }
      
        public ItemInstanceData(ItemInstance instance)
        {
            ItemId = instance.ItemId;
            ItemClass = instance.ItemClass;
        }

        public ItemInstanceData(string id, string itemClass)
        {
            this.ItemId = id;
            this.ItemClass = itemClass;
        }
    }
}
