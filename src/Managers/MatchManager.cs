/*
 * Runs one match through the match contract. Once RunMatch fires, a one-second countdown moves the
 * state from StartCountdown to Game to EndCountdown and plays timer ticks on the way. When the
 * countdown ends, it ranks all players by points, fills in per-player results, reports statistics
 * and signals that the match ended. InitEntitiesStorage must run first: it fills the player and
 * food collections and keeps the by-level buckets current. Every subscription goes into one
 * disposable set, and disabling the component clears that set and empties all storage.
 */
using System;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Components;
using UnityEngine;
using Common;
using System.Linq;
using UniRx;

namespace SyvaNix.SomethingIO.Managers
{
	public class MatchManager : MonoBehaviour {
		/// <summary>
		/// Holds every subscription and timer, so clearing it in OnDisable stops a running match
		/// countdown as well.
		/// </summary>
		private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        private CMatchManager _contract;
        private CMain _mainManager;
		private CPlayFabManager _playFab;
		private CAudio _audio;
		private CConfig _config;

		void OnEnable ()
		{
            _contract = this.Get<CMatchManager>();
            _playFab = App.Common.Resolve<CPlayFabManager>();
			_mainManager = App.Common.Resolve<CMain>();
			_config = App.Common.Resolve<CConfig>();
			_audio = App.Common.Resolve<CAudio>();

			_contract.InitEntitiesStorage.Subscribe(_ =>
			{
				InitEntitiesStorage();
			}).AddTo(_lifetimeDisposables);

			// The countdown covers preparation and play; for example, PrepareTime 3 and RoundTime
			// 120 give 123 ticks.
			_contract.RemainingTicks.Value = _config.Core.PrepareTime + _config.Core.RoundTime;
			_contract.RunMatch.Subscribe(_ =>
			{
				StartMatchTick();
			}).AddTo(_lifetimeDisposables);

			_contract.State.Value = MatchState.None;
			_contract.MatchResults.Clear();
			_contract.SelfMatchResults.Value = null;

			// The registration handle is kept with the subscriptions, so disabling the component
			// undoes the registration.
			_lifetimeDisposables.Add(App.IngameVisibleOnly.Register(_contract));
		}

		void OnDisable ()
		{
			// Clear disposes everything but leaves the set usable for the next OnEnable.
			_lifetimeDisposables.Clear();
			_contract.State.Value = MatchState.None;
			_contract.FoodStorage.Clear();
			_contract.PlayersStorage.Clear();
			_contract.AllPlayers.Clear();
			_contract.AllFoods.Clear();
			_contract.AllFoodsCached = null;
		}

		private void StartMatchTick()
		{
			// The interval is cold: each Subscribe below starts its own one-second timer, and all
			// of them start together. The tick count is read once, here.
			var matchTimer = Observable.Interval(TimeSpan.FromMilliseconds(1000d)).Take(_contract.RemainingTicks.Value);

			matchTimer.Subscribe(tick =>
			{
				--_contract.RemainingTicks.Value;
			}, () =>
			{
				// After the last tick, waits 1.5 seconds once and then finishes the match.
				Observable.Interval(TimeSpan.FromSeconds(1.5))
						 .First()
						 .Subscribe(_ => OnMatchTimerEnded())
						 .AddTo(_lifetimeDisposables);
			}).AddTo(_lifetimeDisposables);

			// One tick plays at once and PrepareTime - 1 more follow. With PrepareTime 3, ticks
			// play at 0, 1 and 2 seconds, and none plays at 3 seconds, when play begins.
			_audio.OnTimerTick.Execute();
			matchTimer.Take(_config.Core.PrepareTime - 1).Subscribe(_ => _audio.OnTimerTick.Execute()).AddTo(_lifetimeDisposables);	// No ticks after "0"
			_contract.State.Value = MatchState.StartCountdown;
			// After PrepareTime seconds, preparation ends and the state becomes Game.
			matchTimer.Take(_config.Core.PrepareTime)
				.DoOnCompleted(() =>
				{
					_contract.State.Value = MatchState.Game;
				})
				.Subscribe(_ => { }).AddTo(_lifetimeDisposables);

			// A ReactiveProperty sends its current value on subscribe, so this fires at once if
			// the threshold is already met. After that, First makes it switch the state to
			// EndCountdown only once.
			_contract.RemainingTicks.Where(value => value <= _config.Core.EndCountdownTime)
					 .First()
					 .Subscribe(_ =>
					 {
						 _contract.State.Value = MatchState.EndCountdown;
					 }).AddTo(_lifetimeDisposables);

			// This is subscribed after the threshold watcher, which on the same decrement has
			// already set EndCountdown. So the tick at the threshold itself is played too. Ticks
			// stop once the state leaves EndCountdown.
			_contract.RemainingTicks.Where(_ => _contract.State.Value == MatchState.EndCountdown)
					 .Subscribe(_ => _audio.OnTimerTick.Execute()).AddTo(_lifetimeDisposables);
		}

