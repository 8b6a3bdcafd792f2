/*
 * Decides when UI badges for skins, crests, maps and game modes are shown, based on a locally
 * saved list of per-item records. On enable it resolves the user-data and PlayFab managers and
 * merges the inventory into the saved records. It then waits a configurable delay before marking
 * itself initialized, and merges again whenever a payload carrying a player profile arrives.
 * Callers invoke DoBadge per target type; each check reads the saved records, the store catalog,
 * soft currency or the saved match history, then shows or hides every UIBadge tagged with that
 * type. The public setters change one record and save the whole list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Systems;
using PlayFab.ClientModels;
using UniRx;
using UnityEngine;
using Observable = UniRx.Observable;

namespace SyvaNix.SomethingIO.UI
{
    public class BadgeController : MonoBehaviour
    {
        /// <summary>
        /// Seconds OnEnable waits after the first merge before setting IsInitialized; DoBadge
        /// refuses to work until then.
        /// </summary>
        [SerializeField] private float _initializeDelay = 2.0f;
        [SerializeField] private List<UIBadge> _badges; 
        
        /// <summary>
        /// Nothing in this class sets it back to false, so after the first enable it stays true
        /// even across disable and re-enable.
        /// </summary>
        public readonly BoolReactiveProperty IsInitialized = new();
        
        private CUserDataManager _userData;
        private CUserInventory _inventory;
        private CStoreController _store;
        /// <summary>
        /// Loaded in Awake and possibly null or empty on a first run, in which case
        /// UpdateItemInstancesData rebuilds it from the inventory.
        /// </summary>
        private List<ItemInstanceData> _itemInstancesData;
        /// <summary>
        /// Holds the payload subscription; clearing it in OnDisable means each re-enable subscribes
        /// once more instead of stacking handlers.
        /// </summary>
        private readonly CompositeDisposable _lifeTimeDisposables = new();
        
        private void Awake()
        {
            // Awake runs before OnEnable, so the saved list is in place when OnEnable decides
            // whether to rebuild or only merge.
            _itemInstancesData = SaveSystem.LoadItemInstances();
        }
        
        private async void OnEnable()
        {
            _userData = await App.Common.ResolveAsync<CUserDataManager>();
            var playFabManager = await App.Common.ResolveAsync<CPlayFabManager>();
            // _inventory must be set before UpdateItemInstancesData reads its Items, and _store
            // and _userData before any check runs, which the IsInitialized guard covers.
            _inventory = playFabManager.UserInventory;
            _store = playFabManager.Store;

            // True only when nothing was saved, so a fresh list is built; otherwise only inventory
            // items not yet recorded are appended.
            UpdateItemInstancesData(_itemInstancesData == null || _itemInstancesData.Count == 0);
            
            // Awaiting the UniRx timer resumes after its single emission, once _initializeDelay
            // seconds have passed.
            await Observable.Timer(TimeSpan.FromSeconds(_initializeDelay));
            IsInitialized.Value = true;

            playFabManager.Payload.Subscribe(val =>
            {
                // Payloads without a player profile are ignored, so only profile-bearing updates
                // trigger a merge and save.
                if(val?.PlayerProfile == null) return;
                UpdateItemInstancesData(_itemInstancesData == null || _itemInstancesData.Count == 0);
            }).AddTo(_lifeTimeDisposables);
        }
        
        private void OnDisable()
        {
            _lifeTimeDisposables.Clear();
        }

        /// <summary>
        /// Both branches end by saving the list. In the merge branch, existing records keep their
        /// viewed and replace flags; only unseen ItemIds are added.
        /// </summary>
        private void UpdateItemInstancesData(bool createNew)
        {
            if (createNew)
            {
                _itemInstancesData = new List<ItemInstanceData>();
                foreach (var inventoryItem in _inventory.Items)
                {
                    var itemInstance = new ItemInstanceData(inventoryItem);
                    _itemInstancesData.Add(itemInstance);
                }

                // Seed entries added on every rebuild: the skin and crest ones start as viewed so
                // they raise no unseen badge, while the map one stays unviewed.
                _itemInstancesData.Add(new ItemInstanceData("B01", "SkinItem"){WasViewedByPlayer = true});
                _itemInstancesData.Add(new ItemInstanceData("C01", "CrestItem"){WasViewedByPlayer = true});
                _itemInstancesData.Add(new ItemInstanceData("M01", "MapItem"));
            }
            else
            {
                foreach (var inventoryItem in _inventory.Items)
                {
                    // Matching is by ItemId alone, so an id already recorded is never added twice
                    // in this branch.
                    if (!_itemInstancesData.Exists(i => i.ItemId == inventoryItem.ItemId))
                    {
                        var itemInstance = new ItemInstanceData(inventoryItem);
                        _itemInstancesData.Add(itemInstance);
                    }
                }
            }
            SaveSystem.SaveItemInstances(_itemInstancesData);
        }
        
        /// <summary>
        /// FindAll picks every badge whose target type matches; when none match, nothing happens.
        /// </summary>
        private void ShowBadges(BadgeTargetType bType)
        {
            foreach (var badge in _badges.FindAll(b => b.BadgeTargetType == bType))
            {
                badge.Show();
            }
        }
        
        private void HideBadges(BadgeTargetType bType)
        {
            foreach (var badge in _badges.FindAll(b => b.BadgeTargetType == bType))
            {
                badge.Hide();
            }
        }
        
        /// <summary>
        /// Types outside the switch do nothing; None only hides badges tagged None.
        /// </summary>
        public void DoBadge(BadgeTargetType bType) //Check each badge.
        {
            if (!IsInitialized.Value)
            {
                Debug.LogWarning("BadgeController not initialized!");
                return;
            }

            switch (bType)
            {
                case BadgeTargetType.None:
                    HideBadges(BadgeTargetType.None);
                    break;
                case BadgeTargetType.Skin:
                    CheckSkins();
                    break;
                case BadgeTargetType.Crest:
                    CheckCrests();
                    break;
                case BadgeTargetType.Map:
                    CheckMaps();
                    break;
                case BadgeTargetType.GameMode:
                    CheckGameModes();
                    break;
            }
        }
        
        /// <summary>
        /// An unknown id is ignored and nothing is saved.
        /// </summary>
        public void SetItemInstanceAsViewed(string itemId)
        {
            var itemInstanceData = GetItemInstanceData(itemId);
            if (itemInstanceData == null) return;
            itemInstanceData.WasViewedByPlayer = true;
            SaveSystem.SaveItemInstances(_itemInstancesData);
        }
        
        /// <summary>
        /// Setting the flag to true makes CheckMaps show the map badge at its first step until it
        /// is set back to false.
        /// </summary>
        public void SetItemInstanceAsNeedForReplaced(bool replace, string itemId)
        {
            var itemInstanceData = GetItemInstanceData(itemId);
            if (itemInstanceData == null) return;
            itemInstanceData.NeedToBeReplaced = replace;
            SaveSystem.SaveItemInstances(_itemInstancesData);
        }
        
        private ItemInstanceData GetItemInstanceData(string id)
        {
            return _itemInstancesData.Find(i => i.ItemId == id);
        }
        
        /// <summary>
        /// An unviewed skin record shows the badge and returns without hiding. A null catalog also
        /// returns without hiding, so an earlier badge stays. Otherwise the badge shows if any
        /// unlocked, soft-currency skin costs no more than the balance, e.g. price 500 with balance
        /// 500 shows, 501 hides.
        /// </summary>
        private void CheckSkins()
        {
            // Gives the class string "SkinItem", the same form used by the seeded records, so
            // those records match here.
            var itemClassSkin = $"{ItemType.Skin}Item";
            var list = _itemInstancesData.Where(i => i.ItemClass == itemClassSkin).ToList();
            var skins = BuildCatalogSkins(itemClassSkin);
            if (list.Where(i => !i.WasViewedByPlayer).ToList().Count > 0)
            {
                ShowBadges(BadgeTargetType.Skin);
                return;
            }

            if (skins == null) return;
            //logic to show badge indicating that we can afford a new skin!
            if (skins.Where(s => s.State == ItemStoreState.Unlocked &&
                                 s.Price <= _userData.SoftCurrency.Value &&
                                 !s.IsOnlyForRealMoney).ToList().Count > 0)
            {
                ShowBadges(BadgeTargetType.Skin);
            }
            else
            {
                HideBadges(BadgeTargetType.Skin);
            }
        }
        
        /// <summary>
        /// Same order as CheckSkins, applied to crest records and crest catalog entries.
        /// </summary>
        private void CheckCrests()
        {
            var itemClassCrest = $"{ItemType.Crest}Item";
            var list = _itemInstancesData.Where(i => i.ItemClass == itemClassCrest).ToList();
            var crests = BuildCatalogCrests(itemClassCrest);
            if (list.Where(i => !i.WasViewedByPlayer).ToList().Count > 0)
            {
                ShowBadges(BadgeTargetType.Crest);
                return;
            }
            //logic to show badge indicating that we can afford a new crest!
            if (crests == null) return;
            if (crests.Where(c => c.State == ItemStoreState.Unlocked &&
                                  c.Price <= _userData.SoftCurrency.Value &&
                                  !c.IsOnlyForRealMoney).ToList().Count > 0)
            {
                ShowBadges(BadgeTargetType.Crest);
            }
            else
            {
                HideBadges(BadgeTargetType.Crest);
            }
        }
        
        /// <summary>
        /// Three steps in order: any map record flagged for replacement shows the badge; then the
        /// match-history streak; then affordability.
        /// </summary>
        private void CheckMaps()
        {
            var itemClassMap = $"{ItemType.Map}Item";
            var list = _itemInstancesData.Where(i => i.ItemClass == itemClassMap).ToList();
            var maps = BuildCatalogMaps(itemClassMap);
            if (list.Where(i => i.NeedToBeReplaced).ToList().Count > 0)
            {
                ShowBadges(BadgeTargetType.Map);
                return;
            }

            // The loaded history is consumed with Dequeue, so the loop reads entries from the
            // front of the queue.
            var lastFiveMatchesData = SaveSystem.LoadLastMatchesData();
            // The history must hold at least five entries, and more than one map instance must be
            // tracked. With a single map there is nothing to switch to, so repeated play of it
            // raises no badge.
            if (lastFiveMatchesData != null && list.Count > 1 && lastFiveMatchesData.Count >= 5)
            {
                var currentTheme = _userData.SelectedMap.Value;
                var badgeToShow = true;
                // All five dequeued entries must equal the selected map; the first mismatch ends
                // the loop. Example: maps A, A, A, B, A with A selected stops at the fourth, so no
                // badge from this step.
                for (var counter = 5; counter > 0; counter--)
                {
                    var matchData = lastFiveMatchesData.Dequeue();
                    if (matchData.Map == currentTheme) continue;
                    badgeToShow = false;
                    break;
                }
            
                if (badgeToShow)
                {
                    var mainManager = App.Common.Resolve<CMain>();
                    // Flags the selected map's record and saves it, so later checks show the badge
                    // at the first step without rereading the history.
                    var itemId = mainManager.ItemsData.Value.GetMapIdByScene(currentTheme);
                    SetItemInstanceAsNeedForReplaced(true, itemId);
                    ShowBadges(BadgeTargetType.Map);
                    return;
                }
            }

            //logic to show badge indicating that we can afford a new map!
            if (maps == null) return;
            // Unlike skins and crests, maps are not filtered by IsOnlyForRealMoney.
            if (maps.Where(c => c.State == ItemStoreState.Unlocked && c.Price <= _userData.SoftCurrency.Value).ToList().Count > 0)
            {
                ShowBadges(BadgeTargetType.Map);
            }
            else
            {
                HideBadges(BadgeTargetType.Map);
            }
        }
        
        private void CheckGameModes()
        {
            var lastFiveMatchesData = SaveSystem.LoadLastMatchesData();
            // Fewer than five saved matches always hides the game-mode badge.
            if (lastFiveMatchesData == null || lastFiveMatchesData.Count < 5)
            {
                HideBadges(BadgeTargetType.GameMode);
                return;
            }
            
            var currentGameMode = _userData.SelectedMode.Value;
            var badgeToShow = true;
            // Same five-in-a-row rule as maps, compared on mode: five matches all in the selected
            // mode show the badge, and any other result hides it.
            for (int counter = 5; counter > 0; counter--)
            {
                var matchData = lastFiveMatchesData.Dequeue();
                if (matchData.Mode == currentGameMode) continue;
                badgeToShow = false;
                break;
            }
            
            if (badgeToShow)
            {
                ShowBadges(BadgeTargetType.GameMode);
            }
            else
            {
                HideBadges(BadgeTargetType.GameMode);
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when the catalog is unloaded or nothing matches
        /// the class, which the callers use to skip the affordability step. Each entry is wrapped
        /// in a SkinItem via Init, which supplies the State, Price and IsOnlyForRealMoney values
        /// CheckSkins filters on.
        /// </summary>
        private List<SkinItem> BuildCatalogSkins(string itemClassSkins)
        {
            var catalog = _store.CatalogItems.Value?.FindAll(i => i.ItemClass == itemClassSkins);
            if (catalog == null || catalog.Count == 0)
            {
                return null;
            }

            var items = new List<SkinItem>();
            foreach (var entry in catalog)
            {
                var item = new SkinItem();
                item.Init(entry);
                items.Add(item);
            }

            return items;
        }
        
        /// <summary>
        /// Same pattern as BuildCatalogSkins, wrapping crest entries in CrestItem for CheckCrests.
        /// </summary>
        private List<CrestItem> BuildCatalogCrests(string itemClassCrests)
        {
            var catalog = _store.CatalogItems.Value?.FindAll(i => i.ItemClass == itemClassCrests);
            if (catalog == null || catalog.Count == 0)
            {
                return null;
            }

            var items = new List<CrestItem>();
            foreach (var entry in catalog)
            {
                var item = new CrestItem();
                item.Init(entry);
                items.Add(item);
            }

            return items;
        }
        
        /// <summary>
        /// Same pattern again, wrapping map entries in MapItem for the affordability step in
        /// CheckMaps.
        /// </summary>
        private List<MapItem> BuildCatalogMaps(string itemClassMap)
        {
            var catalog = _store.CatalogItems.Value?.FindAll(i => i.ItemClass == itemClassMap);
            if (catalog == null || catalog.Count == 0)
            {
                return null;
            }

            var items = new List<MapItem>();
            foreach (var entry in catalog)
            {
                var item = new MapItem();
                item.Init(entry);
                items.Add(item);
            }

            return items;
        }
    }
}
