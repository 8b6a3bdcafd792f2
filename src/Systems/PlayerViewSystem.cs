/*
 * Wires each match player's reactive state to that player's view, info display, movement,
 * collision and animation components, so that changes to skin, level, life, status effects and
 * visibility reach them. OnEnable waits for the match manager and resolves the other services. It
 * keeps the players config current from the config stream, then waits one frame before
 * InitBindings subscribes for every player. All subscriptions share one CompositeDisposable, which
 * OnDisable clears. After a skin change, the level handler re-sends several status values so that
 * the new skin stage takes them up.
 */
using System;
using SyvaNix;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Systems
{
    public class PlayerViewSystem : MonoBehaviour
    {
        /// <summary>
        /// Clear ends every subscription made here but leaves the container usable, so a later
        /// OnEnable can add to it again.
        /// </summary>
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        
        private CMatchManager _matchManager;
        private CPlayerManager _playerManager;
        private CObjectManager _objectManager;
        private CConfig _config;
        private CUserDataManager _userData;
        private PlayerConfig _playersConfig;
        
        private async void OnEnable()
        {
            _matchManager = await App.IngameVisibleOnly.ResolveAsync<CMatchManager>();
            
            _playerManager = App.Common.Resolve<CPlayerManager>();
            _objectManager = App.Common.Resolve<CObjectManager>();
            _userData = App.Common.Resolve<CUserDataManager>();
            _config = App.Common.Resolve<CConfig>();
            // The level handler reads _playersConfig, so it relies on this subscription having
            // delivered a config before any level value is handled.
            _config.CoreRx.Subscribe(val => _playersConfig = val.PlayersConfig).AddTo(_lifetimeDisposables);
            // Binding is delayed by one frame after all services are resolved.
            await Observable.IntervalFrame(1).First();
            InitBindings();
        }
        private void OnDisable()
        {
            _lifetimeDisposables.Clear();
        }
        
        private void InitBindings()
        {
            _matchManager.AllPlayers.ForEach(p =>
            {
                var move = p.Move.Value;
                var collisions = p.Collisions.Value;
                var view = p.View.Value;
                var displayInfo = p.InfoDisplay.Value;
                var animations = p.Animations.Value;

                // Own and other players are set up differently before any subscription runs,
                // because UniRx reactive properties push their current value as soon as they are
                // subscribed.
                if (p.IsSelf.Value)
                {
                    view.InitAsSelf();
                    displayInfo.InitAsSelf();
                }
                else
                {
                    view.InitAsOther();
                    displayInfo.InitAsOther();
                }

                // For each skin type, finds the matching view skin entry and the skin component,
                // stores the component on the player, and passes it to the view, collisions and
                // info display. List.Find yields null when no entry matches.
                p.SkinType.Subscribe(skinType =>
                {
                    var viewSkinData = _config.View.Skins.Find(x => x.Type == skinType);
                    var skinComp = _objectManager.GetSkin(skinType);

                    p.Skin.Value = skinComp;
                    view.SetSkin(viewSkinData, skinComp);
                    collisions.OnSetSkin(skinComp);
                    displayInfo.OnSetSkin(skinComp);

                }).AddTo(_lifetimeDisposables);
                
                p.Name.Subscribe(playerName => displayInfo.SetName(playerName)).AddTo(_lifetimeDisposables);
                
                p.CrestId.Subscribe(crestId => displayInfo.SetCrest(crestId)).AddTo(_lifetimeDisposables);
                
                // Level indexes Levels directly, so it must stay inside that array. Mass grows
                // linearly: with BaseMass 1, MassStep 0.5 and level 2 it is 2. Angular drag is 0.8
                // plus level/3.5, so level 7 gives 2.8.
                p.Level.Subscribe(level =>
                {
                    var currentLevelConfig = _playersConfig.Levels[level];
                    p.SizeCoeff.Value = currentLevelConfig.SizeCoeff;
                    p.Rigidbody.Value.mass = _playersConfig.BaseMass + _playersConfig.MassStep * level;
                    p.Rigidbody.Value.angularDrag = 0.8f + level / 3.5f;

                    view.SetLevel(level, p.SizeCoeff.Value, out bool skinChaged);
                    displayInfo.SetLevel(level, p.SizeCoeff.Value);
                
                    move.SetRotationSpeed(_playersConfig.BaseRotationSpeed * currentLevelConfig.RotationSpeedCoeff);

                    // Bots use the bot base speed and get a NavMeshAgent radius scaled by the
                    // level's size coefficient, while the own player uses the player base speed.
                    if (!p.IsSelf.Value)
                    {
                        move.SetMoveSpeed(_playersConfig.BaseBotMoveSpeed * currentLevelConfig.MoveSpeedCoeff);
                        p.GetComponent<UnityEngine.AI.NavMeshAgent>().radius = _config.Core.PlayerUnitsRadius * currentLevelConfig.SizeCoeff;
                    }
                    else
                    {
                        move.SetMoveSpeed(_playersConfig.BaseMoveSpeed * currentLevelConfig.MoveSpeedCoeff);
                    }

                    // When the view reports a skin change, the new stage is stored and animations
                    // are told. Then moving, poison, boost, fire, fog and speed multiplier are
                    // re-emitted with unchanged values, so their handlers apply them again to the
                    // new stage. Setting CurrentSkinStage also triggers the visibility binding
                    // below.
                    if (skinChaged)
                    {
                        p.CurrentSkinStage.Value = p.Skin.Value.GetCurrentStage();
                        animations.OnSkinStageChanged(p.CurrentSkinStage.Value);
                        move.IsMoving.SetValueAndForceNotify(move.IsMoving.Value);
                        p.IsPoisoned.SetValueAndForceNotify(p.IsPoisoned.Value);
                        p.IsSpeedBoosted.SetValueAndForceNotify(p.IsSpeedBoosted.Value);
                        p.IsOnFire.SetValueAndForceNotify(p.IsOnFire.Value);
                        p.IsSlowedByFog.SetValueAndForceNotify(p.IsSlowedByFog.Value);
                        p.SpeedMultiplier.SetValueAndForceNotify(p.SpeedMultiplier.Value);
                    }
                }).AddTo(_lifetimeDisposables);
                
                move.IsMoving.Subscribe(isMoving =>
                {
                    if (isMoving)
                    {
                        animations.OnStartWalk();
                    }
                    else
                    {
                        animations.OnStartStay();
                    }
                    
                }).AddTo(_lifetimeDisposables);

                p.IsAlive.Subscribe(isAlive =>
                {
                    if (isAlive)
                    {
                        view.SetAlive();
                        displayInfo.SetAlive();
                        // On revive, the fog flag is re-emitted so the view applies the fog or
                        // bubble effect again.
                        p.IsSlowedByFog.SetValueAndForceNotify(p.IsSlowedByFog.Value);
                    }
                    else
                    {
                        view.SetDead();
                        displayInfo.SetDead();
                    }
                    
                }).AddTo(_lifetimeDisposables);
            
                p.Points.Subscribe(points =>
                {
                    displayInfo.ShowProgress(points);
                    displayInfo.ShowPopupText(points);
                
                }).AddTo(_lifetimeDisposables);
                
                p.IsPoisoned.Subscribe(isPoisoned =>
                {
                    view.SetPoisoned(isPoisoned);
                    
                }).AddTo(_lifetimeDisposables);

                p.IsOnFire.Subscribe(isOnFire =>
                {
                    view.SetOnFire(isOnFire);

                }).AddTo(_lifetimeDisposables);
                
                p.SpeedMultiplier.Subscribe(val =>
                {
                    move.SetSpeedMultiplier(p.SpeedMultiplier.Value);
                    animations.OnSetSpeedMultiplier(p.SpeedMultiplier.Value);
                
                }).AddTo(_lifetimeDisposables);
                
                p.IsSpeedBoosted.Subscribe(isBoosted =>
                {
                    view.OnSpeedBoosted(isBoosted);
                
                }).AddTo(_lifetimeDisposables);

                // On the GameSimpleCollisions map the flag drives the fog effect, and on any other
                // map the same flag shows bubbles.
                p.IsSlowedByFog.Subscribe(val =>
                {
                    if (_userData.SelectedMap.Value == Scenes.GameSimpleCollisions)
                    {
                        view.OnAffectedByFog(val);
                        return;
                    }
                    
                    view.GotInBubbles(val);
                }).AddTo(_lifetimeDisposables);

                // While the player is underfloor, input is blocked and the display shows dead. The
                // torque is ±30000 about local x plus an integer from -10000 up to but not
                // including 10000 about local z. It is rotated into world space by the player's
                // rotation and applied as acceleration.
                p.IsUnderfloor.Subscribe(val =>
                {
                    move.BlockInput(val);

                    if (val)
                    {
                        displayInfo.SetDead();

                        Vector3 randomTorque = new Vector3(30000 *
                                    (UnityEngine.Random.value > 0.5f ? -1 : 1),
                                                     0,
                                                     UnityEngine.Random.Range(-10000, 10000));

                        p.Rigidbody.Value.AddTorque(p.transform.rotation * randomTorque, ForceMode.Acceleration);
                    }

                }).AddTo(_lifetimeDisposables);

                // CombineLatest fires when either visibility or skin stage changes, so a newly set
                // stage's mouth and eat-zone colliders also get the current visibility. It emits
                // only once both have a value.
                p.IsVisible.CombineLatest(p.CurrentSkinStage, (a, b) => a).Subscribe(isVisible =>
                {
                    p.CurrentSkinStage.Value.MouthCollider.enabled = isVisible;
                    p.CurrentSkinStage.Value.PotentialEatZoneCollider.enabled = isVisible;
                
                }).AddTo(_lifetimeDisposables);
                
                // The skin collider lives on the collisions component, not the stage, so it
                // follows visibility alone.
                p.IsVisible.Subscribe(val =>
                {
                    p.Collisions.Value.SkinCollider.enabled = val;
                
                }).AddTo(_lifetimeDisposables);
            });
        }
    }
}
