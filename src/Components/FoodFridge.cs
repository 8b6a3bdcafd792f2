/*
 * Runs the FoodCart crash cycle without touching colliders or the rigidbody, since the three
 * physics hooks are empty. While the fridge is Solid and not visible, it checks every two frames
 * whether any player is within plane distance 2, and if so starts the same crash timer.
 */
using System;
using System.Threading.Tasks;
using SyvaNix.SomethingIO.Managers;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components
{
    public class FoodFridge : FoodCart
    {
        private IDisposable _checkBotsDisposable;
        
        private CMatchManager _match;
        
        protected override async void OnEnable()
        {
            // Base setup runs only after a Task.Delay of 2.FramesTime().ToTime().
            await Task.Delay(2.FramesTime().ToTime());
            base.OnEnable();

            _match = App.IngameVisibleOnly.Resolve<CMatchManager>();
            // Stops once the state leaves Solid, and skips frames while the fridge is visible.
            _checkBotsDisposable =
                Observable.IntervalFrame(2)
                    .TakeWhile((a => _state == CrashState.Solid))
                    .Where(a => !IsVisible.Value)
                .Subscribe(_ => CheckForDestroyByBots());
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _checkBotsDisposable?.Dispose();
        }

        private void CheckForDestroyByBots()
        {
            foreach (var player in _match.AllPlayers)
            {
                if (Utils.PlaneDistCloser(player.transform.position, transform.position, 2))
                {
                    // Returns after the first nearby player, so each check starts at most one
                    // crash.
                    CheckCrash(null);
                    return;
                }
            }
        }

        /// <summary>
        /// These empty overrides keep the base from caching or switching this object's colliders
        /// and body.
        /// </summary>
        protected override void CacheColliders()
        {
        }

        protected override void DisablePhysics()
        {
        }

        protected override void EnablePhysics()
        {
        }
    }
}
