/*
 * Shows one of five popup layouts and sends its button clicks to actions the caller supplies.
 * InitPopup turns on the module for the requested PopupType, fills its text from the optional
 * PopupData and subscribes the buttons that layout uses. Each click runs the matching action, if
 * there is one, and then asks UIManager to close the popup. The button subscriptions sit in one
 * shared CompositeDisposable that OnHideEnd and OnDisable clear. OnHideEnd also deactivates every
 * module, so the next InitPopup starts from a blank popup.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public class UIPopup : UIBase
    {
        [SerializeField] private GameObject _informationModule = null;
        [SerializeField] private GameObject _choiceModule = null;
        [SerializeField] private GameObject _warningModule = null;
        [SerializeField] private GameObject _errorModule = null;
        [SerializeField] private GameObject _loadingModule = null;

        [Header("Component references")]
        [SerializeField] private Button _okButton = null;
        [SerializeField] private Button _yesButton = null;
        [SerializeField] private Button _noButton = null;
        [SerializeField] private Text _choiceMessageText = null;
        [SerializeField] private Text _infomationText = null;

        /// <summary>
        /// Holds only the click subscriptions made for the current showing. Clear disposes them but
        /// leaves the container usable for the next InitPopup, which Dispose would not.
        /// </summary>
        private readonly CompositeDisposable _showTimeDisposables = new CompositeDisposable();

        private void OnDisable()
        {
            _showTimeDisposables.Clear();
        }

        protected override System.Threading.Tasks.Task OnHideEnd()
        {
            _informationModule.SetActive(false);
            _choiceModule.SetActive(false);
            _warningModule.SetActive(false);
            _errorModule.SetActive(false);
            _loadingModule.SetActive(false);
            // Clearing here as well as in OnDisable means a popup that is hidden but stays active
            // runs no handlers from its last showing when it is reused.
            _showTimeDisposables.Clear();

            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// pData may be null. The texts then become null, and the buttons close the popup without
        /// running any action. Information, Warning and Error share the same _okButton, which is
        /// why subscriptions must be cleared between showings.
        /// </summary>
        public void InitPopup(PopupType pType, PopupData pData = null)
        {
            switch (pType)
            {
                case PopupType.Information:
                    _informationModule.SetActive(true);
                    _infomationText.text = pData?.informationMessage;
                    
                    _okButton.OnClickAsObservable().Subscribe(_ =>
                    {
                        OnOkButtonClick(pData?.okButtonAction);
                    }).AddTo(_showTimeDisposables);
                    
                    break;
                case PopupType.Choice:
                    _choiceModule.SetActive(true);
                    _choiceMessageText.text = pData?.choiceMessage;
                    
                    _yesButton.OnClickAsObservable().Subscribe(_ =>
                    {
                        OnYesButtonClick(pData?.yesButtonAction);
                    }).AddTo(_showTimeDisposables);
                    
                    _noButton.OnClickAsObservable().Subscribe(_ =>
                    {
                        OnNoButtonClick(pData?.noButtonAction);
                    }).AddTo(_showTimeDisposables);
                    
                    break;
                case PopupType.Warning:
                    _warningModule.SetActive(true);
                    
                    _okButton.OnClickAsObservable().Subscribe(_ =>
                    {
                        OnOkButtonClick(pData?.okButtonAction);
                    }).AddTo(_showTimeDisposables);
                    
                    break;
                case PopupType.Error:
                    _errorModule.SetActive(true);
                    
                    _okButton.OnClickAsObservable().Subscribe(_ =>
                    {
                        OnOkButtonClick(pData?.okButtonAction);
                    }).AddTo(_showTimeDisposables);
                    
                    break;
                // The loading layout has no text and subscribes no button, so it sets up no close
                // path of its own.
                case PopupType.LoadingProcess:
                    _loadingModule.SetActive(true);
                    break;
                default:
                    // A value outside the five handled PopupType members throws before any module
                    // is activated.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The action runs before the close request, so it still sees the popup open. If the action
        /// throws, ClosePopup is not executed.
        /// </summary>
        private void OnOkButtonClick(Action okAction = null)
        {
            okAction?.Invoke();
            UIManager.ClosePopup.Execute();
        }

        private void OnYesButtonClick(Action yesAction = null)
        {
            yesAction?.Invoke();
            UIManager.ClosePopup.Execute();
        }

        private void OnNoButtonClick(Action noAction = null)
        {
            noAction?.Invoke();
            UIManager.ClosePopup.Execute();
        }
    }
}
