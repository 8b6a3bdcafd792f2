/*
 * Plays pooled particle effects on request. The contract exposes five spawn commands whose tuples
 * carry a position, a rotation and either a scale or the eater and victim sizes. On enable,
 * EffectsManager fills one queue per prefab with inactive copies parented under _effectsAnchor,
 * subscribes each command to its spawn method and registers the contract. Each spawn takes the
 * oldest instance from its queue, activates, places and plays it, then puts it back at the tail,
 * so instances are reused in rotation.
 */
using System;
using System.Collections.Generic;
using SyvaNix.SomethingIO.Components;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Managers
{
    public class CEffectsManager : Contract<CEffectsManager>
    {
        /// <summary>
        /// Item1 is the position, Item2 the rotation and Item3 the local scale applied to the
        /// effect.
        /// </summary>
        [Input]
        public readonly ReactiveCommand<Tuple<Vector3, Quaternion, Vector3>> SpawnEatFood = 
            new ReactiveCommand<Tuple<Vector3, Quaternion, Vector3>>();

        /// <summary>
        /// Item3 and Item4 go to PlayerEatenFx.Setup as eater and victim scale; the position loses
        /// its height when spawned.
        /// </summary>
        [Input]
        public readonly ReactiveCommand<Tuple<Vector3, Quaternion, float, float>> SpawnEatPlayer = 
            new ReactiveCommand<Tuple<Vector3, Quaternion, float, float>>();
        
        [Input]
        public readonly ReactiveCommand<Tuple<Vector3, Quaternion, Vector3>> SpawnPoisonSmoke = 
            new ReactiveCommand<Tuple<Vector3, Quaternion, Vector3>>();
        
        /// <summary>
        /// Takes only a position; rotation and scale stay as the pooled instance already has them.
        /// </summary>
        [Input]
        public readonly ReactiveCommand<Vector3> SpawnPetardExplosion = 
            new ReactiveCommand<Vector3>();
        
        [Input]
        public readonly ReactiveCommand<Tuple<Vector3, Quaternion, Vector3>> SpawnEatHuman = 
            new ReactiveCommand<Tuple<Vector3, Quaternion, Vector3>>();
    }

    public class EffectsManager : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem _eatFoodEffect;
        /// <summary>
        /// Pool size for food effects; it also caps how many can play at once, since a spawn beyond
        /// it restarts the oldest instance. Zero leaves the queue empty, and Dequeue then throws on
        /// the first request.
        /// </summary>
        [SerializeField]
        private int _eatFoodEffectBufferSize;
        private readonly Queue<ParticleSystem> _eatFoodEffectBuffer = new Queue<ParticleSystem>();
        
        [SerializeField]
        private PlayerEatenFx _eatPlayerEffect;
        [SerializeField]
        private int _eatPlayerEffectBufferSize;
        private readonly Queue<PlayerEatenFx> _eatPlayerEffectBuffer = new Queue<PlayerEatenFx>();
        
        [SerializeField]
        private ParticleSystem _poisonSmokeEffect;
        [SerializeField]
        private int _poisonSmokeEffectBufferSize;
        private readonly Queue<ParticleSystem> _poisonSmokeEffectBuffer = new Queue<ParticleSystem>();
        
        [SerializeField]
        private ParticleSystem _petardExplosionEffect;
        [SerializeField]
        private int _petardExplosionEffectBufferSize;
        private readonly Queue<ParticleSystem> _petardExplosionEffectBuffer = new Queue<ParticleSystem>();
        
        [SerializeField]
        private ParticleSystem _eatHumanEffect;
        [SerializeField]
        private int _eatHumanEffectBufferSize;
        private readonly Queue<ParticleSystem> _eatHumanEffectBuffer = new Queue<ParticleSystem>();

        /// <summary>
        /// Parent of every pooled instance created in OnEnable.
        /// </summary>
        [SerializeField]
        private Transform _effectsAnchor;
        
        private CEffectsManager _contract;
        
        private readonly CompositeDisposable _lifetimeDisposables =
            new CompositeDisposable();
        
        private void OnEnable()
        {
            _contract = this.Get<CEffectsManager>();

            // Every is given the size and a lambda that creates one inactive instance and enqueues
            // it; the other four pools below are filled the same way.
            _eatFoodEffectBufferSize.Every(i =>
                                           {
                                               ParticleSystem particle = Instantiate(_eatFoodEffect, _effectsAnchor);
                                               particle.gameObject.SetActive(false);
                                               _eatFoodEffectBuffer.Enqueue(particle);
                                           });
            
            _eatPlayerEffectBufferSize.Every(i =>
                                             {
                                                 PlayerEatenFx particle = Instantiate(_eatPlayerEffect, _effectsAnchor);
                                                 particle.gameObject.SetActive(false);
                                                 _eatPlayerEffectBuffer.Enqueue(particle);
                                             });
            
            _poisonSmokeEffectBufferSize.Every(i =>
                                               {
                                                   ParticleSystem particle = Instantiate(_poisonSmokeEffect, _effectsAnchor);
                                                   particle.gameObject.SetActive(false);
                                                   _poisonSmokeEffectBuffer.Enqueue(particle);
                                               });
            
            _petardExplosionEffectBufferSize.Every(i =>
                                               {
                                                   ParticleSystem particle = Instantiate(_petardExplosionEffect, _effectsAnchor);
                                                   particle.gameObject.SetActive(false);
                                                   _petardExplosionEffectBuffer.Enqueue(particle);
                                               });
            
            _eatHumanEffectBufferSize.Every(i =>
                                               {
                                                   ParticleSystem particle = Instantiate(_eatHumanEffect, _effectsAnchor);
                                                   particle.gameObject.SetActive(false);
                                                   _eatHumanEffectBuffer.Enqueue(particle);
                                               });
            
            // These subscriptions unpack the tuples by position, so changing a tuple's layout on
            // the contract needs the matching lambda changed here.
            _contract.SpawnEatFood
                .Subscribe(val => SpawnEatFoodEffect(val.Item1, val.Item2, val.Item3))
                .AddTo(_lifetimeDisposables); 
            
            _contract.SpawnEatPlayer
                .Subscribe(val => SpawnEatPlayerEffect(val.Item1, val.Item2, val.Item3, val.Item4))
                .AddTo(_lifetimeDisposables); 
            
            
            _contract.SpawnPoisonSmoke
                .Subscribe(val => SpawnPoisonSmokeEffect(val.Item1, val.Item2, val.Item3))
                .AddTo(_lifetimeDisposables); 
            
            _contract.SpawnPetardExplosion
                .Subscribe(SpawnPetardExplosion)
                .AddTo(_lifetimeDisposables); 
            
            _contract.SpawnEatHuman
                .Subscribe(val => SpawnEatHumanEffect(val.Item1, val.Item2, val.Item3))
                .AddTo(_lifetimeDisposables); 
            
            
            // Да, возможно, это не лучшее место, но пока мучаться нет возможности 2021-09-22
            App.Common.Register(_contract).AddTo(_lifetimeDisposables);
        }
        
        /// <summary>
        /// Clearing disposes the subscriptions and the registration; the pooled instances stay
        /// under _effectsAnchor.
        /// </summary>
        private void OnDisable()
        {
            _lifetimeDisposables.Clear();
        }
        
        /// <summary>
        /// With a pool of 3 holding A, B, C, three calls play A, B and C and return each to the
        /// tail; the fourth dequeues A again and restarts it even if it is still playing.
        /// </summary>
        private void SpawnEatFoodEffect(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            ParticleSystem particle = _eatFoodEffectBuffer.Dequeue();
            
            // Instances are activated on use but never deactivated here, so after a first use they
            // stay active.
            particle.gameObject.SetActive(true);
            particle.transform.position = position;
            particle.transform.rotation = rotation;
            particle.transform.localScale = scale;
            // Play(true) also starts child particle systems.
            particle.Play(true);
            
            _eatFoodEffectBuffer.Enqueue(particle);
        }
        
        private void SpawnEatPlayerEffect(Vector3 position, Quaternion rotation, float eaterScale, float victimScale)
        {
            PlayerEatenFx particle = _eatPlayerEffectBuffer.Dequeue();
            
            particle.gameObject.SetActive(true);
            // Height is forced to 0.5 whatever the caller sent, while x and z are kept; position
            // is a copy, so the caller's vector is unchanged.
            position.y = 0.5f;
            particle.transform.position = position;
            particle.transform.rotation = rotation;
            // Setup receives both scales before the effect is played, on each reuse of the
            // instance.
            particle.Setup(eaterScale, victimScale);
            particle.Effect.Play(true);
            
            _eatPlayerEffectBuffer.Enqueue(particle);
        }
        
        private void SpawnPoisonSmokeEffect(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            ParticleSystem particle = _poisonSmokeEffectBuffer.Dequeue();
            
            particle.gameObject.SetActive(true);
            particle.transform.position = position;
            particle.transform.rotation = rotation;
            particle.transform.localScale = scale;
            particle.Play(true);
            
            _poisonSmokeEffectBuffer.Enqueue(particle);
        }
        
        /// <summary>
        /// Rotation and scale are never set here, so the explosion keeps the values the instance
        /// was created with.
        /// </summary>
        private void SpawnPetardExplosion(Vector3 position)
        {
            ParticleSystem particle = _petardExplosionEffectBuffer.Dequeue();
            
            particle.gameObject.SetActive(true);
            particle.transform.position = position;
            particle.Play(true);
            
            _petardExplosionEffectBuffer.Enqueue(particle);
        }
        
        /// <summary>
        /// Like the food and smoke spawns, scale is set as localScale, so it combines with
        /// _effectsAnchor's own scale.
        /// </summary>
        private void SpawnEatHumanEffect(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            ParticleSystem particle = _eatHumanEffectBuffer.Dequeue();
            
            particle.gameObject.SetActive(true);
            particle.transform.position = position;
            particle.transform.rotation = rotation;
            particle.transform.localScale = scale;
            particle.Play(true);
            
            _eatHumanEffectBuffer.Enqueue(particle);
        }
    }
}
