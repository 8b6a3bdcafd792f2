/*
 * Shows and hides a menu panel by driving its CanvasGroup's alpha, interactivity and raycast
 * blocking, and tracks the result in State. Awake resolves the UI manager asynchronously and only
 * then applies the start state, so UIManager is null until that completes. Show and Hide step
 * State through Showing/Shown or Hiding/Hidden around overridable begin and end hooks, and toggle
 * the manager's shared close button and currency panel when this menu is configured to use them.
 */
using System.Threading.Tasks;
using SyvaNix.SomethingIO.Managers;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class UIBase : MonoBehaviour
    {
        [SerializeField] private bool _enabledOnStart;
        /// <summary>
        /// Filled from the same GameObject by OnValidate when left empty.
        /// </summary>
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private Menus _menuType;
        [SerializeField] private bool _withCloseButton;
        [SerializeField] private bool _withCurrencyPanel;

        #region ViewSubsystems
        protected CUIManager UIManager { get; private set; }

        public VisbilityStates State { get; private set; }

        /// <summary>
        /// Reads the property's current value directly, so Show and Hide expect the manager to have
        /// filled the widget already, unlike SilentShow, which waits for it.
        /// </summary>
        protected Button CloseButton => UIManager.UICloseButton.Value.CloseButton;

        protected GameObject CurrencyPanel => UIManager.UICurrencyPanel.Value.gameObject;

        public Menus MenuType => _menuType;

        /// <summary>
        /// The start state is applied once UIManager has resolved; UIManager registers before it
        /// builds the UI root, so this is still before the first frame. The shared widgets that
        /// SilentShow turns on follow once UIManager has filled them.
        /// </summary>
        protected virtual async void Awake()
        {
            // Until this await completes, CheckStartState has not run and UIManager is null.
            UIManager = await App.Common.ResolveAsync<CUIManager>();
            CheckStartState();
        }
        #endregion

        private void CheckStartState()
        {
            if (_enabledOnStart)
                SilentShow();
            else SilentHide();
        }

        public async Task Show()
        {
            // State is set before each hook, so OnShowBegin sees Showing and OnShowEnd sees Shown.
            State = VisbilityStates.Showing;
            await OnShowBegin();
            _canvasGroup.alpha = 1;
            _canvasGroup.interactable = _canvasGroup.blocksRaycasts = true;

            if (_withCloseButton)
                CloseButton.gameObject.SetActive(true);

            if (_withCurrencyPanel)
                CurrencyPanel.SetActive(true);

            State = VisbilityStates.Shown;
            await OnShowEnd();     
        }

        public async Task Hide()
        {
            State = VisbilityStates.Hiding;
            await OnHideBegin();
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = _canvasGroup.blocksRaycasts = false;

            if (_withCloseButton)
                CloseButton.gameObject.SetActive(false);

            if (_withCurrencyPanel)
                CurrencyPanel.SetActive(false);

            State = VisbilityStates.Hidden;
            await OnHideEnd();      
        }

        /// <summary>
        /// Same effect as Hide; it adds no steps of its own.
        /// </summary>
        public async Task Close()
        {
            await Hide();
        }

        /// <summary>
        /// Skips the Showing state; SilentShow moves straight to Shown between the two hooks.
        /// </summary>
        public async Task ShowOnReturn()
        {  
            await OnShowBegin();
            SilentShow();
            await OnShowEnd();
        }

        /// <summary>
        /// The default hooks complete at once; subclasses override them to run work such as
        /// animations.
        /// </summary>
        protected virtual async Task OnShowBegin()
        {
            await Task.FromResult(true);
        }
        protected virtual async Task OnHideBegin()
        {
            await Task.FromResult(true);
        }

        protected virtual async Task OnShowEnd()
        {
            await Task.FromResult(true);
        }

        protected virtual async Task OnHideEnd()
        {
            await Task.FromResult(true);
        }

        public void OnValidate()
        {
            if (_canvasGroup == null)
                _canvasGroup = GetComponent<CanvasGroup>();
        }

        private void SilentShow()
        {
            _canvasGroup.alpha = 1;
            _canvasGroup.interactable = _canvasGroup.blocksRaycasts = true;
            State = VisbilityStates.Shown;

            if (_withCloseButton)
                UIManager.UICloseButton.Where(b => b != null).First().Subscribe(b => b.CloseButton.gameObject.SetActive(true));

            if (_withCurrencyPanel)
                UIManager.UICurrencyPanel.Where(p => p != null).First().Subscribe(p => p.gameObject.SetActive(true));
        }

        /// <summary>
        /// Leaves the shared widgets as they are, so a menu that starts hidden does not switch them
        /// off.
        /// </summary>
        private void SilentHide()
        {
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = _canvasGroup.blocksRaycasts = false;
            State = VisbilityStates.Hidden;
        }
    }
}
