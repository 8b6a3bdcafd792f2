using System;
using System.Collections.Generic;
using System.Linq;
using SyvaNix.SomethingIO.Systems;
using Common;
using UniRx;
using UnityEngine;
using UnityEngine.AI;


namespace SyvaNix.SomethingIO.Components
{
	/// <summary> Behaviour that manages player's collisions and triggers. </summary>
	public class PlayerCollisionsComponent : MonoBehaviour
	{
		/// <summary> Info of the player on whose we are. </summary>
		PlayerInfoComponent _info;

		/// <summary> Shape point that was created in the center of skin. </summary>
		SkinShapePoint _centerPoint;

		/// <summary> List of all shape points in the skin. </summary>
		List<SkinShapePoint> _shapePoints;

		/// <summary> Bindings that should be released when skin is changed. </summary>
		readonly CompositeDisposable _skinBindings = new CompositeDisposable();
		/// <summary>
		/// Set in OnEnable and used by the eat-zone handler, so OnEnable must run before any skin
		/// events arrive.
		/// </summary>
		PlayerAnimationComponent _anim;

		/// <summary> Getter for skin collider. </summary>
		public Collider SkinCollider { get; private set; }

		///////////////////////////////////////////////////////////////////

		/// <summary> Init behaviour. </summary>
		void OnEnable()
		{
			_info = GetComponent<PlayerInfoComponent>();
			_anim = GetComponent<PlayerAnimationComponent>();
		}

		/// <summary> Deinit behaviour. </summary>
		void OnDisable()
		{
			// Drops the skin event and fall-check subscriptions; OnSetSkin must be called again
			// after re-enabling.
			_skinBindings.Clear();
		}

		/// <summary> Setup collisions for new skin. Should be called after skin setuped. </summary>
		public void OnSetSkin(SkinComponent skin)
		{
			// Only the first child of the skin is searched, so the skin prefab must keep its
			// collider there or SkinCollider is null.
			SkinCollider = skin.transform.GetChild(0).GetComponent<Collider>();

			// Clear.
			_skinBindings.Clear();

			// Watch skin changes.
			skin
				.OnFoodEntersMouthRx
				.Subscribe(OnFoodEntersMouth)
				.AddTo(_skinBindings);

			// Food is added to FoodInMouth before any checks, so the list also holds inactive or
			// too-high-level food.
			skin
				.OnFoodExitsMouthRx
				.Subscribe(OnFoodExitsMouth)
				.AddTo(_skinBindings);

			skin
				.OnPlayerEntersMouthRx
				.Subscribe(OnPlayerEntersMouth)
				.AddTo(_skinBindings);

			skin
				.OnPlayerExitsMouthRx
				.Subscribe(OnPlayerExitsMouth)
				.AddTo(_skinBindings);

			skin
				.OnPlayerEntersPotentialEatZoneRx
				.Subscribe(OnPlayerEntersPotentialEatZone)
				.AddTo(_skinBindings);

			skin
				.OnPlayerExitsPotentialEatZoneRx
				.Subscribe(OnPlayerExitsPotentialEatZone)
				.AddTo(_skinBindings);

			skin
				.OnPlayerStaysInPotentialEatZoneRx
				.Subscribe(OnPlayerStaysInPotentialEatZone)
				.AddTo(_skinBindings);

			// Init shapes.
			var shapes = GetComponentsInChildren<SkinShapePoint>();
			// First throws if no shape point is marked as center, so every skin needs exactly one
			// such point among the children.
			_centerPoint = shapes.First(p => p.IsCenter);
			_shapePoints = shapes.Where(p => !p.IsCenter).ToList();

			// Continuously monitor fall.
			Observable
				.IntervalFrame(2)
				.Where(a => _info.IsAlive.Value)
				.Subscribe(a =>
				{
					// Runs every second frame and only while alive, so a dead player never changes
					// fall state.
					CheckFalling();
				})
				.AddTo(_skinBindings);
		}

		/// <summary> Handler of food entering into the mouth. </summary>
		void OnFoodEntersMouth(FoodInfoComponent food)
		{
			// Save to mouth list.
			_info.FoodInMouth.Add(food);

			// Not active.
			if (!food.gameObject.activeSelf)
				return;

			// Not non-magnetic.
			if (!food.IsNonMagnetic)
				return;

			// Cannot be eaten.
			if (_info.Level.Value < food.Level)
				return;

			// Disable collisions with non-magnetic food.
			food.Colliders.ForEach(c => c.isTrigger = true);
			// Making the food a trigger with no obstacle lets the mouth pass through it; the exit
			// handler reverses the same steps.
			food.NavMeshObstacles.ForEach(o => o.enabled = false);

			// Rigidbody is kinematic already.
			if (food.HasKinameticRB)
				return;

			// Food whose body was kinematic from the start is skipped here and in the exit
			// handler, so exit never makes it dynamic.
			food.Rigidbody.isKinematic = true;
		}

