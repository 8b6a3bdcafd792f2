/*
 * Applies fire-trap burning to players. Every frame, each live player who is not burning and is at
 * or below the level cap is set on fire if within reach of a firing trap. A burning flag clears
 * after the configured effect time or when the player dies. A separate interval takes points from
 * burning, live players each tick. Settings are copied from config on enable into
 * inspector-visible fields. SetOnFire is public and static, so it needs no instance.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Systems
{
    public class FireBurningSystem : MonoBehaviour
    {
        [ShowOnly]
        [SerializeField]
        private float _effectTime;
        [ShowOnly]
        [SerializeField]
        private float _effectTick;
        [ShowOnly]
        [SerializeField]
        private float _tickDamageRatio;
        [ShowOnly]
        [SerializeField]
        private int _maxAffectingLevel;
        
        private CMatchManager  _matchManager;
        private CConfig        _config;
        private List<FireTrap> _fireTraps;

        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        private void OnEnable()
        {
            _matchManager  = App.IngameVisibleOnly.Resolve<CMatchManager>();
            _config        = App.Common.Resolve<CConfig>();
            _effectTime    = _config.Core.FireBurning.EffectTime;
            _effectTick    = _config.Core.FireBurning.EffectTick;
            _tickDamageRatio = _config.Core.FireBurning.TickDamageRatio;
            _maxAffectingLevel = _config.Core.FireBurning.MaxAffectingLevel;
            Observable.EveryUpdate().Subscribe(a => {
                UpdatePlayers();
            }).AddTo(_lifetimeDisposables);

            // The tick length is read only here.
            Observable.Interval(TimeSpan.FromSeconds(_effectTick)).Subscribe(a => {
                UpdateDamage();
            }).AddTo(_lifetimeDisposables);
            // Traps are collected once, so traps that appear later are not checked.
            _fireTraps = FindObjectsOfType<FireTrap>().ToList();
        }

        private void OnDisable()
        {
            _lifetimeDisposables.Clear();
        }

        private void UpdatePlayers()
        {
            // Dead players lose the burning flag. Burning players are never re-ignited, so
            // standing in fire does not extend the effect.
            _matchManager.AllPlayers.ForEach(player => {
                if (!player.IsAlive.Value)
                {
                    if (player.IsOnFire.Value)
                    {
                        player.IsOnFire.Value = false;
                    }

                    return;
                }

                if (player.IsOnFire.Value)
                {
                    // Example: a player ignited at 10.0 with an effect time of 3 clears on the
                    // first frame after 13.0.
                    if (Time.timeSinceLevelLoad - player.OnFireTimestamp.Value > _effectTime)
                    {
                        player.IsOnFire.Value = false;
                    }

                    return;
                }

                if (player.Level.Value > _maxAffectingLevel)
                {
                    return;
                }
                
                foreach (var fireTrap in _fireTraps)
                {
                    if (!fireTrap.IsFiring)
                    {
                        continue;
                    }

                    var distanceSqr = Common.Utils.PlaneDistSquared(fireTrap.transform.position, player.transform.position);
                    // Reach is 30% of the player's scaled base size plus the trap's coverage
                    // radius. Example: base 2, SizeCoeff 1.5 and coverage 1 give 1.9, which
                    // ignites when the squared distance is at most 3.61.
                    var distanceCap = _config.Core.PlayersConfig.BaseSize * player.SizeCoeff.Value * 0.3f + fireTrap.CoverageRadius;

                    if (distanceCap * distanceCap < distanceSqr)
                    {
                        continue;
                    }

                    // The first firing trap in reach ignites the player, and the remaining traps
                    // are skipped.
                    SetOnFire(player);
                    return;
                }
            });
        }

        private void UpdateDamage()
        {
            _matchManager.AllPlayers.ForEach(player => {
                if (!player.IsOnFire.Value)
                {
                    return;
                }

                if (!player.IsAlive.Value)
                {
                    return;
                }

                // Damage scales with the next level's points; a player at the last level uses that
                // level's own points.
                var nextLevelPoints = player.Level.Value == _config.Core.PlayersConfig.Levels.Length - 1
                    ? _config.Core.PlayersConfig.Levels.GetLast().Points
                    : _config.Core.PlayersConfig.Levels[player.Level.Value + 1].Points;

                // Example: next-level points 1000 and ratio 0.02 give 20. Resistance 0.25 lowers
                // that to 15, so 100 points become 85.
                var damage = nextLevelPoints * _tickDamageRatio;
                damage -= damage * _config.Core.PlayersConfig.Levels[player.Level.Value].PoisonResistanceCoeff;
                var newPoints = player.Points.Value - damage;
                // The result is floored at zero rather than at a level threshold, then truncated
                // to an integer.
                player.Points.Value = (int) Mathf.Max(0.0f, newPoints);
            });
        }

        /// <summary>
        /// Stamps the ignition time used for expiry. The audio cue and the match hit counter fire
        /// only for the local player.
        /// </summary>
        public static void SetOnFire(PlayerInfoComponent player)
        {
            player.IsOnFire.Value        = true;
            player.OnFireTimestamp.Value = Time.timeSinceLevelLoad;
            if (player.IsSelf.Value)
            {
                App.Common.Resolve<CAudio>().OnFire.Execute();
                App.IngameVisibleOnly.Resolve<CMatchManager>().MatchStats.HitFire += 1;
            }
        }
    }
}
