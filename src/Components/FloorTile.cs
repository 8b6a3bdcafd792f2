/*
 * Makes a floor tile fall after a player steps on it. On enable it waits for
 * FallingFloorSystem.ActiveTier to become positive, disables itself if that tier is not in _tiers,
 * and otherwise listens to its crash trigger. A live player's touch shakes the view and marks the
 * tile Triggered. After _waitTime seconds it marks the tile Fallen, moves it to the FallingFloor
 * layer and hands its Rigidbody to gravity.
 */
using System;
using System.Collections.Generic;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Systems;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components {
  public class FloorTile : MonoBehaviour {
    public FloorTileState State => _state;

    [SerializeField]
    private List<int> _tiers;

    [SerializeField]
    private float _waitTime;

    [SerializeField]
    private Collider _crashTrigger;

    [SerializeField]
    private Transform _viewTransform;

    [SerializeField]
    [ShowOnly]
    private FloorTileState _state;

    private Rigidbody _rigidbody;
    private IDisposable _fallAwaiterDisposable;
    private FallingFloorSystem _system;
    private CMapManager _mapManager;
    private CConfig _config;

    private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

    private async void OnEnable() {
      _state = FloorTileState.Calm;
      _config = App.Common.Resolve<CConfig>();

      await FallingFloorSystem.ActiveTier
                              .Where(val => val > 0)
                              .First()
                              .GetAwaiter();

      // Disabling here runs OnDisable, so a tile outside the active tier keeps no subscriptions.
      if (!_tiers.Contains(FallingFloorSystem.ActiveTier.Value)) {
        enabled = false;
        return;
      }

      enabled = true;

      // Only tiles in a state ordered before Triggered react, and the state resets only in
      // OnEnable, so a tile falls at most once per enable.
      _crashTrigger
          .OnTriggerEnterAsObservable()
          .Where(a => _state < FloorTileState.Triggered)
          .Subscribe(OnPlayerStepsOnTile)
          .AddTo(_lifetimeDisposables);

      _rigidbody = GetComponent<Rigidbody>();

      _mapManager = App.Common.Resolve<CMapManager>();
    }

    private void OnDisable() {
      _fallAwaiterDisposable?.Dispose();
      _lifetimeDisposables.Clear();
    }

    private void OnPlayerStepsOnTile(Collider playerCollider) {
      if (playerCollider.isTrigger) return;

      if (playerCollider.attachedRigidbody == null) return;

      // Bodies without a PlayerInfoComponent, such as apocalypse pieces, do not count as stepping.
      var playerComponent = playerCollider.attachedRigidbody.GetComponent<PlayerInfoComponent>();
      if (playerComponent == null || !playerComponent.IsAlive.Value) return;

      var viewData = _mapManager.Data.Value.SetupData.ViewData;
      // Shakes last half a second longer than the wait; e.g. a _waitTime of 1 shakes for 1.5 s, so
      // the tile still trembles as it drops.
      if (viewData.FloorTiles.ShakeRotation)
        _viewTransform.DOShakeRotation(_waitTime + 0.5f, viewData.FloorTiles.RotationAmplitude,
          viewData.FloorTiles.RotationVibrato, 90, true);

      if (viewData.FloorTiles.ShakePosition)
        _viewTransform.DOShakePosition(_waitTime + 0.5f, viewData.FloorTiles.PositionApmlitude,
          viewData.FloorTiles.PositionVibrato, 90, false, true);

      _state = FloorTileState.Triggered;

      // Interval plus First fires once after _waitTime. OnDisable disposes it, which cancels a
      // pending fall and leaves the state Triggered.
      _fallAwaiterDisposable = Observable
                               .Interval(TimeSpan.FromSeconds(_waitTime))
                               .First()
                               .Subscribe(a => {
                                 _state = FloorTileState.Fallen;
                                 gameObject.layer = LayerMask.NameToLayer("FallingFloor");
                                 _rigidbody.isKinematic = false;
                                 _rigidbody.useGravity = true;
                               });
    }
  }
}
