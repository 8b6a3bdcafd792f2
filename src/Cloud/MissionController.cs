/*
 * Builds each mission's progress by pairing the mission definitions from the main contract with
 * the player's statistics, and publishes the list on the missions contract. The list is rebuilt on
 * login and on each payload change that carries statistics. Mission derives completion, a progress
 * string and a clamped fraction from its current and required values.
 */
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UniRx;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Managers;
using UnityEngine;

namespace SyvaNix.SomethingIO.Cloud
{
    public class Mission
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public int CurrentProgress { get; set; }
        public int RequiredValueForCompleted { get; set; }
        public StatisticNameEnum MatchingStat { get; set; }
        public string RewardId { get; set; }

        /// <summary>
        /// A required value of 0 makes every mission count as completed.
        /// </summary>
        public bool IsCompleted => CurrentProgress >= RequiredValueForCompleted;

        /// <summary>
        /// Progress is capped for display: 7 of a required 5 shows "5/5".
        /// </summary>
        public string StringifyProgress 
            => $"{(IsCompleted ? RequiredValueForCompleted : CurrentProgress)}/{RequiredValueForCompleted}";

        public float ProgressPercentage
        {
            get
            {
                // Guards the division; with a required value of 0 this returns 0 even though
                // IsCompleted is true.
                if (CurrentProgress == 0 || RequiredValueForCompleted == 0) return 0;
                var result = (float) CurrentProgress / RequiredValueForCompleted;
                // Clamped to 1, so 6 of 4 gives 1 while 3 of 4 gives 0.75.
                if (result > 1) result = 1f;
                return result;
            }
        }
    }

    public class CMissionController : Common.Contract<CMissionController>
    {
        [Output]
        public ReactiveProperty<List<Mission>> MissionsProgress = new ReactiveProperty<List<Mission>>();
    }

    public class MissionController : MonoBehaviour
    {
        private readonly CompositeDisposable _lifeTimeDisposables = new CompositeDisposable();

        private List<Mission> _missions;

        private CMissionController _contract;
        private CMain _main;
        private CPlayFabManager _playFab;

        private async void OnEnable()
        {
            _main = await App.Common.ResolveAsync<CMain>();
            _playFab = await App.Common.ResolveAsync<CPlayFabManager>();
            _contract = _playFab.Missions;

            _playFab.OnLogin.Subscribe(_ =>
            {
                // A login without a profile leaves the previous mission list untouched.
                if (_playFab.Payload.Value.PlayerProfile == null) return;

                GetMissionsProgress(_playFab.Payload.Value.PlayerProfile.Statistics);
            }).AddTo(_lifeTimeDisposables);

            _playFab.Payload.Subscribe(OnPayloadChangedHandler).AddTo(_lifeTimeDisposables);
        }

        private void OnDisable()
        {
            _lifeTimeDisposables.Clear();
        }

        #region Callbacks

        private void OnPayloadChangedHandler(GetPlayerCombinedInfoResultPayload payload)
        {
            // A missing payload, profile or statistics list skips the rebuild instead of
            // publishing empty progress.
            if (payload?.PlayerProfile?.Statistics != null)
                GetMissionsProgress(payload.PlayerProfile.Statistics);
        }

        #endregion

        private void GetMissionsProgress(List<StatisticModel> stats)
        {
            // A fresh list each time gives the property a new reference, so its subscribers are
            // notified even when values are unchanged.
            _missions = new List<Mission>();

            foreach (var missionDataElement in _main.MissionsData.Value.missions)
            {
                var mission = new Mission();
                mission.Id = missionDataElement.MissionId;
                mission.Description = missionDataElement.Description;

                // Only the latest version of each stat is kept, so an older version's value never
                // counts; a stat the player lacks yields null here.
                var matchingStatistic = _playFab.Statistics.GetOnlyLastVersionsOfStats(stats)
                    .Find(s => s.Name == missionDataElement.MatchingStat.ToString());

                StatisticNameEnum parsedEnum;
                // A found stat's name equals the mission's MatchingStat text, so both branches
                // parse the same string; on parse failure parsedEnum keeps the enum's default.
                Enum.TryParse(matchingStatistic != null ? matchingStatistic.Name : missionDataElement.MatchingStat.ToString(), out parsedEnum);

                mission.MatchingStat = parsedEnum;
                // A stat the player lacks counts as zero progress.
                mission.CurrentProgress = matchingStatistic != null ? matchingStatistic.Value : 0;
                mission.RequiredValueForCompleted = missionDataElement.RequiredValueToCompleted;
                mission.RewardId = missionDataElement.RewardId;

                _missions.Add(mission);
            }

            _contract.MissionsProgress.Value = _missions;
        }
    }
}
