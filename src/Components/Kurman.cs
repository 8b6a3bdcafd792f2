/*
 * Drives a NavMesh creature that wanders to random map points, flees when a player able to eat it
 * comes near, and falls over after fleeing for a while. OnEnable resolves the match and map
 * managers, then InitBindings starts a 0.06 s scan that refills the list of threatening players,
 * plus three per-frame subscriptions of which only the one matching _state acts. The Set methods
 * switch state, agent speed, animation multiplier and destination, and the Update methods read the
 * threat list and the animator state to choose the next transition. Every subscription goes into
 * one CompositeDisposable that OnDisable clears, and losing IsAlive disables the component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App;
using Common;
using UniRx;
using UnityEngine;
using UnityEngine.AI;
using SyvaNix.SomethingIO.Managers;

namespace SyvaNix.SomethingIO.Components
{
    public class Kurman : MonoBehaviour
    {
        [SerializeField] private float _walkSpeed;
        [SerializeField] private float _walkAnimationSpeedMultiplier = 0.1f;
        [SerializeField] private float _escapeSpeed;
        [SerializeField] private float _viewRadius;
        [SerializeField] private float _timeToFall;

        /// <summary>
        /// Square of _viewRadius, cached so the threat scan can compare squared distances; a radius
        /// of 5 gives 25.
        /// </summary>
        private float _sqRadius;

        private NavMeshAgent _agent;
        private FoodInfoComponent _infoAsFood;
        private Animator _animator;

        private readonly List<PlayerInfoComponent> _playersCanEatMe = new List<PlayerInfoComponent>();
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        private CMatchManager _match;
        private CMapManager _mapManager;

        private const float ENEMIES_STATS_UPDATE_PERIOD = 0.06f;
        private IDisposable _countdownToFall;
        private State _state;

        private async void OnEnable()
        {
            _agent = GetComponent<NavMeshAgent>();
            _agent.enabled = true;
            _agent.isStopped = false;
            _agent.updateRotation = true;
            _animator = GetComponent<Animator>();
            // OnEnable is async void, so Unity resumes from it at the first await, and no timer or
            // frame subscription exists until both managers have resolved.
            _match = await App.IngameVisibleOnly.ResolveAsync<CMatchManager>();
            _mapManager = await App.Common.ResolveAsync<CMapManager>();
            _infoAsFood = GetComponent<FoodInfoComponent>();
            _sqRadius = _viewRadius * _viewRadius;

            InitBindings();
        }

        private void InitBindings()
        {

            _infoAsFood.IsAlive.Where(val => val == false).Subscribe(a =>
            {
                // Disabling routes all cleanup through OnDisable.
                enabled = false;
            })
            .AddTo(_lifetimeDisposables);

            Observable.Interval(TimeSpan.FromSeconds(ENEMIES_STATS_UPDATE_PERIOD)).Subscribe(a =>
            {
                CheckPlayersInRadius();
            }).AddTo(_lifetimeDisposables);

            // _state defaults to RandomDirection, the enum's first member, so on first enable this
            // is the active subscription.
            Observable.EveryUpdate().Where(a => _state == State.RandomDirection).Subscribe(a =>
            {
                UpdateRandomDirection();
            }).AddTo(_lifetimeDisposables);

            Observable.EveryUpdate().Where(a => _state == State.Escape).Subscribe(a =>
            {
                UpdateEscape();
            }).AddTo(_lifetimeDisposables);

            Observable.EveryUpdate().Where(a => _state == State.Fall).Subscribe(a =>
            {
                UpdateFall();
            }).AddTo(_lifetimeDisposables);
        }

        private void OnDisable()
        {
            // Clear disposes every subscription but keeps the container usable, so the next
            // OnEnable can add new ones.
            _lifetimeDisposables.Clear();

            _agent.isStopped = true;
            _agent.enabled = false;
        }

        private void CheckPlayersInRadius()
        {
            _playersCanEatMe.Clear();

            _match.AllPlayers.ForEach(p =>
            {
                // Only living players whose level is at least this food's level count as threats;
                // a level 3 player ignores level 4 food.
                if (p.IsAlive.Value == false || p.Level.Value < _infoAsFood.Level)
                    return;

                if (Utils.PlaneDistSquared(transform.position, p.transform.position) < _sqRadius)
                    _playersCanEatMe.Add(p);
            });
        }

        private enum State
        {
            RandomDirection,
            Escape,
            Fall,
        }
        protected virtual void SetRandomDirection()
        {
            _agent.speed = _walkSpeed;
            // Animation speed follows movement speed: a walk speed of 3 with multiplier 0.1 sets
            // 0.3.
            _animator.SetFloat("WalkSpeedMultiplier", _walkSpeed * _walkAnimationSpeedMultiplier);
            _state = State.RandomDirection;
            _agent.isStopped = false;
            _agent.SetDestination(_mapManager.GetRandomInMapPoint());
        }

        protected virtual void SetEscape()
        {
            _agent.speed = _escapeSpeed;
            _animator.SetFloat("WalkSpeedMultiplier", _escapeSpeed * _walkAnimationSpeedMultiplier);
            _state = State.Escape;
            _agent.isStopped = false;
            _agent.SetDestination(_mapManager.GetRandomInMapPoint());

            // Interval followed by First works as a one-shot timer: after _timeToFall seconds it
            // fires the Fall trigger once, and UpdateEscape later sees the animator in the Fall
            // state.
            _countdownToFall = Observable.Interval(TimeSpan.FromSeconds(_timeToFall)).First().Subscribe(a =>
            {
                _animator.SetTrigger("Fall");
            }).AddTo(_lifetimeDisposables);
        }

        private void SetFall()
        {
            _state = State.Fall;
            // Another one-shot timer, halting the agent 0.2 s after the fall starts.
            Observable.Interval(TimeSpan.FromSeconds(0.2f)).First().Subscribe(a =>
            {
                _agent.isStopped = true;
            })
            .AddTo(_lifetimeDisposables);
        }
        
        private void UpdateRandomDirection()
        {
            if (_playersCanEatMe.Count > 0)
            {
                SetEscape();
                return;
            }
            // Within 0.5 units of the target a fresh random point is chosen, keeping the wander
            // going.
            if (_agent.remainingDistance < 0.5f)
            {
                SetRandomDirection();
                return;
            }
        }

        private void UpdateEscape()
        {
            if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Fall"))
            {
                SetFall();
                return;
            }
            
            // With no threat left the pending fall timer is cancelled before going back to
            // wandering.
            if (_playersCanEatMe.Count == 0)
            {
                _countdownToFall.Dispose();
                SetRandomDirection();
                return;
            }

            if (_agent.remainingDistance < 0.5f)
            {
                _agent.SetDestination(_mapManager.GetRandomInMapPoint());
            }
        }

        private void UpdateFall()
        {
            // Waits for the animator to leave the fall and return to Walk, then resumes wandering
            // or, if threats remain, escapes again, which starts a new fall countdown.
            if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Walk"))
            {
                if (_playersCanEatMe.Count == 0)
                {
                    SetRandomDirection();
                    return;
                }
                else
                {
                    SetEscape();
                }
            }
        }
    }

}
