/*
 * Turns clicks on the required Button into a request to close whichever menu the UI manager
 * reports as current. Awake resolves the manager asynchronously. OnEnable subscribes to the click
 * stream and OnDisable clears that subscription, so the handler is live only while the object is
 * enabled. The handler closes the menu for the listed menu types and only logs the type as an
 * error for any other.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using SyvaNix.SomethingIO.Managers;
using System;

namespace SyvaNix.SomethingIO.UI
{
    [RequireComponent(typeof(Button))]
    public class UICloseButton : MonoBehaviour
    {
        #region Properties
        public Button CloseButton { get { return _button; } }
        #endregion

        #region Fields
        [SerializeField] private Button _button;

        /// <summary>
        /// Holds the click subscription. Clear disposes it but leaves the container usable, so
        /// re-enabling the object adds a fresh subscription instead of stacking old ones.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private CUIManager _uiManager = null;
        #endregion

        #region Methods Unity

        private async void Awake()
        {
            _uiManager = await App.Common.ResolveAsync<CUIManager>();
        }

        private void OnEnable()
        {
            _button.OnClickAsObservable().Subscribe(_ => OnCloseButtonClicked()).AddTo(_disposables);
        }

        private void OnDisable()
        {
            _disposables.Clear();
        }

        #endregion

        #region Button Handlers

        private void OnCloseButtonClicked()
        {
            // All listed menu types share one close call. Any value not listed falls to default
            // and is only logged, so the menu stays open.
            switch (_uiManager.CurrentMenuType.Value)
            {
                case Menus.Settings:
                case Menus.Store:
                case Menus.PlayerEditor:
                case Menus.QualitySettings:
                case Menus.Leaderboard:
                case Menus.DailyReward:
                case Menus.FAQ:
                case Menus.CrestInfo:
                case Menus.Popup:
                case Menus.RateUs:
                case Menus.Map:
                case Menus.GameMode:
                    _uiManager.CloseCurrentMenu.Execute(true); break;
                default : Debug.LogError(_uiManager.CurrentMenuType.Value); break;
            }
        }

        #endregion
    }
}
