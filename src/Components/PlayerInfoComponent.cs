/*
 * Holds a player's state as public reactive properties and plain fields that the player's other
 * components read and write directly. The collisions component reads IsAlive to gate its fall
 * check every two frames, sets IsFalling as ground raycasts change, and branches on IsSelf to
 * treat the self-player and bots differently.
 */
using System.Collections.Generic;
using SyvaNix.SomethingIO.Systems;
using UnityEngine;
using UniRx;
using UnityEngine.AI;


namespace SyvaNix.SomethingIO.Components
{
	/// <summary> Contains all info about player. </summary>
	public class PlayerInfoComponent : MonoBehaviour
	{
		public int Id;
		public BoolReactiveProperty IsSelf = new BoolReactiveProperty();
		public StringReactiveProperty Name = new StringReactiveProperty();
		public StringReactiveProperty CrestId = new StringReactiveProperty();

		/// <summary>
		/// Compared with each food's Level: food above this level keeps its solid colliders when it
		/// enters the mouth.
		/// </summary>
		public IntReactiveProperty Level = new IntReactiveProperty(0);
		public IntReactiveProperty Points = new IntReactiveProperty(0);
		public IntReactiveProperty FoodEaten = new IntReactiveProperty();
		public FloatReactiveProperty SizeCoeff = new FloatReactiveProperty(1);
		/// <summary>
		/// Starts true. While it is false, the periodic fall check skips, so IsFalling keeps its
		/// last value.
		/// </summary>
		public BoolReactiveProperty IsAlive = new BoolReactiveProperty(true);
		/// <summary>
		/// The collisions component changes this only in its start-fall and stop-fall steps, which
		/// return early when it already holds the target value, so subscribers see one change per
		/// transition.
		/// </summary>
		public BoolReactiveProperty IsFalling = new BoolReactiveProperty(false);
		public BoolReactiveProperty IsUnderfloor = new BoolReactiveProperty(false);

		public BoolReactiveProperty IsPoisoned = new BoolReactiveProperty();
		public BoolReactiveProperty IsOnFire = new BoolReactiveProperty();
		public BoolReactiveProperty IsSlowedByFog = new BoolReactiveProperty();
		public BoolReactiveProperty IsSpeedBoosted = new BoolReactiveProperty();

		public FloatReactiveProperty SpeedBoostedTimestamp = new FloatReactiveProperty();
		public FloatReactiveProperty PoisonedTimestamp = new FloatReactiveProperty();
		public FloatReactiveProperty OnFireTimestamp = new FloatReactiveProperty();
		public FloatReactiveProperty SpeedMultiplier = new FloatReactiveProperty();

		public ReactiveProperty<SkinTypes> SkinType = new ReactiveProperty<SkinTypes>();
		/// <summary>
		/// A plain list, not reactive. Food is added on mouth entry before any check, so it also
		/// holds inactive or too-high-level food; duplicate entries are kept, and each exit removes
		/// one.
		/// </summary>
		public List<FoodInfoComponent> FoodInMouth = new List<FoodInfoComponent>();

		public ReactiveProperty<PlayerViewComponent> View = new ReactiveProperty<PlayerViewComponent>();
		public ReactiveProperty<PlayerInfoDisplayComponent> InfoDisplay = new ReactiveProperty<PlayerInfoDisplayComponent>();
		public ReactiveProperty<PlayerAnimationComponent> Animations = new ReactiveProperty<PlayerAnimationComponent>();
		public ReactiveProperty<PlayerCollisionsComponent> Collisions = new ReactiveProperty<PlayerCollisionsComponent>();
		public ReactiveProperty<IMoveComponent> Move = new ReactiveProperty<IMoveComponent>();
		public ReactiveProperty<BotAiComponent> BotAI = new ReactiveProperty<BotAiComponent>();
		/// <summary>
		/// Value must be set before the fall check runs, since falling and landing change its
		/// constraints and position.
		/// </summary>
		public ReactiveProperty<Rigidbody> Rigidbody = new ReactiveProperty<Rigidbody>();
		public ReactiveProperty<SkinComponent> Skin = new ReactiveProperty<SkinComponent>();
		public ReactiveProperty<SkinStage> CurrentSkinStage = new ReactiveProperty<SkinStage>();
		public BoolReactiveProperty IsVisible = new BoolReactiveProperty();
	}
}
