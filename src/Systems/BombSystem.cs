/*
 * Runs bomb hazards on two separate timers. A frame-based poll arms any bomb that a player comes
 * near, and a seconds-based poll counts armed bombs down and detonates them. The bomb list is
 * captured once in OnEnable, so bombs that appear later are not tracked. An explosion marks the
 * bomb dead and cuts points from nearby players at or below a level cap, scaled by a falloff curve
 * and never below their level's floor. If the config allows it, the explosion also pushes nearby
 * food rigidbodies. Both subscriptions share one CompositeDisposable, which is cleared on disable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using Common;
using UniRx;
using UnityEngine;

// @formatter:off
namespace SyvaNix.SomethingIO.Systems
{
    public class BombSystem : MonoBehaviour
    {
        /// <summary>
        /// Holds both interval subscriptions. Clear in OnDisable disposes them and leaves the
        /// container usable for the next OnEnable.
        /// </summary>
        public readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        private CMatchManager _matchManager;
        private CCameraManager _cameraManager;
        private CConfig _config;
        private CAudio _audio;

        private List<BombInfoComponent> _bombs;

        /// <summary>
        /// Seconds between countdown ticks. The same value is subtracted from each armed bomb's
        /// timer per tick, so bomb timers count in seconds.
        /// </summary>
        [SerializeField] private float _triggeredBombsUpdateInterval = 0.1f;
        /// <summary>
        /// Frames between proximity checks on unarmed bombs; 2 means every other frame.
        /// </summary>
        [SerializeField] private int _calmBombsUpdateFrameInterval = 2;

        private void OnEnable()
        {
            _bombs = FindObjectsOfType<BombInfoComponent>().ToList();

            _matchManager  = App.IngameVisibleOnly.Resolve<CMatchManager>();
            _config        = App.Common.Resolve<CConfig>();
            _cameraManager = App.Common.Resolve<CCameraManager>();
            _audio         = App.Common.Resolve<CAudio>();

            // Both intervals are read only here, so editing the serialized fields while enabled
            // takes effect only after re-enabling.
            Observable.IntervalFrame(_calmBombsUpdateFrameInterval).Subscribe(dat => {
                UpdateCalmBombs();
            }).AddTo(_lifetimeDisposables);

            Observable.Interval(TimeSpan.FromSeconds(_triggeredBombsUpdateInterval)).Subscribe(dat => {
                UpdateTriggeredBombs();
            }).AddTo(_lifetimeDisposables);
        }

        private void OnDisable()
        {
            _lifetimeDisposables.Clear();
        }

        /// <summary>
        /// Arms each live, unarmed bomb whose gap to any player is below its trigger radius. The
        /// gap is the distance between the GetXZ values minus the player's scaled radius. The first
        /// matching player arms the bomb and the lambda returns, moving on to the next bomb.
        /// Example: a distance of 5, SizeCoeff 2 and PlayerUnitsRadius 1 give a gap of 3, which
        /// arms a bomb with trigger radius 4.
        /// </summary>
        private void UpdateCalmBombs()
        {
            _bombs.ForEach(bomb => {
                if (!bomb.IsAliveRx.Value)
                {
                    return;
                }

                if (bomb.IsTriggeredRx.Value)
                {
                    return;
                }

                foreach (var player in _matchManager.AllPlayers)
                {
                    var distance = (bomb.transform.position.GetXZ() - player.transform.position.GetXZ()).magnitude;
                    distance -= player.SizeCoeff.Value * _config.Core.PlayerUnitsRadius;
                    if (distance < bomb.TriggerRadiusRx.Value)
                    {
                        bomb.IsTriggeredRx.Value = true;
                        return;
                    }
                }
            });
        }

        /// <summary>
        /// Nothing here disarms a bomb. Each tick lowers the timer, and only a strictly negative
        /// value detonates it. Explode sets IsAliveRx to false, so the bomb is skipped from then on
        /// and blows up once.
        /// </summary>
        private void UpdateTriggeredBombs()
        {
            _bombs.ForEach(bomb => {
                if (!bomb.IsAliveRx.Value)
                {
                    return;
                }

                if (!bomb.IsTriggeredRx.Value)
                {
                    return;
                }

                // update timer
                bomb.TimerRx.Value -= _triggeredBombsUpdateInterval;
                if (bomb.TimerRx.Value < 0.0f) // BOOOOM
                {
                    Explode(bomb);
                }
            });
        }

        /// <summary>
        /// Plays the view's explosion, then marks the bomb dead before applying damage and food
        /// impulses.
        /// </summary>
        private void Explode(BombInfoComponent bomb)
        {
            bomb.GetComponent<BombViewComponent>().Explode();
            bomb.IsAliveRx.Value = false;
            foreach (var player in _matchManager.AllPlayers)
            {
                if (!player.IsAlive.Value)
                {
                    continue;
                }

                // Players above the configured level cap take no bomb damage.
                if (player.Level.Value > _config.Core.Bombs.MaxAffectingLevel)
                {
                    continue;
                }

                var distance = (bomb.transform.position.GetXZ() - player.transform.position.GetXZ()).magnitude;
                distance -= player.SizeCoeff.Value * _config.Core.PlayerUnitsRadius;
                // Only players whose gap is below the blast radius are hit. The gap can be
                // negative when the player's radius exceeds the center distance.
                if (distance >= bomb.BlastRadius)
                {
                    continue;
                }

                // Example: a gap of 2 with BlastRadius 8 gives fraction 0.25, and the DamageSpread
                // curve turns that into the damage multiplier.
                var fraction   = distance / bomb.BlastRadius;
                var multiplier = bomb.DamageSpread.Evaluate(fraction);
                var direction  = (player.transform.position - bomb.transform.position).normalized;

                if (player.IsSelf.Value)
                {
                    _audio.OnExplode.Execute();
                }

                // New points are the higher of the current level's listed Points and the truncated
                // loss. Example: 500 points, BlastPoints 200 and multiplier 0.5 give 400. With a
                // level floor of 450, the result is 450.
                player.Points.Value = Mathf.Max(_config.Core.PlayersConfig.Levels[player.Level.Value].Points, (int)(player.Points.Value - bomb.BlastPoints * multiplier));

                if (player.IsSelf.Value)
                {
                    // The value passed to the camera shrinks with level: 1.5 at level 0, 0.5 at
                    // level 2.
                    _cameraManager.GameCamera.Value.OnExplode(1.5f / (player.Level.Value + 1));
                    // Only the local player's bomb hits are counted, in both the persistent
                    // statistic and the match stats.
                    App.Common.Resolve<CPlayFabManager>().Statistics.UpdateStatValue(StatisticNameEnum.Total_BlowUpOnBomb, 1);
                    App.IngameVisibleOnly.Resolve<CMatchManager>().MatchStats.HitBomb += 1;
                }
            }

            // Food is affected only when the config flag is set.
            if (!_config.Core.Bombs.AffectFood)
            {
                return;
            }

            // Food is tested by squared center distance, so no square root is taken and food size
            // is not subtracted.
            var sqrRadius = bomb.BlastRadius * bomb.BlastRadius;

            foreach (var food in _matchManager.AllFoods)
            {
                if (!food.IsAlive.Value)
                {
                    continue;
                }

                if ((bomb.transform.position.GetXZ() - food.transform.position.GetXZ()).sqrMagnitude >= sqrRadius)
                {
                    continue;
                }

                var rb = food.GetComponent<Rigidbody>();
                if (rb == null)
                {
                    continue;
                }

                // The force is divided by the configured divider and applied as an instant impulse
                // from the bomb's position.
                rb.AddExplosionForce(bomb.BlastForce / _config.Core.Bombs.FoodAffectDivider, bomb.transform.position, bomb.BlastRadius, _config.Core.Bombs.ExplosionUpdardsModifier, ForceMode.Impulse);
            }
        }
    }
}
