/*
 * Builds the currency tab's pack views from two sources in turn: PlayFab catalogue items of class
 * BundleItem, then the currencyPacks list of the loaded items data. Both methods first wait until
 * Unity IAP and the store catalogue report initialized. They then spawn a pooled view per entry
 * into the starter holder, the free-coins holder or the scroll content, call Init on it with this
 * tab and record it in _currencyPacks. After each source they sort the packs and, half a second
 * later, run the effect-visibility pass. RefreshCurrencyPacks repeats this flow, except that its
 * pack-data loop has no starter branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Lean.Pool;
using UniRx;
using PlayFab.ClientModels;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO;

namespace SyvaNix.SomethingIO.UI
{
    public partial class UICurrencyTab : MonoBehaviour
    {
        /// <summary>
        /// Catalogue bundles first, then pack data, each followed by a sort and a delayed effect
        /// pass.
        /// </summary>
        private async void ShowCurrencyPacks()
        {
            // Services are resolved from the App.Common container on every call rather than cached
            // in fields.
            var main = App.Common.Resolve<CMain>();
            var playFabManager = App.Common.Resolve<CPlayFabManager>();
            var config = App.Common.Resolve<CConfig>();
            var uiManager = App.Common.Resolve<CUIManager>();
            uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            uiManager.ClosePopup.Execute();
            _storeMenu.InternetStatusText.enabled = false;
            // The loading popup is shown again only while one of the two flags is still false, and
            // the ClosePopup call after both awaits removes it.
            if (!playFabManager.Store.CatalogIsInitialized.Value || !playFabManager.Store.UnityIAPIsInitialized.Value)
                uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            // Where(...).First() completes on the first true value; a UniRx ReactiveProperty emits
            // its current value on subscribe, so an already-true flag lets execution continue at
            // once. Being async void, the method returns to its caller here and the rest runs
            // later.
            await playFabManager.Store.UnityIAPIsInitialized.Where(val => val).First();
            await playFabManager.Store.CatalogIsInitialized.Where(i => i).First();
            uiManager.ClosePopup.Execute();

            // FindAll returns an empty list when nothing matches, so the catalogue block is
            // skipped and _currencyPacks keeps its previous value.
            List<ItemPreview> bundles = playFabManager.Store.CatalogItems.Value.FindAll(c => c.ItemClass == "BundleItem");
            if (bundles.Count > 0)
            {
                // Any inventory item whose id contains "starter" counts as owning the starter,
                // matching the substring test used for bundles below.
                ItemInstance ownedStarter = playFabManager.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));

                // A new list replaces the old one here, so only views spawned from this call are
                // tracked from this point.
                _currencyPacks = new List<UICurrencyPackItem>();
                foreach (var bundle in bundles)
                {
                    CurrencyItem currencyItem = new CurrencyItem();
                    currencyItem.Init(bundle);

                    // Example: if the user owns an item "starter_x", a bundle "starter_y" fails
                    // this test, fails the "free" test unless its id also contains "free", and
                    // fails the last test, so no view is spawned for it.
                    if (bundle.ItemId.Contains("starter") && ownedStarter == null)
                    {
                        // The holder is given its stored size only when a starter view goes into
                        // it; _containsStarter records that a starter was placed.
                        _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                        _containsStarter = true;
                        UICurrencyPackItem pack = LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero, Quaternion.identity, _starterHolder);
                        pack.Init(currencyItem, this);
                        _currencyPacks.Add(pack);
                    }
                    else if (bundle.ItemId.Contains("free"))
                    {
                        // When free coins are unavailable the free bundle is dropped entirely
                        // rather than placed in the scroll list.
                        if (_freeCoinsIsAvailable)
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins = true;
                            UICurrencyPackItem pack = LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity, _freeCoinsHolder);
                            pack.Init(currencyItem, this);
                            _currencyPacks.Add(pack);
                        }
                    }
                    else if (!bundle.ItemId.Contains("starter") && !bundle.ItemId.Contains("free"))
                    {
                        // Ordinary bundles are parented to the scroll content, so their order
                        // there follows spawn order until SortPacks runs.
                        UICurrencyPackItem pack = LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity, _scrollRect.content);
                        pack.Init(currencyItem, this);
                        _currencyPacks.Add(pack);
                    }
                }
                // Sorting happens once all views of this source exist, before the effect pass.
                SortPacks();
                // The effect pass runs half a second later over _currencyPacks as it stands at
                // that moment.
                await Observable.Timer(TimeSpan.FromSeconds(0.5)).GetAwaiter();
                AutoControlVisibilityFX();
            }

            List<CurrencyPackDataElement> packData = main.ItemsData.Value.currencyPacks;
            Debug.Log("dev10------------------------:number:" + packData.Count);
            // This block runs whether or not the catalogue had bundles; when both sources have
            // entries, sorting and the effect pass run twice.
            if (packData.Count > 0)
            {
                ItemInstance ownedStarterPack = playFabManager.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));

                // The pack-data packs join the catalogue packs in the list, so the later effect
                // pass and hiding the tab cover both.
                _currencyPacks ??= new List<UICurrencyPackItem>();
                foreach (var element in packData)
                {
                    // Pack-data entries use the CurrencyItem constructor that takes the element,
                    // instead of Init with a catalogue preview.
                    CurrencyItem currencyItem = new CurrencyItem(element);

                    Debug.Log("dev10------------------------:currencyPackId:" + element.currencyPackId);
                    Debug.Log("dev10------------------------:currencyPackIcon:" + element.currencyPackIcon);
                    Debug.Log("dev10------------------------:fxPrefab:" + element.fxPrefab);
                    Debug.Log("dev10------------------------:quality:" + element.quality);
                    // Ids are matched exactly here, unlike the substring tests in the catalogue
                    // loop, and the starter pack is spawned without checking inventory ownership.
                    if (element.currencyPackId == "coin_pack_starterpack")
                    {
                        _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                        _containsStarter = true;
                        UICurrencyPackItem pack = LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero, Quaternion.identity, _starterHolder);
                        pack.Init(currencyItem, this);
                        _currencyPacks.Add(pack);
                    }
                    else if (element.currencyPackId == "burger_pack_free")
                    {
                        // As in the catalogue loop, an unavailable free pack is skipped rather
                        // than moved to the scroll content.
                        if (_freeCoinsIsAvailable)
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins = true;
                            UICurrencyPackItem pack = LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity, _freeCoinsHolder);
                            pack.Init(currencyItem, this);
                            _currencyPacks.Add(pack);
                        }
                    }
                    else
                    {
                        // Every other id lands in the scroll content, including ids that contain
                        // "starter" or "free" without matching one of the two exact values.
                        UICurrencyPackItem pack = LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity, _scrollRect.content);
                        pack.Init(currencyItem, this);
                        _currencyPacks.Add(pack);
                    }
                }
                // Sorting now covers catalogue and pack-data views together, since both share
                // _currencyPacks.
                SortPacks();
                await Observable.Timer(TimeSpan.FromSeconds(0.5)).GetAwaiter();
                AutoControlVisibilityFX();
            }
        }

        /// <summary>
        /// Rebuilds the pack views with the same waits, catalogue pass and pack-data pass as
        /// ShowCurrencyPacks; only the pack-data loop differs, having a free branch and a general
        /// branch but no starter branch.
        /// </summary>
        private async void RefreshCurrencyPacks()
        {
            var main = App.Common.Resolve<CMain>();
            var playFabManager = App.Common.Resolve<CPlayFabManager>();
            var config = App.Common.Resolve<CConfig>();
            var uiManager = App.Common.Resolve<CUIManager>();
            uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            uiManager.ClosePopup.Execute();
            _storeMenu.InternetStatusText.enabled = false;
            // Same as in ShowCurrencyPacks: the popup reappears only while a store flag is still
            // false, and is closed after both awaits.
            if (!playFabManager.Store.CatalogIsInitialized.Value || !playFabManager.Store.UnityIAPIsInitialized.Value)
                uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            await playFabManager.Store.UnityIAPIsInitialized.Where(val => val).First();
            await playFabManager.Store.CatalogIsInitialized.Where(i => i).First();
            uiManager.ClosePopup.Execute();

            List<ItemPreview> bundles = playFabManager.Store.CatalogItems.Value.FindAll(c => c.ItemClass == "BundleItem");
            if (bundles.Count > 0)
            {
                // Ownership uses the same substring rule, so any owned id containing "starter"
                // hides starter bundles.
                ItemInstance ownedStarter = playFabManager.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));

                // The tracked list is replaced, so views recorded by an earlier Show or Refresh
                // call are no longer in it.
                _currencyPacks = new List<UICurrencyPackItem>();
                foreach (var bundle in bundles)
                {
                    CurrencyItem currencyItem = new CurrencyItem();
                    currencyItem.Init(bundle);

                    // An owned starter bundle fails all three tests and produces no view, as in
                    // ShowCurrencyPacks.
                    if (bundle.ItemId.Contains("starter") && ownedStarter == null)
                    {
                        _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                        _containsStarter = true;
                        UICurrencyPackItem pack = LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero, Quaternion.identity, _starterHolder);
                        pack.Init(currencyItem, this);
                        _currencyPacks.Add(pack);
                    }
                    else if (bundle.ItemId.Contains("free"))
                    {
                        if (_freeCoinsIsAvailable)
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins = true;
                            UICurrencyPackItem pack = LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity, _freeCoinsHolder);
                            pack.Init(currencyItem, this);
                            _currencyPacks.Add(pack);
                        }
                    }
                    else if (!bundle.ItemId.Contains("starter") && !bundle.ItemId.Contains("free"))
                    {
                        UICurrencyPackItem pack = LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity, _scrollRect.content);
                        pack.Init(currencyItem, this);
                        _currencyPacks.Add(pack);
                    }
                }
                // Sort, wait half a second and run the effect pass, in the same order as for the
                // first source.
                SortPacks();
                await Observable.Timer(TimeSpan.FromSeconds(0.5)).GetAwaiter();
                AutoControlVisibilityFX();
            }

            List<CurrencyPackDataElement> packData = main.ItemsData.Value.currencyPacks;
            Debug.Log("dev10------------------------:number:" + packData.Count);
            // Runs independently of the catalogue block, so with both sources present the delay
            // and effect pass happen twice.
            if (packData.Count > 0)
            {
                ItemInstance ownedStarterPack = playFabManager.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));

                // Added to the catalogue packs, so the effect pass below covers both.
                _currencyPacks ??= new List<UICurrencyPackItem>();
                foreach (var element in packData)
                {
                    CurrencyItem currencyItem = new CurrencyItem(element);

                    Debug.Log("dev10------------------------:currencyPackId:" + element.currencyPackId);
                    Debug.Log("dev10------------------------:currencyPackIcon:" + element.currencyPackIcon);
                    Debug.Log("dev10------------------------:fxPrefab:" + element.fxPrefab);
                    Debug.Log("dev10------------------------:quality:" + element.quality);
                    // With no starter branch here, an element "coin_pack_starterpack" goes to the
                    // else branch: it is spawned with the ordinary prefab into the scroll content,
                    // and _starterHolder is neither resized nor flagged.
                    if (element.currencyPackId == "burger_pack_free")
                    {
                        if (_freeCoinsIsAvailable)
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins = true;
                            UICurrencyPackItem pack = LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity, _freeCoinsHolder);
                            pack.Init(currencyItem, this);
                            _currencyPacks.Add(pack);
                        }
                    }
                    else
                    {
                        // All remaining elements, starter included, share the ordinary prefab and
                        // the scroll content parent.
                        UICurrencyPackItem pack = LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity, _scrollRect.content);
                        pack.Init(currencyItem, this);
                        _currencyPacks.Add(pack);
                    }
                }
                // The final sort and effect pass cover every view added by both loops of this
                // call.
                SortPacks();
                await Observable.Timer(TimeSpan.FromSeconds(0.5)).GetAwaiter();
                AutoControlVisibilityFX();
            }
        }
    }
}
