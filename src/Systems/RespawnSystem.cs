/*
 * Revives dead players after a configured number of seconds. Every fourth frame, newly dead
 * players go into _deadPlayers with a countdown of RespawnTime. Once a second each countdown drops
 * by one, and at zero the player is respawned and removed. One RespawnData per player is created
 * at enable and reused for every death.
 */
using System;
using System.Collections.Generic;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using Common;
using UnityEngine;
using UnityEngine.AI;
using UniRx;

namespace SyvaNix.SomethingIO.Systems
{
    internal class RespawnData
    {
        public PlayerInfoComponent Player;
        public int LeftToRespawn;
    }
    
    public class RespawnSystem : MonoBehaviour 
    {
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        /// <summary>
        /// Keyed by player Id; Dictionary.Add throws if two players share an Id.
        /// </summary>
        private readonly Dictionary<int, RespawnData> _dataPool = new Dictionary<int, RespawnData>();
        /// <summary>
        /// An entry here means the countdown is running, so later scans do not restart it while the
        /// player stays dead.
        /// </summary>
        private readonly Dictionary<int, RespawnData> _deadPlayers = new Dictionary<int, RespawnData>();
        /// <summary>
        /// Ids are collected during enumeration and removed afterwards, because removing from a
        /// Dictionary while enumerating it throws.
        /// </summary>
        private readonly List<int> _toRemove = new List<int>();

        private CMatchManager _match;
        private CConfig _config;

        private async void OnEnable()
        {
            _match = await App.IngameVisibleOnly.ResolveAsync<CMatchManager>();

            App.Common.Resolve<CMain>();
            _config = App.Common.Resolve<CConfig>();
            _match.AllPlayers.ForEach(p => _dataPool.Add(p.Id, new RespawnData() { Player = p }));

            Observable.IntervalFrame(4).Subscribe(a => UpdatePlayers()).AddTo(_lifetimeDisposables);
            Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(a => UpdateDeadPlayers()).AddTo(_lifetimeDisposables);
        }
        private void OnDisable()
        {
            _dataPool.Clear();
            _deadPlayers.Clear();
            _toRemove.Clear();
            _lifetimeDisposables.Clear();
        }
        
        private void UpdatePlayers()
        {
            _match.AllPlayers.ForEach(p =>
            {
                if (!p.IsAlive.Value && !_deadPlayers.ContainsKey(p.Id))
                {
                    var data = _dataPool[p.Id];
                    
                    // With RespawnTime 3, the countdown reaches 0 on the third one-second tick
                    // after the death is detected.
                    data.LeftToRespawn = _config.Core.RespawnTime;
                    _deadPlayers.Add(p.Id, data);
                }
            });
        }
        
        private void UpdateDeadPlayers()
        {
            foreach (KeyValuePair<int, RespawnData> pair in _deadPlayers)
            {
                pair.Value.LeftToRespawn--;
                
                if (pair.Value.LeftToRespawn <= 0)
                {
                    _toRemove.Add(pair.Key);
                    RespawnPlayer(pair.Value.Player);
                }
            }

            _toRemove.ForEach(id => _deadPlayers.Remove(id));
            _toRemove.Clear();
        }

        /// <summary>
        /// Setting IsAlive notifies its subscribers, such as the view binding, and poison and boost
        /// flags are cleared so the player returns without those effects.
        /// </summary>
        private void RespawnPlayer(PlayerInfoComponent player)
        {
            player.IsAlive.Value = true;
            player.IsPoisoned.Value = false;
            player.IsSpeedBoosted.Value = false;
            player.GetComponent<PlayerViewComponent>().SetAlive();
        }
    }
}
