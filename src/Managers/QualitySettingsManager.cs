/*
 * Applies a graphics quality preset taken from the user's stored setting and makes each loaded
 * map's point lights match it. OnEnable resolves the config and user data and subscribes to
 * QualitySetting, so each change to it applies a preset. It also serves the contract's
 * CheckMapSetup command and then registers the contract. A stored value of -1 is replaced by a
 * preset chosen from system memory, which fires the subscription again and applies that preset.
 */
using System;
using Common;
using UniRx;
using UnityEngine;
using SyvaNix.SomethingIO.Components;
using CodeStage.AdvancedFPSCounter;

namespace SyvaNix.SomethingIO.Managers
{
    /// <summary>
    /// Commands that other code sends to the quality manager. CheckMapSetup passes in a map's setup
    /// so its point lights follow the current preset.
    /// </summary>
    public class CQualitySettingsManager : Contract<CQualitySettingsManager>
    {
        [Input]
        public readonly ReactiveCommand<MapSetupData> CheckMapSetup = new ReactiveCommand<MapSetupData>();
        [Input]
        public readonly ReactiveCommand OnLoadMenu = new ReactiveCommand();
        [Input]
        public readonly ReactiveCommand OnLoadGame = new ReactiveCommand();
    }

    public class QualitySettingsManager : MonoBehaviour
    {
        readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        CQualitySettingsManager _contract;

        CConfig _settings;

        int _defaultScreenX;
        int _defaultScreenY;

        AFPSCounter _fpsCounter;

        private async void OnEnable()
        {
            _fpsCounter = FindObjectOfType<AFPSCounter>();

            _contract = this.Get<CQualitySettingsManager>();

            _settings = await App.Common.ResolveAsync<CConfig>();

            _defaultScreenX = Screen.width;
            _defaultScreenY = Screen.height;

            var userData = await App.Common.ResolveAsync<CUserDataManager>();

            userData.QualitySetting
                .Subscribe(val => {
                    // -1 asks for an automatic choice. Writing the chosen preset back triggers
                    // this subscriber again, and that call applies the preset. Values that match
                    // no preset change nothing.
                    if(val == -1)
                    {
                        userData.QualitySetting.Value = (int) GetAutosettings();
                    }
                    else if(val == (int)QualityPresets.Low)
                    {
                        ActivateLowPreset();
                    }
                    else if(val == (int)QualityPresets.Med)
                    {
                        ActivateMediumPreset();
                    }
                    else if(val == (int)QualityPresets.High)
                    {
                        ActivateHighPreset();
                    }
                })
                .AddTo(_lifetimeDisposables);

            _contract.CheckMapSetup
                .Subscribe(setup => {

                    // Low and Medium both turn the point lights off and High turns them on. Any
                    // other value leaves the lights as they are.
                    if(userData.QualitySetting.Value == (int)QualityPresets.Low)
                    {
                        setup.PointLights.ForEach( l => l.enabled = false);
                    }
                    else if(userData.QualitySetting.Value == (int)QualityPresets.Med)
                    {
                        setup.PointLights.ForEach( l => l.enabled = false);
                    }
                    else if(userData.QualitySetting.Value == (int)QualityPresets.High)
                    {
                        setup.PointLights.ForEach( l => l.enabled = true);
                    }

                })
                .AddTo(_lifetimeDisposables);

            _contract.OnLoadMenu
                .Subscribe(_ => {})
                .AddTo(_lifetimeDisposables);

            _contract.OnLoadGame
                .Subscribe(_ => {})
                .AddTo(_lifetimeDisposables);

            // Registered last, after both awaits, so the contract is not available until the user
            // data has resolved.
            App.Common.Register(_contract);
        }

        void OnDisable()
        {
            _lifetimeDisposables.Clear();
        }

        /// <summary>
        /// Chooses by system memory in megabytes: below 1400 gives Low, below 2980 gives Medium,
        /// and anything else gives High. For example, 2048 is not below 1400 but is below 2980, so
        /// it gives Medium.
        /// </summary>
        QualityPresets GetAutosettings()
        {
            Debug.LogError("Getting auto settings " + SystemInfo.systemMemorySize);
            if(SystemInfo.systemMemorySize < 1400)
            {
                return QualityPresets.Low;
            }

            if(SystemInfo.systemMemorySize < 2980)
            {
                return QualityPresets.Med;
            }

            return QualityPresets.High;
        }

        async void ActivateLowPreset()
        {
            QualitySettings.SetQualityLevel((int)QualityPresets.Low, true);
            // A fixed step of 0.04 s means 25 physics updates per second, against about 33 for
            // Medium and 50 for High.
            Time.fixedDeltaTime = 0.04f;

            // The FPS counter is rescaled 200 ms after the level switch. If OnEnable found no
            // counter, the scaling is skipped.
            await TimeSpan.FromMilliseconds(200d).GetAwaiter();

            if(_fpsCounter != null)
            {
                // The scale is twice the active level's fixed DPI factor, so a factor of 0.75
                // gives 1.5.
                _fpsCounter.ScaleFactor = 2f*QualitySettings.resolutionScalingFixedDPIFactor;
            }
        }

        async void ActivateMediumPreset()
        {
            QualitySettings.SetQualityLevel((int)QualityPresets.Med, true);
            // 0.03 s gives about 33 physics updates per second.
            Time.fixedDeltaTime = 0.03f;

            await TimeSpan.FromMilliseconds(200d).GetAwaiter();

            if(_fpsCounter != null)
            {
                _fpsCounter.ScaleFactor = 2f*QualitySettings.resolutionScalingFixedDPIFactor;
            }
        }

        async void ActivateHighPreset()
        {
            QualitySettings.SetQualityLevel((int)QualityPresets.High, true);
            // 0.02 s gives 50 physics updates per second, the most of the three presets.
            Time.fixedDeltaTime = 0.02f;

            await TimeSpan.FromMilliseconds(200d).GetAwaiter();

            if(_fpsCounter != null)
            {
                _fpsCounter.ScaleFactor = 2f*QualitySettings.resolutionScalingFixedDPIFactor;
            }
        }
    }
}
