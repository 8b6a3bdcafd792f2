/*
 * Keeps the player's profile and settings in sync between local saves, the cloud account and a
 * shared contract object that the rest of the game reads and drives. On enable it waits for the
 * first login result and loads the saved data. It then fills the contract, taking account values
 * from the cloud when logged in, or from the local save when offline or when offline is simulated.
 * Subscriptions then copy contract changes into in-memory records and write them to disk. The
 * contract is registered for other consumers only after all of this is wired.
 */
using System.Linq;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Systems;
using Common;
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Managers
{
    public class UserDataManager : MonoBehaviour
    {
        /// <summary>
        /// When set, the component acts as if login failed and reads only local data, even if the
        /// account is logged in.
        /// </summary>
        [Header("WARNING! ONLY FOR TEST")]
        [SerializeField]
        private bool _simulateOffline;

        /// <summary>
        /// Chooses the source of name, crest and highscores in LoadData, and decides whether cloud
        /// bindings are made; a later login clears it.
        /// </summary>
        private bool _useLocalData;

        private CUserDataManager _contract;
        private CPlayFabManager _playFab;
        private CConfig _config;

        /// <summary>
        /// The settings and user records are changed in place by the subscriptions below, so
        /// writing their fields does not raise a change on these properties themselves.
        /// </summary>
        private readonly ReactiveProperty<PlayerSettings> _playerSettings =
            new ReactiveProperty<PlayerSettings>();

        private readonly ReactiveProperty<UserData> _data = new ReactiveProperty<UserData>();

        /// <summary>
        /// Holds every subscription this component makes, so disabling it tears all of them down
        /// together.
        /// </summary>
        private readonly CompositeDisposable _lifeTimeDisposables = new CompositeDisposable();

        /// <summary>
        /// Async void, so it runs on past its first await and the caller cannot wait for it to
        /// finish.
        /// </summary>
        private async void OnEnable()
        {
            _contract = this.Get<CUserDataManager>();

            _config = await App.Common.ResolveAsync<CConfig>();

            _playFab = await App.Common.ResolveAsync<CPlayFabManager>();

            // Ignores the initial None state and completes on the first login state past it,
            // whether or not login succeeded.
            var loginStateAsync =
                _playFab.LoginState
                        .Where((state) => state > PlayFabManager.LoginState.None)
                        .First();

            await loginStateAsync;
            // The component may have been disabled while waiting; stopping here keeps a disabled
            // object from loading data or subscribing.
            if (!isActiveAndEnabled) return;

            if (!_playFab.IsLogged || _simulateOffline)
            {
                _useLocalData = true;
            }

            // Loads before any bindings are made, so the subscriptions below start from the loaded
            // values.
            LoadData();

            if (!_useLocalData)
            {
                _playFab.Account.CrestID
                        .Subscribe((val) => _contract.CrestID.Value = val)
                        .AddTo(_lifeTimeDisposables);

                _playFab.Account.DisplayName.Subscribe((val) => _contract.PlayerName.Value = val)
                        .AddTo(_lifeTimeDisposables);

                // The cloud highscore is mirrored into the contract and into the local save, so a
                // later offline start reads the same value in LoadData.
                _playFab.Account.Highscore.Subscribe((val) =>
                         {
                            _contract.Highscore.Value = val;
                            
                            _data.Value.highscore = val;
                            SaveSystem.SaveUserData(_data.Value);
                         })
                        .AddTo(_lifeTimeDisposables);

                _playFab.Account.HighscoreSingle.Subscribe((val) =>
                         {
                             _contract.HighscoreSingle.Value = val;

                             _data.Value.highscoreSingle = val;
                             SaveSystem.SaveUserData(_data.Value);
                         })
                        .AddTo(_lifeTimeDisposables);

                // The cloud balance overwrites the contract balance, and the currency subscription
                // in SubscribesForSave then writes it to disk. CheckForDiffCurrency has already
                // run inside LoadData before this binding exists.
                _playFab.UserInventory.SoftCurrency
                        .Subscribe((val) => _contract._userSoftCurrency.Value = val)
                        .AddTo(_lifeTimeDisposables);
            }

            SubscribesForSave();

            // Handles logins after startup, which matters when the session began in local mode.
            _playFab.OnLogin.Subscribe((a) => OnLoginHandler()).AddTo(_lifeTimeDisposables);

            InitRewardBindings();

            // Registered last, so anything resolving the contract gets one that is already filled
            // and wired.
            App.Common.Register(_contract);
        }


        private void OnDisable()
        {
            // Clear disposes every subscription but leaves the collection usable, so a later
            // OnEnable can add new ones.
            _lifeTimeDisposables.Clear();
        }

        private void LoadData()
        {
            // Reads both records from disk before any contract value is set, because every
            // assignment below reads from them.
            _playerSettings.Value = SaveSystem.LoadSettings();
            _data.Value = SaveSystem.LoadUserData();

            // Runs before the contract is filled, so SkinID never receives an empty value from an
            // older save.
            WriteNewFieldsInPrefs();

            _contract.SoundSetting.Value = _playerSettings.Value.sound;
            _contract.MusicSetting.Value = _playerSettings.Value.music;
            _contract.VibrationSetting.Value = _playerSettings.Value.vibration;
            _contract.QualitySetting.Value = _playerSettings.Value.quality;
            _contract.CrestID.Value =
                _useLocalData ? _data.Value.crestId : _playFab.Account.CrestID.Value;
            _contract.PlayerName.Value =
                _useLocalData ? _data.Value.playerName : _playFab.Account.DisplayName.Value;

            if (_contract.PlayerName.Value == string.Empty)
            {
                // An empty stored or cloud name is shown as "Player".
                _contract.PlayerName.Value = "Player";
            }

            _contract.Highscore.Value =
                _useLocalData ? _data.Value.highscore : _playFab.Account.Highscore.Value;
            _contract.HighscoreSingle.Value =
                _useLocalData
                    ? _data.Value.highscoreSingle
                    : _playFab.Account.HighscoreSingle.Value;
            _contract.SkinID.Value = _data.Value.skinId;
            _contract.IndexColorOfFifthDayBox.Value = _data.Value.indexColorOfFifthDayBox;
            _contract.FirstMatchPlayed.Value = _data.Value.firstMatchPlayed;
            _contract.InformedAboutDailyReward.Value = _data.Value.informedAboutDailyReward;
            _contract.InformedAboutGameplay.Value = _data.Value.informedAboutGameplay;
            _contract.ComicsViewed.Value = _data.Value.comicsViewed;
            _contract.Timestamp.Value = _data.Value.timestamp;
            _contract.PlayerGaveRating.Value = _data.Value.gaveRating;
            _contract.NextRequestAboutRateUs.Value = _data.Value.nextRequestAboutRateUs;
            _contract.ShowAds.Value = _data.Value.showAds;
            _contract.ShowButtonsInMainMenu.Value = _data.Value.showButtonsInMainMenu;
            _contract.DifficultyLevel.Value = _data.Value.difficultyLevel;
            _contract.SelectedMap.Value = (Scenes) _data.Value.selectedMap;
            // A developer override in the config replaces the saved mode; otherwise the stored int
            // is cast to GameModes.
            _contract.SelectedMode.Value = (GameModes) (_config.Dev.OverrideGameMode ? (int) _config.Dev.GameMode : _data.Value.selectedMode);
            _contract._userSoftCurrency.Value = _data.Value.softCurrency;

            if(!_useLocalData)
            {
                // Only done online, because the comparison needs the cloud balance.
                CheckForDiffCurrency();
            }

            // Other code reads the balance through this read-only view, while this class writes
            // the backing property.
            _contract.SoftCurrency = _contract._userSoftCurrency.ToReadOnlyReactiveProperty();
            
        }

        /// <summary>
        /// Pushes a local surplus to the cloud. For example, with 120 saved locally and 100 in the
        /// cloud, the difference of 20 is sent. When the local value is equal or lower, nothing
        /// happens.
        /// </summary>
        private void CheckForDiffCurrency()
        {
            if (_contract._userSoftCurrency.Value > _playFab.UserInventory.SoftCurrency.Value)
            {
                var diff = Mathf.Abs(_contract._userSoftCurrency.Value - _playFab.UserInventory.SoftCurrency.Value);

                Debug.Log($"Soft currency diff: {diff}");

                _playFab.UserInventory.SyncSoftCurrency.Execute(diff);
            }
        }
        
        /// <summary>
        /// Most of these bindings only update the in-memory record. Disk writes happen on the
        /// SaveUserData and SaveSettings commands or on a balance change. A value set without one
        /// of those is lost if the app closes first.
        /// </summary>
        private void SubscribesForSave()
        {
            _contract.CrestID.Subscribe((val) => _data.Value.crestId = val)
                     .AddTo(_lifeTimeDisposables);

            _contract.PlayerName.Subscribe((val) => _data.Value.playerName = val)
                    .AddTo(_lifeTimeDisposables);

            _contract.SkinID.Subscribe((val) => _data.Value.skinId = val)
                    .AddTo(_lifeTimeDisposables);
            
            // Every balance change, including those from the cloud, rewards and addCurrecy, is
            // written to disk at once.
            _contract._userSoftCurrency.Subscribe((val) =>
                     {
                         _data.Value.softCurrency = val;
                         SaveSystem.SaveUserData(_data.Value);
                     })
                    .AddTo(_lifeTimeDisposables);
            
            // Raising the balance also runs the balance subscription above, which stores the new
            // total in the record before this save.
            _contract.addCurrecy.Subscribe((val) =>
                     {
                         _contract._userSoftCurrency.Value += val;
                         SaveSystem.SaveUserData(_data.Value);
                     })
                    .AddTo(_lifeTimeDisposables);

            _contract.IndexColorOfFifthDayBox.Subscribe((val) =>
                     {
                         _data.Value.indexColorOfFifthDayBox = val;
                     })
                    .AddTo(_lifeTimeDisposables);

            _contract.FirstMatchPlayed.Subscribe((val) => _data.Value.firstMatchPlayed = val)
                    .AddTo(_lifeTimeDisposables);

            _contract.InformedAboutDailyReward.Subscribe(
                         (val) => _data.Value.informedAboutDailyReward = val)
                     .AddTo(_lifeTimeDisposables);

            _contract.InformedAboutGameplay
                     .Subscribe((val) => _data.Value.informedAboutGameplay = val)
                     .AddTo(_lifeTimeDisposables);

            _contract.ComicsViewed.Subscribe((val) => _data.Value.comicsViewed = val)
                     .AddTo(_lifeTimeDisposables);

            _contract.Timestamp.Subscribe((val) => _data.Value.timestamp = val)
                     .AddTo(_lifeTimeDisposables);

            _contract.PlayerGaveRating.Subscribe((val) => _data.Value.gaveRating = val)
                     .AddTo(_lifeTimeDisposables);

            _contract.NextRequestAboutRateUs
                     .Subscribe((val) => _data.Value.nextRequestAboutRateUs = val)
                     .AddTo(_lifeTimeDisposables);

            _contract.ShowAds.Subscribe((val) => _data.Value.showAds = val)
                     .AddTo(_lifeTimeDisposables);

            _contract.ShowButtonsInMainMenu
                     .Subscribe((val) => _data.Value.showButtonsInMainMenu = val)
                     .AddTo(_lifeTimeDisposables);

            // The enum is stored as an int in the record, matching the cast back to Scenes in
            // LoadData, and the choice is saved straight away.
            _contract.SelectMap.Subscribe(
                         (val) =>
                         {
                             _data.Value.selectedMap = (int) val;
                             _contract.SelectedMap.Value = val;
                             _contract.SaveUserData.Execute();
                         })
                     .AddTo(_lifeTimeDisposables);

            _contract.SelectMode.Subscribe(
                         (val) =>
                         {
                             _data.Value.selectedMode = (int) val;
                             _contract.SelectedMode.Value = val;

                             _contract.SaveUserData.Execute();
                         })
                     .AddTo(_lifeTimeDisposables);

            _contract.SaveUserData.Subscribe((a) => SaveSystem.SaveUserData(_data.Value))
                     .AddTo(_lifeTimeDisposables);

            // Sound, music and vibration changes stay in memory until SaveSettings runs; a quality
            // change triggers that save itself.
            _contract.SoundSetting.Subscribe((val) => _playerSettings.Value.sound = val)
                     .AddTo(_lifeTimeDisposables);

            _contract.MusicSetting.Subscribe((val) => _playerSettings.Value.music = val)
                     .AddTo(_lifeTimeDisposables);

            _contract.VibrationSetting.Subscribe((val) => _playerSettings.Value.vibration = val)
                     .AddTo(_lifeTimeDisposables);

            _contract.QualitySetting.Subscribe(
                         (val) =>
                         {
                             _playerSettings.Value.quality = val;
                             _contract.SaveSettings.Execute();
                         })
                     .AddTo(_lifeTimeDisposables);

            _contract.SaveSettings
                     .Subscribe((a) => SaveSystem.SaveSettings(_playerSettings.Value))
                     .AddTo(_lifeTimeDisposables);

            // Each defeat lowers difficulty by one within -2 to 2. At -2, a defeat computes -3,
            // which is clamped back to -2. The result is not saved until SaveUserData runs.
            _contract.AddDefeat.Subscribe(
                         (a) =>
                         {
                             _data.Value.difficultyLevel--;
                             _data.Value.difficultyLevel =
                                 Mathf.Clamp(_data.Value.difficultyLevel, -2, 2);
                             _contract.DifficultyLevel.Value = _data.Value.difficultyLevel;
                         })
                     .AddTo(_lifeTimeDisposables);

            // Each victory raises difficulty by one within the same range; at 2, a victory stays
            // at 2.
            _contract.AddVictory.Subscribe(
                         (a) =>
                         {
                             _data.Value.difficultyLevel++;
                             _data.Value.difficultyLevel =
                                 Mathf.Clamp(_data.Value.difficultyLevel, -2, 2);
                             _contract.DifficultyLevel.Value = _data.Value.difficultyLevel;
                         })
                     .AddTo(_lifeTimeDisposables);

            
        }

        /// <summary>
        /// Older saves without a skin get the default skin, which is saved at once. A save that
        /// already has a skin is left as it is.
        /// </summary>
        private void WriteNewFieldsInPrefs()
        {
            if (!string.IsNullOrEmpty(_data.Value.skinId))
            {
                return;
            }

            _data.Value.skinId = "B01";

            SaveSystem.SaveUserData(_data.Value);
        }
        
        private void InitRewardBindings()
        {
            _contract.GetBattleReward.Subscribe((a) => BattleReward(false))
                     .AddTo(_lifeTimeDisposables);

            _contract.GetAdIncreasedBattleReward.Subscribe((a) => BattleReward(true))
                     .AddTo(_lifeTimeDisposables);

            _contract.GetDailyReward.Subscribe((a) => DailyReward(false))
                     .AddTo(_lifeTimeDisposables);

            _contract.GetAdIncreasedDailyReward.Subscribe((a) => DailyReward(true))
                     .AddTo(_lifeTimeDisposables);
        }

        #region Rewards

        /// <summary>
        /// Computes the soft currency earned by the last match, adds it to the balance and saves
        /// it. When logged in, it also reports the result to the cloud.
        /// </summary>
        private void BattleReward(bool adsWatched)
        {
            var lastMatchResults = App.Common.Resolve<CPlayerManager>().LastMatchResults.Value;
            int place = lastMatchResults.Place;
            int income = 0;

            if (_contract.SelectedMode.Value == GameModes.Classic)
            {
                // Places above 2 get a fixed ad reward taken from the config table, whose index is
                // the configured place minus one. Better places multiply their own reward instead:
                // a reward of 50 with a multiplier of 2 gives 100.
                int adReward = place > 2
                    ? _config.Core.Rewards[_config.Core.PlaceForFixedAdsVideoReward - 1]
                    : (int) (lastMatchResults.Reward * _config.Core.AdRewardMultiplier);

                income = adsWatched ? adReward : lastMatchResults.Reward;

                if (_playFab.IsLogged)
                {
                    SendMatchResult(place, adsWatched, lastMatchResults.Points, GameModes.Classic.ToString());
                }              
            }
            else if (_contract.SelectedMode.Value == GameModes.Single)
            {
                // The reward tier is the last target in config order that does not exceed the
                // whole-number percentage. For targets 0, 25, 50 and 100, a result of 63.7 floors
                // to 63; the fold keeps 25, then 50, and skips 100, so tier 2 is chosen. Results
                // below the second target stay at tier 0.
                var percentage = lastMatchResults.FoodEatenPercentage;

                var floorPercentage = Mathf.FloorToInt(percentage);

                var possibleRewards = new int[_config.Core.SingleRewards.Length];

                for (int i = 0; i < _config.Core.SingleRewards.Length; i++)
                {

                    possibleRewards[i] = _config.Core.SingleRewards[i].targetInPercent;
                        
                }


                int indexNextReward = 0;
                
                // Reads the second target, so this branch needs at least two configured
                // single-mode rewards.
                if (floorPercentage >= possibleRewards[1])
                {
                    var closestTarget = possibleRewards.DefaultIfEmpty().Aggregate((x, y) => y > floorPercentage ? x : y);
                    
                    indexNextReward = possibleRewards
                                 .IndexOf(v => Mathf.Abs(v - closestTarget) < 0.001f);
                }

                income = _config.Core.SingleRewards[indexNextReward].count;

                if (_playFab.IsLogged)
                {
                    // In single mode the tier index is sent where classic mode sends the place,
                    // and points are sent as zero.
                    SendMatchResult(
                        indexNextReward,
                        adsWatched,
                        0,
                        GameModes.Single.ToString()
                    );
                }
            }

            // Income is recorded for stats before the balance changes; the balance change then
            // saves through its subscription, and the record is saved again here.
            SaveSystem.SaveIncome(income);

            _contract._userSoftCurrency.Value += income;

            SaveSystem.SaveUserData(_data.Value);

            StatsManager.CheckSendIncomeAndExpenseStats();
        }

        /// <summary>
        /// The balance is not changed here; the claim only goes to the cloud and only when logged
        /// in. Income is logged either way, tripled when an ad was watched.
        /// </summary>
        private void DailyReward(bool adsWatched)
        {
            if (_playFab.IsLogged)
            {
                _playFab.Account.ExecuteGetDailyReward.Execute(adsWatched);
            }

            SaveSystem.SaveIncome(
                adsWatched ? StatsManager.DailyReward * 3 : StatsManager.DailyReward
            );
        }

        #endregion

        /// <summary>
        /// Sends the match reward request, then sends the statistics update half a second later
        /// rather than together. Being async void, callers continue without waiting.
        /// </summary>
        private async void SendMatchResult(
            int place,
            bool rewarded,
            int points,
            string gm
        )
        {
            var result = new PF_MatchResult()
            {
                Place = place,
                Rewarded = rewarded,
                GameMode = gm,
                PlaceForFixedReward = _config.Core.PlaceForFixedAdsVideoReward
            };

            _playFab.Account.ExecuteGetMatchReward.Execute(result);

            await Observable.Timer(System.TimeSpan.FromSeconds(0.5));

            _playFab.Statistics.UpdateStatistics.Execute(points);
        }

        /// <summary>
        /// Acts only the first time a session that started in local mode logs in. It switches to
        /// cloud mode, pushes any local currency surplus, and then follows the cloud balance. Name,
        /// crest and highscores are not rebound here.
        /// </summary>
        private void OnLoginHandler()
        {
            if (!_useLocalData)
            {
                return;
            }

            _useLocalData = false;

            Debug.Log("Connected to internet. Check for difference.");
            CheckForDiffCurrency();
            
            if (!_lifeTimeDisposables.Contains(_playFab.UserInventory.SoftCurrency))
            {
                Debug.Log("Soft currency subscribe for cloud value.");
                _playFab.UserInventory.SoftCurrency
                        .Subscribe((val) => _contract._userSoftCurrency.Value = val)
                        .AddTo(_lifeTimeDisposables);
            }
        }
        /// <summary>
        /// Adds to the balance and saves; the balance subscription also writes the new total into
        /// the record.
        /// </summary>
        public void addSoftCurrency(int num) {
            _contract._userSoftCurrency.Value += num;
            SaveSystem.SaveUserData(_data.Value);
        }
    }
}
