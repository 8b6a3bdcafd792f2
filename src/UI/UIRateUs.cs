/*
 * Decides when to ask the player for a store rating and shows one button that opens the store
 * page. NeedToShowRateUs reads match statistics from the PlayFab payload and compares them with
 * the stored next-request match count. CalcNextRequest runs when the menu starts hiding, moves
 * that count five matches past the current total and saves it. A click marks the rating as given,
 * saves and closes the menu. Resuming the app while this menu is current also closes it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Managers;
using PlayFab.ClientModels;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public class UIRateUs : UIBase
    {
        [SerializeField] private Button _actionButton = null;

        private CUserDataManager _userData;
        private CPlayFabManager _playFab;

        /// <summary>
        /// Holds the button subscription for one enable. OnDisable clears it so that re-enabling
        /// does not add a second handler.
        /// </summary>
        private readonly CompositeDisposable _lifeTimeDisposables = new CompositeDisposable();

        private async void OnEnable()
        {  
            _actionButton.OnClickAsObservable().Subscribe(_ =>
            {
                OnRateUsButtonClick();
            }).AddTo(_lifeTimeDisposables);

            _playFab = await App.Common.ResolveAsync<CPlayFabManager>();
            _userData = await App.Common.ResolveAsync<CUserDataManager>();
        }

        private void OnDisable()
        {
            _lifeTimeDisposables.Clear();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // pauseStatus false means the app has resumed. The current-menu check stops this from
            // closing some other menu.
            if (!pauseStatus && UIManager.CurrentMenuType.Value == Menus.RateUs)
            {
                UIManager.CloseCurrentMenu.Execute(true);
            }
        }

        protected override Task OnHideBegin()
        {
            CalcNextRequest();

            return Task.CompletedTask;
        }

        private void OnRateUsButtonClick()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=burger.io");
            // The flag is set and saved before the menu closes, so every later NeedToShowRateUs
            // call returns false at once.
            _userData.PlayerGaveRating.Value = true;
            _userData.SaveUserData.Execute();

            UIManager.CloseCurrentMenu.Execute(true);
        }

        /// <summary>
        /// Resolves the managers itself, because it may be called while the fields are still null.
        /// </summary>
        public async Task<bool> NeedToShowRateUs()
        {
            if (_userData == null)
            {
                _userData = await App.Common.ResolveAsync<CUserDataManager>();
            }

            if (_playFab == null)
            {
                _playFab = await App.Common.ResolveAsync<CPlayFabManager>();
            }
            
            if (_userData.PlayerGaveRating.Value)
            {
                return false;
            }
            // A missing profile, or a missing win or played statistic, gives false.
            List<StatisticModel> statistics = _playFab.Payload.Value?.PlayerProfile?.Statistics;
            if (statistics != null)
            {
                StatisticModel wins = statistics.Find(s => s.Name == StatisticNameEnum.Total_MatchesWins.ToString());
                StatisticModel played = statistics.Find(s => s.Name == StatisticNameEnum.Total_MatchesPlayed.ToString());

                if (wins != null && played != null)
                {
                    // Zero is the unscheduled state. The first prompt comes after at least one win
                    // in two or more matches, or after exactly five matches with no win.
                    if (_userData.NextRequestAboutRateUs.Value == 0)
                    {
                        if (wins.Value >= 1 && played.Value >= 2)
                        {
                            Debug.Log("First win! Try to show \"RATE US\"");
                            return true;
                        }
                        
                        if (wins.Value == 0 && played.Value == 5)
                        {
                            Debug.Log("Played matches without wins = 5. Try to show \"RATE US\".");
                            return true;
                        }
                    }
                    else if (_userData.NextRequestAboutRateUs.Value == played.Value)
                    {
                        // After the first hide, only the exact match count stored by
                        // CalcNextRequest triggers again. For example, hiding at 7 played stores
                        // 12, and a check at 11 or 13 returns false.
                        Debug.Log("Try to show \"RATE US\" every fifth match.");
                        return true;
                    }
                }
            }
            return false;
        }

        private void CalcNextRequest()
        {
            StatisticModel statistic = _playFab.Payload.Value?.PlayerProfile?.Statistics?
                .Find(s => s.Name == StatisticNameEnum.Total_MatchesPlayed.ToString());
            
            // With no played statistic, the early return keeps whatever schedule was stored
            // before.
            if (statistic == null)
            {
                return;
            }
            
            // Every hide reschedules, whether or not the player rated.
            _userData.NextRequestAboutRateUs.Value = statistic.Value + 5;
            _userData.SaveUserData.Execute();
        }
    }
}
