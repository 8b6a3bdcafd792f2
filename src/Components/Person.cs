/*
 * Drives a NavMesh bystander that plays one of several idle animations until a player able to eat
 * it comes within view, then runs to random map points and drops back to walking once no threat
 * remains. OnEnable resolves the match and map managers, then InitBindings starts a 0.06 s threat
 * scan and three per-frame subscriptions gated on _state. SetIdle is applied once after binding;
 * afterwards the bystander alternates between Walk and Run, since no transition leads back to
 * Idle.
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
    public class Person : MonoBehaviour
    {
        [SerializeField] private float _walkSpeed;
        [SerializeField] private float _walkAnimationSpeedMultiplier = 0.1f;
        [SerializeField] private float _runSpeed;
        [SerializeField] private float _runAnimationSpeedMultiplier = 0.1f;
        /// <summary>
        /// Picks the idle animation; its integer value goes to the animator's IdleIndex, so Drink
        /// is 0 and Dance2 is 5.
        /// </summary>
        [SerializeField] private IdleTypes _idleType;
        [SerializeField] private float _viewRadius;

        private float _sqRadius;

        private NavMeshAgent _agent;
        private FoodInfoComponent _infoAsFood;
        private Animator _animator;

        private readonly List<PlayerInfoComponent> _playersCanEatMe = new List<PlayerInfoComponent>();
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        private CMatchManager _match;
        private CMapManager _mapManager;

        private const float ENEMIES_STATS_UPDATE_PERIOD = 0.06f;
        private State _state;

        private async void OnEnable()
        {
            _agent = GetComponent<NavMeshAgent>();
            _agent.enabled = true;
            _agent.updateRotation = true;
            _animator = GetComponent<Animator>();
            // OnEnable is async void and returns to Unity at the first await, so bindings and the
            // idle pose begin only after both managers resolve.
            _match = await App.IngameVisibleOnly.ResolveAsync<CMatchManager>();
            _mapManager = await App.Common.ResolveAsync<CMapManager>();
            _infoAsFood = GetComponent<FoodInfoComponent>();
            _sqRadius = _viewRadius * _viewRadius;

            InitBindings();
            // Runs after the bindings exist, stopping the agent and starting the chosen idle.
            SetIdle();
        }

        private void InitBindings()
        {
            _infoAsFood.IsAlive.Where(val => val == false).Subscribe(a =>
            {
                enabled = false;
            })
            .AddTo(_lifetimeDisposables);

            Observable.Interval(TimeSpan.FromSeconds(ENEMIES_STATS_UPDATE_PERIOD)).Subscribe(a =>
            {
                CheckPlayersInRadius();
            }).AddTo(_lifetimeDisposables);

            Observable.EveryUpdate().Where(a => _state == State.Idle).Subscribe(a =>
            {
                UpdateIdleState();
            }).AddTo(_lifetimeDisposables);

            Observable.EveryUpdate().Where(a => _state == State.Walk).Subscribe(a =>
            {
                UpdateWalkState();
            }).AddTo(_lifetimeDisposables);

            Observable.EveryUpdate().Where(a => _state == State.Run).Subscribe(a =>
            {
                UpdateRunState();
            }).AddTo(_lifetimeDisposables);
        }

        private void OnDisable()
        {
            // Clear disposes every subscription but leaves the container reusable for the next
            // OnEnable.
            _lifetimeDisposables.Clear();

            _agent.isStopped = true;
            _agent.enabled = false;
        }

        private void CheckPlayersInRadius()
        {
            _playersCanEatMe.Clear();

            _match.AllPlayers.ForEach(p =>
            {
                // Living players at or above this food's level count as threats; lower-level
                // players are ignored.
                if (p.IsAlive.Value == false || p.Level.Value < _infoAsFood.Level)
                    return;

                // Squared distances are compared on the plane; with a view radius of 4, a player 3
                // units away gives 9 < 16 and is added.
                if (Utils.PlaneDistSquared(transform.position, p.transform.position) < _sqRadius)
                    _playersCanEatMe.Add(p);
            });
        }

        private enum State
        {
            Idle,
            Walk,
            Run
        }

        private enum IdleTypes
        {
            Drink,
            Game,
            Speak1,
            Speak2,
            Dance1,
            Dance2
        }

        private void SetIdle()
        {
            _state = State.Idle;
            _agent.isStopped = true;
            _animator.SetInteger("IdleIndex", (int)_idleType);
            _animator.SetTrigger("SetIdle");
        }

        protected virtual void SetWalk()
        {
            _agent.speed = _walkSpeed;
            _animator.SetFloat("WalkSpeedMultiplier", _walkSpeed * _walkAnimationSpeedMultiplier);
            // IsAfraid tells the animator whether the movement is calm walking or running away.
            _animator.SetBool("IsAfraid", false);
            _state = State.Walk;
            _agent.isStopped = false;
            _agent.SetDestination(_mapManager.GetRandomInMapPoint());
        }

        protected virtual void SetRun()
        {
            _agent.speed = _runSpeed;
            // Running uses its own speed parameter and multiplier, separate from walking.
            _animator.SetFloat("RunSpeedMultiplier", _runSpeed * _runAnimationSpeedMultiplier);
            _animator.SetBool("IsAfraid", true);
            _state = State.Run;
            _agent.isStopped = false;
            _agent.SetDestination(_mapManager.GetRandomInMapPoint());
        }

        private void UpdateIdleState()
        {
            // Idle ends only on a threat, and goes straight to Run rather than Walk.
            if (_playersCanEatMe.Count > 0)
            {
                SetRun();

                return;
            }
        }

        private void UpdateWalkState()
        {
            if (_playersCanEatMe.Count > 0)
            {
                SetRun();
                return;
            }

            // Within 0.5 units of the target, SetWalk picks a new random point.
            if (_agent.remainingDistance < 0.5f)
            {
                SetWalk();
                return;
            }
        }

        private void UpdateRunState()
        {
            // Once no threat is in range, running calms to walking toward a new random point.
            if (_playersCanEatMe.Count == 0)
            {
                SetWalk();

                return;
            }

            // While still threatened, reaching the target only picks a new point without resetting
            // speed or animation.
            if (_agent.remainingDistance < 0.5f)
            {
                _agent.SetDestination(_mapManager.GetRandomInMapPoint());
            }
        }
    }

}
