/*
 * Builds the map-selection menu. On show, it sets the menu background for the selected scene and
 * fills a scroll list with pooled map entries. The entries come from two sources: store catalog
 * items of the map class, and the locally configured maps. On hide, it closes the native ad and
 * returns every entry to the pool. FillMaps reads the resolved managers without null checks, so
 * OnEnable's resolution must finish before the menu is shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using Lean.Pool;
using PlayFab.ClientModels;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public class UIMapMenu : UIBase
    {
        [SerializeField] private Text _internetStatusText;

        [SerializeField] private Image _background;
        [SerializeField] private UIMapItem _mapItemPrefab;
        [SerializeField] private ScrollRect _scrollRect;

        /// <summary>
        /// Tracks every spawned entry so ClearMaps can unsubscribe and despawn each one.
        /// </summary>
        private readonly List<UIMapItem> _uiMapItems = new List<UIMapItem>();
        private CMain _main;
        private CPlayFabManager _playFab;

        /// <summary>
        /// Each dependency is resolved once per instance. Because this method is async void,
        /// showing the menu does not wait for it.
        /// </summary>
        private async void OnEnable()
        {
            if (_main == null)
                _main = await App.Common.ResolveAsync<CMain>();

            if (_playFab == null)
                _playFab = await App.Common.ResolveAsync<CPlayFabManager>();
        }

        protected override Task OnShowBegin()
        {
            ChangeBackInMenu();

            FillMaps();
            return Task.CompletedTask;
        }

        protected override Task OnHideBegin()
        {
            AdsManager.Instance.closeNative();
            ClearMaps();
            return Task.CompletedTask;
        }


        private async void FillMaps()
        {
            if (_playFab.UserInventory.Items != null && _playFab.UserInventory.Items.Exists(i => i.ItemClass == ItemClass.MapItem.ToString()))
            {
                Debug.Log("log9----------------------------------:0000");
            }

            _internetStatusText.gameObject.SetActive(false);

            UIManager.ClosePopup.Execute();

            // Catalog entries are matched by comparing ItemClass against the enum name as a
            // string.
            var catalogItems = _playFab.Store.CatalogItems.Value
                .FindAll(ip => ip.ItemClass == ItemClass.MapItem.ToString());
            var mapItems = new List<MapItem>();
            foreach (var catalogItem in catalogItems)
            {
                var mapItem = new MapItem();
                mapItem.Init(catalogItem);
                mapItems.Add(mapItem);
            }


            foreach (var map in _main.ItemsData.Value.maps
                .OrderBy(g => g.sortingOrder).ToList())
            {
                Debug.Log("log9------------------------------:" + map.mapId);

                var mapItem = new MapItem(map);
                // A configured map with the id "ComingSoon" is always shown as locked, whatever
                // its data says.
                if (map.mapId == "ComingSoon")
                {
                    mapItem.State = ItemStoreState.Locked;
                }

                mapItems.Add(mapItem);
            }

            // OrderBy is stable, so entries with equal SortingOrder keep catalog-before-config
            // order.
            foreach (var mapItem in mapItems.OrderBy(m => m.SortingOrder).ToList())
            {
                var item = LeanPool.Spawn(_mapItemPrefab, Vector3.zero, Quaternion.identity,
                    _scrollRect.content);
                item.Init(mapItem);
                item.RefreshState += MapItemRefreshStateHandler;
                _uiMapItems.Add(item);
            }
        }


        /// <summary>
        /// Unsubscribing before despawning keeps a recycled entry from calling back into this menu
        /// a second time when it is reused.
        /// </summary>
        private void ClearMaps()
        {
            foreach (var item in _uiMapItems)
            {
                item.RefreshState -= MapItemRefreshStateHandler;
                LeanPool.Despawn(item);
            }

            _uiMapItems.Clear();
        }

        /// <summary>
        /// Any entry's state change rebuilds the whole list rather than updating one row.
        /// </summary>
        private void MapItemRefreshStateHandler()
        {
            ClearMaps();
            FillMaps();
        }

        private void ChangeBackInMenu()
        {
            var map = App.Common.Resolve<CUserDataManager>().SelectedMap.Value;
            // The GameSimpleCollisions scene shows no background; every other scene gets the menu
            // sprite looked up from the items data.
            if (map == Scenes.GameSimpleCollisions)
            {
                _background.enabled = false;
                return;
            }

            _background.enabled = true;

            _background.sprite = App.Common.Resolve<CMain>().ItemsData.Value.GetBackForMenuByScene(map);

        }
    }
}
