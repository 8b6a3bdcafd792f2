/*
 * Applies poison to players. TrySetPoisoned records a hit time and spawns smoke. UpdatePlayers
 * runs every frame and turns that timestamp into the IsPoisoned flag, clearing it when the effect
 * time has passed or the player is dead. A timer every _effectTick seconds takes points from
 * poisoned living players.
 */
using System;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using Common;
using UnityEngine;
using UniRx;

namespace SyvaNix.SomethingIO.Systems
{
    public class PoisonSystem : MonoBehaviour 
    {
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        
        /// <summary>
        /// These three values are copied from the poisoning config in OnEnable, so later config
        /// changes take effect only on the next enable.
        /// </summary>
        [ShowOnly] [SerializeField] private float _effectTime;
        [ShowOnly] [SerializeField] private float _effectTick;
        [ShowOnly] [SerializeField] private float _tickDamageRatio;

        private CMatchManager _matchManager;
        private CConfig _config;

        private void OnEnable()
        {
            _matchManager = App.IngameVisibleOnly.Resolve<CMatchManager>();
            _config = App.Common.Resolve<CConfig>();
            
            _effectTime = _config.Core.Poisoning.EffectTime;
            _effectTick = _config.Core.Poisoning.EffectTick;
            _tickDamageRatio = _config.Core.Poisoning.TickDamageRatio;
            
            Observable.EveryUpdate().Subscribe(a => UpdatePlayers()).AddTo(_lifetimeDisposables);
            Observable.Interval(TimeSpan.FromSeconds(_effectTick)).Subscribe(a => UpdateDamage()).AddTo(_lifetimeDisposables);
        }
        
        private void OnDisable()
        {
            _lifetimeDisposables.Clear();
        }
        
        private void UpdatePlayers()
        {
            _matchManager.AllPlayers.ForEach(player =>
            {
                // Dead players lose poison at once, timestamp included, so they cannot be poisoned
                // again while dead or after their respawn.
                if (!player.IsAlive.Value)
                {
                    player.IsPoisoned.Value = false;
                    player.PoisonedTimestamp.Value = float.MinValue;
                    return;
                }
                
                // A timestamp younger than _effectTime switches poison on and counts one
                // statistic. A new hit while already poisoned moves the timestamp forward, which
                // extends the effect without counting again.
                if (!player.IsPoisoned.Value && Time.timeSinceLevelLoad - player.PoisonedTimestamp.Value < _effectTime)
                {
                    player.IsPoisoned.Value = true;
                    App.Common.Resolve<CPlayFabManager>().Statistics.UpdateStatValue(SyvaNix.SomethingIO.Cloud.StatisticNameEnum.Total_BePoisoned, 1);
                    return;
                }

                if (player.IsPoisoned.Value && Time.timeSinceLevelLoad - player.PoisonedTimestamp.Value > _effectTime)
                {
                    player.IsPoisoned.Value = false;
                    return;
                }
            });
        }
        
        private void UpdateDamage()
        {
            _matchManager.AllPlayers.ForEach(player =>
            {
                if (!player.IsPoisoned.Value || !player.IsAlive.Value)
                    return;
                
                // The base is the next level's Points, or the last level's at the top level, times
                // _tickDamageRatio, then reduced by the current level's resistance. With next
                // level 200 points, ratio 0.05 and resistance 0.2, damage is 10 then 8.
                float damage = (player.Level.Value == _config.Core.PlayersConfig.Levels.Length - 1? _config.Core.PlayersConfig.Levels.GetLast().Points : _config.Core.PlayersConfig.Levels[player.Level.Value + 1].Points) * _tickDamageRatio;
                damage -= damage * _config.Core.PlayersConfig.Levels[player.Level.Value].PoisonResistanceCoeff;

                float newPoints = player.Points.Value - damage;
                // Points never drop below zero, and the fraction is cut off by the int cast.
                player.Points.Value = (int)Mathf.Max(0, newPoints);
            });
        }

        /// <summary>
        /// Players above MaxAffectingLevel are ignored. Otherwise only the timestamp is set here,
        /// and IsPoisoned turns on in the next UpdatePlayers frame. Smoke spawns half a unit above
        /// the player, turned -90 degrees about x, scaled (level+1)/2, so level 3 gives 2.
        /// </summary>
        public static void TrySetPoisoned(PlayerInfoComponent player)
        {
            if (player.Level.Value > App.Common.Resolve<CConfig>().Core.Poisoning.MaxAffectingLevel)
                return;
            
            player.PoisonedTimestamp.Value = Time.timeSinceLevelLoad;
                
            App.Common.Resolve<CEffectsManager>().SpawnPoisonSmoke.Execute(new Tuple<Vector3, Quaternion, Vector3>(player.transform.position + Vector3.up * 0.5f, Quaternion.Euler(-90, 0, 0), Vector3.one * (player.Level.Value + 1) / 2f)); 
        }
    }
}
