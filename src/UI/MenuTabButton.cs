using UnityEngine;

namespace SyvaNix.SomethingIO.UI
{
    /// <summary>
    /// A tab of the store's tab bar; the skins tab lists the catalog on Store and the local skins
    /// on Inventory.
    /// </summary>
    public class MenuTabButton : MonoBehaviour
    {
        public enum TabType
        {
            Store,
            Inventory
        }
    }
}
