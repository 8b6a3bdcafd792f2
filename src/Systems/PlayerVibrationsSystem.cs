/*
 * Waits until the local player exists, then fires vibrations when its alive flag turns false and
 * when its points drop. It also vibrates at most every 0.3 seconds while it is speed boosted. Each
 * remaining-ticks emission during the start or end countdown vibrates as well. All subscriptions
 * share one disposable set cleared on disable.
 */
using System;
using SyvaNix.SomethingIO.Managers;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Systems
{
    public class PlayerVibrationsSystem : MonoBehaviour
    {
        private CMatchManager _match;
        
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        
        private async void OnEnable()
        {
            var playerManager = await App.Common.ResolveAsync<CPlayerManager>();

            var player = await playerManager.SelfPlayer.Where(p => p != null).First();
            
            player.IsAlive.Where(isAlive => !isAlive).Subscribe(_ => VibrationManager.VibrateEvent(VibrationEvents.Death)).AddTo(_lifetimeDisposables);
            
            // Last seen points, updated on every emission so only a drop from the previous value
            // vibrates: 120 then 90 vibrates, 90 then 100 does not.
            var playerPoints = player.Points.Value;
            player.Points.Subscribe(value =>
            {
                if (value < playerPoints)
                {
                    VibrationManager.VibrateEvent(VibrationEvents.Damage);
                }
                playerPoints = value;
            }
            ).AddTo(_lifetimeDisposables);

            // Time of the last boost vibration; starting at enable time delays the first boost
            // tick by more than 0.3 seconds.
            var lastBoostNotch = Time.timeSinceLevelLoad;
            Observable.EveryUpdate()
                .Where(_ => player.IsSpeedBoosted.Value)
                .Where(_ => Time.timeSinceLevelLoad - lastBoostNotch > 0.3)
                .Subscribe(_ =>
            {
                lastBoostNotch = Time.timeSinceLevelLoad;
                VibrationManager.VibrateEvent(VibrationEvents.BoostTick);
            }).AddTo(_lifetimeDisposables);
            
            // Countdown vibrations are wired only once the match manager resolves.
            _match = await App.IngameVisibleOnly.ResolveAsync<CMatchManager>();

            _match.RemainingTicks
                .Where(a => _match.State.Value == MatchState.StartCountdown || _match.State.Value == MatchState.EndCountdown)
                .Subscribe(_ => VibrationManager.VibrateEvent(VibrationEvents.Tick)).AddTo(_lifetimeDisposables);
        }

        private void OnDisable()
        {
            _lifetimeDisposables.Clear();
        }
    }
}
