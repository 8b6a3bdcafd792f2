/*
 * Moves a Rigidbody player from joystick input. The joystick's last direction sets a target yaw. A
 * per-frame loop runs once the match reaches its countdown: it turns the body toward that yaw and
 * sets horizontal velocity along the body's facing, keeping vertical velocity. The dash button
 * adds a forward push. Speed, multiplier and rotation speed come from the setters and stay zero
 * until set, so nothing moves before then.
 */
using System;
using SyvaNix.SomethingIO.Managers;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components
{
    public class PlayerMoveComponent : MonoBehaviour, IMoveComponent
    {
        private Rigidbody _rigidbody;
        private CInputManager _input;
        private CMatchManager _match;
        /// <summary>
        /// Target yaw in degrees. For example, direction (1,0) has a signed angle of -90 from up,
        /// which is stored as 90, so the body faces +X.
        /// </summary>
        private float _desiredRotation;
        private bool _moveStarted;
        private float _moveSpeed;
        private float _moveSpeedMultiplier;
        private float _rotationSpeed;
        private CConfig _config;

        private IDisposable _updateMove;
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        private bool _isBlocked;

        /// <summary>
        /// The latest joystick direction; a zero vector means stop.
        /// </summary>
        private Vector2 _lastDir;
        public BoolReactiveProperty IsMoving { get; private set; }

        private async void OnEnable()
        {
            // Every subscription below is made only after all awaits finish, so no input is
            // handled before these dependencies resolve.
            _input = await App.IngameVisibleOnly.ResolveAsync<CInputManager>();
            await App.Common.ResolveAsync<CMain>();
            _match = await App.IngameVisibleOnly.ResolveAsync<CMatchManager>();
            _config = App.Common.Resolve<CConfig>();

            _rigidbody = GetComponent<Rigidbody>();

            _input.Joystick.LastDirection
                .Subscribe(OnInputUpdate)
                .AddTo(_lifetimeDisposables);

            // The per-frame move only runs once the match state reaches StartCountdown or any later
            // state, so the enum order matters.
            _updateMove = Observable.EveryUpdate()
                .Where(x => _match.State.Value >= MatchState.StartCountdown)
                .Subscribe(_ => UpdateMoveJoystick());

            IsMoving = new BoolReactiveProperty();

            _updateMove.AddTo(_lifetimeDisposables);

            _input.OnDashButtonPressed
                .Subscribe(_ => MakeDash())
                .AddTo(_lifetimeDisposables);
        }

        private void OnDisable()
        {
            // Clear disposes the subscriptions but leaves the composite usable, so a later
            // OnEnable can add to it again.
            _lifetimeDisposables.Clear();
        }

        private void OnInputUpdate(Vector2 dir)
        {
            _lastDir = dir;
            var newDegrees = Vector2.SignedAngle(Vector2.up, dir);
            // The stored target is negated, so the new angle is negated before comparing.
            if (Mathf.Approximately(_desiredRotation, -newDegrees)) return;

            _moveStarted = true;
            _desiredRotation = -newDegrees;
        }

        private void UpdateMoveJoystick()
        {
            if (_isBlocked) return;

            // With no input, horizontal motion stops while vertical velocity is kept, so gravity
            // and jumps are unaffected.
            if (Mathf.Approximately(_lastDir.x, .0f) && Mathf.Approximately(_lastDir.y, .0f))
            {
                IsMoving.Value = false;
                _rigidbody.velocity = new Vector3(0, _rigidbody.velocity.y, 0);

                return;
            }

            IsMoving.Value = true;

            if (!Mathf.Approximately(_desiredRotation, _rigidbody.rotation.eulerAngles.y))
            {
                // Each frame covers a fraction of the remaining angle. For example, a rotation
                // speed of 10 at a delta time of 0.016 covers 16%.
                var rotationVal = Mathf.LerpAngle(_rigidbody.rotation.eulerAngles.y, _desiredRotation, _rotationSpeed * Time.deltaTime);
                _rigidbody.MoveRotation(Quaternion.Euler(0, rotationVal, 0));
            }

            var oldVelocity = _rigidbody.velocity;
            // For example, a speed of 5 with a multiplier of 1.2 gives 6 units per second
            // horizontally.
            _rigidbody.velocity =
                transform.rotation * Vector3.forward * _moveSpeed * _moveSpeedMultiplier;
            _rigidbody.velocity = new Vector3(_rigidbody.velocity.x, oldVelocity.y, _rigidbody.velocity.z);
        }

        private void MakeDash()
        {
            // Acceleration mode ignores the body's mass.
            _rigidbody.AddForce(transform.rotation * Vector3.forward * _config.Core.PlayersConfig.DashForce, ForceMode.Acceleration);
        }

        public void SetMoveSpeed(float val)
        {
            _moveSpeed = val;
        }

        public void SetSpeedMultiplier(float val)
        {
            _moveSpeedMultiplier = val;
        }

        public void SetRotationSpeed(float val)
        {
            _rotationSpeed = val;
        }

        public void BlockInput(bool val)
        {
            // While blocked, the per-frame move returns early, leaving velocity and IsMoving as
            // they were. Direction updates and dashes still go through.
            _isBlocked = val;
        }

        private void Update()
        {
        }
    }
}
