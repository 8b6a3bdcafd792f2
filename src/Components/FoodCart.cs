/*
 * Runs a breakable cart through the states Solid, Crashed, Dead and Removed. While the cart is
 * Solid, each IsVisible value switches its colliders and rigidbody on or off. The first trigger
 * contact starts a _crashTimeout timer. When that timer ends, the solid model is swapped for the
 * breakable one. After _crashedLifespan seconds the breakable colliders are turned off, and 3
 * seconds later the object deactivates. OnEnable resets everything to Solid, and OnDisable cancels
 * every pending timer, so a cart disabled midway restarts cleanly when it is enabled again.
 */
using System;
using System.Linq;
using Common;
using DG.Tweening;
using MoreMountains.NiceVibrations;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components
{
    public class FoodCart : MonoBehaviour
    {
        /// <summary>
        /// While the state is Solid, true calls EnablePhysics and false calls DisablePhysics;
        /// values set after the cart leaves Solid change nothing.
        /// </summary>
        public BoolReactiveProperty IsVisible = new BoolReactiveProperty();
        
        [SerializeField] private Rigidbody _cartRigidbody;
        [SerializeField] private Collider _crashTrigger;

        [SerializeField] private GameObject _solidAnchor;
        [SerializeField] private GameObject _breakableAnchor;

        [SerializeField] private Renderer _filterRenderer;

        [Range(0, 10)]
        [SerializeField] private float _crashTimeout;
        [Range(0, 10)]
        [SerializeField] private float _crashedLifespan;
        
        private IDisposable _crashCollisionDetection;
        private IDisposable _crashAwaiter;
        private IDisposable _lifespanAwaiter;
        private IDisposable _deathAwaiter;
        
        /// <summary>
        /// CheckCrash compares this by enum order (greater than Solid), so later states must keep
        /// their order after Solid.
        /// </summary>
        [SerializeField, ShowOnly]
        protected CrashState _state;

        public Renderer FilterRenderer => _filterRenderer;

        private IDisposable _physicsStateDisposable;

        private Collider[] _colliders;
        
        protected virtual void OnEnable()
        {
            _state = CrashState.Solid;
            _solidAnchor.SetActive(true);
            // Turns back on the breakable colliders that the Dead step disabled. The true argument
            // is needed because the anchor may be inactive at this point.
            _breakableAnchor.GetComponentsInChildren<Collider>(true).ForEach(c => c.enabled = true);
            _breakableAnchor.SetActive(false);
            CacheColliders();
            _crashTrigger.enabled = true;
            // Any collider entering the trigger counts; the entering collider is not filtered.
            _crashCollisionDetection = _crashTrigger.OnTriggerEnterAsObservable()
                .Subscribe(CheckCrash);
            // ReactiveProperty pushes its current value on subscribe, so physics is set at once.
            // TakeWhile checks the state on each new value and ends the stream on the first one
            // seen outside Solid.
            _physicsStateDisposable = IsVisible.TakeWhile(a => _state == CrashState.Solid)
                .Subscribe(value =>
                {
                    if (value) EnablePhysics();
                    else DisablePhysics();
                });
        }

        /// <summary>
        /// One-shot: the first call stops further trigger events. Its argument is never read, which
        /// lets FoodFridge pass null.
        /// </summary>
        protected void CheckCrash(Collider colider)
        {
            _crashCollisionDetection.Dispose();
            _crashTrigger.enabled = false;
            if (_state > CrashState.Solid) return;
            // Interval followed by First gives a single delayed call; for example, _crashTimeout
            // of 1.5 swaps the models 1.5 s after contact.
            _crashAwaiter = Observable.Interval(TimeSpan.FromSeconds(_crashTimeout)).First()
                .Subscribe(_ => VisualDestroy());
        }

        private void VisualDestroy()
        {
            _solidAnchor.SetActive(false);
            _breakableAnchor.SetActive(true);
            _state = CrashState.Crashed;
            // Freezes the cart body so the solid root stops moving once the breakable pieces take
            // over.
            _cartRigidbody.isKinematic = true;
            _lifespanAwaiter = Observable.Interval(TimeSpan.FromSeconds(_crashedLifespan)).First()
                .Subscribe(__ =>
                {
                    _state = CrashState.Dead;
                    _breakableAnchor.GetComponentsInChildren<Collider>().ForEach(c => c.enabled = false);
                    _deathAwaiter = Observable.Interval(TimeSpan.FromSeconds(3)).First()
                        .Subscribe(___ =>
                        {
                            // Unity's overloaded null check covers an object destroyed while the
                            // timer was pending.
                            if (gameObject == null) return;
                            _state = CrashState.Removed;
                            gameObject.SetActive(false);
                        });
                });
        }

        protected virtual void OnDisable()
        {
            _crashCollisionDetection?.Dispose();
            _crashAwaiter?.Dispose();
            _lifespanAwaiter?.Dispose();
            _deathAwaiter?.Dispose();
            _physicsStateDisposable?.Dispose();
        }

        /// <summary>
        /// Includes inactive children. FoodFridge overrides this and both physics hooks with empty
        /// bodies.
        /// </summary>
        protected virtual void CacheColliders()
        {
            _colliders = GetComponentsInChildren<Collider>(true);
        }

        protected virtual void DisablePhysics()
        {
            _colliders.ForEach(c => c.enabled = false);
            _cartRigidbody.isKinematic = true;
        }
        
        protected virtual void EnablePhysics()
        {
            _colliders.ForEach(c => c.enabled = true);
            _cartRigidbody.isKinematic = false;
        }
    }
}
