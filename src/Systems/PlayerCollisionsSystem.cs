/*
 * Whenever any player's level changes, sets collision between the skin colliders of each pair of
 * players, so that only players on the same level collide with each other.
 */
using UnityEngine;
using UniRx;
using Common;
using SyvaNix.SomethingIO.Managers;

namespace SyvaNix.SomethingIO.Systems
{
    using Components;

    public class PlayerCollisionsSystem : MonoBehaviour
    {
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        private CMatchManager _match;

        private async void OnEnable()
        {
            // The event subscription starts only after the match manager has resolved.
            _match = await App.IngameVisibleOnly.ResolveAsync<CMatchManager>();
            App.SharedEvents.OnAnyPlayerLevelChanged
               .Subscribe(OnAnyPlayerLevelUp)
               .AddTo(_lifetimeDisposables);
        }

        private void OnDisable()
        {
            _lifetimeDisposables.Clear();
        }

        private void OnAnyPlayerLevelUp(Unit noParams)
        {
            _match.AllPlayers.ForEachPair((p1, p2) => {
                var c1 = p1.GetComponent<PlayerCollisionsComponent>().SkinCollider;
                var c2 = p2.GetComponent<PlayerCollisionsComponent>().SkinCollider;
                // The third argument is true, so collision is ignored, exactly when the two levels
                // differ.
                Physics.IgnoreCollision(c1, c2, p1.Level.Value != p2.Level.Value);
            });
        }
    }
}
