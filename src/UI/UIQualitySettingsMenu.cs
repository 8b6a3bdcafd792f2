/*
 * Lets the player pick one of three quality presets and stores the choice in the shared user data.
 * Listeners are attached in OnEnable once CUserDataManager has been resolved, and removed in
 * OnDisable, so they do not pile up across repeated enables.
 */
using SyvaNix.SomethingIO.Managers;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace SyvaNix.SomethingIO.UI
{
    public class UIQualitySettingsMenu : UIBase
    {
        [SerializeField] private Button _lowPresetButton = null;
        [SerializeField] private Button _mediumPresetButton = null;
        [SerializeField] private Button _highPresetButton = null;
        
        private CUserDataManager _userData;
        
        /// <summary>
        /// This is async void, so Unity does not await it. Until ResolveAsync completes, the
        /// buttons have no listener from this class and clicks on them do nothing here.
        /// </summary>
        private async void OnEnable()
        {
            _userData = await App.Common.ResolveAsync<CUserDataManager>();
            
            _lowPresetButton.onClick.AddListener(() => OnSelectPreset(1));
            _mediumPresetButton.onClick.AddListener(() => OnSelectPreset(2));
            _highPresetButton.onClick.AddListener(() => OnSelectPreset(3));
        }

        private void OnDisable()
        {
            _lowPresetButton.onClick.RemoveAllListeners();
            _mediumPresetButton.onClick.RemoveAllListeners();
            _highPresetButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Maps the 1-based button number to a 0-based quality value. For example, the medium
        /// button passes 2 and stores 1, while any other number leaves the setting unchanged.
        /// </summary>
        private void OnSelectPreset(int presetValue)
        {
            switch (presetValue)
            {
                case 1:
                    _userData.QualitySetting.Value = 0;
                    break;
                case 2:
                    _userData.QualitySetting.Value = 1;
                    break;
                case 3:
                    _userData.QualitySetting.Value = 2;
                    break;
            }
        }
    }
}
