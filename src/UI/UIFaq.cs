/*
 * Shows the FAQ panel in one of two layouts. BindingMenu picks the first-launch layout only when
 * firstLaunch is true and a match manager is resolved. That layout shows a skip button instead of
 * close, uses the first-launch tint, and hides the menu background. Skipping closes the panel,
 * opens the main game menu and starts the match. OnHideBegin removes the skip listener that
 * BindingMenu added.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using SyvaNix.SomethingIO.Managers;

namespace SyvaNix.SomethingIO.UI
{
    public class UIFaq : UIBase
    {
        [Header("Controls")]
        [SerializeField]
        private string _controlsLabel;
        [SerializeField]
        private string _controlsDesc;

        [Header("Targets")]
        [SerializeField]
        private string _targetsLabel;
        [SerializeField]
        private string _targetsDesc;

        [Header("Boosters")]
        [SerializeField]
        private string _boostersLabel;
        [SerializeField]
        private string _boostersDesc;

        [Space]
        [SerializeField]
        private Text _controlsLabelText;
        [SerializeField]
        private Text _controlsDescText;
        [SerializeField]
        private Text _targetsLabelText;
        [SerializeField]
        private Text _targetsDescText;
        [SerializeField]
        private Text _boostersLabelText;
        [SerializeField]
        private Text _boostersDescText;

        [SerializeField]
        private Image _tintImage;
        [SerializeField]
        private Color _tintDefaultColor;
        [SerializeField]
        private Color _tintFirstLaunchColor;

        [SerializeField]
        private Button _skipButton;

        [SerializeField]
        private GameObject _defaultBlock;
        [SerializeField]
        private GameObject _firstLaunchBlock;

        private void OnEnable()
        {
        }

        protected override Task OnShowBegin()
        {
            CMatchManager matchManager = App.IngameVisibleOnly.Resolve<CMatchManager>();
            // The tint shows only when a match manager is resolved from the in-game scope.
            _tintImage.enabled = matchManager != null;

            return Task.CompletedTask;
        }

        protected override Task OnHideBegin()
        {
            // BindingMenu adds this listener each time it picks the first-launch layout, so
            // removing it here stops repeated calls from stacking handlers.
            _skipButton.onClick.RemoveListener(OnSkipButtonHandler);

            return Task.CompletedTask;
        }

        public void BindingMenu(bool firstLaunch)
        {
            CMatchManager matchManager = App.IngameVisibleOnly.Resolve<CMatchManager>();
            // A first launch outside a match still gets the default layout.
            bool matchIsGoing = firstLaunch && matchManager != null;

            CloseButton.gameObject.SetActive(!matchIsGoing);
            _skipButton.enabled = matchIsGoing;
            _firstLaunchBlock.SetActive(matchIsGoing);
            _defaultBlock.SetActive(!matchIsGoing);
            _tintImage.color = matchIsGoing ? _tintFirstLaunchColor : _tintDefaultColor;

            if(matchIsGoing)
            {
                _skipButton.onClick.AddListener(OnSkipButtonHandler);
                // Forces the tint on for the first-launch layout, whatever OnShowBegin set.
                _tintImage.enabled = true;
            }

            if (!matchIsGoing)
                return;

            UIManager.ToggleBackgroundVisibility.Execute(false);
        }

        private void OnSkipButtonHandler()
        {
            UIManager.CloseCurrentMenu.Execute(false);
            UIManager.ShowMenu.Execute(Menus.GameMain);
            App.IngameVisibleOnly.Resolve<CMatchManager>().RunMatch.Execute();
        }
    }
}
