using System;
using System.Collections.Generic;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using DG.Tweening;
using Lean.Pool;
using PlayFab.ClientModels;
using PlayFab.EconomyModels;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public partial class UICurrencyTab : MonoBehaviour
    {
        /// <summary>
        /// Unity does not wait on this async void, so other callbacks can run before any pack is
        /// spawned or sorted.
        /// </summary>
        private async void Awake()
        {
            var main = App.Common.Resolve<CMain>();
            var playFabManager = App.Common.Resolve<CPlayFabManager>();
            var configManager = App.Common.Resolve<CConfig>();
            var uiManager = App.Common.Resolve<CUIManager>();
         
            uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            uiManager.ClosePopup.Execute();
          
            _storeMenu.InternetStatusText.enabled = false;
        
            if (playFabManager.Store.CatalogIsInitialized.Value == false || playFabManager.Store.UnityIAPIsInitialized.Value == false)
            {
                uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            }

            uiManager.ClosePopup.Execute();

            // Only catalog items whose ItemClass is exactly "BundleItem" count. If there are none,
            // the whole catalog block is skipped.
            var currencyItemsFromCatalog = playFabManager.Store.CatalogItems.Value.FindAll(c => c.ItemClass == "BundleItem");
            if (currencyItemsFromCatalog.Count > 0)
            {
                // Any owned item with "starter" in its id hides every catalog starter. The match
                // is by substring, not by exact id.
                var userInventoryCurrencyItems = playFabManager.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));
                _currencyPacks = new List<UICurrencyPackItem>();
                foreach (var item in currencyItemsFromCatalog)
                {
                    var currencyItem = new CurrencyItem();
                    currencyItem.Init(item);
                    // An id containing both "starter" and "free" goes to the starter slot while
                    // unowned. Once owned, it falls through to the free branch instead.
                    if (item.ItemId.Contains("starter") && userInventoryCurrencyItems == null)
                    {
                        _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                        _containsStarter = true;
                        var pack = LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero, Quaternion.identity, _starterHolder);
                        pack.Init(currencyItem, this);
                        _currencyPacks.Add(pack);
                        continue;
                    }

                    if (item.ItemId.Contains("free"))
                    {
                        // When free coins are unavailable, the free item is dropped entirely
                        // rather than listed in the scroll view.
                        if (_freeCoinsIsAvailable)
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins = true;
                            var pack = LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity, _freeCoinsHolder);
                            pack.Init(currencyItem, this);
                            _currencyPacks.Add(pack);
                        }

                        continue;
                    }

                    // An owned starter reaches here and fails this test, so it is never shown in
                    // the list.
                    if (!item.ItemId.Contains("starter") && !item.ItemId.Contains("free"))
                    {
                        var pack = LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity, _scrollRect.content);
                        pack.Init(currencyItem, this);
                        _currencyPacks.Add(pack);
                        continue;
                    }
                }

                SortPacks();
                // Effects are set up only after a 0.5 second wait, once the spawned packs have
                // been sorted into place.
                await Observable.Timer(TimeSpan.FromSeconds(0.5));

                AutoControlVisibilityFX();
            }

            // This list comes from the local items data and is read whether or not the catalog
            // block ran.
            var items = main.ItemsData.Value.currencyPacks;
            Debug.Log("zys10------------------------:number:"+items.Count);
            if (items.Count > 0)
            {
                playFabManager.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));
                // The field now points to a new list. Packs spawned from the catalog stay in their
                // holders but are no longer tracked here.
                _currencyPacks = new List<UICurrencyPackItem>();
                foreach (var item in items)
                {
                    var currencyItem = new CurrencyItem(item);
                    Debug.Log("zys10------------------------:currencyPackId:" + item.currencyPackId);
                    Debug.Log("zys10------------------------:currencyPackIcon:" + item.currencyPackIcon);
                    Debug.Log("zys10------------------------:fxPrefab:" + item.fxPrefab);
                    Debug.Log("zys10------------------------:quality:" + item.quality);
                    // Exact-id match with no ownership check, so this starter is shown even after
                    // purchase.
                    if (item.currencyPackId == "burger_pack_1")
                    {
                        _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                        _containsStarter = true;
                        var pack = LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero, Quaternion.identity, _starterHolder);
                        pack.Init(currencyItem, this);
                        _currencyPacks.Add(pack);
                        continue;
                    }

                    if (item.currencyPackId == "burger_pack_free")
                    {
                        if (_freeCoinsIsAvailable)
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins = true;
                            var pack = LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity, _freeCoinsHolder);
                            pack.Init(currencyItem, this);
                            _currencyPacks.Add(pack);
                        }

                        continue;
                    }

                    // Ids other than the two special ones go to the scroll content. Their order is
                    // then set by SortPacks.
                    if (item.currencyPackId!="burger_pack_1"&& item.currencyPackId!= "burger_pack_free")
                    {
                        var pack = LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity, _scrollRect.content);
                        pack.Init(currencyItem, this);
                        _currencyPacks.Add(pack);
                        continue;
                    }
                }

                SortPacks();
                await Observable.Timer(TimeSpan.FromSeconds(0.5));

                AutoControlVisibilityFX();
            }
        }
    }
}