		private void InitEntitiesStorage()
		{
			// Finds components by scanning the scene, so it only sees players and food that
			// already exist when this runs.
			var players = FindObjectsOfType<PlayerInfoComponent>();
			var foods = FindObjectsOfType<FoodInfoComponent>();
			_contract.AllFoodsCached = foods;
			ClearStats();

			players.ForEach(p =>
			{
				_contract.AllPlayers.Add(p);
				// The level property sends its current value on subscribe, so each player goes
				// into a bucket right away.
				p.Level.Subscribe(val => PlayerLevelUpdated(p, val)).AddTo(_lifetimeDisposables);
			});

			foods.ForEach(f =>
			{
				_contract.AllFoods.Add(f);
				// Food buckets are created the first time a level is seen and are never moved
				// later.
				if (!_contract.FoodStorage.ContainsKey(f.Level))
                    _contract.FoodStorage.Add(f.Level, new ReactiveCollection<FoodInfoComponent>());
                _contract.FoodStorage[f.Level].Add(f);
            });
		}

		void ClearStats ()
		{
            _contract.MatchStats.EatenByEnemy = 0;
            _contract.MatchStats.EatenEnemies = 0;

            _contract.MatchStats.HitFire = 0;
            _contract.MatchStats.HitFreeze = 0;
            _contract.MatchStats.HitBomb = 0;
            _contract.MatchStats.HitPoison = 0;
            _contract.MatchStats.FellHole = 0;

            _contract.MatchStats.EatEnergy = 0;
		}

		void PlayerLevelUpdated (PlayerInfoComponent p, int level)
		{
			// Only the buckets for level - 1 and level + 1 are cleared. This assumes a player's
			// level changes one step at a time.
			if (level > 0 &&  _contract.PlayersStorage.ContainsKey(level - 1)) {
                // For example, going from level 2 to 3 removes the player from bucket 2 and adds
                // it to bucket 3.
                _contract.PlayersStorage[level - 1].Remove(p);
			}
			if (_contract.PlayersStorage.ContainsKey(level + 1)) {
                _contract.PlayersStorage[level + 1].Remove(p);
			}

            if (!_contract.PlayersStorage.ContainsKey(level)) {
                _contract.PlayersStorage.Add(level, new ReactiveCollection<PlayerInfoComponent>());
            }

            _contract.PlayersStorage[level].Add(p);
		}

		void OnMatchTimerEnded ()
		{
			// Sorts a copy in descending order of points. List.Sort is not stable, so players with
			// equal points may end up in any order.
			var players = _contract.AllPlayers.ToList();
            players.Sort((a, b)
                => a.Points.Value > b.Points.Value ? -1 : (a.Points.Value == b.Points.Value ? 0 : 1));
			var config = App.Common.Resolve<CConfig>();

			players.For((p, i) =>
			{
				// Places past the end of the rewards array get the last reward; with 3 rewards,
				// places 4 and 5 both get Rewards[2]. The percentage uses float division, so 25 of
				// 200 foods gives 12.5.
				var result = new PlayerMatchResult
				{
					Name = p.Name.Value,
					Place = i + 1,
					Points = p.Points.Value,
					Reward = i >= config.Core.Rewards.Length ? config.Core.Rewards.Last() : config.Core.Rewards[i],
					CrestId = p.CrestId.Value,
					IsSelf = p.IsSelf.Value,
					Level = p.Level.Value,
					FoodEatenPercentage = p.FoodEaten.Value / (float)_contract.AllFoods.Count * 100
				};

				if (p.IsSelf.Value)
					_contract.SelfMatchResults.Value = result;
                _contract.MatchResults.Add(result);
			});

            // The state is reset before the report and the scenario signal, so the EndCountdown
            // ticking stops.
            _contract.State.Value = MatchState.None;

			StatisticsReport();

			_mainManager.GameScenarios.MatchEnded.Execute(true);
		}

		void StatisticsReport ()
		{
            // The single-mode highscore is the floored food percentage, so 12.5 is stored as 12.
            if(App.Common.Resolve<CUserDataManager>().SelectedMode.Value == GameModes.Single) {
                var highscore = Mathf.FloorToInt(_contract.SelfMatchResults.Value.FoodEatenPercentage);
                _playFab.Statistics.UpdateStatValue(StatisticNameEnum.Highscore_Single, highscore);
            }

			// Counters named Total_ or Matches get 1 per event; the mass and enemy statistics get
			// this match's value.
			_playFab.Statistics.UpdateStatValue(StatisticNameEnum.Total_MatchesPlayed, 1);
            _playFab.Statistics.UpdateStatValue(StatisticNameEnum.PerMatch_Mass, _contract.SelfMatchResults.Value.Points);
            _playFab.Statistics.UpdateStatValue(StatisticNameEnum.Total_Mass, _contract.SelfMatchResults.Value.Points);

            _playFab.Statistics.UpdateStatValue(StatisticNameEnum.PerMatch_EatenEnemies, _contract.MatchStats.EatenEnemies);
            _playFab.Statistics.UpdateStatValue(StatisticNameEnum.Total_EatenEnemies, _contract.MatchStats.EatenEnemies);

            if(_contract.MatchStats.EatenByEnemy == 0)
				_playFab.Statistics.UpdateStatValue(StatisticNameEnum.PerMatch_DontToBeEaten, 1);

            if (_contract.SelfMatchResults.Value.Place == 1)
			{
				_playFab.Statistics.UpdateStatValue(StatisticNameEnum.Total_MatchesWins, 1);
                if (_contract.MatchStats.EatenEnemies == 0)
                    _playFab.Statistics.UpdateStatValue(StatisticNameEnum.Total_WinWithoutEatenEnemies, 1);
            }

            StatsManager.SendMatchStats(_contract.MatchStats, _contract.SelfMatchResults.Value);
		}
	}
}
