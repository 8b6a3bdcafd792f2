using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using SyvaNix.SomethingIO.Managers;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Cloud
{
    public class StatisticController : MonoBehaviour
    {
        private readonly CompositeDisposable _lifeTimeDisposables = new CompositeDisposable();

        /// <summary>
        /// Number of stat names the game defines; used to detect a player whose profile lacks some
        /// of them.
        /// </summary>
        private int StatsCount => Enum.GetValues(typeof(StatisticNameEnum)).Length;

        private CPlayFabManager _playFab;

        private CStatisticController _contract;

        private async void OnEnable()
        {
            _playFab = await App.Common.ResolveAsync<CPlayFabManager>();

            _playFab.OnLogin.Subscribe(_ =>
            {
                OnPlayFabLoginHandler();
            }).AddTo(_lifeTimeDisposables);

            _contract = _playFab.Statistics;

            _contract.UpdateStatistics.Subscribe(UpdatePointsStatistics).AddTo(_lifeTimeDisposables);
        }

        private void OnDisable()
        {
            _lifeTimeDisposables.Clear();
        }

        /// <summary>
        /// A missing profile, or a stat count different from the enum's, uploads zero for each stat
        /// the player lacks; values the player already has are not sent.
        /// </summary>
        private void OnPlayFabLoginHandler()
        {
            var profile = _playFab.Payload.Value.PlayerProfile;

            if (profile == null)
            {
                UploadAllStatisticsValues();
                return;
            }

            var lastVersionStats = _contract.GetOnlyLastVersionsOfStats(profile.Statistics);

            if (lastVersionStats == null || lastVersionStats.Count != StatsCount)
            {
                UploadAllStatisticsValues(lastVersionStats);
                return;
            }
        }

        #region Statistic Update

        /// <summary>
        /// Initialize empty values for the statistics the player lacks on login.
        /// </summary>
        private void UploadAllStatisticsValues(List<StatisticModel> existingStats = null)
        {
            var statsUploadList = new List<StatisticUpdate>();

            var values = Enum.GetValues(typeof(StatisticNameEnum));

            foreach (var value in values)
            {
                if (existingStats != null && existingStats.Exists(s => s.Name == value.ToString())) continue;

                statsUploadList.Add(new StatisticUpdate
                {
                    StatisticName = value.ToString(),
                    Value = 0
                });
            }

            PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest
            {
                Statistics = statsUploadList
            }, 
            result =>
            {
                Debug.Log("Successfully uploaded missing statistics with default values!");

                _playFab.UpdatePayload.Execute();
            },
            error => 
            {
                Debug.LogError(error.ErrorMessage);
            }, null, null);
        }

        private void UpdatePointsStatistics(int points)
        {
            // Scores earned while logged out are dropped, not queued.
            if (!_playFab.IsLogged) return;

            var stats = new List<StatisticUpdate>
            {
                new StatisticUpdate
                {
                    StatisticName = StatisticNameEnum.Daily_Points.ToString(),
                    Value = points,
                },
                new StatisticUpdate
                {
                    StatisticName = StatisticNameEnum.Weekly_Points.ToString(),
                    Value = points,
                },
                new StatisticUpdate
                {
                    StatisticName = StatisticNameEnum.Monthly_Points.ToString(),
                    Value = points,
                },
                new StatisticUpdate
                {
                    StatisticName = StatisticNameEnum.Highscore.ToString(),
                    Value = points,
                }
            };

            // Points are sent together with anything queued through UpdateStatValue. The batch is
            // taken out of the queue, so changes queued while it is in flight stay for the next
            // call; after a failure it goes back to the front of the queue, and the same four point
            // entries are added again on the next call.
            _contract.StatisticsForUpdate.AddRange(stats);
            var sentStatistics = new List<StatisticUpdate>(_contract.StatisticsForUpdate);
            _contract.StatisticsForUpdate.Clear();

            PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest
            {
                Statistics = sentStatistics
            }, 
            result => 
            {
                Debug.Log("Successfully updated player points statistics!");

                _playFab.UpdatePayload.Execute();
            }, 
            error =>
            {
                Debug.LogError(error.ErrorMessage);
                _contract.StatisticsForUpdate.InsertRange(0, sentStatistics);
            }, null, null);
        }

        #endregion
    }
}
