/*
 * Lists the game modes as pooled items in a scroll view, rebuilt on every show. Items are spawned
 * under the scroll content in ascending sortingOrder and despawned on hide. Any item's
 * RefreshState event triggers a full clear and refill of the list. Each item is unsubscribed
 * before it goes back to the pool.
 */
using System.Linq;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Managers;
using Lean.Pool;
using UnityEngine;
using UnityEngine.UI;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace SyvaNix.SomethingIO.UI
{
    public class UIGameModeMenu : UIBase
    {
        [SerializeField]
        private UIGameModeItem _gameModeItemPrefab;
        [SerializeField]
        private ScrollRect _scrollRect;

        private readonly List<UIGameModeItem> _uiGameModes = new List<UIGameModeItem>();
        private CMain _main;

        private async void OnEnable()
        {
            // FillGameModes reads _main, so this must resolve before the menu is shown.
            _main = await App.Common.ResolveAsync<CMain>();
        }

        protected override Task OnShowBegin()
        {
            FillGameModes();

            return Task.CompletedTask;
        }

        protected override Task OnHideBegin()
        {
            ClearGameModes();

            return Task.CompletedTask;
        }

        private void FillGameModes()
        {
            var gameModes = _main.ItemsData.Value.gameModes.OrderBy(g => g.sortingOrder);

            foreach (var gameMode in gameModes.ToList())
            {
                var uiGameMode = LeanPool.Spawn(_gameModeItemPrefab, Vector3.zero, Quaternion.identity, _scrollRect.content);
                uiGameMode.Init(gameMode);
                // Matched by the unsubscribe in ClearGameModes, so a pooled instance reused later
                // does not call this menu.
                uiGameMode.RefreshState += OnRefreshStateHandler;
                _uiGameModes.Add(uiGameMode);
            }
        }

        private void ClearGameModes()
        {
            if (_uiGameModes.Count == 0)
                return;

            foreach (var uiGameMode in _uiGameModes)
            {
                uiGameMode.RefreshState -= OnRefreshStateHandler;
                LeanPool.Despawn(uiGameMode);
            }
            _uiGameModes.Clear();
        }

        private void OnRefreshStateHandler()
        {
            // The whole list is rebuilt rather than one item, so every item re-reads its game
            // mode.
            ClearGameModes();
            FillGameModes();
        }
    }
}
