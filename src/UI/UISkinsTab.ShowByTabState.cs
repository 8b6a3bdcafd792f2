/*
 * Fills the skins tab with pooled UI items for whichever tab the tab bar reports, Store or
 * Inventory, then records a page offset for each category. Start caches the price text's x
 * position and resolves the UI manager asynchronously. Show builds SkinItem models, sorts them by
 * SortingOrder and calls ClearSkinItems. It then spawns one UISkinItem per model under its
 * category's holder. After a half-second wait it appends each category's offset to _pages and sets
 * _canCheckCategory.
 */
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using System.Collections.Generic;
using Lean.Pool;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using SyvaNix.SomethingIO.Cloud;
using UniRx;

namespace SyvaNix.SomethingIO.UI
{
    public partial class UISkinsTab : MonoBehaviour
    {
        private async void Start()
        {
            _priceTextOffsetX = _priceText.rectTransform.anchoredPosition.x;
            _uiManager = await App.Common.ResolveAsync<CUIManager>();
        }

        public async void Show(bool checkInternet)
        {
            var main = App.Common.Resolve<CMain>();
            var config = App.Common.Resolve<CConfig>();
            // Show can run before the await in Start completes, so the manager is resolved
            // synchronously here while it is still null.
            if (_uiManager == null)
                _uiManager = App.Common.Resolve<CUIManager>();

            if (checkInternet)
            {
                // The detail view is reset only when an internet check is requested; earlier
                // spawned items are cleared below either way.
                ResetView();
            }

            _storeMenu.InternetStatusText.enabled = false;
            _skinCategoryText.gameObject.SetActive(true);
            _uiManager.ClosePopup.Execute();
                // Any other tab state matches neither case, so no items are cleared or spawned and
                // _skinItems is left as it was, but the delay and page step below still run.
                switch (_uiManager.TabBar.TabState)
                {
                    case MenuTabButton.TabType.Store:
                        {
                            // Only catalog entries whose ItemClass equals the string "SkinItem"
                            // are kept.
                            var skinList = _playFab.Store.CatalogItems.Value.FindAll(ip => ip.ItemClass == typeof(SkinItem).Name);

                            var itemList = new List<SkinItem>();
                            foreach (var preview in skinList)
                            {
                                var skin = new SkinItem();
                                skin.Init(preview);
                                itemList.Add(skin);
                            }

                            // OrderBy is a stable sort, so skins with equal SortingOrder keep the
                            // order they had in the source list.
                            var sortList = itemList.OrderBy(s => s.SortingOrder)
                                                   .ToList();
                            ClearSkinItems();
                            _skinItems = new List<UISkinItem>();
                            foreach (var skin in sortList)
                            {
                                // The category comes from the skin data SkinItem.Init found for
                                // this catalog skin.
                                var category = skin.skinDataElement.category;
                                // Each item is taken from the Lean Pool rather than instantiated,
                                // and is parented directly under its category's holder.
                                var skinItem = LeanPool.Spawn(_uiSkinItemPrefab, Vector3.zero, Quaternion.identity,
                                                              GetCategoryHolder(category));
                                skinItem.Init(skin, this);
                                _skinItems.Add(skinItem);
                            }
                        }
                        break;
                    case MenuTabButton.TabType.Inventory:
                        {
                            // The Inventory tab builds its models from the skin data held by CMain
                            // rather than from the store catalog.
                            List<SkinDataElement> skinsDataList = main.ItemsData.Value.skins;
                            var itemList = new List<SkinItem>();
                            foreach (var skinData in skinsDataList)
                            {
                                var skin = new SkinItem(skinData);
                                itemList.Add(skin);
                            }

                            var sortList = itemList.OrderBy(s => s.SortingOrder)
                                                   .ToList();
                            ClearSkinItems();
                            _skinItems = new List<UISkinItem>();
                            foreach (var skin in sortList)
                            {
                                var category = skin.skinDataElement.category;

                                var skinItem = LeanPool.Spawn(_uiSkinItemPrefab, Vector3.zero, Quaternion.identity,
                                                              GetCategoryHolder(category));
                                skinItem.Init(skin, this);
                                _skinItems.Add(skinItem);
                            }
                        }
                        break;
                }

            // The category rects are read only after this half-second timer has elapsed.
            await UniRx.Observable.Timer(System.TimeSpan.FromSeconds(0.5f));

            foreach (var category in _skinCategories)
            {
                // Each category adds its anchored x minus half its width, for example 300 - 200 /
                // 2 = 200.
                _pages.Add(category.RectTrans.anchoredPosition.x - category.RectTrans.sizeDelta.x / 2);
            }

            // This flag is set last, so category checks start only after _pages has been filled.
            _canCheckCategory = true;
        }
    }
}
