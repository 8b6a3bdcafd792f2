/*
 * Fills the store's currency tab with pooled pack views. It first waits until the store reports
 * both the in-app purchase system and the catalog as ready. Then it spawns a view for catalog
 * items of class "BundleItem", routing each one to the starter holder, the free-coins holder or
 * the scroll content. Next it sorts the list and, after half a second, runs the visibility
 * effects. A second pass reads currencyPacks from the items data, reuses the same _currencyPacks
 * list, and sorts and runs the effects again. InitWithLog repeats the same steps and adds one log
 * line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using I2.Loc;
using Lean.Pool;
using PlayFab;
using PlayFab.ClientModels;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SyvaNix.SomethingIO.UI
{
    public partial class UICurrencyTab : MonoBehaviour
    {
        /// <summary>
        /// The catalog pass runs first, then the currencyPacks pass adds to _currencyPacks.
        /// </summary>
        public async void OldInit()
        {
            // Each service comes from the App.Common container; the tab's own fields, such as
            // _currencyPacks and the holder flags, carry the state between the two passes.
            var main = App.Common.Resolve<CMain>();
            var playfab = App.Common.Resolve<CPlayFabManager>();
            var config = App.Common.Resolve<CConfig>();
            var popup = App.Common.Resolve<CUIManager>();

            popup.ShowPopup.Execute(PopupType.LoadingProcess);
            popup.ClosePopup.Execute();
            
            _storeMenu.InternetStatusText.enabled = false;
            // The loading popup is shown only while either store flag is still false; when both
            // are already true, no popup appears, yet ClosePopup below still runs.
            if (!playfab.Store.CatalogIsInitialized.Value || !playfab.Store.UnityIAPIsInitialized.Value)
                popup.ShowPopup.Execute(PopupType.LoadingProcess);
            // UniRx reactive values emit their current value on subscribe, so an already-true flag
            // completes this await at once. The IAP flag is awaited before the catalog flag, and
            // both must be true to go on.
            await playfab.Store.UnityIAPIsInitialized.Where(val => val).First();
            await playfab.Store.CatalogIsInitialized.Where(i => i).First();
            popup.ClosePopup.Execute();

            // With no BundleItem entries the catalog pass is skipped and _currencyPacks keeps
            // whatever it held before; the second pass creates the list if it is still null.
            if (playfab.Store.CatalogItems.Value.Any(c=> c.ItemClass == "BundleItem"))
            {
                var bundles = playfab.Store.CatalogItems.Value.FindAll(c=> c.ItemClass == "BundleItem");

                // A non-null result means the player's inventory already holds an item whose ID
                // contains "starter", which blocks the starter branch below.
                var starter = playfab.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));
                
                // A new list replaces the previous one on every call that reaches this pass.
                _currencyPacks = new List<UICurrencyPackItem>();
                foreach (var item in bundles)
                {
                    var itemData = new CurrencyItem();
                    itemData.Init(item);

                    // Routing example: with no owned starter, "starter_pack" goes to the starter
                    // holder. If a starter is owned, it fails here and also fails the last branch,
                    // so no view is made. "free_coins" is shown only when free coins are
                    // available, and "gems_100" goes to the scroll content.
                    if (item.ItemId.Contains("starter") && starter == null)
                    {
                        // The holder gets its stored size only when a pack is placed in it.
                        _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                        _containsStarter = true;
                        var pack = LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero, Quaternion.identity,
                            _starterHolder);
                        pack.Init(itemData, this);
                        _currencyPacks.Add(pack);
                    }
                    else if (item.ItemId.Contains("free"))
                    {
                        // When free coins are unavailable, the bundle is dropped and
                        // _containsFreeCoins keeps its earlier value.
                        if (_freeCoinsIsAvailable)
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins = true;
                            var pack = LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity,
                                _freeCoinsHolder);
                            pack.Init(itemData, this);
                            _currencyPacks.Add(pack);
                        }
                        
                    }
                    else if (!item.ItemId.Contains("starter") && !item.ItemId.Contains("free"))
                    {
                        var pack = LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity,
                            _scrollRect.content);
                        pack.Init(itemData, this);
                        _currencyPacks.Add(pack);
                    }
                }

                // Sorting runs only after every view is spawned; the effects wait half a second
                // after that.
                SortPacks();
                await Observable.Timer(TimeSpan.FromSeconds(0.5));
                AutoControlVisibilityFX();
            }

            // This pass runs whether or not the catalog pass did.
            var content = main.ItemsData.Value.currencyPacks;
            if (content.Count > 0)
            {
                var starter = playfab.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));

                // ??= keeps an existing list from the catalog pass, so its packs stay included in
                // the sort and effects below.
                _currencyPacks ??= new List<UICurrencyPackItem>();
                foreach (var item in content)
                {
                }

                // Sorting and effects run again over the whole list, catalog packs included.
                SortPacks();
                await Observable.Timer(TimeSpan.FromSeconds(0.5));
                AutoControlVisibilityFX();
            }
        }

        /// <summary>
        /// This matches OldInit, plus one log of the currencyPacks count before the second pass.
        /// </summary>
        public async void InitWithLog()
        {
            // The steps match OldInit line for line, so a change to routing in one method leaves
            // the other as it was.
            var main = App.Common.Resolve<CMain>();
            var playfab = App.Common.Resolve<CPlayFabManager>();
            var config = App.Common.Resolve<CConfig>();
            var popup = App.Common.Resolve<CUIManager>();

            popup.ShowPopup.Execute(PopupType.LoadingProcess);
            popup.ClosePopup.Execute();
            
            _storeMenu.InternetStatusText.enabled = false;
            if (!playfab.Store.CatalogIsInitialized.Value || !playfab.Store.UnityIAPIsInitialized.Value)
                popup.ShowPopup.Execute(PopupType.LoadingProcess);
            await playfab.Store.UnityIAPIsInitialized.Where(val => val).First();
            await playfab.Store.CatalogIsInitialized.Where(i => i).First();
            popup.ClosePopup.Execute();

            if (playfab.Store.CatalogItems.Value.Any(c=> c.ItemClass == "BundleItem"))
            {
                var bundles = playfab.Store.CatalogItems.Value.FindAll(c=> c.ItemClass == "BundleItem");

                var starter = playfab.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));
                
                _currencyPacks = new List<UICurrencyPackItem>();
                foreach (var item in bundles)
                {
                    var itemData = new CurrencyItem();
                    itemData.Init(item);

                    // The same starter, free and plain routing as in OldInit applies here.
                    if (item.ItemId.Contains("starter") && starter == null)
                    {
                        _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                        _containsStarter = true;
                        var pack = LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero, Quaternion.identity,
                            _starterHolder);
                        pack.Init(itemData, this);
                        _currencyPacks.Add(pack);
                    }
                    else if (item.ItemId.Contains("free"))
                    {
                        if (_freeCoinsIsAvailable)
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins = true;
                            var pack = LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity,
                                _freeCoinsHolder);
                            pack.Init(itemData, this);
                            _currencyPacks.Add(pack);
                        }
                        
                    }
                    else if (!item.ItemId.Contains("starter") && !item.ItemId.Contains("free"))
                    {
                        var pack = LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity,
                            _scrollRect.content);
                        pack.Init(itemData, this);
                        _currencyPacks.Add(pack);
                    }
                }

                SortPacks();
                await Observable.Timer(TimeSpan.FromSeconds(0.5));
                AutoControlVisibilityFX();
            }

            var content = main.ItemsData.Value.currencyPacks;
            // The count is logged before the Count check, so a zero count is logged too.
            Debug.Log("dev10------------------------:number:" + content.Count);
            if (content.Count > 0)
            {
                var starter = playfab.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));

                // _currencyPacks keeps the catalog packs, so SortPacks and
                // AutoControlVisibilityFX still cover them.
                _currencyPacks ??= new List<UICurrencyPackItem>();
                foreach (var item in content)
                {
                }

                // Sorting and the delayed effects run a second time over the whole list, catalog
                // packs included.
                SortPacks();
                await Observable.Timer(TimeSpan.FromSeconds(0.5));
                AutoControlVisibilityFX();
            }
        }
    }
}
