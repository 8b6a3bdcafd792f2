/*
 * Ends speed boosts on players. On enable it resolves the match manager and config, caches the
 * effect time and runs UpdatePlayers every frame. The static SetBoosted stamps the boost time and
 * multiplies the player's speed once. UpdatePlayers divides the speed back when the boost has
 * lasted longer than the effect time or the player is dead. Both static methods read the shared
 * static config, so an instance must have been enabled first.
 */
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Systems
{
    public class SpeedBoostSystem : MonoBehaviour
    {
        [ShowOnly][SerializeField] private float _effectTime;
        private CMatchManager _matchManager;
        /// <summary>
        /// Static so the static boost methods can read the boost ratio; it is assigned only in
        /// OnEnable.
        /// </summary>
        private static CConfig _config;

        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        private void OnEnable()
        {
            _matchManager = App.IngameVisibleOnly.Resolve<CMatchManager>();
            _config = App.Common.Resolve<CConfig>();

            _effectTime = _config.Core.SpeedBoost.EffectTime;

            Observable.EveryUpdate()
                .Subscribe(_ => UpdatePlayers())
                .AddTo(_lifetimeDisposables);
        }

        private void OnDisable()
        {
            // Disposes the per-frame subscription so no checks run while disabled; OnEnable
            // subscribes again.
            _lifetimeDisposables.Clear();
        }

        void UpdatePlayers()
        {
            _matchManager.AllPlayers.ForEach(player =>
            {
                if (!player.IsAlive.Value && player.IsSpeedBoosted.Value)
                {
                    SetUnboosted(player);
                    return;
                }

                // With an effect time of 5, a boost stamped at 10 s ends at the first frame past
                // 15 s.
                if (player.IsSpeedBoosted.Value && Time.timeSinceLevelLoad - player.SpeedBoostedTimestamp.Value > _effectTime)
                {
                    SetUnboosted(player);
                    return;
                }
            });
        }

        public static void SetBoosted(PlayerInfoComponent player)
        {
            // The timestamp is refreshed on every call, so boosting again extends the duration
            // without stacking the multiplier.
            player.SpeedBoostedTimestamp.Value = Time.timeSinceLevelLoad;

            if (player.IsSpeedBoosted.Value == false)
            {
                player.SpeedMultiplier.Value *= _config.Core.SpeedBoost.BoostRatio;
                player.IsSpeedBoosted.Value = true;

                App.Common
                    .Resolve<CPlayFabManager>()
                    .Statistics
                    .UpdateStatValue(Cloud.StatisticNameEnum.Total_EatenEnergy, 1);
            }
        }

        static void SetUnboosted(PlayerInfoComponent player)
        {
            // Dividing by the same ratio undoes the multiply from SetBoosted.
            player.SpeedMultiplier.Value /= _config.Core.SpeedBoost.BoostRatio;
            player.IsSpeedBoosted.Value = false;
        }
    }
}
