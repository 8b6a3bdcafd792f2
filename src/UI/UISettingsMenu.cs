/*
 * Runs the settings window, which keeps the music, sound and vibration toggles in step with the
 * integer settings in CUserDataManager, where 1 means on and 0 means off. Awake and OnEnable
 * resolve the managers asynchronously, and OnEnable binds toggles and buttons into a disposable
 * group that OnDisable clears. On show the toggles are reloaded from stored values, and on hide
 * the settings are saved. SetSettingsBlocks switches the layout between the in-game pause form and
 * the main-menu form, and the exit button routes through a yes/no popup.
 */
using System;
using System.Threading.Tasks;

using App;

using SyvaNix.SomethingIO.Managers;

using DG.Tweening;

using I2.Loc;

using UniRx;
using UniRx.Triggers;

using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public class UISettingsMenu : UIBase
    {
        [SerializeField] private Toggle _musicToggle;
        [SerializeField] private Toggle _soundToggle;
        [SerializeField] private Toggle _vibrationToggle;

        [SerializeField] private Button _faqButton;
        [SerializeField] private Button _privacyPolicyButton;
        [SerializeField] private Button _restorePurchasesButton;

        [SerializeField] private Button _exitGameButton;
        [SerializeField] private GameObject _refsBlock;
        [SerializeField] private GameObject _pauseBlock;
        [SerializeField] private Image _tintImage;
        [SerializeField] private GameObject _langPanel;

        [SerializeField] private GameObject _defaultSettingsPanel;
        [SerializeField] private UISettingsAndroid _uiSettingsAndroid;

        private readonly CompositeDisposable _lifeTimeDisposables = new CompositeDisposable();

        private CMain _mainManager;
        private CUserDataManager _userData;

        protected override async void Awake()
        {
            base.Awake();

            if (null == _userData)
            {
                // Both Awake and OnEnable may get here first, and the null checks keep whichever
                // finished first from being resolved again.
                _userData = await App.Common.ResolveAsync<CUserDataManager>();
            }

            //устанавливаем состояния тогглов (вызовет установку сеттингсов)
            _musicToggle.isOn = _userData.MusicSetting.Value == 1;
            // Only a stored value of exactly 1 turns a toggle on; 0 or any other value shows it as
            // off.
            _soundToggle.isOn = _userData.SoundSetting.Value == 1;
            _vibrationToggle.isOn = _userData.VibrationSetting.Value == 1;

            //Инит кнопок для андроида
            _uiSettingsAndroid.Init(this);
        }

        private async void OnEnable()
        {
            if (null == _mainManager)
            {
                // The main manager is needed only for the leave-match path in
                // OnGoToMenuButtonClick.
                _mainManager = await App.Common.ResolveAsync<CMain>();
            }

            if (null == _userData)
            {
                _userData = await App.Common.ResolveAsync<CUserDataManager>();
            }

            //привязываем события смены настроек
            _musicToggle.OnValueChangedAsObservable().Subscribe(OnMusicToggle).AddTo(_lifeTimeDisposables);
            // The UniRx toggle observable reports the current isOn as soon as it is subscribed, so
            // each handler runs once right away and writes the toggle's present state back into
            // the user data.
            _soundToggle.OnValueChangedAsObservable().Subscribe(OnSoundToggle).AddTo(_lifeTimeDisposables);
            _vibrationToggle.OnValueChangedAsObservable().Subscribe(OnVibrationToggle).AddTo(_lifeTimeDisposables);

            //биндим кнопки
            _faqButton.OnClickAsObservable().Subscribe(_ => OnFaqButtonClick()).AddTo(_lifeTimeDisposables);
            _privacyPolicyButton.OnClickAsObservable().Subscribe(_ => OnPrivacyPolicyButtonClick()).AddTo(_lifeTimeDisposables);
            _restorePurchasesButton.OnClickAsObservable().Subscribe(_ => OnRestorePurchasesButton()).AddTo(_lifeTimeDisposables);

            // This button does not leave the match directly; it opens a confirmation popup, and
            // only the yes answer ends the match.
            _exitGameButton.OnClickAsObservable().Subscribe(_ => OnExitGameButtonClick()).AddTo(_lifeTimeDisposables);

            _langPanel.SetActive(false);
        }

        private void OnDisable()
        {
            // Clearing drops every subscription made in OnEnable, so the next enable binds each
            // toggle and button only once instead of stacking handlers.
            _lifeTimeDisposables.Clear();
        }

        protected override Task OnShowEnd()
        {
            //устанавливаем состояния тогглов (вызовет установку сеттингсов)
            _musicToggle.isOn = _userData.MusicSetting.Value == 1;
            // This reapplies the stored values each time the window finishes showing. If the
            // handlers are bound, the change events they fire only write the same values back.
            _soundToggle.isOn = _userData.SoundSetting.Value == 1;
            _vibrationToggle.isOn = _userData.VibrationSetting.Value == 1;

            return Task.CompletedTask;
        }

        protected override Task OnHideBegin()
        {
            //Раньше мы сохраняли персональные настройки только во время открытия магазина. Теперь сохраняем при закрытии окна настроек
            _userData.SaveSettings.Execute();

            // SaveSettings runs on every hide, so toggle changes made while the window was open
            // are kept only once it closes.
            return Task.CompletedTask;
        }

        public void OnMusicToggle(bool val)
        {
            // Maps the toggle to the 1/0 form used by the checks in Awake and OnShowEnd, so a
            // round trip gives back the same toggle state.
            _userData.MusicSetting.Value = val ? 1 : 0;
        }

        public void OnSoundToggle(bool val)
        {
            _userData.SoundSetting.Value = val ? 1 : 0;
        }

        public void OnVibrationToggle(bool val)
        {
            _userData.VibrationSetting.Value = val ? 1 : 0;
        }

        public void OnFaqButtonClick()
        {
            // The current menu is hidden before FAQ is shown, so the two windows are not open at
            // once.
            UIManager.HideCurrentMenu.Execute();
            UIManager.FAQ.Show.Execute(false);

            DevToDev.Analytics.CustomEvent(DevToDevEvents.PLAYER_PRESS_FAQ);
        }

        //privacy policy
        public void OnPrivacyPolicyButtonClick()
        {
            Application.OpenURL(App.Common.Resolve<CConfig>().Core.PrivacyPolicyURL);
        }

        public void OnRestorePurchasesButton()
        {
            App.Common.Resolve<CPlayFabManager>().Store.RestorePurchases.Execute();
        }

        private void OnGoToMenuButtonClick()
        {
            UIManager.CloseCurrentMenu.Execute(true);
            // Closes the settings and popup first, then ends the match with false and logs the
            // leave event.
            _mainManager.GameScenarios.MatchEnded.Execute(false);
            DevToDev.Analytics.CustomEvent(DevToDevEvents.PLAYER_LEAVE_GAME);
        }

        private void OnCancelButtonClick()
        {
            UIManager.CloseCurrentMenu.Execute(true);
        }

        private void OnExitGameButtonClick()
        {
            // The popup only holds callbacks: yes leaves the match through OnGoToMenuButtonClick,
            // and no just closes the current menu.
            var popupdata = new PopupData
            {
                yesButtonAction = OnGoToMenuButtonClick,
                noButtonAction = OnCancelButtonClick,
                choiceMessage = I2.Loc.LocalizationManager.GetTranslation("Лист1/STR_LEAVE")
            };

            UIManager.ShowChoicePopup.Execute(popupdata);
        }

        public void SetSettingsBlocks(bool inGame)
        {
            // In game (true), the default panel, tint and pause block are shown, and the Android
            // panel, refs block and blocking background are hidden. From the main menu (false),
            // each of these flips.
            _defaultSettingsPanel.SetActive(inGame);
            _uiSettingsAndroid.gameObject.SetActive(!inGame);

            //блокируем фон только в случае с обычным окном настроек
            UIManager.ToggleBackgroundVisibility.Execute(!inGame);
            // Both branches together set the tint's enabled state to the value of inGame.
            if (inGame)
            {
                _tintImage.enabled = true;
            }
            else
            {
                _tintImage.enabled = false;
            }

            //отдельный блок для паузы
            _pauseBlock.SetActive(inGame);

            //отдельный блок для окна настроек из главного меню
            _refsBlock.SetActive(!inGame);
        }
    }
}
