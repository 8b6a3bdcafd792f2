/*
 * Drives a bomb's visuals from its BombInfoComponent. On enable it re-shows the view and
 * animators, subscribes to the triggered flag to start animations and particles, and scrolls the
 * second material's texture each frame while the bomb is alive. All subscriptions go into one
 * CompositeDisposable that OnDisable clears, so each enable builds a fresh set. Explode hides the
 * view and stops the animators, and the next OnEnable restores them.
 */
using SyvaNix.SomethingIO.Managers;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components {
  public class BombViewComponent : MonoBehaviour {
    [SerializeField]
    private GameObject _viewAnchror;

    [SerializeField]
    private ParticleSystem _explosionEffect;

    [SerializeField]
    private ParticleSystem _triggeredEffect;

    [SerializeField]
    private Renderer _renderer;

    [SerializeField]
    private float _bubblesSpeed;

    [SerializeField]
    private Animator _animator1;

    [SerializeField]
    private Animator _animator2;

    private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

    private BombInfoComponent _info;
    private CConfig _config;

    private void OnEnable() {
      _viewAnchror.SetActive(true);
      _animator1.enabled = true;
      _animator2.enabled = true;

      _info = GetComponent<BombInfoComponent>();
      _triggeredEffect.Stop();

      // A BoolReactiveProperty emits its current value on subscribe, so the calm or triggered view
      // is applied at once.
      _info.IsTriggeredRx
           .Subscribe(val => {
              if (val)
                SetTrigerred();
              else
                SetCalm();
            })
           .AddTo(_lifetimeDisposables);

      // Calm bubbles scroll at _bubblesSpeed per second; e.g. a speed of 0.5 at 60 fps moves the
      // offset about 0.0083 per frame.
      Observable.EveryUpdate()
                .Where(a => _info.IsAliveRx.Value && !_info.IsTriggeredRx.Value)
                .Subscribe(a => {
                  _renderer.materials[1].mainTextureOffset +=
                      Vector2.left * _bubblesSpeed * Time.deltaTime;
                })
                .AddTo(_lifetimeDisposables);

      // Triggered bubbles scroll at double speed; the two filters exclude each other, so only one
      // of them runs in a frame.
      Observable.EveryUpdate()
                .Where(a => _info.IsAliveRx.Value && _info.IsTriggeredRx.Value)
                .Subscribe(a => {
                  _renderer.materials[1].mainTextureOffset +=
                      Vector2.left * _bubblesSpeed * Time.deltaTime * 2f;
                })
                .AddTo(_lifetimeDisposables);

      _config = App.Common.Resolve<CConfig>();

      ResetEffectRotation();
    }

    private void OnDisable() {
      _lifetimeDisposables.Clear();
    }

    private void SetCalm() {
      _triggeredEffect.Stop();
    }

    private void SetTrigerred() {
      _animator1.SetTrigger("Activate");
      _animator2.SetTrigger("Activate");

      _triggeredEffect.Play();
    }

    public void Explode() {
      _explosionEffect.gameObject.SetActive(true);
      _explosionEffect.Play();

      _viewAnchror.SetActive(false);
      _animator1.enabled = false;
      _animator2.enabled = false;
    }

    private void ResetEffectRotation() {
      if (_explosionEffect == null) return;

      // Keeps the explosion's X and Z euler angles and zeroes its yaw.
      _explosionEffect.transform.rotation = Quaternion.Euler(_explosionEffect.transform.rotation.eulerAngles.x, 0,
        _explosionEffect.transform.rotation.eulerAngles.z);
    }
  }
}
