/*
 * Follows a target on the XZ plane with a pitch angle and distance taken from the self player's
 * level in the config. Both ease toward new values each frame, so level changes blend smoothly.
 * InitAsync resolves the config and player manager; Init reads the config, so it needs that
 * resolution to have finished. Shakes tween the _shakeAnchor child, leaving the follow position of
 * this transform alone.
 */
using System;
using Common;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;

namespace SyvaNix.SomethingIO.Components
{
    public class GameCamera : MonoBehaviour
    {
        [SerializeField] private Transform _shakeAnchor;
        [SerializeField] private Camera _unityCamera;

        public Camera Cam => _unityCamera;

        [SerializeField] private Vector3 _defaultPos;
        [SerializeField] private Vector3 _defaultEulerAngles;

        private float _cameraDistance;

        private Transform _target;

        private IDisposable _posiitonUpdate;
        private SyvaNix.SomethingIO.Managers.CConfig _config;
        private SyvaNix.SomethingIO.Managers.CPlayerManager _playerManager;
        private float _actualCameraAngle;
        private float _cosCoeff;
        private float _sinCoeff;

        private void OnEnable()
        {
            InitAsync();
        }

        private async void InitAsync()
        {
            // Waits for the player manager, then resolves the config synchronously.
            _playerManager = await App.Common.ResolveAsync<SyvaNix.SomethingIO.Managers.CPlayerManager>();
            _config = App.Common.Resolve<SyvaNix.SomethingIO.Managers.CConfig>();
            _cameraDistance = _config.Core.CameraBaseDistance;
        }
        
        private void OnDisable()
        {
            _posiitonUpdate?.Dispose();
        }

        public void Init(Transform target)
        {
            this.gameObject.SetActive(true);
            this._target = target;
            this._posiitonUpdate?.Dispose();
            // Starts easing from the level 0 angle.
            this._actualCameraAngle = _config.Core.PlayersConfig.Levels[0].CameraAngle;
            // Any earlier per-frame subscription was disposed above, so only one update runs.
            _posiitonUpdate = Observable.EveryUpdate().Subscribe(_ =>
            {
                PositionUpdate();
            });
        }

        public void ResetCam()
        {
            transform.localPosition = _defaultPos;
            transform.localEulerAngles = _defaultEulerAngles;
            _unityCamera.transform.localPosition = Vector3.zero;
            _unityCamera.transform.localRotation = Quaternion.identity;
        }

        public void OnExplode(float forceModifier)
        {
            // DOTween shake for 0.8 s, scaled by the configured force and the modifier, with
            // vibrato 10, randomness 90, no snapping, and fade-out.
            _shakeAnchor.DOShakePosition(0.8f, Vector3.one * _config.Core.Bombs.CameraShakeForce * forceModifier, 10, 90, false, true);
        }

        public void DoShake(float time, Vector3 force, int vibrato)
        {
            _shakeAnchor.DOShakePosition(time, force, vibrato, 90, false, true);
        }

        void PositionUpdate()
        {
            // The self player's current level indexes the Levels config on every frame.
            var level = this._config.Core.PlayersConfig.Levels[this._playerManager.SelfPlayer.Value.Level.Value];
            // Eases the angle by a factor of 4 times deltaTime; at 0.016 s it covers 6.4% of the
            // remaining gap per frame.
            this._actualCameraAngle = Mathf.Lerp(this._actualCameraAngle, level.CameraAngle, 4f * Time.deltaTime);
            this._cosCoeff = Mathf.Cos(_actualCameraAngle * Mathf.Deg2Rad);
            this._sinCoeff = Mathf.Sin(_actualCameraAngle * Mathf.Deg2Rad);
            // Resets and then pitches around X, so the rotation depends only on the current angle.
            this.transform.rotation = Quaternion.identity;
            this.transform.Rotate(Vector3.right, _actualCameraAngle);
            _cameraDistance = Mathf.Lerp(_cameraDistance, _config.Core.CameraBaseDistance * level.CameraDistanceCoeff, 1 * Time.deltaTime);
            // Angle and distance keep easing without a target; only the position needs one.
            if (this._target == null) return;
            // Example: angle 30, distance 10, offset 2 give my 5 and mz -10.66, placing the camera
            // above and behind the target at ground height.
            var mz = -_cameraDistance * _cosCoeff - _config.Core.CameraOffset;
            var my = _cameraDistance * _sinCoeff;
            this.transform.position = new Vector3(this._target.position.x, 0, this._target.position.z) +
                                      new Vector3(0, my, mz);            
        }
    }
}
