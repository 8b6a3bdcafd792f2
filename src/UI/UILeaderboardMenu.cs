/*
 * Shows a PlayFab leaderboard for a daily, weekly or monthly statistic, picked with three toggles,
 * and adds a separate block of entries around the local player when that player is not in the
 * fetched list. On show it waits for a connection check, then subscribes to the manager's Leaders
 * and LeadersAroundPlayer streams. When a toggle turns on, the rows are cleared, the dot animation
 * starts and the manager is asked to fetch that statistic. Fetched entries become pooled row
 * objects. The _getProcess flag drives the dot animation, and while a fetch is pending it also
 * hides the content and locks the toggles. Subscriptions live in two disposables: one for the
 * enabled lifetime and one cleared when the menu finishes hiding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Managers;
using I2.Loc;
using Lean.Pool;
using PlayFab.ClientModels;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public class UILeaderboardMenu : UIBase
    {
        /// <summary>
        /// Viewport height when only the main list is visible; SetViewportSize switches between
        /// this and the smaller height used when the around-player block appears below.
        /// </summary>
        [SerializeField] 
        private float _viewportDefaultSizeY = 792f;
        
        [SerializeField] 
        private float _viewportSizeYWithDelimiter = 396f;
        
        [SerializeField] 
        private GameObject _leaderboardElementPrefab;
        
        [SerializeField] 
        private Toggle _dailyToggle;
        
        [SerializeField] 
        private Toggle _weeklyToggle;
        
        [SerializeField] 
        private Toggle _monthlyToggle;
        
        [SerializeField] 
        private Transform _content;
        
        [SerializeField] 
        private CanvasGroup _contentCanvasGroup;
        
        [SerializeField] 
        private RectTransform _viewport;
        
        [SerializeField]
        private RectTransform _aroundPlayerContent;
        
        [SerializeField]
        private Text _statusText;

        /// <summary>
        /// True while a fetch is pending; its subscriber in OnEnable fades out the content and
        /// locks the toggles, and DotProcess keeps looping until it turns false.
        /// </summary>
        private readonly BoolReactiveProperty _getProcess = new BoolReactiveProperty(false);
        
        /// <summary>
        /// Set on the first show; the toggle handlers ignore every event before then.
        /// </summary>
        private bool _inited;
        
        /// <summary>
        /// Set while hiding, so the toggle resets in OnHideBegin do not start a new fetch.
        /// </summary>
        private bool _closeButtonClicked;
        
        private int _playerIndex;
        
        private readonly CompositeDisposable _lifeTimeDisposables = new CompositeDisposable();
        
        private readonly CompositeDisposable _showtimeDisposables = new CompositeDisposable();
        
        /// <summary>
        /// Rows of the main list in rank order; null after ClearLeaderboard.
        /// </summary>
        private List<UILeaderboardElement> _leaderboardElems;
        
        private List<UILeaderboardElement> _leaderboardElemsAroundPlayer;
        
        /// <summary>
        /// Latest around-player entries from the manager; null means nothing has arrived for the
        /// current request, which WaitBoardAroundPlayer polls for.
        /// </summary>
        private List<PlayerLeaderboardEntry> _leaderboardAroundPlayer;
        
        /// <summary>
        /// Statistic of the latest request, reused when asking for the entries around the player.
        /// </summary>
        private StatisticNameEnum _currentResetFreq;

        private IDisposable _waitLeaders;
        
        private IDisposable _dotProcess;
        
        private CPlayFabManager _playFab;

        private async void OnEnable()
        {
            _dailyToggle.OnValueChangedAsObservable()
                .Subscribe(OnDailyToggle)
                .AddTo(_lifeTimeDisposables);
            _weeklyToggle.OnValueChangedAsObservable()
                .Subscribe(OnWeeklyToggle)
                .AddTo(_lifeTimeDisposables);
            _monthlyToggle.OnValueChangedAsObservable()
                .Subscribe(OnMonthlyToggle)
                .AddTo(_lifeTimeDisposables);

            // A BoolReactiveProperty sends its current value on subscribe, so this also runs once
            // right away with false.
            _getProcess.Subscribe(val =>
                {
                    ToggleComponents(val);
                    _contentCanvasGroup.alpha = val ? 0f : 1f;
                })
                .AddTo(_lifeTimeDisposables);

            // _playFab stays null until this resolves, yet OnShowBegin and the toggle handlers
            // read it.
            _playFab = await App.Common.ResolveAsync<CPlayFabManager>();
        }

        private void OnDisable()
        {
            _waitLeaders?.Dispose();
            _dotProcess?.Dispose();
            _lifeTimeDisposables.Clear();
            _showtimeDisposables.Clear();
        }

        protected override async Task OnShowBegin()
        {
            _closeButtonClicked = false;
            if (!_inited)
            {
                _inited = true;
            }

            var network = App.Common.Resolve<CNetworkManager>();
            var config = App.Common.Resolve<CConfig>();
            var uiManager = App.Common.Resolve<CUIManager>();

            // Starts a connection check with the configured timeout, then shows a loading popup
            // and locks the toggles until a result arrives.
            network.UpdateConnectionStatus.Execute(config.Core.CheckOnOpenWindowTimeout);
            uiManager.ShowPopup.Execute(PopupType.LoadingProcess);
            ToggleComponents(true);

            // Waits for the first status value above zero; the exact Connected value is checked
            // below, and any other result leaves the toggles locked.
            await network.InternetStatus
                .Where(val => val > 0)
                .First();

            uiManager.ClosePopup.Execute();
            
            if (network.InternetStatus.Value == NetworkManager.InternetStatus.Connected)
            {
                _playFab.Leaderboard.Leaders
                    .Subscribe(GetAndFillLeaderboardFromCloud)
                    .AddTo(_showtimeDisposables);

                _playFab.Leaderboard.LeadersAroundPlayer
                    .Subscribe(GetLeadersAroundPlayerFromCloud)
                    .AddTo(_showtimeDisposables);
                ToggleComponents(false);
            }
            // Each opening starts on the daily board; when offline, LoggedInPlayFab writes the
            // no-connection message into the status text, which ToggleComponents(true) left
            // visible.
            if (LoggedInPlayFab())
            {
                OnDailyToggle(true);
            }
        }

        protected override Task OnHideBegin()
        {
            _getProcess.Value = false;
            // Must be set before the toggle changes below, because turning the daily toggle on
            // fires its handler, which then returns early.
            _closeButtonClicked = true;
            
            _dailyToggle.isOn = true;
            _weeklyToggle.isOn = false;
            _monthlyToggle.isOn = false;

            return Task.CompletedTask;
        }

        protected override Task OnHideEnd()
        {
            // Stops any pending wait or dot animation and drops the stream subscriptions before
            // the pooled rows are returned.
            _waitLeaders?.Dispose();
            _dotProcess?.Dispose();
            _showtimeDisposables.Clear();
            ClearLeaderboard();
            return Task.CompletedTask;
        }

        private bool LoggedInPlayFab()
        {
            var network = App.Common.Resolve<CNetworkManager>();
            if (_playFab.IsLogged && network.InternetStatus.Value == NetworkManager.InternetStatus.Connected)
            {
               return true;
            }

            _statusText.text = I2.Loc.LocalizationManager.GetTranslation("Лист1/STR_NO_INTERNET_CONNECTION");
            return false;
        }

        private void OnDailyToggle(bool val)
        {
            if (!_inited || !val || _closeButtonClicked) 
                return;

            GetLeadersByResetFreq(StatisticNameEnum.Daily_Points);
        }

        private void OnWeeklyToggle(bool val)
        {
            if (!_inited || !val || _closeButtonClicked)
                return;

            GetLeadersByResetFreq(StatisticNameEnum.Weekly_Points);
        }

        private void OnMonthlyToggle(bool val)
        {
            if (!_inited || !val || _closeButtonClicked)
                return;

            GetLeadersByResetFreq(StatisticNameEnum.Monthly_Points);
        }

        private void GetLeadersByResetFreq(StatisticNameEnum statName)
        {
            ClearLeaderboard();
            // DotProcess sets _getProcess to true, which hides the content and locks the toggles
            // until a result arrives.
            _dotProcess = Observable.FromCoroutine(DotProcess).Subscribe();
            _currentResetFreq = statName;
            // The result comes back later through the Leaders stream subscribed in OnShowBegin.
            _playFab.Leaderboard.GetLeaderboard.Execute(statName);
        }

        private void GetAndFillLeaderboardFromCloud(List<PlayerLeaderboardEntry> leaderboard)
        {
            // Results that arrive while the menu is not fully shown are ignored.
            if (leaderboard == null || State != VisbilityStates.Shown)
                return;
            
            // An empty board ends the waiting state without spawning any rows.
            if (leaderboard.Count == 0)
            {
                _getProcess.Value = false;
                return;
            }
            
            _leaderboardElems = new List<UILeaderboardElement>();
            
            for (var i = 0; i < leaderboard.Count; i++)
            {
                var entry = leaderboard[i];

                var elem = LeanPool
                    .Spawn(_leaderboardElementPrefab, Vector3.zero, Quaternion.identity, _content)
                    .GetComponent<UILeaderboardElement>();
                
                // Positions are zero-based, so an entry with Position 0 shows as rank 1; the last
                // argument marks the local player's row.
                elem.SetElement(entry.Position + 1, GetEntryName(entry), entry.StatValue, GetEntryCrest(entry),
                    entry.PlayFabId == _playFab.PlayFabID.Value);
                
                _leaderboardElems.Add(elem);
            }
            
            // Only the final row loses its stroke; DespawnLastEntry repeats this after removing a
            // row.
            _leaderboardElems.LastOrDefault()?.OffStroke();
            
            // When the player is not in the main list, this fetches the entries around them and
            // polls each frame until GetLeadersAroundPlayerFromCloud stores them, then builds the
            // lower block.
            if (leaderboard.Find(p => p.PlayFabId == _playFab.PlayFabID.Value) == null)
            {
                _playFab.Leaderboard.GetLeaderboardAroundPlayer.Execute(_currentResetFreq);
                _waitLeaders = Observable.FromCoroutine(WaitBoardAroundPlayer)
                    .Subscribe(_ =>
                    {
                        FillElemsWithDelimiter();
                    });
            }
            else
            {
                _getProcess.Value = false;
                SetViewportSize(false);
            }
        }
        private void SetViewportSize(bool withDelimiter)
        {
            // Only the height changes; the current width is kept.
            _viewport.sizeDelta = withDelimiter ? new Vector2(_viewport.sizeDelta.x, _viewportSizeYWithDelimiter) : new Vector2(_viewport.sizeDelta.x, _viewportDefaultSizeY);
        }
        
        private void FillElemsWithDelimiter()
        {
            _getProcess.Value = false;
            var prevPosition = -1;
            _leaderboardElemsAroundPlayer = new List<UILeaderboardElement>();
            // An empty result, or one whose last entry has a zero score, shows no lower block and
            // restores the full viewport height.
            if (_leaderboardAroundPlayer.Count == 0 || _leaderboardAroundPlayer.Last().StatValue == 0)
            {
                SetViewportSize(false);
                return;
            }
            SetViewportSize(true);
            // Runs Count + 1 times: index 0 spawns the delimiter row and index i fills entry i -
            // 1, so three entries give four rows.
            for (var i = 0; i <= _leaderboardAroundPlayer.Count; i++)
            {
                var elem = LeanPool
                    .Spawn(_leaderboardElementPrefab, Vector3.zero, Quaternion.identity, _aroundPlayerContent)
                    .GetComponent<UILeaderboardElement>();
                
                if (i == 0)
                {
                    elem.SetAsDelimiter();
                }
                else
                {
                    if (i == 1)
                    {
                        // prevPosition holds the one-based rank of the first around-player entry.
                        prevPosition = _leaderboardAroundPlayer[i - 1].Position + 1;
                    }

                    var entry = _leaderboardAroundPlayer[i - 1];
                    elem.SetElement(entry.Position + 1, GetEntryName(entry), entry.StatValue, GetEntryCrest(entry),
                        entry.PlayFabId == _playFab.PlayFabID.Value);
                }
                
                _leaderboardElemsAroundPlayer.Add(elem);
            }
            _leaderboardElemsAroundPlayer.LastOrDefault()?.OffStroke();
            
            // Find returns null when no main-list row has that rank, which converts to false; on a
            // match, the last main-list row is despawned.
            if (_leaderboardElems.Find(e => e.EntryPosition == prevPosition))
            {
                DespawnLastEntry();
            }
        }

        private void DespawnLastEntry()
        {
            var last = _leaderboardElems.LastOrDefault();
            LeanPool.Despawn(last);
            _leaderboardElems.Remove(last);
            _leaderboardElems.LastOrDefault()?.OffStroke();
        }

        private string GetEntryName(PlayerLeaderboardEntry entry)
        {
            // Entries without a display name fall back to a fixed label.
            if (!string.IsNullOrEmpty(entry.DisplayName))
            {
                return entry.DisplayName;
            }
            return "Player";
        }

        private string GetEntryCrest(PlayerLeaderboardEntry entry)
        {
            // The crest comes from the first profile tag with its first 11 characters dropped; a
            // profile without tags gets the default crest below.
            if (entry.Profile.Tags != null && entry.Profile.Tags.Count > 0)
            {
                return entry.Profile.Tags[0].TagValue.Substring(11);
            }
            return "C01";
        }

        /// <summary>
        /// Returns every spawned row to the pool and sets all three lists to null, so a later
        /// WaitBoardAroundPlayer waits for fresh data.
        /// </summary>
        private void ClearLeaderboard()
        {
            if (_leaderboardElems != null)
            {
                foreach (var entry in _leaderboardElems)
                {
                    LeanPool.Despawn(entry.gameObject);
                }
                _leaderboardElems.Clear();
                _leaderboardElems = null;
            }
            
            if (_leaderboardElemsAroundPlayer != null)
            {
                foreach (var entry in _leaderboardElemsAroundPlayer)
                {
                    LeanPool.Despawn(entry);
                }
                _leaderboardElemsAroundPlayer.Clear();
                _leaderboardElemsAroundPlayer = null;
            }
            
            if (_leaderboardAroundPlayer == null)
                return;
            
            _leaderboardAroundPlayer.Clear();
            _leaderboardAroundPlayer = null;
        }
        
        private void GetLeadersAroundPlayerFromCloud(List<PlayerLeaderboardEntry> leadersAroundPlayer)
        {
            // Null values are skipped, so they do not end WaitBoardAroundPlayer's wait.
            if (leadersAroundPlayer == null)
                return;

            _leaderboardAroundPlayer = leadersAroundPlayer;
        }

        /// <summary>
        /// Yields once per frame until around-player data is stored, or until _waitLeaders is
        /// disposed; the subscriber in GetAndFillLeaderboardFromCloud runs when it completes.
        /// </summary>
        private IEnumerator WaitBoardAroundPlayer()
        {
            while (_leaderboardAroundPlayer == null)
                yield return null;
        }
        
        private IEnumerator DotProcess()
        {
            // A second call while a fetch is pending exits at once and leaves the running loop in
            // charge.
            if (_getProcess.Value)
                yield break;
            
            _getProcess.Value = true;

            // Cycles through empty, one, two and three dots every 0.25 s, so one cycle takes a
            // second; the loop ends at the next check after _getProcess becomes false.
            while (_getProcess.Value)
            {
                _statusText.text = string.Empty;
                yield return new WaitForSeconds(0.25f);
                _statusText.text = ".";
                yield return new WaitForSeconds(0.25f);
                _statusText.text = ". .";
                yield return new WaitForSeconds(0.25f);
                _statusText.text = ". . .";
                yield return new WaitForSeconds(0.25f);
            }
        }

        private void ToggleComponents(bool getProcess)
        {
            // The status text shows only while busy, and the toggles are usable only when not.
            _statusText.enabled = getProcess;
            _dailyToggle.interactable = !getProcess;
            _weeklyToggle.interactable = !getProcess;
            _monthlyToggle.interactable = !getProcess;
        }
    }
}
