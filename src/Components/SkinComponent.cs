/*
 * Shows one skin stage at a time and turns the trigger events of that stage's mouth and potential
 * eat zone colliders into reactive commands. SetStage hides all stages, activates the chosen one
 * and rebinds the colliders, dropping the bindings of the previous stage. Objects are sorted by
 * the components on their attached Rigidbody: food or players for the mouth, players only for the
 * eat zone. Instances marked for UI show stages but bind no colliders.
 */
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Serialization;

namespace SyvaNix.SomethingIO.Components {
  public class SkinComponent : MonoBehaviour {
    [SerializeField, FormerlySerializedAs("_skinSteps")]
    private List<SkinStage> _skinStages;

    private SkinStage _currentSkinStage;
    private bool _isInstanceForMenu;

    public int StepsCount => _skinStages.Count;

    public Transform EatingEffectsAnchor;


    /// <summary>
    /// Each command fires with the component found on the colliding body's Rigidbody.
    /// </summary>
    public ReactiveCommand<FoodInfoComponent> OnFoodEntersMouthRx = new ReactiveCommand<FoodInfoComponent>();
    public ReactiveCommand<FoodInfoComponent> OnFoodExitsMouthRx = new ReactiveCommand<FoodInfoComponent>();

    public ReactiveCommand<PlayerInfoComponent> OnPlayerEntersMouthRx = new ReactiveCommand<PlayerInfoComponent>();
    public ReactiveCommand<PlayerInfoComponent> OnPlayerExitsMouthRx = new ReactiveCommand<PlayerInfoComponent>();

    public ReactiveCommand<PlayerInfoComponent> OnPlayerEntersPotentialEatZoneRx =
      new ReactiveCommand<PlayerInfoComponent>();

    public ReactiveCommand<PlayerInfoComponent> OnPlayerExitsPotentialEatZoneRx =
      new ReactiveCommand<PlayerInfoComponent>();

    public ReactiveCommand<PlayerInfoComponent> OnPlayerStaysInPotentialEatZoneRx =
      new ReactiveCommand<PlayerInfoComponent>();


    private readonly CompositeDisposable _stageBindings = new CompositeDisposable();

    /// <summary>
    /// MarkAsForUI must run before this for a menu instance to keep its stages visible.
    /// </summary>
    private void OnEnable() {
      if (_isInstanceForMenu) return;

      _skinStages.ForEach(s => { s.gameObject.SetActive(false); });
    }

    /// <summary>
    /// Re-enabling does not restore the bindings; SetStage must be called again.
    /// </summary>
    private void OnDisable() {
      _stageBindings.Clear();
    }

    /// <summary>
    /// i runs from 0 to StepsCount - 1; e.g. with three stages SetStage(2) shows only the third.
    /// Bindings are cleared before the menu check, so menu instances never keep stale
    /// subscriptions.
    /// </summary>
    public void SetStage(int i) {
      _skinStages.ForEach(s => { s.gameObject.SetActive(false); });

      _currentSkinStage = _skinStages[i];
      _currentSkinStage.gameObject.SetActive(true);

      _stageBindings.Clear();

      if (_isInstanceForMenu) return;

      _currentSkinStage.MouthCollider.OnTriggerEnterAsObservable()
                       .Subscribe(OnObjectEntersMouth)
                       .AddTo(_stageBindings);

      _currentSkinStage.MouthCollider.OnTriggerExitAsObservable()
                       .Subscribe(OnObjectExitsMouth)
                       .AddTo(_stageBindings);

      _currentSkinStage.PotentialEatZoneCollider.OnTriggerEnterAsObservable()
                       .Subscribe(OnObjectEntersPotentialEatZone)
                       .AddTo(_stageBindings);

      _currentSkinStage.PotentialEatZoneCollider.OnTriggerExitAsObservable()
                       .Subscribe(OnObjectExitsPotentialEatZone)
                       .AddTo(_stageBindings);

      // Stay events repeat each physics step for every collider inside the zone.
      _currentSkinStage.PotentialEatZoneCollider.OnTriggerStayAsObservable()
                       .Subscribe(OnObjectStaysInPotentialEatZone)
                       .AddTo(_stageBindings);
    }

    public SkinStage GetCurrentStage() =>
        _currentSkinStage;

    public void MarkAsForUI() =>
        _isInstanceForMenu = true;

    /// <summary>
    /// Food is checked first, so a body carrying both food and player components reports only as
    /// food.
    /// </summary>
    private void OnObjectEntersMouth(Collider obj) {
      var foodComponent = obj.attachedRigidbody?.GetComponent<FoodInfoComponent>();
      if (foodComponent != null) {
        OnFoodEntersMouthRx.Execute(foodComponent);
        return;
      }

      var playerComponent = obj.attachedRigidbody?.GetComponent<PlayerInfoComponent>();
      if (playerComponent != null) {
        OnPlayerEntersMouthRx.Execute(playerComponent);
        return;
      }
    }

    /// <summary>
    /// The exit checks mirror the enter order, so each body leaves through the same command it
    /// entered by.
    /// </summary>
    private void OnObjectExitsMouth(Collider obj) {
      var foodComponent = obj.attachedRigidbody?.GetComponent<FoodInfoComponent>();
      if (foodComponent != null) {
        OnFoodExitsMouthRx.Execute(foodComponent);
        return;
      }

      var playerComponent = obj.attachedRigidbody?.GetComponent<PlayerInfoComponent>();
      if (playerComponent != null) {
        OnPlayerExitsMouthRx.Execute(playerComponent);
        return;
      }
    }

    /// <summary>
    /// Only players count in the eat zone; food and colliders without a Rigidbody are ignored.
    /// </summary>
    private void OnObjectEntersPotentialEatZone(Collider obj) {
      var playerComponent = obj.attachedRigidbody?.GetComponent<PlayerInfoComponent>();
      if (playerComponent != null) {
        OnPlayerEntersPotentialEatZoneRx.Execute(playerComponent);
        return;
      }
    }

    private void OnObjectExitsPotentialEatZone(Collider obj) {
      var playerComponent = obj.attachedRigidbody?.GetComponent<PlayerInfoComponent>();
      if (playerComponent != null) {
        OnPlayerExitsPotentialEatZoneRx.Execute(playerComponent);
        return;
      }
    }

    private void OnObjectStaysInPotentialEatZone(Collider obj) {
      var playerComponent = obj.attachedRigidbody?.GetComponent<PlayerInfoComponent>();
      if (playerComponent != null) {
        OnPlayerStaysInPotentialEatZoneRx.Execute(playerComponent);
        return;
      }
    }
  }
}
