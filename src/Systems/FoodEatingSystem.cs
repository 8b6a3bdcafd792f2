/*
 * Lets each alive player eat food that is close enough and at or below their level. Players are
 * split into three fixed portions, and a coroutine checks one portion per frame. Eating marks the
 * food dead at once; magnetic food is then pulled toward the player each frame before points and
 * effects are applied in OnEaten. Non-magnetic food goes straight to OnEaten.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SyvaNix.SomethingIO.Managers;
using UnityEngine;
using Common;
using UniRx;

#pragma warning disable 162 // unreachable code

namespace SyvaNix.SomethingIO.Systems
{
    using Components;

    public class FoodEatingSystem : MonoBehaviour
    {
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        private readonly CompositeDisposable _foodDisappearAnim = new CompositeDisposable();
        
        private CMatchManager _matchManager;
        private CPlayerManager _playerManager;
        private CEffectsManager _effectsManager;
        private CConfig _config;
        private CMapManager _map;
        private CAudio _audio;
        
        private void OnEnable()
        {
            _matchManager = App.IngameVisibleOnly.Resolve<CMatchManager>();
            _playerManager = App.Common.Resolve<CPlayerManager>();
            _config = App.Common.Resolve<CConfig>();
            _map = App.Common.Resolve<CMapManager>();
            _audio = App.Common.Resolve<CAudio>();
            _effectsManager = App.Common.Resolve<CEffectsManager>();
      
            // The coroutine is started by name.
            StartCoroutine("UpdatePlayers");
            
        }

        IEnumerator UpdatePlayers()
        {
            // Portion sizes are taken once from the player count, for example 10 players give 3,
            // 10 - 6 = 4 and 10 - 3 - 4 = 3; with fewer than three players the first portion takes
            // everyone. Players added later are not in any portion.
            var firstPlayersPortionCount = _matchManager.AllPlayers.Count / 3;
            if (firstPlayersPortionCount == 0) firstPlayersPortionCount = _matchManager.AllPlayers.Count;
            var secondPlayersPortionCount = _matchManager.AllPlayers.Count - firstPlayersPortionCount * 2;
            var thirdPlayersPortionCount = _matchManager.AllPlayers.Count - firstPlayersPortionCount - secondPlayersPortionCount;
        
            var firstPlayersPortion = new List<PlayerInfoComponent>();
            var secondPlayersPortion= new List<PlayerInfoComponent>();
            var thirdPlayersPortion= new List<PlayerInfoComponent>();
        
            firstPlayersPortionCount.Every(i => firstPlayersPortion.Add(_matchManager.AllPlayers[i]));
            secondPlayersPortionCount.Every(i => secondPlayersPortion.Add(_matchManager.AllPlayers[firstPlayersPortionCount + i]));
            thirdPlayersPortionCount.Every(i => thirdPlayersPortion.Add(_matchManager.AllPlayers[firstPlayersPortionCount + secondPlayersPortionCount + i]));
        
            // Each portion gets its own frame, so any one player is checked every third frame; the
            // loop ends at the next resumption after the component is disabled.
            while (enabled)
            {
                firstPlayersPortion.ForEach(CheckFoodForPlayer);
                yield return null;
                secondPlayersPortion.ForEach(CheckFoodForPlayer);
                yield return null;
                thirdPlayersPortion.ForEach(CheckFoodForPlayer);
                yield return null;
            }
        }

        private void OnDisable()
        {
            _lifetimeDisposables.Clear();
            _foodDisappearAnim.Clear();
        }

        private void CheckFoodForPlayer(PlayerInfoComponent player)
        {
            if (!player.IsAlive.Value) return;
            if (player.IsVisible.Value)
            {
                // The loop body runs once, with i equal to 0, so only the storage entry under key
                // 0 is scanned.
                for (var i = 0; i >= 0; --i)
                {
                    if (_matchManager.FoodStorage.TryGetValue(i, out var foods))
                    {
                        foreach (var f in foods)
                        {
                            if (f.IsAlive.Value && f.gameObject.activeInHierarchy && CanEatNoRb(player, f))
                                Eat(player, f);
                        }
                    }
                }

                // Non-magnetic food in the mouth still needs the distance check, while magnetic
                // food there only needs the level check.
                player.FoodInMouth.ForEach(f => {
                    if (!f.IsAlive.Value || !f.gameObject.activeInHierarchy) return;
                    if (f.IsNonMagnetic){
                        if (CanEatNoRb(player, f))
                            Eat(player, f);
                    }
                    else{
                        if (CanEat(player, f))
                            Eat(player, f);
                    }
                });
            }
            else
            {
                // Players that are not visible only test the one food target their AI has picked.
                var ai = player.BotAI.Value;
                if (ai == null || ai.OptimalFoodTarget == null) return;
                if (CanEatNoRb(player, ai.OptimalFoodTarget))
                    Eat(player, ai.OptimalFoodTarget);
            }
        }

        private bool CanEatNoRb(PlayerInfoComponent player, FoodInfoComponent food)
        {
            if (player.Level.Value < food.Level) return false;
            // For example, SizeCoeff 2 and PlayerUnitsRadius 1.5 give a reach of 0.2 + 3 = 3.2,
            // compared as 10.24 against the squared plane distance.
            var range = 0.2f + player.SizeCoeff.Value * _config.Core.PlayerUnitsRadius;
            return Utils.PlaneDistSquared(player.transform.position, food.transform.position) <= range * range;
        }

        private bool CanEat(PlayerInfoComponent player, FoodInfoComponent food)
        {
            return player.Level.Value >= food.Level;
        }

        private void Eat(PlayerInfoComponent player, FoodInfoComponent food)
        {
            // Clearing IsAlive first makes every later check skip this food, so it cannot be eaten
            // twice while it is still moving or visible.
            food.IsAlive.Value = false;
            food.Colliders.ForEach(c => c.enabled = false);
            food.NavMeshObstacles.ForEach(o => o.enabled = false);
            // Kinematic keeps physics from moving the food while the pull below sets its position.
            if(food.Rigidbody != null) food.Rigidbody.isKinematic = true;

            if (food.IsHuman)
                _effectsManager.SpawnEatHuman.Execute(Tuple.Create(food.transform.position + Vector3.up, Quaternion.identity, Vector3.one * 2f));
            else
                _effectsManager.SpawnEatFood.Execute(Tuple.Create(food.transform.position + Vector3.up, Quaternion.identity, Vector3.one));
            
            if(food.IsNonMagnetic){
                OnEaten(player, food);
                return;
            }
          
            // Runs each frame until the positions are within 1 of each other, then calls OnEaten.
            // The lerp factor is speed divided by plane distance times deltaTime, so the step is
            // about speed times deltaTime: speed 5, distance 10 and dt 0.02 give t 0.01 and a move
            // of 0.1. Clearing _foodDisappearAnim on disable ends these pulls before they
            // complete.
            Observable.EveryUpdate()
                      .TakeWhile(a => !player.transform.position.ApproxEq(food.transform.position, 1f))
                      .DoOnCompleted(() => OnEaten(player, food))
                      .Subscribe(__ => {
                                     food.transform.position = Vector3.Lerp(
                                         food.transform.position,
                                         player.transform.position,
                                         _config.Core.FoodMagneticSpeed / Vector2.Distance(food.transform.position.GetXZ(), player.transform.position.GetXZ()) * Time.deltaTime);
                                 })
                      .AddTo(_foodDisappearAnim);
        }

        /// <summary>
        /// Hides the food, adds its points and one eaten item to the player, and applies poison or
        /// speed boost. Vibration, sounds and match stats follow only for the local player.
        /// </summary>
        private void OnEaten(PlayerInfoComponent player, FoodInfoComponent food)
        {
            food.gameObject.SetActive(false);
            
            player.Points.Value += food.Points;
            player.FoodEaten.Value += 1;
            
            App.Common.Resolve<CPlayFabManager>().Statistics.UpdateStatValue(Cloud.StatisticNameEnum.Total_EatenFood, 1);
            
            if (food.IsPoisoned) 
                PoisonSystem.TrySetPoisoned(player);
            if (food.IsSpeedBoost) 
                SpeedBoostSystem.SetBoosted(player);
            
            if (player.IsSelf.Value)
            {
                VibrationManager.Vibrate(food.VibrationType);
                if (food.DoesMakeSound) _audio.OnEatFood.Execute();

                if (food.IsPoisoned)
                {
                    _audio.OnEatPoison.Execute();
                    App.IngameVisibleOnly.Resolve<CMatchManager>().MatchStats.HitPoison += 1;
                }
                if (food.IsSpeedBoost)
                {
                    _audio.OnEatBooster.Execute();
                    App.IngameVisibleOnly.Resolve<CMatchManager>().MatchStats.EatEnergy += 1;
                }
            }
        }
    }
}
