/*
 * Plays the game's music and sound effects in response to commands on an audio contract. OnEnable
 * resolves the config and user data services in turn and keeps the latest sound set from config.
 * It then maps the sound and music settings onto mixer volumes, binds each contract command to an
 * AudioSource, registers the contract, and pauses music around rewarded ads. All subscriptions go
 * into one disposable collection that OnDisable clears, so enabling the component again rebuilds
 * them from scratch.
 */
using System;
using Common;
using UniRx;
using UnityEngine;
using UnityEngine.Audio;

namespace SyvaNix.SomethingIO.Managers
{
    public class AudioManager : MonoBehaviour
    {
        [SerializeField] private AudioSource _musicSource;
        [SerializeField] private AudioSource _uiSource;
        [SerializeField] private AudioSource _eatingSource;
        [SerializeField] private AudioSource _explosionSource;
        [SerializeField] private AudioSource _tickSource;
        [SerializeField] private AudioSource _effectSource;
        [SerializeField] private AudioSource _apocalypseSource;
        [SerializeField] private AudioSource _apocalypseTickSource;
        [SerializeField] private AudioMixer _mixer;

        /// <summary>
        /// Holds every subscription made while enabled; Clear disposes them but leaves the
        /// collection usable for the next OnEnable.
        /// </summary>
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        private CAdsManager _adsManager;
        private CAudio _contract;
        private CConfig _config;

        private SoundData _sounds;

        /// <summary>
        /// Being async void, this method can resume after the component has been disabled, so each
        /// await is followed by an isActiveAndEnabled check; this stops it adding subscriptions
        /// after OnDisable has already cleared the collection.
        /// </summary>
        private async void OnEnable()
        {
            _contract = this.Get<CAudio>("");
            _config = await App.Common.ResolveAsync<CConfig>();
            if (!isActiveAndEnabled) return;
            // Handlers read _sounds when they fire, so they play clips from the most recent view
            // data the config pushed.
            _config.ViewRx.Subscribe(viewData => _sounds = viewData.Sounds).AddTo(_lifetimeDisposables);
            var userdata = await App.Common.ResolveAsync<CUserDataManager>();
            if (!isActiveAndEnabled) return;
            // Each setting acts as an on/off switch: any positive value sets the group to 0 dB,
            // and zero or below sets -80 dB, the bottom of the mixer range, which silences it; for
            // example 1 gives 0 and 0 gives -80.
            userdata.SoundSetting.Subscribe(val => _mixer.SetFloat("EffectsVol", val > 0 ? 0 : -80)).AddTo(_lifetimeDisposables);
            userdata.MusicSetting.Subscribe(val => _mixer.SetFloat("MusicVol", val > 0 ? 0 : -80)).AddTo(_lifetimeDisposables);
            InitBindings();
            // Registering after InitBindings means the contract reaches App.Common only once its
            // commands already have handlers.
            App.Common.Register(_contract);
            _adsManager = await App.Common.ResolveAsync<CAdsManager>();
            if (!isActiveAndEnabled) return;
            // Music stops when a rewarded ad is attempted and starts again when the video closes;
            // Play after Stop restarts the current clip from its beginning.
            _adsManager.TryShowRewarded.Subscribe(_ => _musicSource.Stop()).AddTo(_lifetimeDisposables);
            _adsManager.OnRewardedVideoClosed.Subscribe(_ => _musicSource.Play()).AddTo(_lifetimeDisposables);
        }

        /// <summary>
        /// Music commands swap the clip on the one music source, so a new theme replaces the
        /// playing one, while effect commands use PlayOneShot, which layers clips without
        /// interrupting them.
        /// </summary>
        private void InitBindings()
        {
            _contract.PlayMenuTheme.Subscribe(a =>
            {
                _musicSource.clip = _sounds.MenuTheme;
                _musicSource.Play();
            }).AddTo(_lifetimeDisposables);
            _contract.PlayGameTheme.Subscribe(a =>
            {
                _musicSource.clip = _sounds.GameTheme;
                _musicSource.Play();
            }).AddTo(_lifetimeDisposables);
            _contract.StopMusic.Subscribe(a => { _musicSource.Stop(); }).AddTo(_lifetimeDisposables);
            _contract.OnRegularButtonPressed.Subscribe(a => { _uiSource.PlayOneShot(_sounds.RegularButton); })
                .AddTo(_lifetimeDisposables);
            _contract.OnWindowClose.Subscribe(a => { _uiSource.PlayOneShot(_sounds.WindowClose); })
                .AddTo(_lifetimeDisposables);
            _contract.OnGetGoodie.Subscribe(a => { _uiSource.PlayOneShot(_sounds.GetGoodie); })
                .AddTo(_lifetimeDisposables);
            _contract.OnBuy.Subscribe(a => { _uiSource.PlayOneShot(_sounds.Buy); }).AddTo(_lifetimeDisposables);
            _contract.OnNotEnough.Subscribe(a => { _uiSource.PlayOneShot(_sounds.NotEnough); })
                .AddTo(_lifetimeDisposables);
            _contract.OnWindowSelfOpen.Subscribe(a => { _uiSource.PlayOneShot(_sounds.WindowSelfOpen); })
                .AddTo(_lifetimeDisposables);
            _contract.OnTabChange.Subscribe(a => { _uiSource.PlayOneShot(_sounds.TabChange); })
                .AddTo(_lifetimeDisposables);
            _contract.OnTimerTick.Subscribe(a => { _tickSource.PlayOneShot(_sounds.TimerTick); })
                .AddTo(_lifetimeDisposables);
            _contract.OnEatFood.Subscribe(a => { _eatingSource.PlayOneShot(_sounds.EatFood.RandomElement()); })
                .AddTo(_lifetimeDisposables);
            _contract.OnEatPlayer.Subscribe(a => { _eatingSource.PlayOneShot(_sounds.EatPlayer); })
                .AddTo(_lifetimeDisposables);
            _contract.OnEatBooster.Subscribe(a => { _effectSource.PlayOneShot(_sounds.EatBooster); })
                .AddTo(_lifetimeDisposables);
            _contract.OnEatPoison.Subscribe(a => { _effectSource.PlayOneShot(_sounds.EatPoison); })
                .AddTo(_lifetimeDisposables);
            _contract.OnExplode.Subscribe(a => { _explosionSource.PlayOneShot(_sounds.Explosion); })
                .AddTo(_lifetimeDisposables);
            _contract.OnFire.Subscribe(a => { _effectSource.PlayOneShot(_sounds.OnFire); })
                .AddTo(_lifetimeDisposables);
            _contract.OnFrize.Subscribe(a => { _effectSource.PlayOneShot(_sounds.OnFrize); })
                .AddTo(_lifetimeDisposables);
            _contract.OnApocalypseStarted.Subscribe(a => { _apocalypseSource.PlayOneShot(_sounds.ApocalypseStarted); }).AddTo(_lifetimeDisposables);
            _contract.OnApocalypseTick.Subscribe(a => { _apocalypseTickSource.PlayOneShot(_sounds.ApocalypseTick); })
                .AddTo(_lifetimeDisposables);
        }

        private void OnDisable()
        {
            // Disposes every subscription, so no handler reaches this component's sources while it
            // is disabled.
            _lifetimeDisposables.Clear();
        }
    }
}
