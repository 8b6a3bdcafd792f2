/*
 * Makes objects that hide the local player see-through. Every 0.1 s it casts a ray from the game
 * camera to the player and looks for a TransparentableObject on the parent of each hit collider.
 * Newly hit objects are made transparent and kept in _affectedObjects. Each hit refreshes the
 * object's CheckTime, and objects not hit recently are set back to normal and removed from the
 * list.
 */
using System;
using System.Collections.Generic;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Systems
{
    public class TranparencySystem : MonoBehaviour
    {
        [SerializeField] private LayerMask _layermask;
        [SerializeField] private bool _drawGizmo;

        private GameCamera _gameCamera;
        private Transform _player;
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        /// <summary>
        /// Reused buffer that records at most five hits per cast.
        /// </summary>
        private readonly RaycastHit[] _raycastHits = new RaycastHit[5];
        private readonly List<TransparentableObject> _affectedObjects = new List<TransparentableObject>();

        private void OnEnable()
        {
            _gameCamera = FindObjectOfType<GameCamera>();
            var playerManager = App.Common.Resolve<CPlayerManager>();
            // The player's transform is taken once on enable, so SelfPlayer must already hold a
            // value.
            _player = playerManager.SelfPlayer.Value.transform;
            Observable.Interval(TimeSpan.FromSeconds(.1f))
                .Subscribe(_ => UpdateRaycast())
                .AddTo(_lifetimeDisposables);
        }

        private void OnDisable()
        {
            _lifetimeDisposables.Clear();
            _affectedObjects.Clear();
        }

        private void UpdateRaycast()
        {
            // Direction and length both come from the camera-to-player vector, so only colliders
            // on the given layers between the two are hit.
            var hitsCount = Physics.RaycastNonAlloc(_gameCamera.transform.position,
                (_player.transform.position - _gameCamera.transform.position).normalized, _raycastHits,
                (_player.transform.position - _gameCamera.transform.position).magnitude,
                _layermask);
            for (var i = 0; i < hitsCount; i++)
            {
                var obj = _raycastHits[i].collider.transform.parent
                    .GetComponent<TransparentableObject>();
                if (obj == null) continue;
                // Only newly hit objects get MakeTransparent, so an object that stays in the way
                // is not switched again on each cast.
                if (!_affectedObjects.Contains(obj))
                {
                    _affectedObjects.Add(obj);
                    obj.MakeTransparent();
                }

                // Marks the object as still blocking the view at this tick.
                obj.CheckTime = Time.time;
            }

            // An object last hit at 3.0 s is set back to normal and removed on the first tick
            // after Time.time passes 3.1 s.
            _affectedObjects.RemoveAll(o =>
            {
                if (!(Time.time - o.CheckTime > 0.1f))
                    return false;
                o.MakeNormal();
                return true;
            });
        }
    }
}
