/*
 * Builds the currency store's pack list from PlayFab catalogue items whose ItemClass is
 * "BundleItem". It first waits until both Unity IAP and the catalogue report ready. Each bundle is
 * wrapped in a CurrencyItem and routed by substrings of its ItemId. A starter bundle goes to
 * _starterHolder, a free bundle to _freeCoinsHolder, and any other bundle to the scroll content.
 * Each spawned pack is recorded in _currencyPacks, which is then sorted before visibility effects
 * run. All three methods repeat this sequence and share the same holders, flags and list;
 * ReloadCurrencyPacks calls ClearCurrencyPacks first and runs the build twice.
 */
using System;
using System.Collections.Generic;
using App;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using PlayFab.ClientModels;
using Lean.Pool;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;

namespace SyvaNix.SomethingIO.UI
{
    public partial class UICurrencyTab : MonoBehaviour
    {
        /// <summary>
        /// Declared async void, so callers cannot await it or catch its exceptions, and it returns
        /// to them at the first await while the rest continues later.
        /// </summary>
        private async void LoadCurrencyPacks()
        {
            var playFabManager = App.Common.Resolve<CPlayFabManager>();
            var config = App.Common.Resolve<CConfig>();
            var uiManager = App.Common.Resolve<CUIManager>();
            uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            uiManager.ClosePopup.Execute();
            // Hides the store's internet status text before any waiting starts.
            _storeMenu.InternetStatusText.enabled = false;
            // A loading popup is raised only when the catalogue or Unity IAP is not ready yet, and
            // the close below dismisses it once both are.
            if (!playFabManager.Store.CatalogIsInitialized.Value || !playFabManager.Store.UnityIAPIsInitialized.Value)
            {
                uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            }

            // Awaits the first true value of each readiness flag, IAP first and then the
            // catalogue. CatalogItems is read only after both have been seen true.
            await playFabManager.Store.UnityIAPIsInitialized.Where(val => val).First();
            await playFabManager.Store.CatalogIsInitialized.Where(i => i).First();
            uiManager.ClosePopup.Execute();

            // FindAll returns a new list filtered on the exact ItemClass. If it is empty, nothing
            // below runs: holders keep their sizes and _currencyPacks keeps its previous
            // reference.
            var bundles = playFabManager.Store.CatalogItems.Value.FindAll(c => c.ItemClass == "BundleItem");
            if (bundles.Count > 0)
            {
                // Searches the user's inventory for any item whose ItemId contains "starter",
                // using a case-sensitive match. The result only decides whether starter bundles
                // are shown.
                var ownedStarter = playFabManager.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));
                // A new list is assigned on each call, so it holds only the packs spawned by this
                // pass.
                _currencyPacks = new List<UICurrencyPackItem>();
                foreach (var bundle in bundles)
                {
                    var item = new SyvaNix.SomethingIO.Items.CurrencyItem();
                    item.Init(bundle);
                    // Branch order matters. An ItemId such as "free_starter" with no owned starter
                    // lands here, not in the free branch. If a starter is already owned, a
                    // "starter" bundle without "free" fails all three branches and is not shown.
                    if (bundle.ItemId.Contains("starter") && ownedStarter == null)
                    {
                        // The starter holder is given its stored size only when a starter pack is
                        // actually spawned. Otherwise its size is left as it was.
                        _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                        _containsStarter = true;
                        // LeanPool reuses a despawned instance of the prefab when one exists,
                        // placing it at the origin under the holder.
                        var starterPack = LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero, UnityEngine.Quaternion.identity, _starterHolder);
                        // The pack gets both the item data and this tab, so it can call back into
                        // the tab.
                        starterPack.Init(item, this);
                        _currencyPacks.Add(starterPack);
                    }
                    else if (bundle.ItemId.Contains("free"))
                    {
                        // When free coins are unavailable, free bundles are dropped entirely and
                        // the free holder is left untouched.
                        if (_freeCoinsIsAvailable) 
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins = true;
                            var freePack = LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, UnityEngine.Quaternion.identity, _freeCoinsHolder);
                            freePack.Init(item, this);
                            _currencyPacks.Add(freePack);
                        }
                    }
                    else if (!bundle.ItemId.Contains("starter") && !bundle.ItemId.Contains("free"))
                    {
                        var pack = LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, UnityEngine.Quaternion.identity, _scrollRect.content);
                        pack.Init(item, this);
                        _currencyPacks.Add(pack);
                    }
                }

                // Sorting runs once, after every pack for this pass has been spawned and added.
                SortPacks();
                // Waits half a second on a UniRx timer before AutoControlVisibilityFX runs on the
                // sorted packs.
                await Observable.Timer(TimeSpan.FromSeconds(0.5));
                AutoControlVisibilityFX();
            }
        }

        /// <summary>
        /// Public entry point. The body below runs the same build as LoadCurrencyPacks, after
        /// despawning the packs already listed.
        /// </summary>
        public async void ReloadCurrencyPacks ()
        {
            // Resolves the same services and repeats the same readiness wait as LoadCurrencyPacks.
            var playFabManager = App.Common.Resolve<CPlayFabManager>();
            var config = App.Common.Resolve<CConfig>();
            var uiManager = App.Common.Resolve<CUIManager>();
            uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            uiManager.ClosePopup.Execute();
            _storeMenu.InternetStatusText.enabled = false;
            if (!playFabManager.Store.CatalogIsInitialized.Value || !playFabManager.Store.UnityIAPIsInitialized.Value)
            {
                uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            }

            await playFabManager.Store.UnityIAPIsInitialized.Where(val => val).First();
            await playFabManager.Store.CatalogIsInitialized.Where(i => i).First();
            uiManager.ClosePopup.Execute();

            var bundles = playFabManager.Store.CatalogItems.Value.FindAll(c => c.ItemClass == "BundleItem");

            if (bundles.Count > 0)
            {
                var ownedStarter = playFabManager.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));
                // ClearCurrencyPacks runs only when the catalogue has bundles, and before the list
                // reference is replaced, so the old list is still reachable while it runs.
                ClearCurrencyPacks();
                _currencyPacks = new List<UICurrencyPackItem>();
                foreach (var bundle in bundles)
                {
                    var item = new CurrencyItem();
                    item.Init(bundle);
                    if (bundle.ItemId.Contains("starter") && ownedStarter == null)
                    {
                        _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                        _containsStarter = true;
                        var starterPack = LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero, UnityEngine.Quaternion.identity, _starterHolder);
                        starterPack.Init(item, this);
                        _currencyPacks.Add(starterPack);
                    }
                    else if (bundle.ItemId.Contains("free"))
                    {
                        if (_freeCoinsIsAvailable) 
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins = true;
                            var freePack = LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, UnityEngine.Quaternion.identity, _freeCoinsHolder);
                            freePack.Init(item, this);
                            _currencyPacks.Add(freePack);
                        }
                    }
                    else if (!bundle.ItemId.Contains("starter") && !bundle.ItemId.Contains("free"))
                    {
                        var pack = LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, UnityEngine.Quaternion.identity, _scrollRect.content);
                        pack.Init(item, this);
                        _currencyPacks.Add(pack);
                    }
                }

                // This pass ends with the sort and the half-second wait before the second pass
                // below begins.
                SortPacks();
                await Observable.Timer(TimeSpan.FromSeconds(0.5));
                AutoControlVisibilityFX();
            }
            
            // This second pass reads the catalogue again and spawns another set of packs. The
            // first pass's items are despawned before _currencyPacks is replaced.
            var bundlesAgain = playFabManager.Store.CatalogItems.Value.FindAll(c => c.ItemClass == "BundleItem");

            // This pass runs even when the first pass found no bundles. It reads CatalogItems
            // without waiting on the readiness flags again.
            if (bundlesAgain.Count > 0)
            {
                // The inventory is searched again, so a starter owned by now hides starter bundles
                // in this pass.
                var ownedStarterAgain = playFabManager.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));
                // Clears whatever the first pass spawned before the list is replaced. With bundles
                // present in both passes, a reload sorts twice and waits about one second in
                // total.
                ClearCurrencyPacks();
                _currencyPacks = new List<UICurrencyPackItem>();
                foreach (var bundle in bundlesAgain)
                {
                    var item = new CurrencyItem();
                    item.Init(bundle);
                    if (bundle.ItemId.Contains("starter") && ownedStarterAgain == null)
                    {
                        _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                        _containsStarter = true;
                        var starterPack = LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero, UnityEngine.Quaternion.identity, _starterHolder);
                        starterPack.Init(item, this);
                        _currencyPacks.Add(starterPack);
                    }
                    else if (bundle.ItemId.Contains("free"))
                    {
                        if (_freeCoinsIsAvailable) 
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins = true;
                            var freePack = LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, UnityEngine.Quaternion.identity, _freeCoinsHolder);
                            freePack.Init(item, this);
                            _currencyPacks.Add(freePack);
                        }
                    }
                    else if (!bundle.ItemId.Contains("starter") && !bundle.ItemId.Contains("free"))
                    {
                        var pack = LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, UnityEngine.Quaternion.identity, _scrollRect.content);
                        pack.Init(item, this);
                        _currencyPacks.Add(pack);
                    }
                }

                // Final sort and visibility pass; the list built here is the one left in
                // _currencyPacks.
                SortPacks();
                await Observable.Timer(TimeSpan.FromSeconds(0.5));
                AutoControlVisibilityFX();
            }
        }

        /// <summary>
        /// Runs the same build as LoadCurrencyPacks: no ClearCurrencyPacks call, with the readiness
        /// wait and bundle routing unchanged.
        /// </summary>
        private async void LoadCatalogCurrencyPacks()
        {
            var playFabManager = App.Common.Resolve<CPlayFabManager>();
            var config = App.Common.Resolve<CConfig>();
            var uiManager = App.Common.Resolve<CUIManager>();
            uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            uiManager.ClosePopup.Execute();
            _storeMenu.InternetStatusText.enabled = false;
            if (!playFabManager.Store.CatalogIsInitialized.Value || !playFabManager.Store.UnityIAPIsInitialized.Value)
            {
                uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            }

            await playFabManager.Store.UnityIAPIsInitialized.Where(val => val).First();
            await playFabManager.Store.CatalogIsInitialized.Where(i => i).First();
            uiManager.ClosePopup.Execute();

            // The same exact "BundleItem" filter applies; an empty result skips all spawning and
            // leaves the UI state untouched.
            var bundles = playFabManager.Store.CatalogItems.Value.FindAll(c => c.ItemClass == "BundleItem");
            if (bundles.Count > 0)
            {
                var ownedStarter = playFabManager.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));
                _currencyPacks = new List<UICurrencyPackItem>();
                foreach (var bundle in bundles)
                {
                    var item = new CurrencyItem();
                    item.Init(bundle);
                    // The same routing order applies as above: a "starter" match takes precedence
                    // over "free", and owned starters drop their bundles.
                    if (bundle.ItemId.Contains("starter") && ownedStarter == null)
                    {
                        _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                        _containsStarter = true;
                        var starterPack = LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero, UnityEngine.Quaternion.identity, _starterHolder);
                        starterPack.Init(item, this);
                        _currencyPacks.Add(starterPack);
                    }
                    else if (bundle.ItemId.Contains("free"))
                    {
                        if (_freeCoinsIsAvailable)
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins = true;
                            var freePack = LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, UnityEngine.Quaternion.identity, _freeCoinsHolder);
                            freePack.Init(item, this);
                            _currencyPacks.Add(freePack);
                        }
                    }
                    else if (!bundle.ItemId.Contains("starter") && !bundle.ItemId.Contains("free"))
                    {
                        var pack = LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, UnityEngine.Quaternion.identity, _scrollRect.content);
                        pack.Init(item, this);
                        _currencyPacks.Add(pack);
                    }
                }

                // Sort, then the half-second delay, then the visibility effects, as in the other
                // two methods.
                SortPacks();
                await Observable.Timer(TimeSpan.FromSeconds(0.5));
                AutoControlVisibilityFX();
            }
        }
    }
}
