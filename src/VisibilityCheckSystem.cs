/*
 * Each frame, this copies Unity's renderer visibility into the IsVisible values of food, players,
 * carts, fridges and collidable meshes. OnEnable resolves the match and map managers, caches the
 * food array and waits two frames. It then subscribes a per-frame update that runs every check in
 * turn. That subscription is held in a CompositeDisposable, which OnDisable clears.
 */
using System;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO
{
    public class VisibilityCheckSystem : MonoBehaviour
    {
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        private CMatchManager _match;
        private FoodInfoComponent[] _food;
        private CMapManager _map;

        private async void OnEnable()
        {
            _match = App.IngameVisibleOnly.Resolve<CMatchManager>();
            _food = _match.AllFoodsCached;
            _map = App.Common.Resolve<CMapManager>();

            // The per-frame subscription is created only after this await completes, so no check
            // runs during the first two frames.
            await Observable.IntervalFrame(2, FrameCountType.Update).First();

            Observable.EveryUpdate().Subscribe(x =>
            {
                CheckFoodVisibility();
                CheckPlayersVisibility();
                CheckCartsVisibility();
                CheckTilesVisibilty();
                CheckFridgesVisibility();
                CheckCollidableMeshesVisibility();
            }).AddTo(_lifetimeDisposables);
        }
        

        private void OnDisable()
        {
            // Clear disposes the update subscription but leaves the container usable, so a later
            // OnEnable can subscribe again.
            _lifetimeDisposables.Clear();
        }

        private void CheckFoodVisibility()
        {
            for (int i = 0; i < _food.Length; i++)
            {
                // Inactive or dead food is skipped, and so is food without a Rigidbody; skipped
                // food keeps its last IsVisible value.
                if (_food[i].gameObject.activeInHierarchy && _food[i].IsAlive.Value)
                {
                    if (_food[i].Rigidbody != null)
                        _food[i].IsVisible.Value = _food[i].View.Renderer.isVisible;
                }
            }
        }
        
        private void CheckPlayersVisibility()
        {
            // Only the first renderer of each player's view decides that player's visibility.
            _match.AllPlayers.ForEach(p => p.IsVisible.Value = p.View.Value.Renderers[0].isVisible);
        }

        private void CheckTilesVisibilty()
        {
        }

        private void CheckCartsVisibility()
        {
            _map.AllCarts.ForEach(m => m.IsVisible.Value = m.FilterRenderer.isVisible);
        }
        
        private void CheckFridgesVisibility()
        {
            _map.AllFridges.ForEach(m => m.IsVisible.Value = m.FilterRenderer.isVisible);
        }
        
        private void CheckCollidableMeshesVisibility()
        {
            _map.AllCollidableMeshes.ForEach(m => m.IsVisible.Value = m.FilterRenderer.isVisible);
        }
    }
}
