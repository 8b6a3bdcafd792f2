/*
 * Feeds player input into the CInputManager contract. On enable it resolves its dependencies
 * asynchronously, shows the UI joystick and subscribes two per-frame updates: one writes the
 * joystick direction, the other adds the keyboard axes to it and fires the dash command on E.
 * Subscriptions and the visibility registration share one CompositeDisposable, which OnDisable
 * clears while hiding the joystick.
 */
using System;
using SyvaNix.SomethingIO.Data;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Managers
{
    public class InputManager : MonoBehaviour
    {
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        private Joystick _joystick;
        private CInputManager _contract;
        private Vector2 _halfScreenSize;
        private CConfig _settings;

        private async void OnEnable()
        {
            _contract = this.Get<CInputManager>();
            _settings = await App.Common.ResolveAsync<CConfig>();
            // The component may have been disabled while the await was pending, and returning here
            // keeps it from binding after OnDisable has already run.
            if (!isActiveAndEnabled) return;
            InitBindings();
            App.IngameVisibleOnly.Register(_contract).AddTo(_lifetimeDisposables);
            _halfScreenSize = Utils.UIScreenSize / 2;
        }

        private void OnDisable()
        {
            if (_joystick != null)
                _joystick.gameObject.SetActive(false);
            // Clear disposes the subscriptions but leaves the composite usable, so a later
            // OnEnable can add new ones to it.
            _lifetimeDisposables.Clear();
        }

        private async void InitBindings()
        {
            _joystick = (await App.Common.ResolveAsync<CUIManager>()).Joystick.Value;
            if (!isActiveAndEnabled) return;
            _joystick.gameObject.SetActive(true);

            // The joystick update is registered before the keyboard one and overwrites
            // LastDirection. Without that overwrite, the keyboard additions would pile up from
            // frame to frame.
            Observable.EveryUpdate().Subscribe(delegate { UpdateJoystickInput(); }).AddTo(_lifetimeDisposables);
            Observable.EveryUpdate().Subscribe(delegate { UpdateKeyboardInput(); }).AddTo(_lifetimeDisposables);
        }

        private void UpdateTouchInput()
        {
            if (Input.GetMouseButton(0))
            {
                var touchPosition = Utils.InputToVirtualCoords(Input.mousePosition);
                var dir = touchPosition - _halfScreenSize;

                _contract.Touch.MoveAngle.Value = Vector2.SignedAngle(Vector2.up, dir);
            }
        }

        private void UpdateJoystickInput()
        {
            var horizontal = _joystick.Horizontal;
            var vertical = _joystick.Vertical;

            _contract.Joystick.LastDirection.Value = new Vector2(horizontal, vertical);
        }

        private void UpdateKeyboardInput()
        {
            // The sum is not clamped: a joystick x of 0.5 plus a Horizontal axis of 1 gives x =
            // 1.5.
            var horizontal = _contract.Joystick.LastDirection.Value.x + Input.GetAxis("Horizontal");
            var vertical = _contract.Joystick.LastDirection.Value.y + Input.GetAxis("Vertical");

            _contract.Joystick.LastDirection.Value = new Vector2(horizontal, vertical);

            if (Input.GetKeyDown(KeyCode.E))
                _contract.OnDashButtonPressed.Execute();
        }
    }
}
