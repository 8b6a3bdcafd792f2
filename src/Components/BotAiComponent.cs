/*
 * Drives a bot's NavMeshAgent through a state machine: idle, wandering to random points, moving to
 * food, chasing a lower-level player, escaping a higher-level one, falling, and heading toward the
 * self player while attracted. OnEnable resolves the managers and builds the enemy list. When the
 * match first enters the Game state and a random start delay has passed, InitBindings subscribes
 * per-frame updates, each of which runs only in its own state. The updates read target lists
 * filled by CheckPlayersInRadius and CheckFoodInRadius, which nothing in this class calls, so
 * their caller decides how fresh that data is. Pursuit and attraction keep re-aiming through
 * interval subscriptions, which must be disposed whenever those states are left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SyvaNix.SomethingIO.Managers;
using Common;
using UniRx;
using UnityEngine;
using UnityEngine.AI;

namespace SyvaNix.SomethingIO.Components
{
    /// <summary>
    /// Implements the movement contract through the public speed setters, Stop and BlockInput,
    /// while the AI picks destinations on its own.
    /// </summary>
    public class BotAiComponent : MonoBehaviour, IMoveComponent
    {
        /// <summary>
        /// Every value except Falling gets a filtered update subscription in InitBindings. A
        /// falling bot therefore does nothing until IsAlive turns true again.
        /// </summary>
        private enum State
        {
            Idle=0,
            RandomDirection,
            MoveToFood,
            Pursuit,
            Escape,
            Falling,
            MoveToPlayersArea,
        }

        private enum TargetType
        {
            Player=0,
            Food
        }

        /// <summary>
        /// Lets ChooseTarget return either a player or a food entry. Callers switch on Type and
        /// cast back to the concrete class.
        /// </summary>
        private interface ITargetStats
        {
            float DistanceSq { get; }
            TargetType Type { get; }
        }

        /// <summary>
        /// DistanceSq is refreshed only for alive, non-falling players. Distance is an edge-to-edge
        /// distance computed only for the self player while attraction is on. PursuitCooldown is in
        /// seconds.
        /// </summary>
        private class EnemyTargetStat : ITargetStats
        {
            public PlayerInfoComponent Player;
            public float DistanceSq { get; set; }
            public float PursuitCooldown;
            public float Distance { get; set; }
            public TargetType Type => TargetType.Player;
        }

        [Serializable]
        private class FoodTargetStat : ITargetStats
        {
            public FoodInfoComponent Food;
            public TargetType Type => TargetType.Food;
            public float DistanceSq { get; set; }
        }

        /// <summary>
        /// Null whenever the latest food scan found nothing.
        /// </summary>
        public FoodInfoComponent OptimalFoodTarget => _optimalFoodTarget.Food;
        public BoolReactiveProperty IsMoving { get; private set; }
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        [SerializeField] [ShowOnly]
        private BotTypeData _typeData;

        [SerializeField] [ShowOnly]
        private float _actualViewRadius;
        
        [SerializeField] [ShowOnly]
        private float _leftToPursuit;

        [SerializeField] [ShowOnly]
        private State _state;

        [SerializeField] [ShowOnly]
        private bool _isAttractedByPlayer;

        private NavMeshAgent _agent;
        private PlayerInfoComponent _info;
        private CMatchManager _match;
        private CConfig _config;
        private CMapManager _mapManager;
        /// <summary>
        /// Both lists are rebuilt on every CheckPlayersInRadius call and sorted nearest first, so
        /// GetFirst is the closest entry.
        /// </summary>
        private readonly List<EnemyTargetStat> _playersICanEat = new List<EnemyTargetStat>();
        private readonly List<EnemyTargetStat> _playersCanEatMe = new List<EnemyTargetStat>();
        private readonly List<EnemyTargetStat> _allEnemies = new List<EnemyTargetStat>();
        /// <summary>
        /// Each CheckPlayersInRadius call subtracts this many seconds from the cooldowns, so
        /// cooldowns run at real time only if the method is called at this period.
        /// </summary>
        private const float ENEMIES_STATS_UPDATE_PERIOD = 0.06f;
        private const float FOOD_STATS_UPDATE_FRAME_INTERVAL = 8f;
        /// <summary>
        /// The entry whose player has IsSelf set. It stays null until such a player is present, and
        /// the attraction code dereferences it.
        /// </summary>
        private EnemyTargetStat _selfPlayerTarget;
        /// <summary>
        /// The enemy that the pursuit interval re-aims at. It is replaced by each SetPursuit call.
        /// </summary>
        private EnemyTargetStat _pursuitTarget;

        /// <summary>
        /// Overwritten by every CheckFoodInRadius call.
        /// </summary>
        [SerializeField]
        private readonly FoodTargetStat _optimalFoodTarget = new FoodTargetStat();
        
        /// <summary>
        /// A copy taken when moving to food starts, so later scans do not change which food is
        /// being followed.
        /// </summary>
        [SerializeField]
        private readonly FoodTargetStat _actualFoodTarget = new FoodTargetStat();

        /// <summary>
        /// Seconds since the view radius last grew. CheckSetTarget resets it.
        /// </summary>
        private float _sinceLastNotch;
        private float _pursuitTime;
        private IDisposable _pursuitReapointmentDisposable;
        private IDisposable _attractionReapointmentDisposable;

        [SerializeField]
        private Transform _targetTransform;

        /// <summary>
        /// Filled over several frames by PrepareRandomPoints. While it is empty, SetRandomDirection
        /// does nothing.
        /// </summary>
        private List<Vector3> _randomPoints = new List<Vector3>();

        private IDisposable _initDisposable;
        private float _lastPureSpeed;
        /// <summary>
        /// Starts at zero, so the agent speed stays zero until SetSpeedMultiplier supplies a
        /// non-zero value.
        /// </summary>
        private float _speedMultiplier;
        private NavMeshHit _navMeshHit;

        /// <summary>
        /// Adds the bot's scaled body radius to the type's view radius. For example, ViewZoneRadius
        /// 5, scale 2 and PlayerUnitsRadius 0.5 give 5 + 1 = 6.
        /// </summary>
        private float BaseViewRadius => (_typeData.ViewZoneRadius + transform.localScale.x * _config.Core.PlayerUnitsRadius);

        /// <summary>
        /// Everything after each await runs once the managers resolve. This means _info, _match and
        /// _mapManager are not set during the first part of the enable.
        /// </summary>
        private async void OnEnable()
        {
            _agent = GetComponent<NavMeshAgent>();
            _agent.updateRotation = true;
            _match = await App.IngameVisibleOnly.ResolveAsync<CMatchManager>();
            _config = App.Common.Resolve<CConfig>();
            IsMoving = new BoolReactiveProperty();
            // The start delay is drawn once per enable and used later, after the Game state
            // begins.
            var waitTime = UnityEngine.Random.Range(_config.Core.Bots.MinStartDelay, _config.Core.Bots.MaxStartDelay);
            _mapManager = await App.Common.ResolveAsync<CMapManager>();
            _info = GetComponent<PlayerInfoComponent>();
            _leftToPursuit = 0f;
            // Adds every player already in the match except this bot. GetLast returns the entry
            // that was just added.
            _match.AllPlayers.ForEach(p =>
            {
                if (p == _info) { return; }
                _allEnemies.Add(new EnemyTargetStat() { Player = p });
                if (p.IsSelf.Value)
                {
                    _selfPlayerTarget = _allEnemies.GetLast();
                }
            });
            
            // First() limits this to the first switch into Game. The Interval is then cut to its
            // first tick, which makes it a one-shot delay of waitTime before the agent starts.
            _match.State
                .Where(s => s == MatchState.Game)
                .First()
                .Subscribe(_ =>
                {
                    _initDisposable = Observable.Interval(TimeSpan.FromSeconds(waitTime)).First()
                        .Subscribe(__ =>
                        {
                            _agent.enabled = true;
                            InitBindings();
                        });
                })
                .AddTo(_lifetimeDisposables);
            // Started by name so that OnDisable can stop it by the same name.
            StartCoroutine(nameof(PrepareRandomPoints));
            // Players who join later get entries too. Without this, they would never be seen as
            // prey, threats or the attraction target.
            _match.AllPlayers.ObserveAdd().Subscribe(p =>
            {
                if (p.Value == _info) { return; }
                _allEnemies.Add(new EnemyTargetStat() { Player = p.Value });
                if (p.Value.IsSelf.Value)
                {
                    _selfPlayerTarget = _allEnemies.GetLast();
                }
            }).AddTo(_lifetimeDisposables);

            _targetTransform = new GameObject().transform;
            _targetTransform.SetParent(transform);
            _targetTransform.name = "Target";
            // Recomputes the speed with the same formula as SetMoveSpeed, applying
            // InvisMoveSpeedCoeff while the bot is hidden.
            _info.IsVisible.Subscribe(val =>
                {
                    if (val)
                    {
                        _agent.speed = _lastPureSpeed * _typeData.MoveSpeedCoeff * _speedMultiplier;
                    }
                    else
                    {
                        _agent.speed = _lastPureSpeed * _typeData.MoveSpeedCoeff * _speedMultiplier *
                                       _typeData.InvisMoveSpeedCoeff;
                    }
                })
                .AddTo(_lifetimeDisposables);
        }

        /// <summary>
        /// Clear disposes the subscriptions but keeps the CompositeDisposable usable for the next
        /// OnEnable. The enemy list is emptied because OnEnable rebuilds it.
        /// </summary>
        private void OnDisable()
        {
            _lifetimeDisposables.Clear();
            _pursuitReapointmentDisposable?.Dispose();
            _attractionRadiusCheckDisposable?.Dispose();
            _attractionReapointmentDisposable?.Dispose();
            _allEnemies.Clear();
            StopCoroutine(nameof(PrepareRandomPoints));
            _initDisposable?.Dispose();
        }

        /// <summary>
        /// Registers one EveryUpdate per state, each filtered on _state, so only the update for the
        /// current state runs in a frame. IsMoving counts a falling bot as not moving, even if its
        /// agent is not stopped.
        /// </summary>
        private void InitBindings()
        {
            Observable.EveryUpdate().Where(_ => _state == State.Idle).Subscribe(_ => UpdateIdle()).AddTo(_lifetimeDisposables);
            Observable.EveryUpdate().Where(_ => _state == State.RandomDirection).Subscribe(_ => UpdateRandomDirection()).AddTo(_lifetimeDisposables);
            Observable.EveryUpdate().Where(_ => _state == State.MoveToFood).Subscribe(_ => UpdateMoveToFood()).AddTo(_lifetimeDisposables);
            Observable.EveryUpdate().Where(_ => _state == State.Pursuit).Subscribe(_ => UpdatePursuit()).AddTo(_lifetimeDisposables);
            Observable.EveryUpdate().Where(_ => _state == State.Escape).Subscribe(_ => UpdateEscape()).AddTo(_lifetimeDisposables);
            Observable.EveryUpdate().Where(_ => _state == State.MoveToPlayersArea).Subscribe(_ => UpdateMoveToPlayersArea()).AddTo(_lifetimeDisposables);
            Observable.EveryUpdate().Subscribe(_ => IsMoving.Value = _state != State.Falling && !_agent.isStopped).AddTo(_lifetimeDisposables);
            // Brings the bot back after a fall. Once IsAlive becomes true while Falling, the agent
            // is re-enabled and the state returns to Idle.
            _info.IsAlive.Where(isAlive => isAlive && _state == State.Falling).Subscribe(val =>
            {
                _agent.enabled = true;
                SetIdle();
            }).AddTo(_lifetimeDisposables);
        }

        /// <summary>
        /// Logging happens only when the config has exactly one bot. The same check repeats in
        /// every state setter.
        /// </summary>
        public void SetIdle()
        {
            if (_config.Core.Bots.TotalCount == 1)
            {
                Debug.Log("Set idle");
            }
            _state = State.Idle;
        }

        /// <summary>
        /// Picks a random prepared point. With no points, the state is left unchanged.
        /// </summary>
        private void SetRandomDirection()
        {
            if (_config.Core.Bots.TotalCount == 1)
            {
                Debug.Log("Set RD");
            }
            
            if (_randomPoints.Count < 1)
            {
                return;
            }
            var point = _randomPoints.RandomElement();
            _agent.SetDestination(point);
            _state = State.RandomDirection;
        }

        /// <summary>
        /// Copies the values rather than keeping the reference, because the optimal entry is
        /// overwritten by the next scan.
        /// </summary>
        private void SetMoveToFood(FoodTargetStat food)
        {
            if (_config.Core.Bots.TotalCount == 1)
            {
                Debug.Log("Set MoveToFood");
            }
            
            
            _actualFoodTarget.Food = food.Food;
            _actualFoodTarget.DistanceSq = food.DistanceSq;
            _agent.SetDestination(food.Food.transform.position);
            _state = State.MoveToFood;
        }

        /// <summary>
        /// Disposes any earlier re-aim timer so that only one runs. It then re-aims every 60 ms,
        /// because the target keeps moving, and restarts the pursuit clock.
        /// </summary>
        private void SetPursuit(EnemyTargetStat enemy)
        {
            if (_config.Core.Bots.TotalCount == 1)
            {
                Debug.Log("Set Pursuit");
            }
            
            _pursuitReapointmentDisposable?.Dispose();
            _pursuitTarget = enemy;
            _pursuitReapointmentDisposable = Observable.Interval(TimeSpan.FromMilliseconds(60d)).Subscribe(_ =>
            {
                _agent.SetDestination(_pursuitTarget.Player.transform.position);
            });
            _pursuitTime = 0f;
            _state = State.Pursuit;
        }

        private void SetEscape()
        {
            if (_config.Core.Bots.TotalCount == 1)
            {
                Debug.Log("Set Escape");
            }
            
            var point = CalcEscapePoint();
            _agent.SetDestination(point);
            _state = State.Escape;
        }

        /// <summary>
        /// Stops both re-aim timers so they do not keep setting destinations during the fall.
        /// </summary>
        public void SetFall()
        {
            if (_config.Core.Bots.TotalCount == 1)
            {
                Debug.Log("Set Falling");
            }
            
            _pursuitReapointmentDisposable?.Dispose();
            _attractionReapointmentDisposable?.Dispose();
            _state = State.Falling;
        }

        /// <summary>
        /// Takes a target if one is available, otherwise wanders. If no random points exist yet,
        /// the bot stays Idle and retries next frame.
        /// </summary>
        private void UpdateIdle()
        {
            if (!CheckSetTarget())
            {
                SetRandomDirection();
            }
        }

        /// <summary>
        /// Order matters: a threat overrides everything, arriving picks a new point, and a found
        /// target wins over widening the view. The view radius grows only while the bot wanders
        /// alive without a target.
        /// </summary>
        private void UpdateRandomDirection()
        {
            if (ShouldEscape)
            {
                SetEscape();
                return;
            }
            if (HasReachedDestination())
            {
                SetRandomDirection();
                return;
            }
            if (_info.IsAlive.Value)
            {
                if (CheckSetTarget()) { return; }
                CheckViewZone();
            }
        }

        /// <summary>
        /// Switches from food to prey according to the type's rule. With IfPlayerCloser, food at
        /// DistanceSq 25 (5 units) and the nearest prey at 16 (4 units) cause a switch, provided
        /// ChooseTarget returns a player.
        /// </summary>
        private void UpdateMoveToFood()
        {
            if (ShouldEscape)
            {
                SetEscape();
            }
            
            if (_playersICanEat.Count > 0)
            {
                if(_typeData.FoodToPlayerRetarget == BotFoodRetargetTypes.Always && TrySetPursuitFromMoveToFood()){return;}
                if(_typeData.FoodToPlayerRetarget == BotFoodRetargetTypes.IfPlayerCloser && _actualFoodTarget.DistanceSq > _playersICanEat.GetFirst().DistanceSq && TrySetPursuitFromMoveToFood()){return;}
            }
            
            
            // Uses the same height band as the food scan. Food that leaves it is dropped.
            if (_actualFoodTarget.Food.transform.position.y < -1 || _actualFoodTarget.Food.transform.position.y > 2.5f)
            {
                SetIdle();
            }
            if (!_actualFoodTarget.Food.IsAlive.Value)
            {
                SetIdle();
            }
            if (HasReachedDestinationStrict())
            {
                SetIdle();
            }
        }

        /// <summary>
        /// Checks run in order: escape (if the type allows it), an invalid target (dead, falling,
        /// or no longer a lower level), timeout, and then retargeting to a closer prey.
        /// </summary>
        private void UpdatePursuit()
        {
            _pursuitTime += Time.deltaTime;
            if (_typeData.CanStartEscapeInPursiut && ShouldEscape)
            {
                _pursuitReapointmentDisposable.Dispose();
                SetEscape();
                return;
            }
            if(!_pursuitTarget.Player.IsAlive.Value || _pursuitTarget.Player.IsFalling.Value || _pursuitTarget.Player.Level.Value>=_info.Level.Value){
                _pursuitReapointmentDisposable.Dispose();
                SetIdle();
                return;
            }

            // With PursuitMaxTime 5 and PursuitCooldown 3, the bot gives up after 5 s.
            // ChooseTarget then skips this player for about 3 s of enemy-scan ticks.
            if (_pursuitTime > _typeData.PursuitMaxTime)
            {
                _pursuitTarget.PursuitCooldown = _typeData.PursuitCooldown;
                _pursuitReapointmentDisposable.Dispose();
                SetIdle();
                return;
            }

            // SetPursuit disposes the current re-aim timer itself before starting a new one.
            if (_typeData.RetargetToClosestPlayerInPursuit && _playersICanEat.Count>0 && _pursuitTarget.DistanceSq > _playersICanEat.GetFirst().DistanceSq)
            {
                SetPursuit(_playersICanEat.GetFirst());
                return;
            }
            
        }

        /// <summary>
        /// The bot stays in Escape while any threat is listed. On reaching its point it picks
        /// another random point.
        /// </summary>
        private void UpdateEscape()
        {
            if (!ShouldEscape)
            {
                SetIdle();
                return;
            }
            if (HasReachedDestination())
            {
                SetEscape();
                return;
            }
        }

        /// <summary>
        /// For example, val 4, MoveSpeedCoeff 1.5, multiplier 1 and InvisMoveSpeedCoeff 0.5 while
        /// hidden give a speed of 3. Before _info is set, visibility is ignored. _agent must
        /// already be assigned.
        /// </summary>
        public void SetMoveSpeed(float val)
        {
            _lastPureSpeed = val;
            var mod = _speedMultiplier;
            if (_info != null)
            {
                mod *= _info.IsVisible.Value ? 1f : _typeData.InvisMoveSpeedCoeff;
            }
            _agent.speed = val * _typeData.MoveSpeedCoeff * mod;
        }

        public void SetSpeedMultiplier(float val)
        {
            _speedMultiplier = val;
            SetMoveSpeed(_lastPureSpeed);
        }

        /// <summary>
        /// Fetches the agent if OnEnable has not yet, so this can run before the component is
        /// enabled.
        /// </summary>
        public void SetRotationSpeed(float val)
        {
            if (_agent == null)
            {
                _agent = GetComponent<NavMeshAgent>();
            }
            _agent.angularSpeed = 999f;
        }

        /// <summary>
        /// Resets the view radius to the type's bare ViewZoneRadius, without the body-size term
        /// that BaseViewRadius adds.
        /// </summary>
        public void SetTypeData(BotTypeData typeData)
        {
            _typeData = typeData;
            _actualViewRadius = _typeData.ViewZoneRadius;
        }

        /// <summary>
        /// isStopped is set only on an enabled agent placed on a NavMesh, because Unity rejects it
        /// otherwise. Clearing the lifetime subscriptions removes every state update, so the bot
        /// stays halted until it is re-enabled.
        /// </summary>
        public void Stop()
        {
            if (_agent != null && _agent.enabled && _agent.isOnNavMesh)
            {
                _agent.isStopped = true;
            }
            _lifetimeDisposables.Clear();
            _pursuitReapointmentDisposable?.Dispose();
            _allEnemies.Clear();
        }

        public void BlockInput(bool val)
        {
            
        }

        /// <summary>
        /// The tolerance scales with body size. For example, PlayerUnitsRadius 0.5 and SizeCoeff 2
        /// give 0.5 × 2 × 0.9 = 0.9 units.
        /// </summary>
        private bool HasReachedDestination()
        {
            return _agent.remainingDistance < _config.Core.PlayerUnitsRadius * _info.SizeCoeff.Value * 0.9f;
        }

        /// <summary>
        /// Used for food, where the bot must come within 0.1 units of the target.
        /// </summary>
        private bool HasReachedDestinationStrict()
        {
            return _agent.remainingDistance < 0.1f;
        }

        /// <summary>
        /// Only a player result counts here. If ChooseTarget falls back to food, the current food
        /// move continues.
        /// </summary>
        private bool TrySetPursuitFromMoveToFood()
        {
            var target = ChooseTarget();

            if (target is null)
            {
                return false;
            }

            if (target.Type == TargetType.Player)
            {
                SetPursuit(target as EnemyTargetStat);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Prey comes before food. Because the list is sorted nearest first, the result is the
        /// closest prey whose cooldown has run out. It returns null when there is neither prey nor
        /// food.
        /// </summary>
        private ITargetStats ChooseTarget()
        {
            if (_playersICanEat.Count > 0)
            {
                var pursuitCandidate = _playersICanEat.FirstOrDefault(p => p.PursuitCooldown <= 0);
                if (pursuitCandidate != null)
                {
                    return pursuitCandidate;
                }
            }

            if (_optimalFoodTarget.Food != null)
            {
                return _optimalFoodTarget;
            }

            return null;
        }

        private bool CheckSetTarget()
        {
            var target = ChooseTarget();

            if (target != null)
            {
                if (target.Type == TargetType.Food)
                {
                    SetMoveToFood(target as FoodTargetStat);
                }
                else if (target.Type == TargetType.Player)
                {
                    SetPursuit(target as EnemyTargetStat);
                }

                // A new target resets the view-zone growth back to the base radius.
                _sinceLastNotch = 0f;
                _actualViewRadius = BaseViewRadius;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Threats are limited to the base radius, while prey uses the possibly widened actual
        /// radius. Players at the same level end up in neither list. A bot at or below PeaceLevel
        /// never lists prey.
        /// </summary>
        public void CheckPlayersInRadius()
        {
            _playersICanEat.Clear();
            _playersCanEatMe.Clear();
            var sqRadius = _actualViewRadius * _actualViewRadius;
            var sqBaseRadius = BaseViewRadius * BaseViewRadius;
            _allEnemies.ForEach(e =>
                {
                    // Unless the type allows otherwise, only the self player is considered.
                    if (!_typeData.CanPursueNonPlayers && !e.Player.IsSelf.Value) { return; }
                    if (e.PursuitCooldown > 0)
                    {
                        e.PursuitCooldown -= ENEMIES_STATS_UPDATE_PERIOD;
                    }

                    if (_attractionCooldown > 0f)
                    {
                        _attractionCooldown -= ENEMIES_STATS_UPDATE_PERIOD;
                    }

                    // Computed before the alive check, so the attraction distance stays current
                    // even while the self player is dead or falling.
                    if (_isAttractedByPlayer && e.Player.IsSelf.Value)
                    {
                        e.Distance = Vector2.Distance(transform.position.GetXZ(), e.Player.transform.position.GetXZ());
                        e.Distance -= (_info.SizeCoeff.Value + e.Player.SizeCoeff.Value) * _config.Core.PlayerUnitsRadius;
                    }
                    
                    if (!e.Player.IsAlive.Value || e.Player.IsFalling.Value) { return; }
                    e.DistanceSq = Utils.PlaneDistSquared(transform.position, e.Player.transform.position);

                    if (e.DistanceSq > sqRadius)
                    {
                        return;
                    }

                    if (e.Player.Level.Value > _info.Level.Value && e.DistanceSq <= sqBaseRadius)
                    {
                        _playersCanEatMe.Add(e);
                    }

                    if (_info.Level.Value > _config.Core.Bots.PeaceLevel && e.Player.Level.Value < _info.Level.Value)
                    {
                        _playersICanEat.Add(e);
                    }
                }
            );
            
            // Sorts ascending by squared distance, which gives the same order as true distance.
            _playersICanEat.Sort((a, b) => a.DistanceSq > b.DistanceSq ? 1 : a.DistanceSq < b.DistanceSq ? -1 : 0);
            _playersCanEatMe.Sort((a, b) => a.DistanceSq > b.DistanceSq ? 1 : a.DistanceSq < b.DistanceSq ? -1 : 0);
        }

        /// <summary>
        /// With a period of 2, a rate of 0.5 and a base radius of 6, the radius grows by 3 every
        /// time more than 2 s pass. There is no upper bound until CheckSetTarget resets it.
        /// </summary>
        private void CheckViewZone()
        {
            if (_sinceLastNotch > _typeData.ViewZoneIncreasePeriod)
            {
                _sinceLastNotch = 0f;
                _actualViewRadius += BaseViewRadius * _typeData.ViewZoneIncreaseRate;
            }

            _sinceLastNotch += Time.deltaTime;
        }

        private bool ShouldEscape => _playersCanEatMe.Count > 0;

        /// <summary>
        /// An escape point is just a random prepared point and does not take the threat's direction
        /// into account.
        /// </summary>
        private Vector3 CalcEscapePoint()
        {
            return _randomPoints.RandomElement();
        }

        /// <summary>
        /// Scans food from the bot's own level down to 0. It keeps the nearest food within the
        /// actual radius that is alive, active, unpoisoned, still, inside the height band and
        /// within 0.5 units of the NavMesh. With TopLevelFoodFirst, the scan stops at the highest
        /// level that yields a candidate. Otherwise lower levels can replace it only with closer
        /// food.
        /// </summary>
        public void CheckFoodInRadius()
        {
            var sqRadius = _actualViewRadius * _actualViewRadius;
            FoodInfoComponent closestFood = null;
            var closestFoodDist = float.MaxValue;
            for (int i = _info.Level.Value; i >= 0; i--)
            {
                if (_match.FoodStorage.TryGetValue(i, out var food))
                {
                    food.ForEach(f =>
                    {
                        if (!f.IsAlive.Value) { return; }
                        if (!f.gameObject.activeSelf || !f.gameObject.activeInHierarchy)
                        {
                            return;
                        }
                        if (f.IsPoisoned)
                        {
                            return;
                        }

                        if (f.IsMoving)
                        {
                            return;
                        }

                        if (f.transform.position.y < -1 || f.transform.position.y > 2.5f)
                        {
                            return;
                        }

                        var dist = Utils.PlaneDistSquared(transform.position, f.transform.position);
                        if (dist > sqRadius || dist > closestFoodDist)
                        {
                            return;
                        }

                        if (NavMesh.SamplePosition(f.transform.position, out _navMeshHit, 0.5f, 3))
                        {
                            closestFood = f;
                            closestFoodDist = dist;
                        }
                    });
                    if (_typeData.TopLevelFoodFirst && closestFood != null)
                    {
                        break;
                    }
                }
            }

            // When nothing qualifies, Food is null and DistanceSq is float.MaxValue.
            _optimalFoodTarget.DistanceSq = closestFoodDist;
            _optimalFoodTarget.Food = closestFood;
        }

        /// <summary>
        /// Tries 35 random map centres, one per frame. Each gets up to 30 samples within 25 units,
        /// and the first sample that lands on the NavMesh is kept. This yields at most 35 points.
        /// </summary>
        private IEnumerator PrepareRandomPoints()
        {
            var radius = 25f;
            for (int j = 0; j < 35; j++)
            {
                var center = _mapManager.GetRandomInMapPoint();
                for (int i = 0; i < 30; i++)
                {
                    var randomInCircle = UnityEngine.Random.insideUnitCircle;
                    if (NavMesh.SamplePosition(center + new Vector3(randomInCircle.x, 0f, randomInCircle.y) * radius,
                            out var hit,
                            1f,
                            NavMesh.AllAreas))
                    {
                        _randomPoints.Add(hit.position);
                        break;
                    }
                }
                yield return null;
            }

            if (_randomPoints.Count == 0)
            {
                Debug.LogError("No random points generated for bot " + _info.Name.Value);
            }
        }

        /// <summary>
        /// Each call ends the earlier periodic check; only switching attraction on starts a new one.
        /// </summary>
        public void SetAttractedByPlayer(bool val)
        {
            _isAttractedByPlayer = val;
            _attractionRadiusCheckDisposable?.Dispose();
            if (val) { InitAttraction(); }
        }

        
        /// <summary>
        /// The self player's transform, re-read by the attraction re-aim timer.
        /// </summary>
        private Transform _attractionTarget;
        private float _attractionTime;
        /// <summary>
        /// Seconds before attraction may start again. It is counted down inside
        /// CheckPlayersInRadius.
        /// </summary>
        private float _attractionCooldown;
        private IDisposable _attractionRadiusCheckDisposable;

        /// <summary>
        /// Tries once right away and then again every configured interval until
        /// SetAttractedByPlayer disposes the check.
        /// </summary>
        private void InitAttraction()
        {
            var checkInterval = _config.Core.Bots.AttractionRadiusCheckInterval;
            _attractionRadiusCheckDisposable =
                Observable.Interval(TimeSpan.FromSeconds(checkInterval))
                    .Subscribe(__ => { TrySetMoveToPlayersArea(); });

            TrySetMoveToPlayersArea();
        }

        /// <summary>
        /// On the immediate call, Distance holds whatever the last scan stored, zero if it was
        /// never computed, and that counts as inside the radius. Pursuit is cancelled because this
        /// state takes over the agent's destination.
        /// </summary>
        private void TrySetMoveToPlayersArea()
        {
            if (!_info.IsAlive.Value) { return; }
            if (_attractionCooldown > 0f) { return; }
            if (_state == State.MoveToPlayersArea || _state == State.Falling) { return; }
            if (_selfPlayerTarget.Distance < _config.Core.Bots.AttractionRadius) { return; }
            if (_config.Core.Bots.TotalCount == 1)
            {
                Debug.Log("Set MoveToPlayersArea");
            }
            
            _pursuitReapointmentDisposable?.Dispose();
            _attractionReapointmentDisposable?.Dispose();
            _attractionTarget = _selfPlayerTarget.Player.transform;
            // Re-aims at the self player every 120 ms until the state is left.
            _attractionReapointmentDisposable = Observable.Interval(TimeSpan.FromMilliseconds(120d))
                .Subscribe(_ =>
                {
                    _agent.SetDestination(_attractionTarget.position);
                });
            _attractionTime = 0f;
            _state = State.MoveToPlayersArea;
        }

        /// <summary>
        /// The bot leaves this state on escape (if the type allows it), after MaxAttractionTime
        /// (which also starts the cooldown), or once within AttractionRadius. Each exit disposes
        /// the re-aim timer first.
        /// </summary>
        private void UpdateMoveToPlayersArea()
        {
            _attractionTime += Time.deltaTime;
            if (_typeData.CanStartEscapeWhenAttracted && ShouldEscape)
            {
                _attractionReapointmentDisposable.Dispose();
                SetEscape();
                return;
            }

            if (_attractionTime > _config.Core.Bots.MaxAttractionTime)
            {
                _attractionCooldown = _config.Core.Bots.AttractionCooldown;
                _attractionReapointmentDisposable.Dispose();
                SetIdle();
                return;
            }

            if (_selfPlayerTarget.Distance <= _config.Core.Bots.AttractionRadius)
            {
                _attractionReapointmentDisposable.Dispose();
                SetIdle();
                return;
            }
        }
    }
}
