/*
 * Walks a NavMesh worker back and forth along the waypoints of a WorkerWay, pausing at each end
 * for an idle animation. StartMoving targets the current waypoint and polls UpdateAgent every
 * fourth frame; on arrival UpdateWaypointIndex advances or reverses the index. At either end the
 * poll is dropped, and two chained per-frame subscriptions wait for the animator's IsPlayingIdle
 * flag to rise and then fall before StartMoving resumes. Losing IsAlive disables the component,
 * and OnDisable clears every subscription.
 */
using System;
using App;
using UniRx;
using UnityEngine;
using UnityEngine.AI;

namespace SyvaNix.SomethingIO.Components
{
    public class Worker : MonoBehaviour
    {
        [SerializeField] private float _moveSpeed;
        /// <summary>
        /// Turns move speed into the animation multiplier; a speed of 4.8 gives 2.
        /// </summary>
        [SerializeField] private float _walkAnimationSpeedDivider = 2.4f;

        [SerializeField] private WorkerWay _way;

        private NavMeshAgent _agent;
        private FoodInfoComponent _asFoodInfo;
        private Animator _animator;

        [SerializeField, ShowOnly] private bool _reversedDirection;
        /// <summary>
        /// Only the direction is reset on enable; the index keeps its value, so a re-enabled worker
        /// heads for the same waypoint.
        /// </summary>
        [SerializeField, ShowOnly] private int _waypointIndex;
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        private IDisposable _waitingForIdleAnimationEnd;
        private IDisposable _waitingForIdleAnimationStart;
        private IDisposable _agentUpdate;

        private void OnEnable()
        {
            _agent = GetComponent<NavMeshAgent>();
            _asFoodInfo = GetComponent<FoodInfoComponent>();
            _animator = GetComponent<Animator>();

            _asFoodInfo.IsAlive.Where(val => val == false).Subscribe(a =>
            {
                enabled = false;
            })
            .AddTo(_lifetimeDisposables);

            _animator.SetFloat("WalkSpeedMultiplier", _moveSpeed / _walkAnimationSpeedDivider);
            _reversedDirection = false;
            _agent.speed = _moveSpeed;
            _agent.enabled = true;

            StartMoving();
        }

        private void OnDisable()
        {
            _lifetimeDisposables.Clear();
            _waitingForIdleAnimationEnd?.Dispose();
            _agent.enabled = false;
        }

        private void StartMoving()
        {
            _agent.isStopped = false;
            _agent.SetDestination(_way.Points[_waypointIndex].position);
            _agentUpdate = Observable.IntervalFrame(4).Subscribe(a =>
            {

                UpdateAgent();
            }).AddTo(_lifetimeDisposables);
        }

        private void UpdateAgent()
        {
            // End waypoints use a looser 3 unit arrival radius, inner ones 0.4.
            float dist = _waypointIndex == 0 || _waypointIndex == _way.Points.Count - 1 ? 3f : 0.4f;
            if (_agent.remainingDistance < dist)
            {
                if (UpdateWaypointIndex())
                {
                    // Stopping the frame poll keeps further arrival checks from running during the
                    // pause.
                    _agentUpdate.Dispose();
                    _animator.SetTrigger("HasStopped");

                    _waitingForIdleAnimationStart = Observable.EveryUpdate().Subscribe(a =>
                    {
                        if (_animator.GetBool("IsPlayingIdle"))
                        {
                            _waitingForIdleAnimationStart.Dispose();
                            // The agent halts only once the idle animation has actually begun.
                            _agent.isStopped = true;

                            _waitingForIdleAnimationEnd = Observable.EveryUpdate().Subscribe(_ =>
                            {
                                if(!_animator.GetBool("IsPlayingIdle"))
                                {
                                    _waitingForIdleAnimationEnd.Dispose();
                                    // Subscribes a fresh poll and heads for the index
                                    // UpdateWaypointIndex already set for the way back.
                                    StartMoving();
                                }
                            })
                            .AddTo(_lifetimeDisposables);
                        }
                    }).AddTo(_lifetimeDisposables);

                    return;
                }

                _agent.SetDestination(_way.Points[_waypointIndex].position);
            }
        }

        /// <summary>
        /// Returns true only when the worker turns at an end. With four points moving forward,
        /// index 3 becomes 2, the direction reverses and true is returned; moving back, index 0
        /// becomes 1 and forward travel resumes.
        /// </summary>
        private bool UpdateWaypointIndex()
        {
            if (_reversedDirection)
            {
                if (_waypointIndex > 0)
                {
                    _waypointIndex--;
                    return false;
                }

                _reversedDirection = false;
                _waypointIndex = 1;

                return true;
            }

            if (_waypointIndex < _way.Points.Count - 1)
            {
                _waypointIndex++;
                return false;
            }

            _waypointIndex--;
            _reversedDirection = true;

            return true;
        }
    }

}
