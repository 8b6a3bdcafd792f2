/*
 * Shows the user's soft currency and opens the store's currency tab from its add button. Awake
 * resolves the UI and user-data managers asynchronously. OnEnable subscribes the button and binds
 * the currency value to the text, and OnDisable disposes both subscriptions. Update also rewrites
 * the text every frame once the user-data manager is resolved.
 */
using SyvaNix.SomethingIO.Managers;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public class UICurrencyPanel : MonoBehaviour
    {
        #region Properties
        public Button AddCurrencyButton { get { return _addCurrencyButton; } }
        #endregion

        #region Fields
        [SerializeField] private Text _softCurrencyText;
        [SerializeField] private Button _addCurrencyButton;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        private CUIManager _uiManager = null;
        public CUserDataManager _userData = null;
        #endregion

        #region Unity Methods
        private async void Awake()
        {
            _uiManager = await App.Common.ResolveAsync<CUIManager>();
            _userData = await App.Common.ResolveAsync<CUserDataManager>();
        }

        private async void OnEnable()
        {
            _addCurrencyButton.OnClickAsObservable().Subscribe(_ => OnAddCurrencyButton()).AddTo(_disposables);
            var userData = await App.Common.ResolveAsync<CUserDataManager>();
            Debug.Log("zys7-----------------------:" + _softCurrencyText.name);
            // SubscribeToText writes the current value and each later change to the text. Adding
            // it to the shared container lets OnDisable clear it.
            userData.SoftCurrency.SubscribeToText(_softCurrencyText).AddTo(_disposables);
        }

        public void Update()
        {
            // Skipped until Awake's resolve finishes and assigns the field.
            if (_userData != null)
            {
                _softCurrencyText.text = _userData.SoftCurrency.Value.ToString();
                Debug.Log("zys22------------------------:001:" + _softCurrencyText.text);
            }
            
        }

        private void OnDisable()
        {
            _disposables.Clear();
        }
        #endregion

        #region OnButton Handlers

        private void OnAddCurrencyButton()
        {
            // Does nothing while the store is already current. Otherwise the current menu is
            // hidden before the currency tab is shown.
            if (_uiManager.CurrentMenuType.Value == Menus.Store) return;
            _uiManager.HideCurrentMenu.Execute();
            _uiManager.Store.ShowCurrencyTab.Execute();
        }
        #endregion
    }
}
