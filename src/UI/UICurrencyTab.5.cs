using System;
using System.Collections.Generic;
using App;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace SyvaNix.SomethingIO.UI
{
    public partial class UICurrencyTab : MonoBehaviour
    {
        /// <summary>
        /// Runs each time the tab is enabled. As async void, it gives the caller nothing to await,
        /// and an exception after the first await is not returned to the caller.
        /// </summary>
        private async void OnEnable()
        {
            var mainManager = App.Common.Resolve<CMain>();
            var playfabManager = App.Common.Resolve<CPlayFabManager>();
            var configManager = App.Common.Resolve<CConfig>();
            var uiManager = App.Common.Resolve<CUIManager>();
            uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            uiManager.ClosePopup.Execute();
            _storeMenu.InternetStatusText.enabled = false;
            // The loading popup is shown only while either the catalogue or Unity IAP is still not
            // initialized. Both flags must be true to skip it.
            if (!(playfabManager.Store.CatalogIsInitialized.Value && playfabManager.Store.UnityIAPIsInitialized.Value))
            {
                uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            }

            uiManager.ClosePopup.Execute();

            // Only catalogue entries whose ItemClass is exactly "BundleItem" become packs. If
            // there are none, this whole block is skipped and nothing is spawned from the
            // catalogue.
            var items = playfabManager.Store.CatalogItems.Value.FindAll(c => c.ItemClass == "BundleItem");

            if (items.Count > 0)
            {
                // If the player's inventory holds any item whose id contains "starter", the
                // starter offer is not shown. The match is case-sensitive, so "Starter" would not
                // count.
                var starterPack = playfabManager.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));

                _currencyPacks = new List<UICurrencyPackItem>();
                foreach (var itemPreview in items)
                {
                    var currencyPack = new CurrencyItem();
                    currencyPack.Init(itemPreview);
                    // The branch order matters. An id that contains both "starter" and "free" goes
                    // here while no starter is owned, and to the free branch once one is owned.
                    if (itemPreview.ItemId.Contains("starter") && starterPack == null)
                    {
                        // The starter holder is given its size only when a starter pack is
                        // actually spawned into it.
                        _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                        _containsStarter = true;

                        // Pooled spawn. The instance may be a reused object, so Init below must
                        // fully set it up from this catalogue entry.
                        var starterPackItem = Lean.Pool.LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero,
                            Quaternion.identity, _starterHolder);

                        starterPackItem.Init(currencyPack, this);
                        _currencyPacks.Add(starterPackItem);
                    }
                    else if (itemPreview.ItemId.Contains("free"))
                    {
                        // A free pack listed in the catalogue is dropped entirely, not just
                        // hidden, while free coins are unavailable.
                        if (_freeCoinsIsAvailable)
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins = true;

                            var freeCoinsItem = Lean.Pool.LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity, _freeCoinsHolder);

                            freeCoinsItem.Init(currencyPack, this);
                            _currencyPacks.Add(freeCoinsItem);
                        }
                    }
                    else if (!itemPreview.ItemId.Contains("starter") && !itemPreview.ItemId.Contains("free"))
                    {
                        // Regular packs go into the scroll view content, separate from the starter
                        // and free holders.
                        var obj = Lean.Pool.LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity, _scrollRect.content);
                        obj.Init(currencyPack, this);
                        _currencyPacks.Add(obj);
                    }
                }

                // Sorting runs only after every pack for this pass has been added to
                // _currencyPacks.
                SortPacks();

                // Awaiting the UniRx timer resumes this method 0.5 seconds later. Effects are
                // switched on only after that pause.
                await UniRx.Observable.Timer(TimeSpan.FromSeconds(0.5f));

                AutoControlVisibilityFX();
            }

            // This second source comes from the game's own pack data and runs whether or not the
            // catalogue gave any bundles.
            var currencyPacksData = mainManager.ItemsData.Value.currencyPacks;
            Debug.Log("dev10------------------------:number:" + currencyPacksData.Count);

            if (currencyPacksData.Count > 0)
            {
                // _currencyPacks is given a new list here. SortPacks and AutoControlVisibilityFX
                // in this block work only on the packs spawned below.
                _currencyPacks = new List<UICurrencyPackItem>();
                foreach (var packData in currencyPacksData)
                {
                    var currencyPack = new CurrencyItem(packData);
                    Debug.Log("dev10------------------------:currencyPackId:" + packData.currencyPackId);
                    Debug.Log("dev10------------------------:currencyPackIcon:" + packData.currencyPackIcon);
                    Debug.Log("dev10------------------------:fxPrefab:" + packData.fxPrefab);
                    Debug.Log("dev10------------------------:quality:" + packData.quality);

                    // Every entry from the pack data is placed in the starter holder, with no
                    // check of its id or of the player's inventory.
                    _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                    _containsStarter = true;

                    // One starter item is spawned per pack data entry. With three entries, three
                    // items go into the starter holder.
                    var starterPackItem = Lean.Pool.LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero,
                        Quaternion.identity, _starterHolder);

                    starterPackItem.Init(currencyPack, this);
                    _currencyPacks.Add(starterPackItem);
                }

                SortPacks();

                await UniRx.Observable.Timer(TimeSpan.FromSeconds(0.5f));

                AutoControlVisibilityFX();
            }
        }

        /// <summary>
        /// Builds the same catalogue packs as OnEnable. Each pack data entry then also gets a free
        /// coins item and a regular item.
        /// </summary>
        private async void RefreshPacks()
        {
            var mainManager = App.Common.Resolve<CMain>();
            var playfabManager = App.Common.Resolve<CPlayFabManager>();
            var configManager = App.Common.Resolve<CConfig>();
            var uiManager = App.Common.Resolve<CUIManager>();
            uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            uiManager.ClosePopup.Execute();
            _storeMenu.InternetStatusText.enabled = false;
            if (!(playfabManager.Store.CatalogIsInitialized.Value && playfabManager.Store.UnityIAPIsInitialized.Value))
            {
                uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            }

            uiManager.ClosePopup.Execute();

            var items = playfabManager.Store.CatalogItems.Value.FindAll(c => c.ItemClass == "BundleItem");

            // No catalogue bundles means no catalogue packs, but the pack data block below still
            // runs.
            if (items.Count > 0)
            {
                var starterPack = playfabManager.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));

                _currencyPacks = new List<UICurrencyPackItem>();
                foreach (var itemPreview in items)
                {
                    var currencyPack = new CurrencyItem();
                    currencyPack.Init(itemPreview);
                    // The same rule applies as on enable: the starter offer is shown only while no
                    // inventory item id contains "starter".
                    if (itemPreview.ItemId.Contains("starter") && starterPack == null)
                    {
                        _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                        _containsStarter = true;

                        var starterPackItem = Lean.Pool.LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero,
                            Quaternion.identity, _starterHolder);

                        starterPackItem.Init(currencyPack, this);
                        _currencyPacks.Add(starterPackItem);
                    }
                    else if (itemPreview.ItemId.Contains("free"))
                    {
                        if (_freeCoinsIsAvailable)
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins = true;

                            var freeCoinsItem = Lean.Pool.LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity, _freeCoinsHolder);

                            freeCoinsItem.Init(currencyPack, this);
                            _currencyPacks.Add(freeCoinsItem);
                        }
                    }
                    else if (!itemPreview.ItemId.Contains("starter") && !itemPreview.ItemId.Contains("free"))
                    {
                        var obj = Lean.Pool.LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity, _scrollRect.content);
                        obj.Init(currencyPack, this);
                        _currencyPacks.Add(obj);
                    }
                }

                SortPacks();

                await UniRx.Observable.Timer(TimeSpan.FromSeconds(0.5f));

                AutoControlVisibilityFX();
            }

            var currencyPacksData = mainManager.ItemsData.Value.currencyPacks;
            Debug.Log("dev10------------------------:number:" + currencyPacksData.Count);

            // Each entry here can add up to three items: a starter, an optional free coins item,
            // and a regular item. Two entries yield four to six items.
            if (currencyPacksData.Count > 0)
            {
                // A new list is assigned, so the sort and the effects below see only the items
                // from this loop.
                _currencyPacks = new List<UICurrencyPackItem>();
                foreach (var packData in currencyPacksData)
                {
                    var currencyPack = new CurrencyItem(packData);
                    Debug.Log("dev10------------------------:currencyPackId:" + packData.currencyPackId);
                    Debug.Log("dev10------------------------:currencyPackIcon:" + packData.currencyPackIcon);
                    Debug.Log("dev10------------------------:fxPrefab:" + packData.fxPrefab);
                    Debug.Log("dev10------------------------:quality:" + packData.quality);

                    _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                    _containsStarter = true;

                    var starterPackItem = Lean.Pool.LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero,
                        Quaternion.identity, _starterHolder);

                    starterPackItem.Init(currencyPack, this);
                    _currencyPacks.Add(starterPackItem);

                    // The free coins item is added per entry only while free coins are available.
                    // Otherwise each entry adds two items.
                    if (_freeCoinsIsAvailable)
                    {
                        _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                        _containsFreeCoins = true;

                        var freeCoinsItem = Lean.Pool.LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity, _freeCoinsHolder);

                        freeCoinsItem.Init(currencyPack, this);
                        _currencyPacks.Add(freeCoinsItem);
                    }

                    // The same CurrencyItem instance initialises the starter, free and regular
                    // items for this entry.
                    var obj = Lean.Pool.LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity, _scrollRect.content);
                    obj.Init(currencyPack, this);
                    _currencyPacks.Add(obj);
                }

                SortPacks();

                await UniRx.Observable.Timer(TimeSpan.FromSeconds(0.5f));

                AutoControlVisibilityFX();
            }
        }

        /// <summary>
        /// Its catalogue pass matches OnEnable and RefreshPacks. In the pack data pass below, no
        /// spawned item has Init called.
        /// </summary>
        private async void SpawnPacks()
        {
            var mainManager = App.Common.Resolve<CMain>();
            var playfabManager = App.Common.Resolve<CPlayFabManager>();
            var configManager = App.Common.Resolve<CConfig>();
            var uiManager = App.Common.Resolve<CUIManager>();
            uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            uiManager.ClosePopup.Execute();
            _storeMenu.InternetStatusText.enabled = false;
            if (!(playfabManager.Store.CatalogIsInitialized.Value && playfabManager.Store.UnityIAPIsInitialized.Value))
            {
                uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            }

            uiManager.ClosePopup.Execute();

            var items = playfabManager.Store.CatalogItems.Value.FindAll(c => c.ItemClass == "BundleItem");

            // The catalogue must hold at least one "BundleItem" before any catalogue pack is
            // spawned.
            if (items.Count > 0)
            {
                var starterPack = playfabManager.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));

                _currencyPacks = new List<UICurrencyPackItem>();
                foreach (var itemPreview in items)
                {
                    var currencyPack = new CurrencyItem();
                    currencyPack.Init(itemPreview);
                    // The starter offer is shown only while the inventory has no item whose id
                    // contains "starter".
                    if (itemPreview.ItemId.Contains("starter") && starterPack == null)
                    {
                        _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                        _containsStarter = true;

                        var starterPackItem = Lean.Pool.LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero,
                            Quaternion.identity, _starterHolder);

                        starterPackItem.Init(currencyPack, this);
                        _currencyPacks.Add(starterPackItem);
                    }
                    else if (itemPreview.ItemId.Contains("free"))
                    {
                        if (_freeCoinsIsAvailable)
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins = true;

                            var freeCoinsItem = Lean.Pool.LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity, _freeCoinsHolder);

                            freeCoinsItem.Init(currencyPack, this);
                            _currencyPacks.Add(freeCoinsItem);
                        }
                    }
                    else if (!itemPreview.ItemId.Contains("starter") && !itemPreview.ItemId.Contains("free"))
                    {
                        var obj = Lean.Pool.LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity, _scrollRect.content);
                        obj.Init(currencyPack, this);
                        _currencyPacks.Add(obj);
                    }
                }

                SortPacks();

                await UniRx.Observable.Timer(TimeSpan.FromSeconds(0.5f));

                AutoControlVisibilityFX();
            }

            var currencyPacksData = mainManager.ItemsData.Value.currencyPacks;
            Debug.Log("dev10------------------------:number:" + currencyPacksData.Count);

            // The pack data block runs whenever the data list has entries, regardless of the
            // catalogue result.
            if (currencyPacksData.Count > 0)
            {
                _currencyPacks = new List<UICurrencyPackItem>();
                foreach (var packData in currencyPacksData)
                {
                    // The CurrencyItem built here is not kept, so these items get no pack data
                    // from it.
                    new CurrencyItem(packData);
                    Debug.Log("dev10------------------------:currencyPackId:" + packData.currencyPackId);
                    Debug.Log("dev10------------------------:currencyPackIcon:" + packData.currencyPackIcon);
                    Debug.Log("dev10------------------------:fxPrefab:" + packData.fxPrefab);
                    Debug.Log("dev10------------------------:quality:" + packData.quality);

                    _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                    _containsStarter = true;

                    var starterPackItem = Lean.Pool.LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero,
                        Quaternion.identity, _starterHolder);

                    // The spawned item is added as returned by the pool, so it keeps whatever
                    // state it had when it was last used.
                    _currencyPacks.Add(starterPackItem);

                    // A free coins item is spawned per entry only while free coins are available.
                    if (_freeCoinsIsAvailable)
                    {
                        _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                        _containsFreeCoins = true;

                        var freeCoinsItem = Lean.Pool.LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity, _freeCoinsHolder);

                        _currencyPacks.Add(freeCoinsItem);
                    }

                    var obj = Lean.Pool.LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity, _scrollRect.content);
                    _currencyPacks.Add(obj);
                }

                // The sort covers only the items gathered in this loop, since _currencyPacks was
                // replaced above.
                SortPacks();

                await UniRx.Observable.Timer(TimeSpan.FromSeconds(0.5f));

                AutoControlVisibilityFX();
            }
        }
    }
}
