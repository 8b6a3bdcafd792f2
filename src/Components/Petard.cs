/*
 * Runs a timed bomb. On enable it shows the view and starts two one-shot timers: after
 * _triggerTimer seconds it sets the bomb's IsTriggeredRx to true, and after _explodeTimer seconds
 * it stops the rigidbody and explodes, hiding the view and asking the effects manager to spawn an
 * explosion. Disabling clears both timers.
 */
using System;
using SyvaNix.SomethingIO.Managers;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components
{
    public class Petard : MonoBehaviour
    {
        readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        [SerializeField] BombViewComponent _bombView;
        [SerializeField] BombInfoComponent _bombInfo;
        [SerializeField] float _triggerTimer;
        [SerializeField] float _explodeTimer;
        [SerializeField] Rigidbody _rigidbody;
        [SerializeField] Collider _collider;
        [SerializeField] GameObject _viewAnchor;

        CEffectsManager _effects;

        void OnEnable()
        {
            _viewAnchor.SetActive(true);

            // Interval with First fires once after the period and completes, acting as a delay;
            // the two timers run independently of each other.
            Observable.Interval(TimeSpan.FromSeconds(_triggerTimer))
                .First()
                .Subscribe(_ => _bombInfo.IsTriggeredRx.Value = true)
                .AddTo(_lifetimeDisposables);

            Observable.Interval(TimeSpan.FromSeconds(_explodeTimer))
                .First()
                .Subscribe(_ =>
                {
                    _rigidbody.velocity = Vector3.zero;
                    Explode();
                })
                .AddTo(_lifetimeDisposables);

            _effects = App.Common.Resolve<CEffectsManager>();
        }

        void OnDisable()
        {
            // Clearing disposes any pending timer, so a petard disabled early never triggers or
            // explodes later, and re-enabling starts both timers anew.
            _lifetimeDisposables.Clear();
        }

        void Explode()
        {
            _viewAnchor.SetActive(false);
            // The explosion sits at the petard's x and z with height fixed at 1.
            _effects.SpawnPetardExplosion.Execute(new Vector3(transform.position.x, 1, transform.position.z));
        }
    }
}
