/*
 * RefreshPacks and SpawnPacks do the same work: they wait until the store reports that both Unity
 * IAP and the catalogue are initialised, then fill the tab's pack list in two passes and sort it.
 * The first pass builds packs from catalogue bundle items and starts a new list. The second pass
 * builds packs from the local items data and appends to whatever list is there. Each pack goes to
 * one of three places: the starter holder, the free coins holder or the scroll content. Both
 * passes set the shared _containsStarter and _containsFreeCoins flags and resize the holders.
 * After each pass, once half a second has passed, the pass runs the visibility effects. Both
 * methods are async void, so callers cannot await them and run on while the store flags are still
 * pending.
 */
using System;
using System.Collections.Generic;
using App;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using PlayFab;
using PlayFab.ClientModels;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.UI
{
    public partial class UICurrencyTab : MonoBehaviour
    {
        /// <summary>
        /// Builds the catalogue packs first. Each pack data entry then also gets a free coins item
        /// and a regular item.
        /// </summary>
        private async void RefreshPacks()
        {
            // configManager is resolved but not read anywhere in this method.
            var mainManager = App.Common.Resolve<CMain>();
            var playfabManager = App.Common.Resolve<CPlayFabManager>();
            var configManager = App.Common.Resolve<CConfig>();
            var uiManager = App.Common.Resolve<CUIManager>();
            // The loading popup is shown and closed straight away. It is shown again below only
            // while either store flag is still false, so an initialised store never leaves the
            // popup up.
            uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            uiManager.ClosePopup.Execute();
            _storeMenu.InternetStatusText.enabled = false;
            if (!(playfabManager.Store.CatalogIsInitialized.Value && playfabManager.Store.UnityIAPIsInitialized.Value))
            {
                uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            }

            // Each await finishes at the first true value its flag emits. Control goes back to the
            // caller in the meantime, and the popup stays open until both flags have passed.
            await playfabManager.Store.UnityIAPIsInitialized.Where(val => val).First();
            await playfabManager.Store.CatalogIsInitialized.Where(i => i).First();
            uiManager.ClosePopup.Execute();

            // The match on "BundleItem" is exact and case-sensitive. Other item classes, such as
            // currencies or single items, never become packs.
            var items = playfabManager.Store.CatalogItems.Value.FindAll(c => c.ItemClass == "BundleItem");

            // No catalogue bundles means no catalogue packs, but the pack data block below still
            // runs.
            if (items.Count > 0)
            {
                // This is the first inventory item whose id contains "starter", or null when there
                // is none. Only its presence is used, to hide the catalogue starter offer once it
                // is owned.
                var starterPack = playfabManager.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));

                // A fresh list replaces the field, so from here on the field tracks only the items
                // spawned by this call.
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

                        // LeanPool hands out a pooled instance when one is free. The instance is
                        // parented to the starter holder at the origin, and the holder's layout
                        // then places it.
                        var starterPackItem = Lean.Pool.LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero,
                            Quaternion.identity, _starterHolder);

                        starterPackItem.Init(currencyPack, this);
                        _currencyPacks.Add(starterPackItem);
                    }
                    else if (itemPreview.ItemId.Contains("free"))
                    {
                        // Example: an id such as "coins_free" with _freeCoinsIsAvailable false
                        // matches this branch and spawns nothing. It never reaches the regular
                        // branch below.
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
                        // Only ids that contain neither "starter" nor "free" reach here. An owned
                        // starter id, such as "starter_pack", fails the first branch and also this
                        // one, so it is dropped.
                        var obj = Lean.Pool.LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity, _scrollRect.content);
                        obj.Init(currencyPack, this);
                        _currencyPacks.Add(obj);
                    }
                }

                // SortPacks orders the items collected so far. The second pass calls it again once
                // it has appended its own items.
                SortPacks();

                // The wait is awaited, so the effects pass runs half a second after the sort, and
                // the pack data block starts only after that.
                await UniRx.Observable.Timer(TimeSpan.FromSeconds(0.5f));

                AutoControlVisibilityFX();
            }

            // This list comes from the local items data, not from PlayFab, so it can fill the tab
            // even when the catalogue has no bundle items.
            var currencyPacksData = mainManager.ItemsData.Value.currencyPacks;
            Debug.Log("dev10------------------------:number:" + currencyPacksData.Count);

            // Each entry here can add up to three items: a starter, an optional free coins item,
            // and a regular item. Two entries yield four to six items.
            if (currencyPacksData.Count > 0)
            {
                // The items from this loop join the catalogue packs already listed, so the sort,
                // the effects and hiding the tab cover both.
                _currencyPacks ??= new List<UICurrencyPackItem>();
                foreach (var packData in currencyPacksData)
                {
                    // This CurrencyItem is built from the pack data through its constructor,
                    // whereas the catalogue pass uses Init with a catalogue item.
                    var currencyPack = new CurrencyItem(packData);
                    Debug.Log("dev10------------------------:currencyPackId:" + packData.currencyPackId);
                    Debug.Log("dev10------------------------:currencyPackIcon:" + packData.currencyPackIcon);
                    Debug.Log("dev10------------------------:fxPrefab:" + packData.fxPrefab);
                    Debug.Log("dev10------------------------:quality:" + packData.quality);

                    // Unlike the catalogue pass, the starter item is spawned here for every entry
                    // without checking the inventory, so an owned starter does not hide it.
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

                // Every data entry has been spawned before this wait, so the effects pass sees the
                // full list.
                await UniRx.Observable.Timer(TimeSpan.FromSeconds(0.5f));

                AutoControlVisibilityFX();
            }
        }

        /// <summary>
        /// Its catalogue pass matches RefreshPacks, and so does its pack data pass.
        /// </summary>
        private async void SpawnPacks()
        {
            var mainManager = App.Common.Resolve<CMain>();
            var playfabManager = App.Common.Resolve<CPlayFabManager>();
            var configManager = App.Common.Resolve<CConfig>();
            var uiManager = App.Common.Resolve<CUIManager>();
            // This is the same opening sequence as RefreshPacks: the popup is flashed, the
            // internet status text is hidden, and the popup stays up only while a store flag is
            // false.
            uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            uiManager.ClosePopup.Execute();
            _storeMenu.InternetStatusText.enabled = false;
            if (!(playfabManager.Store.CatalogIsInitialized.Value && playfabManager.Store.UnityIAPIsInitialized.Value))
            {
                uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            }

            // IAP readiness is awaited before catalogue readiness. Both must hold before
            // CatalogItems.Value is read below.
            await playfabManager.Store.UnityIAPIsInitialized.Where(val => val).First();
            await playfabManager.Store.CatalogIsInitialized.Where(i => i).First();
            uiManager.ClosePopup.Execute();

            var items = playfabManager.Store.CatalogItems.Value.FindAll(c => c.ItemClass == "BundleItem");

            // The catalogue must hold at least one "BundleItem" before any catalogue pack is
            // spawned.
            if (items.Count > 0)
            {
                // Contains is an ordinal, case-sensitive test, so an inventory id such as
                // "Starter" would not hide the offer.
                var starterPack = playfabManager.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));

                // If no bundle items exist, this line is skipped and the field keeps its earlier
                // list for the data pass below.
                _currencyPacks = new List<UICurrencyPackItem>();
                foreach (var itemPreview in items)
                {
                    // Each catalogue item gets its own CurrencyItem, which the one view spawned
                    // for it takes in Init.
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
                        // When free coins are not available, the free entry is skipped entirely
                        // and the free coins holder keeps its current size.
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
                        // These regular packs go into the scroll content, apart from the starter
                        // and free coins holders.
                        var obj = Lean.Pool.LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity, _scrollRect.content);
                        obj.Init(currencyPack, this);
                        _currencyPacks.Add(obj);
                    }
                }

                // SortPacks runs before the delay, so the order is fixed before the effects start.
                SortPacks();

                await UniRx.Observable.Timer(TimeSpan.FromSeconds(0.5f));

                AutoControlVisibilityFX();
            }

            // The count is read without a null check, so this list must exist whenever ItemsData
            // has a value.
            var currencyPacksData = mainManager.ItemsData.Value.currencyPacks;
            Debug.Log("dev10------------------------:number:" + currencyPacksData.Count);

            // The pack data block runs whenever the data list has entries, regardless of the
            // catalogue result.
            if (currencyPacksData.Count > 0)
            {
                // When the catalogue pass ran, ??= keeps its list, and these items are appended
                // after the catalogue packs.
                _currencyPacks ??= new List<UICurrencyPackItem>();
                foreach (var packData in currencyPacksData)
                {
                    // Example: with two entries and free coins available, the loop adds 2 starter,
                    // 2 free coins and 2 regular items, which is six in all.
                    var currencyPack = new CurrencyItem(packData);
                    Debug.Log("dev10------------------------:currencyPackId:" + packData.currencyPackId);
                    Debug.Log("dev10------------------------:currencyPackIcon:" + packData.currencyPackIcon);
                    Debug.Log("dev10------------------------:fxPrefab:" + packData.fxPrefab);
                    Debug.Log("dev10------------------------:quality:" + packData.quality);

                    // The holder size is set again for each entry. The value is the same every
                    // time, so repeats change nothing.
                    _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                    _containsStarter = true;

                    var starterPackItem = Lean.Pool.LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero,
                        Quaternion.identity, _starterHolder);

                    starterPackItem.Init(currencyPack, this);
                    _currencyPacks.Add(starterPackItem);

                    // A free coins item is spawned per entry only while free coins are available.
                    if (_freeCoinsIsAvailable)
                    {
                        _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                        _containsFreeCoins = true;

                        var freeCoinsItem = Lean.Pool.LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity, _freeCoinsHolder);

                        freeCoinsItem.Init(currencyPack, this);
                        _currencyPacks.Add(freeCoinsItem);
                    }

                    // The regular item is spawned for each entry whatever the free coins check
                    // above decided.
                    var obj = Lean.Pool.LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity, _scrollRect.content);
                    obj.Init(currencyPack, this);
                    _currencyPacks.Add(obj);
                }

                // The sort and the effects below see the catalogue packs as well as these items.
                SortPacks();

                // This is the same half-second wait as in the catalogue pass. Any code after it
                // sees the tab only once the effects have run.
                await UniRx.Observable.Timer(TimeSpan.FromSeconds(0.5f));

                AutoControlVisibilityFX();
            }
        }
    }
}
