/*
 * Fills the currency store tab with pack entries from two sources: PlayFab catalog bundles and the
 * locally configured currency packs in ItemsData. It shows a loading popup while the Unity IAP or
 * catalog flag is still false, and waits until both are true. It then spawns pooled
 * UICurrencyPackItem views into the starter holder, the free-coins holder or the scroll content,
 * chosen by item id. Each view is initialized with this tab and recorded in _currencyPacks. After
 * each batch the list is sorted, and half a second later AutoControlVisibilityFX runs.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Cloud;
using PlayFab;
using PlayFab.ClientModels;

namespace SyvaNix.SomethingIO.UI
{
    public partial class UICurrencyTab : MonoBehaviour
    {
        /// <summary>
        /// Declared async void, so callers cannot await it and exceptions after the first await are
        /// not returned to them; packs appear only once both awaits below have completed.
        /// </summary>
        public async void SetTab()
        {
            CMain main = App.Common.Resolve<CMain>();
            CPlayFabManager playFab = App.Common.Resolve<CPlayFabManager>();
            CConfig config = App.Common.Resolve<CConfig>();
            CUIManager uiManager = App.Common.Resolve<CUIManager>();

            uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            uiManager.ClosePopup.Execute();

            //check internet connection
            _storeMenu.InternetStatusText.enabled = false;
            // The loading popup is shown only while either store flag is still false; when both
            // are already true it is skipped.
            if (!playFab.Store.CatalogIsInitialized.Value || !playFab.Store.UnityIAPIsInitialized.Value)
            {
                uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            }

            // Both awaits must finish before the popup is closed and any pack is built.
            await playFab.Store.UnityIAPIsInitialized.Where(val => val).First();
            await playFab.Store.CatalogIsInitialized.Where(i => i).First();
            uiManager.ClosePopup.Execute();

            // Only catalog entries whose ItemClass is exactly BundleItem become packs; an empty
            // result skips straight to the local packs.
            var currencyCatalogItems = playFab.Store.CatalogItems.Value.FindAll(c => c.ItemClass == "BundleItem");

            if (currencyCatalogItems.Count > 0)
            {
                // Null when the inventory holds no item whose id contains starter, which is the
                // only case in which the starter pack is offered.
                ItemInstance starterPack = playFab.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));

                // Replaced on every call, so views spawned by an earlier call are no longer
                // tracked in this list.
                _currencyPacks = new List<UICurrencyPackItem>();

                foreach (var catalogItem in currencyCatalogItems)
                {
                    var item = new CurrencyItem();
                    item.Init(catalogItem);

                    // Routing by id: an id containing starter goes to the starter holder only
                    // while none is owned; one containing free goes to its holder only when free
                    // coins are available; any other goes to the scroll content. An owned starter
                    // id such as starter_pack matches no branch and gets no view.
                    if (catalogItem.ItemId.Contains("starter") && starterPack == null)
                    {
                        // The holder is resized to its stored size and _containsStarter is set
                        // before the view is spawned into it.
                        _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                        _containsStarter = true;
                        UICurrencyPackItem starterPackItem = Lean.Pool.LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero, Quaternion.identity, _starterHolder);
                        starterPackItem.Init(item, this);
                        _currencyPacks.Add(starterPackItem);
                    }
                    else if (catalogItem.ItemId.Contains("free"))
                    {
                        // When free coins are unavailable the free item is dropped without a view.
                        if (_freeCoinsIsAvailable)
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins = true;
                            UICurrencyPackItem freeCoinsItem = Lean.Pool.LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity, _freeCoinsHolder);
                            freeCoinsItem.Init(item, this);
                            _currencyPacks.Add(freeCoinsItem);
                        }
                    }
                    else if (!catalogItem.ItemId.Contains("starter") && !catalogItem.ItemId.Contains("free"))
                    {
                        UICurrencyPackItem packItem = Lean.Pool.LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity, _scrollRect.content);
                        packItem.Init(item, this);
                        _currencyPacks.Add(packItem);
                    }
                }

                SortPacks();

                await Observable.Timer(TimeSpan.FromSeconds(0.5));

                AutoControlVisibilityFX();
            }

            // Local packs are read even when the catalog produced packs; they are added to the
            // catalog packs already in _currencyPacks, so hiding the tab despawns both.
            var currencyPacks = main.ItemsData.Value.currencyPacks;

            Debug.Log("zys10------------------------:number:" + currencyPacks.Count);

            if (currencyPacks.Count > 0)
            {
                playFab.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));

                // Keeps the catalog views collected above when that list exists, and creates it
                // only when the catalog had no bundles.
                _currencyPacks ??= new List<UICurrencyPackItem>();

                foreach (var currencyPack in currencyPacks)
                {
                    // Local packs are built from pack data by the constructor rather than by Init
                    // from a catalog item, and all go to the scroll content whatever their id.
                    var item = new CurrencyItem(currencyPack);

                    Debug.Log("zys10------------------------:currencyPackId:" + currencyPack.currencyPackId);
                    Debug.Log("zys10------------------------:currencyPackIcon:" + currencyPack.currencyPackIcon);
                    Debug.Log("zys10------------------------:fxPrefab:" + currencyPack.fxPrefab);
                    Debug.Log("zys10------------------------:quality:" + currencyPack.quality);

                    UICurrencyPackItem packItem = Lean.Pool.LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity, _scrollRect.content);
                    packItem.Init(item, this);
                    _currencyPacks.Add(packItem);
                }

                SortPacks();

                await Observable.Timer(TimeSpan.FromSeconds(0.5));

                AutoControlVisibilityFX();
            }
        }

        private async void BuySucceeded()
        {
        }
    }
}
