/*
 * Runs the store window, which has a currency tab and a skins tab picked by two toggles, and
 * resizes its panel to the active tab's height. Start places the panel according to screen aspect.
 * OnEnable binds the toggles, the currency panel's add button and the free-coins badge into a
 * disposable group that OnDisable clears. OnShowBegin shows whichever tab's toggle is on, and
 * OnHideBegin hides both tabs so the next show opens one again. The toggle handlers switch tabs
 * only when a toggle turns on while its tab is not visible.
 */
using System;
using System.Threading.Tasks;

using SyvaNix.SomethingIO.Managers;

using DG.Tweening;

using UniRx;

using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public class UIStoreMenu : UIBase
    {
        [SerializeField] private UICurrencyTab _currencyTab;
        [SerializeField] private UISkinsTab _skinsTab;
        [SerializeField] private Toggle _currencyTabToggle;
        [SerializeField] private Toggle _skinsTabToggle;

        [SerializeField] private RectTransform _storePanelRect;
        [SerializeField] private float _panelDefaultPosY = -200;
        [SerializeField] private float _panelIphoneXPosY = -270;
        [SerializeField] private float _currencySizeY;
        [SerializeField] private float _skinsSizeY;

        [SerializeField] private Text _internetStatusText;

        [SerializeField] private GameObject _freeCoinsBadge;

        private readonly CompositeDisposable _lifeTimeDisposables = new CompositeDisposable();

        private bool _isIphoneX;

        public Toggle SkinsToggle
        {
            get { return _skinsTabToggle; }
        }

        public Toggle CurrencyToggle
        {
            get { return _currencyTabToggle; }
        }

        public Text InternetStatusText
        {
            get { return _internetStatusText; }
        }

        public UISkinsTab UiSkinsTab
        {
            get { return _skinsTab; }
        }

        private void Start()
        {
            var camera = App.Common.Resolve<CCameraManager>().UICamera.Value;
            Debug.LogWarning("Device aspect ratio: " + camera.aspect);

            // Tall screens get the lower position. A 1125×2436 portrait screen has an aspect of
            // about 0.46, so it uses _panelIphoneXPosY (default -270); a 9:16 screen has an aspect
            // of 0.5625 and uses _panelDefaultPosY (-200).
            if (camera.aspect <= 0.5f)
            {
                _storePanelRect.anchoredPosition = new Vector2(_storePanelRect.anchoredPosition.x, _panelIphoneXPosY);
            }
            else
            {
                _storePanelRect.anchoredPosition = new Vector2(_storePanelRect.anchoredPosition.x, _panelDefaultPosY);
            }
        }

        private async void OnEnable()
        {
            // These subscriptions call the handlers at once with each toggle's current value;
            // while the menu is Hidden, the first guard in each handler ignores that call.
            _currencyTabToggle.OnValueChangedAsObservable().Subscribe(OnCurrencyToggleClick).AddTo(_lifeTimeDisposables);
            _skinsTabToggle.OnValueChangedAsObservable().Subscribe(OnSkinsToggleClick).AddTo(_lifeTimeDisposables);

            // Setting isOn, rather than calling Show directly, makes the switch go through
            // OnCurrencyToggleClick and its guards, just like a tap.
            UIManager.UICurrencyPanel.Value.AddCurrencyButton.OnClickAsObservable().Subscribe(_ => _currencyTabToggle.isOn = true).AddTo(_lifeTimeDisposables);

            var adsManager = await App.Common.ResolveAsync<CAdsManager>();
            // The badge follows rewarded-ad availability for as long as the store is enabled; this
            // binding waits until the ads manager has been resolved.
            adsManager.IsRewardedAvailable.Subscribe(val => _freeCoinsBadge.SetActive(val)).AddTo(_lifeTimeDisposables);
        }

        protected override Task OnShowBegin()
        {
            // The activeSelf check skips a tab that is already visible, so it is not shown twice.
            // After OnHideBegin it is inactive again, and it gets shown here.
            if (_currencyTabToggle.isOn && !_currencyTab.gameObject.activeSelf)
            {
                _storePanelRect.sizeDelta = new Vector2(_storePanelRect.sizeDelta.x, _currencySizeY);
                _currencyTab.Show();
            }

            if (_skinsTabToggle.isOn && !_skinsTab.gameObject.activeSelf)
            {
                _storePanelRect.sizeDelta = new Vector2(_storePanelRect.sizeDelta.x, _skinsSizeY);
                _skinsTab.Show();
            }

            UIManager.TryShowBadge.Execute(BadgeTargetType.Skin);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Hiding both tabs here is what lets OnShowBegin show the selected tab again on the next
        /// open.
        /// </summary>
        protected override Task OnHideBegin()
        {
            _currencyTab.Hide();
            _skinsTab.Hide();
            return Task.CompletedTask;
        }

        private void OnDisable()
        {
            _lifeTimeDisposables.Clear();
        }

        public void OnCurrencyToggleClick(bool val)
        {
            //Блочим выключение обоих тогглов
            if (!_currencyTab.gameObject.activeInHierarchy && val && State == VisbilityStates.Hidden) return;

            //Если до этого были включены окно валюты или линия и мы ставим val == true - выходим
            if (_currencyTab.gameObject.activeInHierarchy && val || val == false) return;


            // Reached only when the currency toggle turns on while its tab is not visible and the
            // menu is not Hidden. For example, when the skins tab is open and the user taps
            // currency, the tabs swap here, and a later false from the skins toggle returns early.
            _skinsTab.Hide();
            _currencyTab.Show();
            _storePanelRect.sizeDelta = new Vector2(_storePanelRect.sizeDelta.x, _currencySizeY);
        }

        /// <summary>
        /// Mirrors OnCurrencyToggleClick with the tabs swapped: off events are ignored, and so are
        /// on events while the skins tab is visible or while the menu is Hidden and the tab is
        /// inactive.
        /// </summary>
        private void OnSkinsToggleClick(bool val)
        {
            //Блочим выключение обоих тогглов
            if (!_skinsTab.gameObject.activeInHierarchy && val && State == VisbilityStates.Hidden) return;

            //Если до этого были включены окно валюты или линия и мы ставим val == true - выходим
            if (_skinsTab.gameObject.activeInHierarchy && val || val == false) return;

            _currencyTab.Hide();
            _skinsTab.Show();
            // The panel height follows the tab that is showing, using _skinsSizeY here and
            // _currencySizeY in the currency path.
            _storePanelRect.sizeDelta = new Vector2(_storePanelRect.sizeDelta.x, _skinsSizeY);
        }

        //нужно для инициализации событий кнопок в группах инаппов автоматически из кода
        public void InvokeCloseBankMenu()
        {
            // Fires every listener on the inherited CloseButton, just as a real press would, so
            // the store closes through the same path as a tap.
            CloseButton.onClick.Invoke();
        }
    }
}
