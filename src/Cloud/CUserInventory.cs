using System.Collections.Generic;
using Common;
using PlayFab.ClientModels;
using UniRx;

namespace SyvaNix.SomethingIO.Cloud
{
    /// <summary>
    /// The player's server inventory and soft currency, refreshed from every payload.
    /// </summary>
    public class CUserInventory : Contract<CUserInventory>
    {
        [Output] public readonly List<ItemInstance> Items = new List<ItemInstance>();
        [Output] public readonly IntReactiveProperty SoftCurrency = new IntReactiveProperty();
        /// <summary>
        /// Fires after Items and SoftCurrency took a new payload's values.
        /// </summary>
        [Output] public readonly ReactiveCommand InventoryUpdated = new ReactiveCommand();

        /// <summary>
        /// Asks to add this many coins on the server, when the local balance is ahead of it.
        /// </summary>
        [Input] public readonly ReactiveCommand<int> SyncSoftCurrency = new ReactiveCommand<int>();
    }
}
