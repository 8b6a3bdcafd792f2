/*
 * Shows one map card in the store and wires its buttons to match the map's store state. Init
 * stores the map item and calls BindView, which applies quality colors, resets the button to a
 * base look, then for each state subscribes the card and its button to Buy or SelectMap, or
 * disables them. A successful purchase selects the new map, saves, sends an analytics event,
 * records the spend and raises RefreshState so listeners can redraw.
 */
using System;
using System.Threading.Tasks;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Systems;
using DevToDev;
using I2.Loc;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public class UIMapItem : UIStoreBaseItem
    {
        [SerializeField] private Image _mapImage;
        [SerializeField] private Button _selfButton;
        [SerializeField] private Button _actionButton;
        [SerializeField] private Text _buttonText;
        [SerializeField] private Image _buttonImage;
        [SerializeField] private Image _buttonNeonImage;
        [SerializeField] private Image _bottomBackImage;
        [SerializeField] private Image _neonImage;
        [SerializeField] private Image _frameImage;
        [SerializeField] private Sprite _greenBtnSprite;
        [SerializeField] private Sprite _blueBtnSprite;
        [SerializeField] private Text _priceText;
        [SerializeField] private Image _coinImage;
        [SerializeField] private Localize _buttonTextLocalize;
        
        /// <summary>
        /// Holds the click subscriptions made by BindView; they are cleared in OnDisable so a
        /// hidden card stops reacting.
        /// </summary>
        private readonly CompositeDisposable _showTimeDisposables = new CompositeDisposable();
        private MapItem _mapItem;
        
        public event Action RefreshState;

        private void OnDisable()
        {
            _showTimeDisposables.Clear();
        }

        public override void Init(BaseStoreItem baseItem)
        {
            base.Init(baseItem);
            _mapItem = (MapItem) baseItem;
            _mapImage.sprite = _mapItem.Icon;
            BindView();
        }

        private void BindView()
        {
            // Takes the frame and neon colors from the first settings entry whose quality matches
            // the map's.
            ItemViewSettingsByQuality itemSettingsByQuality = ItemsData.itemViewSettingsByQuality.Find(s => s.quality == _mapItem.Quality);
            _frameImage.color = itemSettingsByQuality.frameColor;
            _neonImage.color = itemSettingsByQuality.neonColor;
            // Sets the base look for every state: both buttons clickable, a green button, a plain
            // label, and no price or neon. Each case below changes only what differs.
            _actionButton.interactable = _selfButton.interactable = true;
            _buttonImage.sprite = _greenBtnSprite;
            _buttonText.enabled = true;
            _priceText.enabled = false;
            _coinImage.enabled = false;
            _buttonNeonImage.enabled = false;
            _neonImage.enabled = false;

            switch (_mapItem.State)
            {
                case ItemStoreState.Unlocked:
                    // An Unlocked map can be bought from either the card or the button, and its
                    // label is replaced by the price with a coin icon.
                    _actionButton.OnClickAsObservable().Subscribe(_ => Buy()).AddTo(_showTimeDisposables);
                    _selfButton.OnClickAsObservable().Subscribe(_ => Buy()).AddTo(_showTimeDisposables);
                    _buttonText.enabled = false;
                    _priceText.enabled = true;
                    _priceText.text = _mapItem.Price.ToString();
                    _coinImage.enabled = true; 
                    break;
                case ItemStoreState.Locked:
                    _actionButton.interactable = _selfButton.interactable = false;
                    _buttonImage.sprite = _blueBtnSprite;
                    _buttonTextLocalize.SetTerm("Лист1/STR_COMING_SOON");
                    break;
                case ItemStoreState.Opened:
                    // For an Opened map, clicking either the card or the button switches to that
                    // map's scene.
                    _actionButton.OnClickAsObservable().Subscribe(_ => SelectMap(_mapItem.Scene)).AddTo(_showTimeDisposables);
                    _selfButton.OnClickAsObservable().Subscribe(_ => SelectMap(_mapItem.Scene)).AddTo(_showTimeDisposables);
                    _buttonTextLocalize.SetTerm("Лист1/STR_SELECT");
                    break;
                // The selected map is highlighted with neon and cannot be clicked.
                case ItemStoreState.Selected:
                    _neonImage.enabled = true;
                    _actionButton.interactable = _selfButton.interactable = false;
                    _buttonNeonImage.enabled = true;
                    _buttonTextLocalize.SetTerm("Лист1/STR_SELECTED");
                    break;
            }
        }

        private void SelectMap(Scenes mapScene)
        {
            var userDataManager = App.Common.Resolve<CUserDataManager>();

            // Finds the id of the currently selected map from its scene, so that map's card is
            // marked as replaced before the switch.
            string selectedMapId = App.Common.Resolve<CMain>().ItemsData.Value.GetMapIdByScene(userDataManager.SelectedMap.Value);
            UIManager.SetItemInstanceAsReplaced.Execute(selectedMapId);
            
            userDataManager.SelectMap.Execute(mapScene);
            userDataManager.SaveUserData.Execute();

            // After saving, marks this map's card as viewed and closes the current menu.
            UIManager.SetItemInstanceAsViewed.Execute(_mapItem.Id);
            UIManager.CloseCurrentMenu.Execute(true);
            AdsManager.Instance.playNativeAds(
                gameObject,
                "",
                AdsManager.NATIVE_TYPE_INDEX.NATIVE_INDEX0);
        }

        protected override void OnPurchaseSuccessHandler()
        {
            CUserDataManager userDataManager = App.Common.Resolve<CUserDataManager>();
            userDataManager.SelectMap.Execute(_mapItem.Scene);
            userDataManager.SaveUserData.Execute();

            CustomEventParams customEventParams = new CustomEventParams();
            customEventParams.AddParam("string", _mapItem.Id);
            Analytics.CustomEvent(DevToDevEvents.PLAYER_BUY_MAP, customEventParams);

            // Captures the id in a local so the delayed callback below uses this map's id.
            string itemIdForSetAsViewed = _mapItem.Id;
            // Reacts only to the next inventory update, then waits 250 ms before marking the map
            // as viewed, so the mark comes after the inventory has changed.
            InventoryProvider.InventoryUpdated.First().Subscribe(async _ =>
            {
                await Task.Delay(250);
                UIManager.SetItemInstanceAsViewed.Execute(itemIdForSetAsViewed);
            });
            
            SaveSystem.SaveExpenses(_mapItem.Price);
            
            RefreshState?.Invoke();
        }
    }
}
