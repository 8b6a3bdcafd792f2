/*
 * Fills the store's currency tab with pack UI items. Packs come from the PlayFab catalogue when
 * any catalogue item has class "BundleItem", and from the local items data otherwise. Each pack is
 * wrapped in a CurrencyItem, spawned from a pool into one of three parents (starter holder,
 * free-coins holder or scroll content), and added to _currencyPacks, which SortPacks and
 * AutoControlVisibilityFX then use. The starter pack appears only while no inventory item id
 * contains "starter", and the free pack only while _freeCoinsIsAvailable is true. Because the
 * method is async void, callers cannot await it, and the FX pass runs about half a second after
 * sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Items;
using DG.Tweening;
using Lean.Pool;
using PlayFab;
using PlayFab.ClientModels;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;


namespace SyvaNix.SomethingIO.UI
{
    public partial class UICurrencyTab : MonoBehaviour
    {
        public async void Init()
        {
            // The four services are resolved from the App.Common container on every call, not
            // cached.
            var cMain = App.Common.Resolve<CMain>();
            var cPlayFab = App.Common.Resolve<CPlayFabManager>();
            var cConfig = App.Common.Resolve<CConfig>();
            var cUI = App.Common.Resolve<CUIManager>();
          
            cUI.ShowPopup.Execute(PopupType.LoadingProcess);
            cUI.ClosePopup.Execute();
            _storeMenu.InternetStatusText.enabled = false;
          
            if(!cPlayFab.Store.CatalogIsInitialized.Value || !cPlayFab.Store.UnityIAPIsInitialized.Value)
            {
                cUI.ShowPopup.Execute(PopupType.LoadingProcess);
            }
            
            cUI.ClosePopup.Execute();
            // Only catalogue items whose class is "BundleItem" count as currency packs. An empty
            // result makes the method fall back to the local configuration.
            var availableItems = cPlayFab.Store.CatalogItems.Value.FindAll(c => c.ItemClass == "BundleItem");
            if (availableItems.Count>0)
            {
                
    
                // A null result means no owned item id contains "starter"; any match hides the
                // starter pack.
                var starterPackOwned =
                    cPlayFab.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));
                // A new list is assigned, so it holds only the packs spawned during this call.
                _currencyPacks = new List<UICurrencyPackItem>();
                foreach (var ci in availableItems)
                {
                    CurrencyItem currencyItem = new CurrencyItem();
                    currencyItem.Init(ci);
    
                    // Ids are matched by substring and "starter" is tested first, so an id
                    // containing both "starter" and "free" goes to this branch and is dropped if a
                    // starter item is owned.
                    if (ci.ItemId.Contains("starter"))
                    {
                        if (starterPackOwned == null)
                        {
                            // A holder is resized to its stored size only when its pack is
                            // actually spawned, and the matching _contains flag records that it
                            // was.
                            _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                            _containsStarter = true;
                            var sItem =
                                LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero, Quaternion.identity,
                                    _starterHolder);
                            sItem.Init(currencyItem, this);
                            _currencyPacks.Add(sItem);
                        }
                    }
                    else if (ci.ItemId.Contains("free"))
                    {
                        if (_freeCoinsIsAvailable)
                        {
                            _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                            _containsFreeCoins = true;
                            var fItem =
                                LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity,
                                    _freeCoinsHolder);
                            fItem.Init(currencyItem, this);
                            _currencyPacks.Add(fItem);
                        }
                    }
                    else if (!ci.ItemId.Contains("starter") && !ci.ItemId.Contains("free"))
                    {
                        var cItem = LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity,
                            _scrollRect.content);
                        cItem.Init(currencyItem, this);
                        _currencyPacks.Add(cItem);
                    }
                }
    
                // The FX pass starts after a 0.5-second UniRx timer, so it runs on the sorted
                // list.
                SortPacks();
                await Observable.Timer(TimeSpan.FromSeconds(0.5));
                AutoControlVisibilityFX();
            }
            else
            {
                  Debug.Log("dbg10------------------------:number:"+cMain.ItemsData.Value.currencyPacks.Count);
                // With zero local packs nothing is spawned, and _currencyPacks keeps whatever
                // value it had before.
                if (cMain.ItemsData.Value.currencyPacks.Count > 0)
                {
                    var starterPackOwned =
                        cPlayFab.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));
                    _currencyPacks = new List<UICurrencyPackItem>();
                    foreach (var ci in cMain.ItemsData.Value.currencyPacks)
                    {
                        // Local entries are built through the CurrencyItem constructor, while
                        // catalogue entries use Init.
                        CurrencyItem currencyItem = new CurrencyItem(ci);
                        Debug.Log("dbg10------------------------:currencyPackId:"+ci.currencyPackId);
                          Debug.Log("dbg10------------------------:currencyPackIcon:"+ci.currencyPackIcon);
                           Debug.Log("dbg10------------------------:fxPrefab:"+ci.fxPrefab);
                            Debug.Log("dbg10------------------------:quality:"+ci.quality);
                        // On this path the slot is picked by exact id rather than substring.
                        // "burger_pack_2" takes the starter slot, yet it is still hidden by the
                        // inventory "starter" check.
                        if (ci.currencyPackId == "burger_pack_2")
                        {
                            if (starterPackOwned == null)
                            {
                                _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                                _containsStarter = true;
                                var sItem =
                                    LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero, Quaternion.identity,
                                        _starterHolder);
                                sItem.Init(currencyItem, this);
                                _currencyPacks.Add(sItem);
                            }
                        }
                        else if (ci.currencyPackId == "burger_pack_free")
                        {
                            // The exact id "burger_pack_free" takes the free slot only while
                            // _freeCoinsIsAvailable is true; otherwise it is not shown at all.
                            if (_freeCoinsIsAvailable)
                            {
                                _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                                _containsFreeCoins = true;
                                var fItem =
                                    LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero, Quaternion.identity,
                                        _freeCoinsHolder);
                                fItem.Init(currencyItem, this);
                                _currencyPacks.Add(fItem);
                            }
                        }
                        else
                        {
                            var cItem = LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity,
                                _scrollRect.content);
                            cItem.Init(currencyItem, this);
                            _currencyPacks.Add(cItem);
                        }
                    }

                    // This applies the same sort and delayed FX step as the catalogue path.
                    SortPacks();
                    await Observable.Timer(TimeSpan.FromSeconds(0.5));
                    AutoControlVisibilityFX();
                }
            }
        }
    }
}
