using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using UnityEngine;

namespace SyvaNix.SomethingIO.UI
{
    /// <summary>
    /// Base of the store tiles: keeps the shown item and runs OnPurchaseSuccessHandler when that
    /// item's purchase succeeds. Services are resolved on every access, as in BaseStoreItem.
    /// </summary>
    public class UIStoreBaseItem : MonoBehaviour
    {
        protected BaseStoreItem Item { get; private set; }

        protected CUIManager UIManager => App.Common.Resolve<CUIManager>();
        protected CUserInventory InventoryProvider => App.Common.Resolve<CPlayFabManager>().UserInventory;
        protected ItemsData ItemsData => App.Common.Resolve<CMain>().ItemsData.Value;

        public virtual void Init(BaseStoreItem item)
        {
            Item = item;
            Item.OnItemPurchaseSuccess += OnPurchaseSuccessHandler;
        }

        /// <summary>
        /// Buys the item through the store; success comes back through OnPurchaseSuccessHandler.
        /// </summary>
        public void Buy()
        {
            Item.Purchase();
        }

        /// <summary>
        /// The purchase without the store; each tile type does its own, the base has nothing to do.
        /// </summary>
        public virtual void Buy2()
        {
        }

        protected virtual void OnPurchaseSuccessHandler()
        {
        }
    }
}
