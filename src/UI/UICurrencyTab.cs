/*
 * Builds the store's currency tab and clears it again. When shown, it waits for a network status,
 * login and store initialization, then spawns pooled pack items from catalog bundle items into a
 * starter holder, a free-coins holder or the scroll content. It then moves any empty holder to the
 * end and, after a short delay, switches each pack's effect object on or off by its position
 * within the tab. Scrolling repeats that check while the tab is shown, and a rewarded-ads flag,
 * kept current by a subscription made in OnEnable, decides whether the free pack appears. Hiding
 * or disabling despawns the packs and restores the holder sizes and sibling positions captured in
 * Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using Lean.Pool;
using PlayFab.ClientModels;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public partial class UICurrencyTab : MonoBehaviour
    {
        [SerializeField] private UICurrencyPackItem _currencyPackItemPrefab;
        [SerializeField] private UICurrencyPackItem _freeCoinsPackItemPrefab;
        [SerializeField] private UIStoreMenu       _storeMenu;
        [SerializeField] private ScrollRect        _scrollRect;
        [SerializeField] private UICurrencyPackItem _starterPackItemPrefab;
        [SerializeField] private RectTransform     _starterHolder;
        [SerializeField] private RectTransform    _freeCoinsHolder;
        [SerializeField] private Vector2           _sizeDeltaStarterHolder;
        [SerializeField] private Vector2          _sizeDeltaFreeCoinsHolder;
        
        /// <summary>
        /// Every item spawned by the last fill, whatever its parent. It is null before a fill,
        /// after a clear or when a fill returned early, and the effect methods treat null as
        /// nothing to do.
        /// </summary>
        private List<UICurrencyPackItem> _currencyPacks;
        private RectTransform            _rectTransform;
        /// <summary>
        /// Read once per fill, so a later change in ad availability neither adds nor removes a free
        /// pack already built.
        /// </summary>
        private bool _freeCoinsIsAvailable;

        /// <summary>
        /// Original sibling positions of the two holders, taken before SortPacks can move them, so
        /// ResetTab can put them back.
        /// </summary>
        private int _starterPackIndex;
        private int _freeCoinsPackIndex;
        /// <summary>
        /// Set during a fill when a holder received a pack; SortPacks moves only holders whose flag
        /// is false.
        /// </summary>
        private bool _containsStarter;
        private bool _containsFreeCoins;
        
        private readonly CompositeDisposable _lifeTimeDisposables = new CompositeDisposable();
        
        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            _starterPackIndex = _starterHolder.transform.GetSiblingIndex();
            _freeCoinsPackIndex = _freeCoinsHolder.transform.GetSiblingIndex();
        }
        
        private async void OnEnable()
        {
            var adsService = await App.Common.ResolveAsync<CAdsManager>();
            // The subscription only stores the flag; it is disposed through the composite cleared
            // in OnDisable.
            adsService.IsRewardedAvailable.Subscribe(isAvailable => _freeCoinsIsAvailable = isAvailable).AddTo(_lifeTimeDisposables);
        }

        private void OnDisable()
        {
            // Clear disposes the current subscriptions but leaves the composite usable, so the
            // next OnEnable can add to it again.
            _lifeTimeDisposables.Clear();
            ClearCurrencyPacks();
            ResetTab();
        }

        /// <summary>
        /// Packs appear later, because FillCurrencyPacks is async void and Show returns before its
        /// awaits finish.
        /// </summary>
        public void Show()
        {
            _scrollRect.onValueChanged.AddListener(OnScrollValueChanged);
            gameObject.SetActive(true);
            FillCurrencyPacks();
        }

        public void Hide()
        {
            _scrollRect.onValueChanged.RemoveListener(OnScrollValueChanged);
            // Deactivating below also runs OnDisable, which repeats the clear and reset; the
            // repeat is harmless because ClearCurrencyPacks returns once the list is null.
            ClearCurrencyPacks();
            ResetTab();
            gameObject.SetActive(false);
        }

        private void OnScrollValueChanged(Vector2 _)
        {
            AutoControlVisibilityFX();
        }

        private async void FillCurrencyPacks()
        {
            var networkManager = App.Common.Resolve<CNetworkManager>();
            var serverStore    = App.Common.Resolve<CPlayFabManager>();
            var configService  = App.Common.Resolve<CConfig>();
            var uiManager      = App.Common.Resolve<CUIManager>();

            // Asks for a connection check with the configured timeout while a loading popup covers
            // the tab.
            networkManager.UpdateConnectionStatus.Execute(configService.Core.CheckOnOpenWindowTimeout);
            uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            // Waits until the status leaves None; the value seen after this may be any state
            // other than None, so the check below rejects anything that is not Connected.
            await networkManager.InternetStatus.Where(val => val != NetworkManager.InternetStatus.None).First();
            uiManager.ClosePopup.Execute();
            
            
            // On any failure only the status text is shown and no list is created, so scroll
            // callbacks and SetVisibilityFx do nothing.
            if (networkManager.InternetStatus.Value != NetworkManager.InternetStatus.Connected || serverStore.IsLogged == false)
            {
                _storeMenu.InternetStatusText.enabled = true;
                return;
            }

            _storeMenu.InternetStatusText.enabled = false;

            
            if (!serverStore.Store.CatalogIsInitialized.Value || !serverStore.Store.UnityIAPIsInitialized.Value)
            {
                uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
                await serverStore.Store.UnityIAPIsInitialized.Where(val => val).First();
            }

            // Runs whether or not the popup above was reopened, so the popup is closed on both
            // paths.
            await serverStore.Store.CatalogIsInitialized.Where(i => i).First();
            uiManager.ClosePopup.Execute();

            var currencyItems = serverStore.Store.CatalogItems.Value.FindAll(c => c.ItemClass == "BundleItem");
            // With no bundle items the method returns before a list exists, leaving the tab empty.
            if (currencyItems.Count <= 0) return;

            // Any owned item whose id contains "starter" hides starter offers. For example, an id
            // "starter_pack" the player owns fails the first branch and the third, and it is
            // skipped unless the id also contains "free".
            var starterPack = serverStore.UserInventory.Items.Find(i => i.ItemId.Contains("starter"));
            _currencyPacks = new List<UICurrencyPackItem>();
            foreach (var item in currencyItems)
            {
                var currencyItem = new CurrencyItem();
                currencyItem.Init(item);

                // An id containing both "starter" and "free" lands here while no starter is owned,
                // and in the free branch otherwise.
                if (item.ItemId.Contains("starter") && starterPack == null)
                {
                    // The holder grows from the Vector2.one size set by ResetTab to its configured
                    // size only when it receives a pack.
                    _starterHolder.sizeDelta = _sizeDeltaStarterHolder;
                    _containsStarter = true;
                    var starterCurrencyPackItem =
                        LeanPool.Spawn(_starterPackItemPrefab, Vector3.zero, Quaternion.identity,
                            _starterHolder);
                    starterCurrencyPackItem.Init(currencyItem, this);
                    _currencyPacks.Add(starterCurrencyPackItem);
                }
                else if (item.ItemId.Contains("free"))
                {
                    // With no rewarded ad available the free item is dropped and its holder keeps
                    // its reset size.
                    if (_freeCoinsIsAvailable)
                    {
                        _freeCoinsHolder.sizeDelta = _sizeDeltaFreeCoinsHolder;
                        _containsFreeCoins = true;
                        var freeCoinsPackItem = LeanPool.Spawn(_freeCoinsPackItemPrefab, Vector3.zero,
                            Quaternion.identity, _freeCoinsHolder);
                        freeCoinsPackItem.Init(currencyItem, this);
                        _currencyPacks.Add(freeCoinsPackItem);
                    }
                } 

                else if (!item.ItemId.Contains("starter") && !item.ItemId.Contains("free"))
                {
                    // Every remaining bundle goes into the scrolling content.
                    var currencyPackItem = LeanPool.Spawn(_currencyPackItemPrefab, Vector3.zero, Quaternion.identity,
                        _scrollRect.content);
                    currencyPackItem.Init(currencyItem, this);
                    _currencyPacks.Add(currencyPackItem);
                }
            }
            SortPacks();
            // Waits half a second, then runs one visibility pass so effects are set without the
            // user having to scroll.
            await UniRx.Observable.Timer(TimeSpan.FromSeconds(0.5f));
            AutoControlVisibilityFX();
        }
        private void ClearCurrencyPacks()
        {
            if (_currencyPacks == null || _currencyPacks.Count == 0)
            {
                return;
            }
            
            foreach (var currencyPackItem in _currencyPacks)
            {
                // Returns each item to the pool instead of destroying it.
                LeanPool.Despawn(currencyPackItem);
            }
            _currencyPacks.Clear();
            _currencyPacks = null;
        }

        private void ResetTab()
        {
            // Vector2.one is the empty size for a holder that has no pack.
            _starterHolder.sizeDelta = Vector2.one;
            _freeCoinsHolder.sizeDelta  = Vector2.one;
            _starterHolder.transform.SetSiblingIndex(_starterPackIndex);
            _freeCoinsHolder.transform.SetSiblingIndex(_freeCoinsPackIndex);
            _containsStarter = false;
            _containsFreeCoins = false;
        }
        
        private void SortPacks()
        {
            // With no pack found there is nothing to place the holders after, and the method
            // returns.
            var lastPack = _scrollRect.content.GetComponentsInChildren<UICurrencyPackItem>().LastOrDefault();
            if (lastPack == null) return;
            var lastPackIndex = lastPack.transform.GetSiblingIndex();

            if (!_containsFreeCoins && !_containsStarter)
            {
                // Both holders are empty: if the last pack sits at index 4, the free-coins holder
                // moves to 5 and the starter holder to 6. A holder with a pack stays where it is,
                // and nothing moves when both are filled.
                _freeCoinsHolder.transform.SetSiblingIndex(lastPackIndex + 1);
                _starterHolder.transform.SetSiblingIndex(lastPackIndex + 2);
            }
            else if (!_containsFreeCoins)
            {
                _freeCoinsHolder.transform.SetSiblingIndex(lastPackIndex + 1);
            }
            else if (!_containsStarter)
            {
                _starterHolder.transform.SetSiblingIndex(lastPackIndex + 1);
            }
        }

        private void AutoControlVisibilityFX()
        {
            if (_currencyPacks == null) return;
        
            // Half the tab height, negated. With a height of 1000 this is -500, and positions
            // below it use the bottom-edge test.
            var thresholdTop = -_rectTransform.sizeDelta.y / 2;
            
            foreach (var packItem in _currencyPacks)
            {

                if (packItem.FxHolderRectTrans == null)
                {
                    continue;
                }
                // The effect holder's position expressed in the tab's own space, so it can be
                // compared with the tab's offsets.
                var packItemPositionToParent = App.Miscellaneous.SwitchToRectTransform(packItem.FxHolderRectTrans, _rectTransform);
                var packItemTopBorder = packItemPositionToParent + Vector2.up * (packItem.FxHolderRectTrans.sizeDelta.y / 2);
                var packItemBottomBorder = packItemPositionToParent - Vector2.up * (packItem.FxHolderRectTrans.sizeDelta.y / 2);
                var fxIsActivated = packItem.FxHolderRectTrans.gameObject.activeSelf;
                
                // Example with a 100-high holder at y = -600: its bottom edge is -650, so with
                // offsetMin.y at -640 an active effect is switched off. Positions at or above the
                // threshold use the top edge against offsetMax.y instead.
                if (packItemPositionToParent.y < thresholdTop)
                {
                    if (packItemBottomBorder.y <= _rectTransform.offsetMin.y && fxIsActivated)
                    {
                        packItem.FxHolderRectTrans.gameObject.SetActive(false);
                    }

                    else if (packItemBottomBorder.y > _rectTransform.offsetMin.y && fxIsActivated == false)
                    {
                        packItem.FxHolderRectTrans.gameObject.SetActive(true);
                        // State changes only when an edge crosses a bound, so repeated scroll
                        // events do not restart FxPlay on an effect that is already on.
                        packItem.FxPlay();
                    }
                }
        
                else
                {
                    if (packItemTopBorder.y >= _rectTransform.offsetMax.y && fxIsActivated)
                    {
                        packItem.FxHolderRectTrans.gameObject.SetActive(false);
                    }

                    else if (packItemTopBorder.y < _rectTransform.offsetMax.y && fxIsActivated == false)
                    {
                        packItem.FxHolderRectTrans.gameObject.SetActive(true);
                        packItem.FxPlay();
                    }
                }
            }
        }

        /// <summary>
        /// Forces every effect to one state, skipping packs without an effect holder. The next
        /// scroll or visibility pass can switch effects again by position.
        /// </summary>
        public void SetVisibilityFx(bool visibility)
        {
            if (_currencyPacks == null || _currencyPacks.Count == 0)
                return;
            
            foreach (var packItem in _currencyPacks)
            {
                if (packItem.FxHolderRectTrans == null)
                {
                    continue;
                }
                packItem.FxHolderRectTrans.gameObject.SetActive(visibility);
            }
        }
    }
}
