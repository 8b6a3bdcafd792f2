/*
 * Drives the menu camera as an orbit around a target. OnEnable awaits the config, camera manager
 * and UI manager, then subscribes so SetGameCamera resets the camera for play and SetMenuCamera
 * resets it for the menu. Only the menu reset starts two per-frame subscriptions: ControlUpdate
 * turns horizontal drag from OrbitCamControl into yaw, and OrbitLateUpdate eases the rotation
 * toward that yaw and places the camera behind the target. Game mode leaves the camera at its
 * reset pose with no updates running.
 */
using System;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using Common;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;


namespace SyvaNix.SomethingIO.Components
{
	public class MenuCamera : MonoBehaviour
	{
		readonly CompositeDisposable _lifeTimeDisposables = new CompositeDisposable();

		CConfig _config;
		float _x;
		float _y;
		float _distance;
		Quaternion _currentRotation;
		Quaternion _desiredRotation;
		Quaternion _rotation;
		Vector3 _position;
		Transform _target;
		OrbitCamControl _camControl;
		IDisposable _controlUpdate;
		IDisposable _orbitLateUpdate;

		async void OnEnable()
		{
			_config = await App.Common.ResolveAsync<CConfig>();

			var cameraManager = await App.Common.ResolveAsync<CCameraManager>();
			cameraManager.SetGameCamera.Subscribe(v => Reset()).AddTo(_lifeTimeDisposables);
			cameraManager.SetMenuCamera.Subscribe(v => Reset(true)).AddTo(_lifeTimeDisposables);

            var uiManager = await App.Common.ResolveAsync<CUIManager>();
			_camControl = uiManager.OrbitCamControl.Value;

			Reset(true);
		}

		void OnDisable()
		{
			_controlUpdate?.Dispose();
			_orbitLateUpdate?.Dispose();
			_lifeTimeDisposables.Clear();
		}

		void ControlUpdate()
		{
			// Rotation input counts only while a drag is active; each delta is used once, so a finger
			// held still turns nothing.
			if (!_camControl.IsDrag)
				return;
			
			// Example: a drag delta of 50 pixels with OrbitCamRotSpeedX 10 adds 50 * 10 * 0.002 =
			// 1 degree of yaw.
			_x += _camControl.DeltaX * _config.Core.OrbitCamRotSpeedX * 0.002f;
			_camControl.DeltaX = 0f;
		}

		void OrbitLateUpdate()
		{
			if (_target == null)
				return;
			//Convert target yaw to quaternion
			_desiredRotation = Quaternion.Euler(_y, _x, 0f);
			
			//Set current rotation
			_currentRotation = transform.rotation;
			// Quaternion.Lerp clamps t to 0..1; at 60 frames per second t is about 0.083, so each
			// frame closes roughly 8% of the remaining angle, easing out smoothly.
			_rotation = Quaternion.Lerp(_currentRotation, _desiredRotation, Time.deltaTime * 5.0f);
			transform.rotation = _rotation;
			
			//Distance Change
			_position = _target.position - (_rotation * Vector3.forward * _distance);
			// Height is fixed at OrbitCamOffsetY; only x and z follow the orbit.
			transform.position = new Vector3(_position.x, _config.Core.OrbitCamOffsetY, _position.z);
		}

		void Reset(bool inMenu = false)
		{
			// Menu mode starts at a yaw of -8 degrees; game mode faces straight ahead.
			_x = inMenu ? -8f : 0f;
			_y = 0f;
			_distance = _config.Core.OrbitCamDistance;
			transform.localPosition = new Vector3(0, _config.Core.OrbitCamOffsetY, -_distance);
			transform.localRotation = Quaternion.identity;

			// Old subscriptions are disposed first so repeated resets never stack two per-frame
			// updates.
			_controlUpdate?.Dispose();
			_orbitLateUpdate?.Dispose();
			
			if (inMenu)
			{
				_controlUpdate = Observable.EveryUpdate().Subscribe(_ => ControlUpdate());
				_orbitLateUpdate = Observable.EveryLateUpdate().Subscribe(_ => OrbitLateUpdate());
			}
		}

		/// <summary>
		/// Activating the object runs OnEnable, which sets up the subscriptions and the initial
		/// menu pose.
		/// </summary>
		public void Init()
		{
			gameObject.SetActive(true);
		}
		
		/// <summary>
		/// Until a target is set, OrbitLateUpdate returns early and the camera stays where Reset
		/// put it.
		/// </summary>
		public void SetTargetForOrbit(Transform burgerTransform)
		{
			_target = burgerTransform;
		}
		
		private float ClampAngle(float angle, float min, float max)
		{
			if (angle < -360F)
				angle += 360F;
			if (angle > 360F)
				angle -= 360F;
			return Mathf.Clamp(angle, min, max);
		}
		
	}
}
