/*
 * Picks a random falling-floor tier on enable and publishes it through a static reactive property.
 * The tier is mirrored into an inspector-visible field. Disabling resets the property to -1, its
 * starting value.
 */
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Systems
{
    public class FallingFloorSystem : MonoBehaviour
    {
        [ShowOnly]
        [SerializeField]
        private int _currentTier;

        /// <summary>
        /// Static, so one value is shared by all instances and can be read without a reference to
        /// the component.
        /// </summary>
        public static readonly ReactiveProperty<int> ActiveTier = new ReactiveProperty<int>(-1);
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        private CConfig                      _config;

        private void OnEnable()
        {
            _config                = App.Common.Resolve<CConfig>();
            // The integer overload of Range excludes its maximum, so the tier falls between 1 and
            // FallingFloorMaxTier inclusive; a max of 3 yields 1, 2 or 3.
            ActiveTier.Value = UnityEngine.Random.Range(1, _config.Core.FallingFloorMaxTier + 1);
            Debug.Log("ACTIVE FF TIER :" + ActiveTier);
            _currentTier = ActiveTier.Value;
        }

        private void OnDisable()
        {
            ActiveTier.Value = -1;
            _lifetimeDisposables.Clear();
        }

        private void OnPlayerReachedBottom(PlayerInfoComponent player)
        {
            Debug.LogError($"Player {player.name} died form falling ot abyss");
        }

        private void OnSomethingReachedBottom(Collider foodCollider)
        {
        }
    }
}