		/// <summary> Handler of food exiting of mouth. </summary>
		void OnFoodExitsMouth(FoodInfoComponent food)
		{
			// Remove from mouth list.
			_info.FoodInMouth.Remove(food);

			// Not active.
			if (!food.gameObject.activeSelf)
				return;

			// Not non-magnetic.
			if (!food.IsNonMagnetic)
				return;

			// Enable collisions with non-magnetic food again.
			food.Colliders.ForEach(c => c.isTrigger = false);
			food.NavMeshObstacles.ForEach(o => o.enabled = true);

			// Rigidbody is kinematic already.
			if (food.HasKinameticRB)
				return;

			// The exit handler has no level check, so it also restores food that entry left
			// untouched because it was too high a level.
			food.Rigidbody.isKinematic = false;
		}

		/// <summary> Handler of any player entering into the mouth. </summary>
		void OnPlayerEntersMouth(PlayerInfoComponent player)
		{
		}

		/// <summary> Handler of any player exiting of mouth. </summary>
		void OnPlayerExitsMouth(PlayerInfoComponent player)
		{
		}

		/// <summary> Handler of player entering in own potential eat zone. </summary>
		void OnPlayerEntersPotentialEatZone(PlayerInfoComponent player)
		{
		}

		/// <summary> Handler of player in own potential eat zone. </summary>
		void OnPlayerStaysInPotentialEatZone(PlayerInfoComponent player)
		{
			// Only the attack animation plays here; eating itself is decided elsewhere.
			if (PlayerEatingSystem.CanEat(_info, player))
				_anim.PlayAttackAnimation();
		}

		/// <summary> Handler of player exiting of own potential eat zone. </summary>
		void OnPlayerExitsPotentialEatZone(PlayerInfoComponent player)
		{
		}

		/// <summary> Check falling. </summary>
		void CheckFalling()
		{
			// Raycast the center point first.
			if (_centerPoint.DoRaycast())
			{
				// Process surface points.
				_shapePoints.ForEach(p => p.DoRaycast());

				// Fall need check, enable gravity.
				if (_shapePoints.Count(p => p.CanFall) >= 3)
					SetPlayerToFall();

				// No fall or 1-2 penalty points, remove gravity.
				else
					ResetFallState();
			}
			// Center point outside the ground, remove gravity.
			else
				ResetFallState();

			///////////////////

			// Pull self-player back to ground.
			if (_info.IsSelf.Value && !_info.IsFalling.Value && Mathf.Abs(_info.transform.position.y) > 0.1f)
			{
				// Y must be unfrozen before the position is moved, then frozen again at zero
				// height.
				_info.Rigidbody.Value.constraints = RigidbodyConstraints.None;
				_info.Rigidbody.Value.transform.position = new Vector3(_info.Rigidbody.Value.transform.position.x, 0f, _info.Rigidbody.Value.transform.position.z);
				_info.Rigidbody.Value.constraints = 
					RigidbodyConstraints.FreezeRotationX | 
					RigidbodyConstraints.FreezeRotationZ |
					RigidbodyConstraints.FreezePositionY;
			}
		}

		/// <summary> Start player falling. </summary>
		void SetPlayerToFall()
		{
			// Guard keeps gravity and bot state from being set up again on each check while
			// already falling.
			if (_info.IsFalling.Value)
				return;

			// Update state.
			_info.IsFalling.Value = true;

			// Start gravity.
			_info.GetComponent<CustomGravityComponent>().enabled = true;
			_info.Rigidbody.Value.constraints = RigidbodyConstraints.None;

			// If bot.
			if (!_info.IsSelf.Value)
			{
				// Disable nav.
				_info.GetComponent<NavMeshAgent>().enabled = false;

				// Behaviour preparations.
				_info.GetComponent<BotAiComponent>().SetFall();
			}
		}

		/// <summary> Stop player falling. </summary>
		void ResetFallState()
		{
			// Without this guard every non-falling check would snap Y to zero and reset bot AI to
			// idle.
			if (!_info.IsFalling.Value)
				return;

			// Update state.
			_info.IsFalling.Value = false;

			// Stop gravity.
			_info.GetComponent<CustomGravityComponent>().enabled = false;
			// Snapping to zero height assumes the ground plane is at y = 0, as the self-player
			// pull-back does.
			_info.Rigidbody.Value.transform.position = new Vector3(_info.Rigidbody.Value.transform.position.x, 0f, _info.Rigidbody.Value.transform.position.z);
			_info.Rigidbody.Value.constraints =
				RigidbodyConstraints.FreezeRotationX |
				RigidbodyConstraints.FreezeRotationZ |
				RigidbodyConstraints.FreezePositionY;

			// If bot.
			if (!_info.IsSelf.Value)
			{
				// Reenable nav.
				_info.GetComponent<NavMeshAgent>().enabled = true;

				// Behaviour preparations.
				_info.GetComponent<BotAiComponent>().SetIdle();
			}
		}
	}
}
