using System;
using System.Collections.Generic;
using System.Linq;
using SyvaNix.SomethingIO.Analytics;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.ComponentsLogic;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using DG.Tweening;
using Lean.Pool;
using PlayFab.ClientModels;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public partial class UICurrencyTab : MonoBehaviour
    {
        private async void OnEnable()
        {
            var CMM = App.Common.Resolve<CMain>();
            var CPFM = App.Common.Resolve<CPlayFabManager>();
            var CConfig = App.Common.Resolve<CConfig>();
            var CUIM = App.Common.Resolve<CUIManager>();

            // The loading popup is closed right after it is shown. The conditional show below is
            // likewise followed by an unconditional close, so the popup does not stay up while the
            // catalog or IAP is still initializing.
            CUIM.ShowPopup.Execute(PopupType.LoadingProcess);
            CUIM.ClosePopup.Execute();

            _storeMenu.InternetStatusText.enabled = false;
            if (CPFM.Store.CatalogIsInitialized.Value == false || CPFM.Store.UnityIAPIsInitialized.Value == false)
            {
                CUIM.ShowPopup.Execute(PopupType.LoadingProcess);
            }
            CUIM.ClosePopup.Execute();

            // Only catalog entries whose ItemClass is exactly "BundleItem" are considered. If
            // there are none, nothing is spawned and SortPacks and the FX update for this block do
            // not run.
            var cur = CPFM.Store.CatalogItems.Value.FindAll(c => c.ItemClass == "BundleItem");
            if (cur.Count > 0)
            {
                // True only when no inventory item id contains "starter". The check is a
                // case-sensitive substring match, so any owned item with "starter" anywhere in its
                // id hides the starter pack.
                var starterPackIsAvailable = CPFM.UserInventory.Items.Find(i => i.ItemId.Contains("starter")) == null;
                _currencyPacks = new List<UICurrencyPackItem>();

                foreach (var element in cur)
                {
                    var item = new CurrencyItem();
                    item.Init(element);
                   
                    // Branch order matters. An owned starter id fails this test and drops to the
                    // "free" test, then to the else block, whose own check leaves it out. So an
                    // owned starter is never spawned unless its id also contains "free".
                    if (element.ItemId.Contains("starter") && starterPackIsAvailable)
                    {
                        // The holder gets its expanded size only when a starter pack is spawned
                        // into it. Otherwise it keeps whatever size it already had.
                        _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                        _containsStarter         = true;

                        // LeanPool may hand back a pooled instance instead of a new one. Init is
                        // called after Spawn so that a reused instance is refreshed with this
                        // item's data.
                        var gbj = LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero, Quaternion.identity,
                                                 _starterHolder);
                        gbj.Init(item, this);
                        _currencyPacks.Add(gbj);
                    }
                    else if (element.ItemId.Contains("free"))
                    {
                        // A "free" catalog entry is shown only while _freeCoinsIsAvailable is set.
                        // When it is not, the entry is skipped entirely and does not fall through
                        // to the regular list.
                        if (_freeCoinsIsAvailable)
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins         = true;

                            var gbj = LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity,
                                                     _freeCoinsHolder);
                            gbj.Init(item, this);
                            _currencyPacks.Add(gbj);
                        }
                    }
                    else
                    {
                        // Regular packs go into the scroll content. This test excludes ids
                        // containing "starter" or "free", which keeps owned starter packs out of
                        // the list.
                        if (!element.ItemId.Contains("starter") && !element.ItemId.Contains("free"))
                        {
                            var gbj = LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity,
                                                     _scrollRect.content);
                            gbj.Init(item, this);
                            _currencyPacks.Add(gbj);
                        }
                    }
                }

                // Sorting runs after every pack for this pass has been spawned and added to
                // _currencyPacks.
                SortPacks();

                // Because this method is async void, Unity's OnEnable returns at this await.
                // AutoControlVisibilityFX then runs about 0.5 s later, even if the tab has been
                // disabled in the meantime. Exceptions thrown after this point do not reach
                // Unity's caller.
                await Observable.Timer(TimeSpan.FromSeconds(0.5f));
                AutoControlVisibilityFX();
            }
            // This second pass reads the locally configured packs from ItemsData. It runs whether
            // or not the catalog pass above did anything.
            var currencyPacks1 = CMM.ItemsData.Value.currencyPacks;
            Debug.Log("zys10------------------------:number:"+ currencyPacks1.Count);
            if (currencyPacks1.Count > 0)
            {
                var starterPackIsAvailable = CPFM.UserInventory.Items.Find( i => i.ItemId.Contains("starter")) == null;
                // Reassigning the list drops the references to packs spawned by the catalog pass.
                // Those objects stay under their holders, but SortPacks and
                // AutoControlVisibilityFX below see only this new list.
                _currencyPacks = new List<UICurrencyPackItem>();

                // This loop only logs each configured pack. It adds nothing to _currencyPacks.
                foreach (var element in currencyPacks1)
                {
                    Debug.Log("zys10------------------------:currencyPackId:" +element.currencyPackId);
                        Debug.Log("zys10------------------------:currencyPackIcon:" + element.currencyPackIcon);
                            Debug.Log("zys10------------------------:fxPrefab:" + element.fxPrefab);
                            Debug.Log("zys10------------------------:quality:" + element.quality);
                }


                SortPacks();

                // With both passes running, the FX update can fire twice, each about 0.5 s after
                // the await that precedes it.
                await Observable.Timer(TimeSpan.FromSeconds(0.5f));
                AutoControlVisibilityFX();
            }
        }

        /// <summary>
        /// Runs the same catalog rebuild as OnEnable, so packs are spawned into the holders again
        /// when the tab is disabled.
        /// </summary>
        private async void OnDisable()
        {
            var CMM = App.Common.Resolve<CMain>();
            var CPFM = App.Common.Resolve<CPlayFabManager>();
            var CConfig = App.Common.Resolve<CConfig>();
            var CUIM = App.Common.Resolve<CUIManager>();

            CUIM.ShowPopup.Execute(PopupType.LoadingProcess);
            CUIM.ClosePopup.Execute();

            _storeMenu.InternetStatusText.enabled = false;
            if (CPFM.Store.CatalogIsInitialized.Value == false || CPFM.Store.UnityIAPIsInitialized.Value == false)
            {
                CUIM.ShowPopup.Execute(PopupType.LoadingProcess);
            }

            CUIM.ClosePopup.Execute();

            var cur = CPFM.Store.CatalogItems.Value.FindAll(c => c.ItemClass == "BundleItem");
            if (cur.Count > 0)
            {
                var starterPackIsAvailable = CPFM.UserInventory.Items.Find(i => i.ItemId.Contains("starter")) == null;
                _currencyPacks = new List<UICurrencyPackItem>();

                foreach (var element in cur)
                {
                    var item = new CurrencyItem();
                    item.Init(element);

                    if (element.ItemId.Contains("starter") && starterPackIsAvailable)
                    {
                        _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                        _containsStarter         = true;

                        var gbj = LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero, Quaternion.identity,
                                                 _starterHolder);
                        gbj.Init(item, this);
                        _currencyPacks.Add(gbj);
                    }
                    else if (element.ItemId.Contains("free"))
                    {
                        if (_freeCoinsIsAvailable)
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins         = true;

                            var gbj = LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity,
                                                     _freeCoinsHolder);
                            gbj.Init(item, this);
                            _currencyPacks.Add(gbj);
                        }
                    }
                    else
                    {
                        if (!element.ItemId.Contains("starter") && !element.ItemId.Contains("free"))
                        {
                            var gbj = LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity,
                                                     _scrollRect.content);
                            gbj.Init(item, this);
                            _currencyPacks.Add(gbj);
                        }
                    }
                }

                SortPacks();

                await Observable.Timer(TimeSpan.FromSeconds(0.5f));
                AutoControlVisibilityFX();
            }
            var currencyPacks1 = CMM.ItemsData.Value.currencyPacks;
            Debug.Log("zys10------------------------:number:" + currencyPacks1.Count);
            if (currencyPacks1.Count > 0)
            {
                var starterPackIsAvailable = CPFM.UserInventory.Items.Find(i =>  i.ItemId.Contains("starter")) == null;
                _currencyPacks = new List<UICurrencyPackItem>();

                foreach (var element in currencyPacks1)
                {
                    // A CurrencyItem is created here but never initialized or used.
                    var item = new CurrencyItem();
                    Debug.Log("zys10------------------------:currencyPackId:" + element.currencyPackId);
                    Debug.Log("zys10------------------------:currencyPackIcon:" + element.currencyPackIcon);
                    Debug.Log("zys10------------------------:fxPrefab:" + element.fxPrefab);
                    Debug.Log("zys10------------------------:quality:" + element.quality);
                }


                SortPacks();

                await Observable.Timer(TimeSpan.FromSeconds(0.5f));
                AutoControlVisibilityFX();
            }
        }

        /// <summary>
        /// Same catalog and config passes as OnEnable, for callers that need to rebuild the packs
        /// while the tab stays enabled.
        /// </summary>
        private async void ReloadCurrencyPacks()
        {
            var CMM = App.Common.Resolve<CMain>();
            var CPFM = App.Common.Resolve<CPlayFabManager>();
            var CConfig = App.Common.Resolve<CConfig>();
            var CUIM = App.Common.Resolve<CUIManager>();

            CUIM.ShowPopup.Execute(PopupType.LoadingProcess);
            CUIM.ClosePopup.Execute();

            _storeMenu.InternetStatusText.enabled = false;
            if (CPFM.Store.CatalogIsInitialized.Value == false || CPFM.Store.UnityIAPIsInitialized.Value == false)
            {
                CUIM.ShowPopup.Execute(PopupType.LoadingProcess);
            }

            CUIM.ClosePopup.Execute();

            var cur = CPFM.Store.CatalogItems.Value.FindAll(c => c.ItemClass == "BundleItem");
            if (cur.Count > 0)
            {
                var starterPackIsAvailable = CPFM.UserInventory.Items.Find(i => i.ItemId.Contains("starter")) == null;
                _currencyPacks = new List<UICurrencyPackItem>();

                foreach (var element in cur)
                {
                    var item = new CurrencyItem();
                    item.Init(element);

                    if (element.ItemId.Contains("starter") && starterPackIsAvailable)
                    {
                        _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                        _containsStarter         = true;

                        var gbj = LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero, Quaternion.identity,
                                                 _starterHolder);
                        gbj.Init(item, this);
                        _currencyPacks.Add(gbj);
                    }
                    else if (element.ItemId.Contains("free"))
                    {
                        if (_freeCoinsIsAvailable)
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins         = true;

                            var gbj = LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity,
                                                     _freeCoinsHolder);
                            gbj.Init(item, this);
                            _currencyPacks.Add(gbj);
                        }
                    }
                    else
                    {
                        if (!element.ItemId.Contains("starter") && !element.ItemId.Contains("free"))
                        {
                            var gbj = LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity,
                                                     _scrollRect.content);
                            gbj.Init(item, this);
                            _currencyPacks.Add(gbj);
                        }
                    }
                }

                SortPacks();

                await Observable.Timer(TimeSpan.FromSeconds(0.5f));
                AutoControlVisibilityFX();
            }
            var currencyPacks1 = CMM.ItemsData.Value.currencyPacks;
            Debug.Log("zys10------------------------:number:" + currencyPacks1.Count);
            if (currencyPacks1.Count > 0)
            {
                var starterPackIsAvailable = CPFM.UserInventory.Items.Find(i => i.ItemId.Contains("starter")) == null;
                _currencyPacks = new List<UICurrencyPackItem>();

                foreach (var element in currencyPacks1)
                {
                    // This overload builds the item from the config entry directly instead of
                    // through Init. The item is still not added to _currencyPacks.
                    var item = new CurrencyItem(element);
                    Debug.Log("zys10------------------------:currencyPackId:" + element.currencyPackId);
                    Debug.Log("zys10------------------------:currencyPackIcon:" + element.currencyPackIcon);
                    Debug.Log("zys10------------------------:fxPrefab:" + element.fxPrefab);
                    Debug.Log("zys10------------------------:quality:" + element.quality);
                }


                // SortPacks here works on the list that was just reset, which holds no packs from
                // the config loop.
                SortPacks();

                await Observable.Timer(TimeSpan.FromSeconds(0.5f));
                AutoControlVisibilityFX();
            }
        }
    }
}
