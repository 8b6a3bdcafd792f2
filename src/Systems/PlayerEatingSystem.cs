/*
 * Every second frame, each living player is tested against players in lower-level groups. When one
 * is allowed to and actually overlaps another, it eats that player: the eater gains points from
 * the victim's level entry and the victim is marked and shown dead. Eating also triggers the
 * respawn UI, match stats, effects, poison transfer, vibration and audio. Config sits in a static
 * field set on enable, which the static CanEat also reads.
 */
using System;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using Common;
using UniRx;
using UnityEngine;
using Utils = Common.Utils;

namespace SyvaNix.SomethingIO.Systems
{
    public class PlayerEatingSystem : MonoBehaviour
    {
        /// <summary>
        /// Holds the frame-interval subscription; cleared on disable so eating checks stop while
        /// the component is inactive.
        /// </summary>
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        
        private CMatchManager _matchManager;
        private CUIManager _uiManager;
        private CEffectsManager _effectsManager;
        private CPlayerManager _playerManager;
        private CAudio _audio;
        
        /// <summary>
        /// Static so CanEat can read it without an instance; it stays null until some instance has
        /// run OnEnable.
        /// </summary>
        private static CConfig _settings;

        private async void OnEnable()
        {
            _matchManager = App.IngameVisibleOnly.Resolve<CMatchManager>();
            _playerManager = App.Common.Resolve<CPlayerManager>();
            _settings = App.Common.Resolve<CConfig>();
            _effectsManager = App.Common.Resolve<CEffectsManager>();
            _audio = App.Common.Resolve<CAudio>();

            Observable.IntervalFrame(2).Subscribe(_ => UpdatePlayers()).AddTo(_lifetimeDisposables);
            
            _uiManager = await App.Common.ResolveAsync<CUIManager>();
        }
        
        private void OnDisable()
        {
            _lifetimeDisposables.Clear();
        }

        private void UpdatePlayers()
        {
            foreach (var playersGroup in _matchManager.PlayersStorage.Values)
            {
                playersGroup.ForEach(CheckVictimsForPlayer);
            }
        }

        private void CheckVictimsForPlayer(PlayerInfoComponent player)
        {
            if (!player.IsAlive.Value)
                return;

            // Walks groups keyed from one below the player's level down to zero, so a level 3
            // player looks in groups 2, 1 and 0; keys with no group are skipped.
            for (var i = player.Level.Value - 1; i >= 0; i--)
            {
                if (_matchManager.PlayersStorage.TryGetValue(i, out var players))
                {
                    foreach (var victim in players)
                    {
                        // IsAlive is checked again because an earlier Eat in this same pass may
                        // already have killed this victim.
                        if (victim.IsAlive.Value && victim.gameObject.activeInHierarchy &&
                            victim != player && CanEat(player, victim) && ShouldEat(player, victim))
                        {
                            Eat(player, victim);
                        }
                    }
                }
            }
        }

        private bool ShouldEat(PlayerInfoComponent by, PlayerInfoComponent victim)
        {
            if (victim.IsUnderfloor.Value || by.IsUnderfloor.Value)
                return false;

            var distance = Utils.PlaneDistSquared(by.transform.position, victim.transform.position);
            // The victim is eaten when the squared plane distance is below the square of the
            // eater's radius minus the victim's radius scaled by EatingOverlapCoeff; with radius
            // 1, sizes 2 and 1 and coefficient 0.5, overlap is 1.5 and the limit is 2.25.
            var overlap = by.SizeCoeff.Value * _settings.Core.PlayerUnitsRadius - victim.SizeCoeff.Value * _settings.Core.PlayerUnitsRadius * _settings.Core.PlayersConfig.EatingOverlapCoeff;
            overlap *= overlap;

            if (distance < overlap)
                return true;

            return false;
        }
        
        /// <summary>
        /// Requires both to be alive, the eater to be above the victim's level and at least at
        /// EatStartLevel; depends on the static settings loaded by OnEnable.
        /// </summary>
        public static bool CanEat(PlayerInfoComponent by, PlayerInfoComponent victim)
        {
            if (by.IsAlive.Value && victim.IsAlive.Value && 
                by.Level.Value > victim.Level.Value && by.Level.Value >= _settings.Core.PlayersConfig.EatStartLevel)
                return true;

            return false;
        }

        private void Eat(PlayerInfoComponent by, PlayerInfoComponent victim)
        {
            by.Points.Value += _settings.Core.PlayersConfig.Levels[victim.Level.Value].PlayerEatenPoints;
            victim.IsAlive.Value = false;

            // If the local player is eaten, the respawn screen opens with the eater and a death is
            // counted; otherwise a local eater counts a kill.
            if (victim == _playerManager.SelfPlayer.Value)
            {
                _uiManager.Respawn.Show.Execute(by);
                _matchManager.MatchStats.EatenByEnemy++;
            }
            else if (by.IsSelf.Value)
            {
                _matchManager.MatchStats.EatenEnemies++;
            }
            
            // The effect spawns above the victim, raised by the eater's size, turned like the
            // eater, with both sizes passed along.
            _effectsManager.SpawnEatPlayer.Execute(new Tuple<Vector3, Quaternion, float, float>(victim.transform.position + Vector3.up * by.SizeCoeff.Value, by.transform.rotation, by.SizeCoeff.Value, victim.SizeCoeff.Value));
            victim.GetComponent<PlayerViewComponent>().SetDead();

            // Eating a poisoned victim passes the poison to the eater.
            if (victim.IsPoisoned.Value)
            {
                PoisonSystem.TrySetPoisoned(by);
            }

            if (by.IsSelf.Value)
            {
                VibrationManager.VibrateEvent(VibrationEvents.EatPlayer);
            }
            
            // The sound plays only when the local player is on either side of the eating.
            if (by.IsSelf.Value || victim.IsSelf.Value)
            {
                _audio.OnEatPlayer.Execute();
            }
        }
    }
}
