/*
 * Fills a crest detail panel from a UICrestItem, setting texts, icons, price, and the action
 * button's look and handler according to the crest's store state. In the unlocked state the button
 * buys the crest. In the opened state it selects the crest through OnSelectClick. That method buys
 * the crest if the PlayFab inventory lacks the item. Otherwise it marks the item viewed, stores
 * and saves it as the user's crest, sends a changed ID to the account, and closes the menu. Button
 * subscriptions go into a CompositeDisposable that is cleared on disable and at the end of hiding.
 */
using System.Threading.Tasks;
using App;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using PlayFab.ClientModels;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace SyvaNix.SomethingIO.UI
{
    public class UICrestInfo : UIBase
    {
        [SerializeField]
        private Text _statusText;
        [SerializeField]
        private Localize _statusTextLocalize;
        [SerializeField]
        private Image _statusImage;
        [SerializeField]
        private Sprite _lockSprite;
        [SerializeField] 
        private Sprite _checkSprite;
        [SerializeField]
        private Color _checkImageColor;
        [SerializeField]
        private Image _crestImage;
        [SerializeField]
        private Text _missionProgressText;
        [SerializeField]
        private Button _actionButton;
        [SerializeField]
        private Text _actionButtonText;
        [SerializeField]
        private Localize _actionButtonTextLocalize;
        [SerializeField]
        private Sprite _greyButtonSprite;
        [SerializeField]
        private Sprite _greenButtonSprite;
        [SerializeField]
        private Text _crestPriceText;
        [SerializeField]
        private Image _coinIcon;

        /// <summary>
        /// Holds the click subscriptions added by BindCrestItemView; Clear disposes them and leaves
        /// the container usable for the next binding.
        /// </summary>
        private readonly CompositeDisposable _showTimeDisposables = new CompositeDisposable();

        private void OnDisable()
        {
            // Releases the button handlers when the object is disabled, in addition to the hide
            // path below.
            _showTimeDisposables.Clear();
        }

        protected override Task OnHideEnd()
        {
            _showTimeDisposables.Clear();
            return Task.CompletedTask;
        }

        private void OnSelectClick(UICrestItem uiCrest)
        {
            var user = App.Common.Resolve<CUserDataManager>();
            // Ownership is checked by item ID against the PlayFab inventory; a crest not found
            // there goes to the buy flow instead of being selected.
            if (!App.Common.Resolve<CPlayFabManager>().UserInventory.Items.Exists(i => i.ItemId == uiCrest.CrestItem.Id))
            {
                uiCrest.Buy();
                return;
            }
            UIManager.SetItemInstanceAsViewed.Execute(uiCrest.CrestItem.Id);
            // The crest is written, saved and sent to the account only when the ID actually
            // changes; the menu closes either way.
            if (user.CrestID.Value != uiCrest.CrestItem.Id)
            {
                user.CrestID.Value = uiCrest.CrestItem.Id;
                user.SaveUserData.Execute();
                App.Common.Resolve<CPlayFabManager>().Account.UpdateCrestID.Execute(uiCrest.CrestItem.Id);
            }
            UIManager.CloseCurrentMenu.Execute(true);
        }

        public void SetupCrest(UICrestItem crest)
        {
            // Re-enabled here because the Selected case deactivates the button object, so a crest
            // shown after a selected one gets its button back.
            _actionButton.gameObject.SetActive(true);
            BindCrestItemView(crest);
        }

        private void BindCrestItemView(UICrestItem uiCrest)
        {
            _crestImage.sprite = uiCrest.CrestItem.Icon;
            // Progress text is empty when the crest has no mission.
            _missionProgressText.text = uiCrest.CrestItem.Mission != null
                ? uiCrest.CrestItem.Mission.StringifyProgress
                : string.Empty;
            
            // Each case sets the widgets it relies on. Handlers are bound only for Unlocked and
            // Opened, so Locked and Selected leave the button with no new click action.
            switch (uiCrest.CrestItem.State)
            {
                case ItemStoreState.Locked:
                    // With a mission, the status term is the sheet prefix joined with the
                    // mission's description.
                    if (uiCrest.CrestItem.Mission == null)
                        _statusText.text = string.Empty;
                    else
                        _statusTextLocalize.SetTerm("Лист1/" + uiCrest.CrestItem.Mission.Description);
                    _statusImage.enabled = true;
                    _statusImage.sprite = _lockSprite;
                    _statusImage.color = Color.white;
                    _missionProgressText.enabled = true;
                    // Locked progress is drawn at 80% opacity, while the opened and selected
                    // states use solid white.
                    _missionProgressText.color = new Color(1, 1, 1, 0.8f);
                    _coinIcon.enabled = false;
                    _crestPriceText.enabled = false;
                    _actionButtonText.enabled = true;
                    _actionButtonTextLocalize.SetTerm("Лист1/STR_SELECT");
                    _actionButton.image.sprite = _greyButtonSprite;
                    // The grey button is made non-interactable and gets no subscription, so a
                    // locked crest cannot be bought or selected here.
                    _actionButton.interactable = false;
                    break;
                case ItemStoreState.Unlocked:
                    _statusTextLocalize.SetTerm("Лист1/STR_M_AVATAR_AVAILABLE");
                    _statusImage.enabled = false;
                    _missionProgressText.enabled = false;
                    _coinIcon.enabled = true;
                    _crestPriceText.enabled = true;
                    // Unlocked crests show the price with the coin icon and hide the button label.
                    _crestPriceText.text = uiCrest.CrestItem.Price.ToString();
                    _actionButtonText.enabled = false;
                    _actionButton.image.sprite = _greenButtonSprite;
                    _actionButton.interactable = true;
                    // Clicking buys the crest; the subscription is released when
                    // _showTimeDisposables is cleared.
                    _actionButton.OnClickAsObservable().Subscribe(a => uiCrest.Buy()).AddTo(_showTimeDisposables);
                    break;
                case ItemStoreState.Opened:
                    // Opened crests get the green select button, whose click goes through
                    // OnSelectClick.
                    if (uiCrest.CrestItem.Mission == null)
                        _statusText.text = string.Empty;
                    else
                        _statusTextLocalize.SetTerm("Лист1/" + uiCrest.CrestItem.Mission.Description);
                    _statusImage.enabled = false;
                    _missionProgressText.enabled = true;
                    _missionProgressText.color = Color.white;
                    _coinIcon.enabled = false;
                    _crestPriceText.enabled = false;
                    _actionButtonText.enabled = true;
                    _actionButtonTextLocalize.SetTerm("Лист1/STR_SELECT");
                    _actionButton.image.sprite = _greenButtonSprite;
                    _actionButton.interactable = true;
                    _actionButton.OnClickAsObservable().Subscribe(a => OnSelectClick(uiCrest)).AddTo(_showTimeDisposables);
                    break;
                case ItemStoreState.Selected:
                    if (uiCrest.CrestItem.Mission == null)
                        _statusText.text = string.Empty;
                    else
                        _statusTextLocalize.SetTerm("Лист1/" + uiCrest.CrestItem.Mission.Description);
                    // Selected crests reuse the status image as a tinted check mark.
                    _statusImage.sprite = _checkSprite;
                    _statusImage.color = _checkImageColor;                    
                    // The check mark is visible only when the crest has a mission.
                    _statusImage.enabled = uiCrest.CrestItem.Mission != null;
                    _missionProgressText.enabled = true;
                    _missionProgressText.color = Color.white;
                    _coinIcon.enabled = false;
                    _crestPriceText.enabled = false;
                    // The whole button object is hidden; SetupCrest turns it back on for the next
                    // crest.
                    _actionButton.gameObject.SetActive(false);
                    break;
            }
        }
    }
}
