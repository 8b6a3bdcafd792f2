/*
 * Lets the player edit their display name and browse crest items in a horizontally snapping grid.
 * OnEnable subscribes to the name field's events and resolves the user data manager. Showing the
 * menu fills the grid from the store catalog, or shows an offline notice, and then records the
 * current crest and name. Hiding returns the pooled crest views and, if NameCorrection flagged an
 * edit, saves the corrected name and sends it to PlayFab. OnShowEnd and OnHideEnd read _userData,
 * which OnEnable assigns only after an await.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Systems;
using Lean.Pool;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public class UIPlayerEditorMenu : UIBase
    {
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private GridLayoutGroup _gridLayoutGroup;
        [SerializeField] private Image _currentCrestImage;
        [SerializeField] private UICrestItem _uiCrestPrefab;
        [SerializeField] private InputField _playerNameInputField;
        [SerializeField] private Image _inputFieldImage;
        [SerializeField] private Sprite _penSprite;
        [SerializeField] private Sprite _checkSprite;
        [SerializeField] private Text _namingRulesText;
        [SerializeField] private Text _internetStatusText;
        [SerializeField] private UIGridHorizontalScrollSnap _gridSnap;
        [SerializeField] private GameObject _arrowsHolderGo;
        [SerializeField] private GameObject _togglesHolderGo;

        /// <summary>
        /// Crest views spawned from the pool by FillGrid; ClearUICrestItems despawns each one and
        /// empties the list.
        /// </summary>
        private readonly List<UICrestItem> _uiCrestItems = new List<UICrestItem>();
        /// <summary>
        /// Holds the subscriptions made in OnEnable; Clear in OnDisable disposes them but keeps the
        /// container usable for the next enable.
        /// </summary>
        private readonly CompositeDisposable _lifeTimeDisposables = new CompositeDisposable();


        /// <summary>
        /// Localized hints shown under the field: the first while the text is shorter than 3
        /// characters, the second otherwise.
        /// </summary>
        private string _firstNamingRule;
        private string _secondNamingRule;
        /// <summary>
        /// Corrected name waiting to be saved on hide; OnShowEnd reloads it from the saved name.
        /// </summary>
        private string _playerName;


        /// <summary>
        /// Set by NameCorrection when the typed text differs from the saved name, cleared when it is
        /// the saved name again; checked and reset in OnHideEnd.
        /// </summary>
        private bool _nickEdited;
        private BoolReactiveProperty _inputFieldIsFocused;


        private CUserDataManager _userData;

        private void Start()
        {
            // This 12-character limit matches the cut NameCorrection applies to longer text.
            _playerNameInputField.characterLimit = 12;
            _playerNameInputField.contentType = InputField.ContentType.Standard;
            _playerNameInputField.text = "玩家";
        }

        /// <summary>
        /// The subscriptions are made before the await, so they work while the manager is still
        /// resolving; the saved name and the rule texts appear only after it resolves.
        /// </summary>
        private async void OnEnable()
        {
            _playerNameInputField.OnEndEditAsObservable().Subscribe(_ => { OnEndEditPlayerName(); })
                .AddTo(_lifeTimeDisposables);

            _playerNameInputField.OnValueChangedAsObservable().Subscribe(ShowNamingRules).AddTo(_lifeTimeDisposables);

            // Checked every frame: while the field has focus and its icon is shown, the icon
            // becomes a check and the naming rules appear; OnEndEditPlayerName switches both back.
            Observable.EveryUpdate().Where(_ => _playerNameInputField.isFocused && _inputFieldImage.enabled)
                .Subscribe(_ =>
                {
                    _inputFieldImage.sprite = _checkSprite;
                    _namingRulesText.enabled = true;
                }).AddTo(_lifeTimeDisposables);

            _userData = await App.Common.ResolveAsync<CUserDataManager>();
            _playerNameInputField.text = _userData.PlayerName.Value;

            _firstNamingRule = I2.Loc.LocalizationManager.GetTranslation("Лист1/STR_MIN_CHAR");
            _secondNamingRule = I2.Loc.LocalizationManager.GetTranslation("Лист1/STR_MAX_CHAR");
        }


        private void OnDisable()
        {
            // Disposes every OnEnable subscription, so enabling the menu again does not add a
            // second set of handlers.
            _lifeTimeDisposables.Clear();
        }

        protected override Task OnShowBegin()
        {
            FillGrid();
            // Each opening starts the grid scrolled to its left edge.
            _scrollRect.horizontalNormalizedPosition = 0;
            return Task.CompletedTask;
        }

        protected override Task OnShowEnd()
        {
            SetCurrentCrest();
            // Seeds the pending name with the saved one, so a close without edits still holds a
            // valid value.
            _playerName = _userData.PlayerName.Value;
            return Task.CompletedTask;
        }

        protected override Task OnHideBegin()
        {
            ClearUICrestItems();
            return Task.CompletedTask;
        }

        protected override Task OnHideEnd()
        {
            // Nothing is saved or sent unless NameCorrection flagged an edit since the last save.
            if (!_nickEdited)
                return Task.CompletedTask;

            // The corrected name is stored and saved first, then sent to PlayFab, and the flag is
            // cleared last.
            _userData.PlayerName.Value = App.Miscellaneous.CorrectPlayerName(_playerName);
            _userData.SaveUserData.Execute();

            var playFabManager = App.Common.Resolve<CPlayFabManager>();
            playFabManager.Account.UpdatePlayerName.Execute(_userData.PlayerName.Value);
            _nickEdited = false;

            return Task.CompletedTask;
        }

        private void OnEndEditPlayerName()
        {
            _inputFieldImage.sprite = _penSprite;
            _namingRulesText.enabled = false;
            NameCorrection();
        }

        /// <summary>
        /// OnShowBegin does not wait for this method, so the grid may fill after the menu has
        /// started showing.
        /// </summary>
        private async void FillGrid()
        {
            var playFabManager = App.Common.Resolve<CPlayFabManager>();
            var networkManager = App.Common.Resolve<CNetworkManager>();
            var constraintCount = 0;

            // When offline or not logged in, only the notice is shown and no crest views are
            // spawned.
            if (networkManager.InternetStatus.Value != NetworkManager.InternetStatus.Connected ||
                !playFabManager.IsLogged)
            {
                _internetStatusText.enabled = true;
                _arrowsHolderGo.SetActive(false);
                _togglesHolderGo.SetActive(false);
                return;
            }

            _arrowsHolderGo.SetActive(true);
            _togglesHolderGo.SetActive(true);
            _internetStatusText.enabled = false;

            // The loading popup appears only if the catalog is not ready yet, but ClosePopup runs
            // after the wait in either case.
            if (!playFabManager.Store.CatalogIsInitialized.Value)
                UIManager.ShowPopup.Execute(PopupType.LoadingProcess);

            // Waits for the first true value of the catalog flag; a property that is already true
            // emits it at once, so there is no delay.
            await playFabManager.Store.CatalogIsInitialized.Where(i => i).First();
            UIManager.ClosePopup.Execute();

            var preview =
                playFabManager.Store.CatalogItems.Value.FindAll(c => c.ItemClass == nameof(CrestItem));

            var crestItems = new List<CrestItem>();
            foreach (var cloudItem in preview)
            {
                var newItem = new CrestItem();
                newItem.Init(cloudItem);
                crestItems.Add(newItem);
            }

            // Crests are displayed in ascending SortingOrder.
            var sortedItems = crestItems.OrderBy(c => c.SortingOrder).ToList();

            var itemInstanceDataSave = SaveSystem.LoadItemInstances();

            foreach (var crestItem in sortedItems)
            {
                // Crest C09 is listed only if the player's inventory already holds it.
                if (crestItem.Id == "C09")
                {
                    var itemFounded = playFabManager.UserInventory.Items.Exists(i => i.ItemId == crestItem.Id);
                    if (!itemFounded)
                        continue;
                }

                // A crest with no mission, a price of 0 and no box source is skipped unless the
                // inventory holds it.
                if (crestItem.Mission == null && crestItem.Price == 0 && !crestItem.FromBox &&
                    !playFabManager.UserInventory.Items.Exists(i => i.ItemId == crestItem.Id)) continue;

                var uiCrestItem = LeanPool.Spawn(_uiCrestPrefab, Vector3.zero, Quaternion.identity, _scrollRect.content);
                _uiCrestItems.Add(uiCrestItem);


                var itemSave = itemInstanceDataSave.Find(c => c.ItemId == crestItem.Id);
                // Marked as new when it has no saved instance record or its record says it was not
                // viewed.
                var isNewItem = itemSave == null || !itemSave.WasViewedByPlayer;

                uiCrestItem.Init(crestItem, isNewItem);
                constraintCount++;
            }

            // Columns are the grid's child count divided by 3 and rounded up, then raised to a
            // multiple of 3: 10 children give 4 columns, then 6.
            _gridLayoutGroup.constraintCount = Mathf.CeilToInt(_gridLayoutGroup.transform.childCount / 3f);
            _gridLayoutGroup.constraintCount = GetConstraintCount(_gridLayoutGroup.constraintCount, 3);
            // The snap control gets the spawned views in display order.
            _gridSnap.Init(_uiCrestItems);
        }


        private void ClearUICrestItems()
        {
            foreach (var uiCrestItem in _uiCrestItems)
                LeanPool.Despawn(uiCrestItem);

            _uiCrestItems.Clear();
            _gridSnap.DeInit();
        }

        /// <summary>
        /// Looks up the icon for the saved CrestID; Find returns null if no crest has that id.
        /// </summary>
        private async void SetCurrentCrest()
        {
            var main = await App.Common.ResolveAsync<CMain>();
            var crestItemData =
                main.ItemsData.Value.crests.Find(c => c.crestId == _userData.CrestID.Value);
            _currentCrestImage.sprite = crestItemData.crestIcon;
        }


        private void ShowNamingRules(string text)
        {
            // For example, "ab" shows the minimum-length rule and "abc" the maximum-length rule.
            _namingRulesText.text = text.Length < 3 ? _firstNamingRule : _secondNamingRule;
        }


        private void NameCorrection()
        {
            // Text equal to the saved name drops any earlier edit, so nothing is saved on close.
            if (_playerNameInputField.text == _userData.PlayerName.Value)
            {
                _nickEdited = false;
                return;
            }

            // An emptied field gets the saved name back, both in the field and as the pending
            // name, and the edit flag is left unchanged.
            if (string.IsNullOrEmpty(_playerNameInputField.text))
            {
                Debug.LogWarning("Name can't be is empty!");
                _playerName = _userData.PlayerName.Value;
                _playerNameInputField.text = _playerName;
                return;
            }

            var fieldTextLength = _playerNameInputField.text.Length;

            // "A" becomes "A__", "Bo" becomes "Bo_", and 15 characters are cut to the first 12.
            switch (fieldTextLength)
            {
                case 1:
                    _playerName = $"{_playerNameInputField.text}__";
                    break;
                case 2:
                    _playerName = $"{_playerNameInputField.text}_";
                    break;
                default:
                    _playerName = fieldTextLength > 12
                        ? _playerNameInputField.text.Substring(0, 12)
                        : _playerNameInputField.text;
                    break;
            }

            // Only this path marks the name for saving when the menu hides.
            _nickEdited = true;
        }

        /// <summary>
        /// Rounds count up to the next multiple of step, above 0: count=4, step=3 gives 6, count=3
        /// gives 3, count=0 gives 0.
        /// </summary>
        private int GetConstraintCount(int count, int step)
        {
            var result = -count;
            // In C# a remainder takes the sign of its dividend. For count 4 and step 3: -4 % 3 is
            // -1, so result becomes -3; its absolute value 3 is below 4, so one more step gives 6.
            var remainder = result % step;
            if (remainder != 0)
                result += result > -1 ? step - remainder : -remainder;

            result = Mathf.Abs(result);
            if (result < count)
                result += step;

            return result;
        }
    }
}
