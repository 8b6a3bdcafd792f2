/*
 * Turns every listed collider on or off to match the IsVisible reactive flag while the component
 * is enabled.
 */
using System;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components {
  public class CollidableMesh : MonoBehaviour {
    public Renderer FilterRenderer => _filterRenderer;

    [SerializeField]
    private Collider[] _colliders;

    [SerializeField]
    private Renderer _filterRenderer;

    public BoolReactiveProperty IsVisible = new BoolReactiveProperty();

    private IDisposable _physicsStateDisposable;

    private void OnEnable() {
      // Subscribing emits the current value at once, so the colliders match IsVisible on enable;
      // the default false disables them.
      _physicsStateDisposable = IsVisible.Subscribe(value => {
        if (value)
          EndbleColliders();
        else
          DisableColliders();
      });
    }

    private void OnDisable() {
      // After disposal the colliders keep whatever state they last had.
      _physicsStateDisposable?.Dispose();
    }

    private void EndbleColliders() {
      for (var i = 0; i < _colliders.Length; i++)
        _colliders[i].enabled = true;
    }

    private void DisableColliders() {
      for (var i = 0; i < _colliders.Length; i++)
        _colliders[i].enabled = false;
    }
  }
}
