/*
 * Serves the leaderboard contract's two commands with PlayFab leaderboard requests. On enable it
 * resolves the PlayFab manager asynchronously, takes its Leaderboard contract and subscribes both
 * commands, so nothing is handled until that resolution finishes. Each handler sends a request for
 * the given stat and writes the reply into Leaders or LeadersAroundPlayer. Both handlers share
 * _currentStatName, so a newer request from either one makes an older pending reply get dropped.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using UniRx;
using SyvaNix.SomethingIO.Managers;
using UnityEngine;

namespace SyvaNix.SomethingIO.Cloud
{
    public class LeaderboardController : MonoBehaviour
    {
        /// <summary>
        /// Used only for the full leaderboard; the around-player request uses a fixed count.
        /// </summary>
        [SerializeField] private int _maxResultsCount;
        [SerializeField] private PlayerProfileViewConstraints _profileViewConstraintsForLeaderboard;

        private readonly CompositeDisposable _lifeTimeDisposables = new CompositeDisposable();

        /// <summary>
        /// The stat named by the most recent request from either handler, checked when replies
        /// arrive.
        /// </summary>
        private StatisticNameEnum _currentStatName;

        private CPlayFabManager _playFab;

        private CLeaderboardController _contract;

        private async void OnEnable()
        {
            _playFab = await App.Common.ResolveAsync<CPlayFabManager>();
            _contract = _playFab.Leaderboard;

            _contract.GetLeaderboard.Subscribe(GetLeaderboard).AddTo(_lifeTimeDisposables);
            _contract.GetLeaderboardAroundPlayer.Subscribe(GetLeaderboardAroundPlayer).AddTo(_lifeTimeDisposables);
        }

        private void OnDisable()
        {
            // Clear, not Dispose: the composite stays usable, so re-enabling this component
            // subscribes again.
            _lifeTimeDisposables.Clear();
        }

        #region Plafab API calls

        private void GetLeaderboard(StatisticNameEnum statName)
        {
            _currentStatName = statName;

            var request = new GetLeaderboardRequest
            {
                MaxResultsCount = _maxResultsCount,
                StatisticName = statName.ToString(),
                ProfileConstraints = _profileViewConstraintsForLeaderboard
            };

            PlayFabClientAPI.GetLeaderboard(request, result =>
            {
                // Drops stale replies: if Daily_Points is requested and then Weekly_Points before
                // the first reply arrives, the Daily_Points result is ignored.
                if (_currentStatName != statName) return;

                _contract.Leaders.Value = result.Leaderboard;
            },
            error =>
            {
                // On failure the error is only logged and Leaders keeps its previous value.
                Debug.LogError(error.GenerateErrorReport());
            });
        }

        private void GetLeaderboardAroundPlayer(StatisticNameEnum statName)
        {
            _currentStatName = statName;

            // MaxResultsCount is fixed at 2 here instead of using _maxResultsCount.
            var request = new GetLeaderboardAroundPlayerRequest
            {
                MaxResultsCount = 2,
                StatisticName = statName.ToString(),
                ProfileConstraints = _profileViewConstraintsForLeaderboard
            };

            PlayFabClientAPI.GetLeaderboardAroundPlayer(request, result =>
            {
                if (_currentStatName != statName) return;

                _contract.LeadersAroundPlayer.Value = result.Leaderboard;
            },
            error =>
            {
                Debug.LogError(error.GenerateErrorReport());
            });
        }

        #endregion
    }
}
