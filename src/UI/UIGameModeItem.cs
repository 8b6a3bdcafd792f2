/*
 * Fills a game-mode card from a data element. Frame and neon colours come from the item view
 * settings matching the element's quality; the card then shows either a coming-soon look or the
 * mode's icon and label. Only an available mode that is not already selected gets working buttons,
 * and clicking either one selects that mode, saves user data and closes the current menu. Click
 * subscriptions live until OnDisable clears them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Data;
using I2.Loc;

namespace SyvaNix.SomethingIO.UI
{
    public class UIGameModeItem : MonoBehaviour
    {
        [SerializeField]
        private Image _neonImage;
        [SerializeField]
        private Image _backImage;
        [SerializeField]
        private Image _gameModeImage;
        [SerializeField]
        private Image _comingSoonImage;
        [SerializeField]
        private Button _actionButton;
        [SerializeField]
        private Button _selfButton;

        [SerializeField] 
        private Image _buttonImage;
        [SerializeField] 
        private Image _buttonNeonImage;
        [SerializeField] 
        private Image _bottomBackImage;
        [SerializeField]
        private Image _frameImage;

        [SerializeField]
        private Sprite _greenBtnSprite;
        [SerializeField]
        private Sprite _blueBtnSprite;

        [SerializeField]
        private Localize _buttonTextLocalize;

        /// <summary>
        /// Holds the click subscriptions made by Init; cleared on disable, so Init must run again
        /// after re-enabling to restore clicks.
        /// </summary>
        private readonly CompositeDisposable _showTimeDisposables = new CompositeDisposable();

        public event Action RefreshState;

        private void OnDisable()
        {
            _showTimeDisposables.Clear();
        }

        public void Init(GameModeDataElement gmDataElement)
        {
            // Takes the view settings whose quality equals the element's quality; their colours
            // tint the frame, neon and back.
            var itemViewSettings =
                App.Common.Resolve<CMain>().ItemsData.Value.itemViewSettingsByQuality.Find(q =>
                    q.quality == gmDataElement.quality);

            // True when the user's saved mode is this card's mode; drives the highlight and
            // whether buttons work.
            var isSelected = App.Common.Resolve<CUserDataManager>().SelectedMode.Value == gmDataElement.gameMode;

            _frameImage.color = itemViewSettings.frameColor;
            _neonImage.color = itemViewSettings.neonColor;

            // Both buttons start inert; only the available, unselected branch below turns them on,
            // so coming-soon cards and the selected mode cannot be clicked.
            _actionButton.interactable = false;
            _selfButton.interactable = false;

            // Any mode ID containing "Coming" is shown as a placeholder: no icon, neon or back, a
            // blue button and the coming-soon text.
            if (gmDataElement.gameModeId.Contains("Coming"))
            {
                _buttonNeonImage.enabled = false;
                _neonImage.enabled = false;
                _backImage.enabled = false;
                _gameModeImage.enabled = false;
                _comingSoonImage.enabled = true;

                _buttonImage.sprite = _blueBtnSprite;
                _buttonTextLocalize.SetTerm("Лист1/STR_COMING_SOON");
            }
            else
            {
                // Neon highlights only the currently selected mode.
                _neonImage.enabled = isSelected;
                _buttonNeonImage.enabled = isSelected;
                _backImage.enabled = true;
                _backImage.color = itemViewSettings.backColor2;
                _comingSoonImage.enabled = false;
                _gameModeImage.enabled = true;
                _gameModeImage.sprite = gmDataElement.gameModeIcon;

                _buttonImage.sprite = _greenBtnSprite;
                // Single shows the solo label; every other mode shows the classic label.
                _buttonTextLocalize.SetTerm(gmDataElement.gameMode == GameModes.Single ?
                    "Лист1/STR_SOLO_MODE" : "Лист1/STR_CLASSIC_MODE");

                if (!isSelected)
                {
                    _actionButton.interactable = true;
                    _selfButton.interactable = true;

                    // Both the action button and the card itself select the same mode.
                    _actionButton.OnClickAsObservable()
                        .Subscribe(_ => SelectGameMode(gmDataElement.gameMode))
                        .AddTo(_showTimeDisposables);
                    _selfButton.OnClickAsObservable()
                        .Subscribe(_ => SelectGameMode(gmDataElement.gameMode))
                        .AddTo(_showTimeDisposables);
                }
            }
        }

        /// <summary>
        /// Order matters: the mode is selected before saving so the saved data holds the new
        /// choice, then the menu closes with true passed to the close command.
        /// </summary>
        private void SelectGameMode(GameModes gm)
        {
            var userData = App.Common.Resolve<CUserDataManager>();

            userData.SelectMode.Execute(gm);
            userData.SaveUserData.Execute();

            App.Common.Resolve<CUIManager>().CloseCurrentMenu.Execute(true);
        }
    }
}
