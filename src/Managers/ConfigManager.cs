/*
 * Publishes game configuration as three reactive values and switches them by game mode.
 * ConfigManager binds the default container first and registers the contract before awaiting user
 * data, so anything resolving it gets populated values at once; once CUserDataManager resolves,
 * each SelectedMode value rebinds the set.
 */
using System;
using SyvaNix.SomethingIO;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Managers
{
    public class CConfig : Contract<CConfig>
    {
        public readonly ReactiveProperty<CoreData> CoreRx = new ReactiveProperty<CoreData>();
        public readonly ReactiveProperty<ViewData> ViewRx = new ReactiveProperty<ViewData>();
        public readonly ReactiveProperty<DevData> DevRx = new ReactiveProperty<DevData>();
       
        /// <summary>
        /// These shortcuts read the current value of each property, so they reflect whichever
        /// container was bound last.
        /// </summary>
        public CoreData Core => CoreRx.Value;
        public ViewData View => ViewRx.Value;
        public DevData Dev => DevRx.Value;
    }
    
    public class ConfigManager : MonoBehaviour
    {
        [SerializeField]
        private ConfigContainer _defaultConfig;
        [SerializeField]
        private ConfigContainer _classicMode;
        [SerializeField]
        private ConfigContainer _singleMode;

        private CConfig _contract;
        private CUserDataManager _userData;

        private readonly CompositeDisposable _lifetimeDisposables = 
            new CompositeDisposable();
        
        private async void OnEnable()
        {
            _contract = this.Get<CConfig>();
            BindConfig(_defaultConfig);
            
            App.Common.Register(_contract);
            
            
            _userData = await App.Common.ResolveAsync<CUserDataManager>();

            // Classic picks _classicMode; every other mode value picks _singleMode.
            _userData.SelectedMode.Subscribe(val =>
                                             {
                                                 if (val == GameModes.Classic)
                                                 {
                                                     BindConfig(_classicMode);
                                                 }
                                                 else
                                                 {
                                                     BindConfig(_singleMode);
                                                 }
                                             }).AddTo(_lifetimeDisposables);
        }
        
        private void OnDisable()
        {
            _lifetimeDisposables.Clear();
        }

        /// <summary>
        /// The three properties change one after another, so a subscriber to CoreRx runs before
        /// ViewRx and DevRx hold the new container's values.
        /// </summary>
        private void BindConfig(ConfigContainer config)
        {
            _contract.CoreRx.Value = config.Core;
            _contract.ViewRx.Value = config.View;
            _contract.DevRx.Value = config.Dev;
        }
    }
}
