/*
 * Drives the menu and popup UI by reacting to commands published on a CUIManager contract and
 * acting on a UIRoot instance. OnEnable registers the contract, finds or creates the root, copies
 * the root's shared widgets into the contract's reactive values and then subscribes each command
 * to a private handler. Menus opened through the contract are pushed on a stack whose top is the
 * current menu, and CurrentMenuType is written only after a show or close animation completes. The
 * root's single popup is tracked by a shown flag, and Update turns the Escape key into closing the
 * popup, closing the top menu or leaving the game from the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.UI;
using Common;
using DG.Tweening;
using I2.Loc;
using App;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Components;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.Managers {
    public class UIManager : MonoBehaviour {
        /// <summary>
        /// Optional effects asset; when left empty, OnEnable loads one named UIEffectsSettings from
        /// Resources instead.
        /// </summary>
        [SerializeField]
        private UIEffectsSettings _fxSettings;
        [SerializeField] 
        private GameObject         _uiRootPrefab;
        /// <summary>
        /// Serialized so it can be inspected in the editor; the shown code writes it only in
        /// ShowMenu, not in the store, settings or reward paths.
        /// </summary>
        [SerializeField] 
        private UIBase             _lastShownUI;

        private UIRoot             _uiRoot;
        private CUIManager         _contract;
        /// <summary>
        /// Set by every popup show and cleared by ClosePopup; ShowPopup reads it to avoid
        /// re-initialising a popup that is already up.
        /// </summary>
        private bool               _popupIsShown;
        
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Navigation history: handlers push on open, Escape and CloseCurrentMenu pop, and
        /// HideCurrentMenu only peeks, so a hidden menu stays on the stack.
        /// </summary>
        private readonly Stack<UIBase>       _currentStackUI = new Stack<UIBase>();

        /// <summary>
        /// Subscriptions are added to one CompositeDisposable that OnDisable clears; it stays
        /// usable, so re-enabling this component subscribes again.
        /// </summary>
        private void OnEnable()
        {
            Debug.Log("dev--------------------------------10000000001");
            _contract = this.Get<CUIManager>();
            // Registered before the UI root is instantiated: its menus resolve the contract in
            // Awake and some read it in OnEnable. The root's references are filled right after.
            App.Common.Register(_contract);
            InitUIRoot();
      
            // These assignments must follow InitUIRoot, which guarantees _uiRoot is set, either
            // found in the scene or created from the prefab.
            _contract.Joystick.Value               = _uiRoot.Joystick;
            _contract.OrbitCamControl.Value        = _uiRoot.OrbitCamControl;
            _contract.UICloseButton.Value          = _uiRoot.UICloseButton;
            _contract.UICurrencyPanel.Value        = _uiRoot.UICurrencyPanel;
            _contract.BotInfosHolder.Value         = _uiRoot.BotInfosHolder;
            _contract.FxSettings.Value             = _fxSettings != null ? _fxSettings : Resources.Load<UIEffectsSettings>("UIEffectsSettings");
            // Each handler below is async void, so the subscription returns at the first await and
            // the remaining steps run when the menu's animation task finishes.
            _contract.ShowMenu.Subscribe(ShowMenu).AddTo(_disposables);
            _contract.HideCurrentMenu.Subscribe(a => HideCurrentMenu()).AddTo(_disposables);
            _contract.CloseCurrentMenu.Subscribe(CloseCurrentMenu).AddTo(_disposables);
            _contract.ShowPopup.Subscribe(ShowPopup).AddTo(_disposables);
            _contract.ShowChoicePopup.Subscribe(ShowChoicePopup).AddTo(_disposables);
            _contract.ShowInfoPopup.Subscribe(ShowInfoPopup).AddTo(_disposables);
            _contract.ClosePopup.Subscribe(a => ClosePopup()).AddTo(_disposables);
            _contract.ShowSettings.Subscribe(ShowSettings).AddTo(_disposables);
            _contract.CrestInfo.Show.Subscribe(ShowCrestInfo).AddTo(_disposables);
            _contract.Respawn.Show.Subscribe(ShowRespawn).AddTo(_disposables);
            _contract.BindCamera.Subscribe(BindCam).AddTo(_disposables);
            // Both store tab commands share one handler; the flag picks the currency toggle when
            // true and the skins toggle when false.
            _contract.Store.ShowSkinsTab.Subscribe(a => ShowCurrencyTab(false)).AddTo(_disposables);
            _contract.Store.ShowCurrencyTab.Subscribe(a => ShowCurrencyTab(true)).AddTo(_disposables);
            _contract.Store.ShowSkinsAndSelect.Subscribe(ShowSkinsAndSelect).AddTo(_disposables);

            _contract.DailyReward.ShowDailyReward.Subscribe(ShowDailyReward).AddTo(_disposables);
            _contract.GetReward.ShowReward.Subscribe(ShowGetReward).AddTo(_disposables);
            _contract.GetReward.BindingRewardSum.Subscribe(BindingRewardSum).AddTo(_disposables);
            _contract.GetReward.BindingItemReward.Subscribe(BindingRewardItem).AddTo(_disposables);

            _contract.FAQ.Show.Subscribe(ShowFAQ).AddTo(_disposables);

            _contract.TryShowRateUs.Subscribe(a => TryShowRateUs()).AddTo(_disposables);

            Debug.Log("dev--------------------------------10000000007");
            _contract.ToggleBackgroundVisibility.Subscribe(ToggleBackVisibility).AddTo(_disposables);

            _contract.TryShowBadge.Subscribe(TryShowBadge).AddTo(_disposables);

            _contract.SetItemInstanceAsViewed.Subscribe(SetItemInstanceAsViewed).AddTo(_disposables);
            _contract.SetItemInstanceAsReplaced.Subscribe(SetItemInstanceAsReplaced).AddTo(_disposables);

            _contract.Comics.Show.Subscribe(a => _uiRoot.ShowComics()).AddTo(_disposables);
            _contract.Comics.Hide.Subscribe(a => _uiRoot.HideComics()).AddTo(_disposables);

            // Window loading is delegated to the root per block, so in-game and menu windows are
            // loaded only when their command fires.
            _contract.LoadInGameWindows.Subscribe(a => LoadWindowsByBlock(UIRoot.WindowBlocksEnum.Game)).AddTo(_disposables);
            _contract.LoadInMenuWindows.Subscribe(a => LoadWindowsByBlock(UIRoot.WindowBlocksEnum.Menu)).AddTo(_disposables);

            // Reads the CanvasScaler on the root's own GameObject, so the root prefab must carry
            // that component alongside UIRoot.
            _contract.ReferenceResolution.Value=_uiRoot.GetComponent<CanvasScaler>().referenceResolution;
            Debug.Log("dev--------------------------------10000000012");
        }
        
        private void OnDisable() => _disposables.Clear();

        private void InitUIRoot()
        {
            // An existing UIRoot in the scene is reused as is; the prefab is instantiated only
            // when none is found, parented to this manager so it is destroyed with it.
            _uiRoot = FindObjectOfType<UIRoot>();
            if (_uiRoot != null)
                return;

            GameObject uiRootInstance = Instantiate(_uiRootPrefab, Vector3.zero, Quaternion.identity,transform);
            _uiRoot = uiRootInstance.GetComponent<UIRoot>();
            Debug.Log("dev6--------------------------:name548:" + _uiRoot.name + ":type:" + _uiRoot.GetType());
        }

        private void BindCam(Camera cam) {
            _uiRoot.GetComponent<Canvas>().worldCamera = cam;
        }

        private UIBase GetMenuByType(Menus menuType){
            // The first menu in AvailableMenus with a matching type wins, so duplicates of a type
            // after the first are never returned; a miss logs an error and yields null.
            var menu = _uiRoot.AvailableMenus.Find(x => x.MenuType == menuType);
            if (menu != null)
                return menu;
            
            Debug.LogError($"Menu {menuType} not found! Check ref in inspector on UIRoot gameObject.");
            return null;
        }

        /// <summary>
        /// Unlike PeekMenu this removes the entry; both return null with a warning on an empty
        /// stack instead of letting Stack throw.
        /// </summary>
        private UIBase PopMenu(){
            if (_currentStackUI.Count > 0)
                return _currentStackUI.Pop();

            Debug.LogWarning("Can't close current menu because stack is empty.");
            return null;
        }

        private UIBase PeekMenu(){
            if (_currentStackUI.Count > 0)
                return _currentStackUI.Peek();

            Debug.LogWarning("Can't hide current menu because stack is empty.");
            return null;
        }

        private async void ShowMenu(Menus type)
        {
            var menu = GetMenuByType(type);

            // The menu is pushed before its Show is awaited, so during the animation the stack
            // already has it on top while CurrentMenuType still names the previous menu.
            _currentStackUI.Push(menu);
            await menu.Show();
            _contract.CurrentMenuType.Value = type;
            _lastShownUI = menu;
        }
        
        /// <summary>
        /// Hides the top menu without popping it and without touching CurrentMenuType, so a later
        /// close or return can bring it back from the stack.
        /// </summary>
        private async void HideCurrentMenu(){
            var menu = PeekMenu();

            if (menu != null)
                await menu.Hide();
        }
        
        /// <summary>
        /// With back set, the menu that is now on top is shown again after the close finishes;
        /// without it, CurrentMenuType names that menu once the close finishes, so it no longer
        /// names the closed one. Callers passing true must leave at least one menu below, because
        /// ShowOnReturn peeks without checking for an empty stack.
        /// </summary>
        private async void CloseCurrentMenu(bool back = false)
        {
            var menu = PopMenu();

            if (menu == null)
                return;

            // The entry is popped before the close animation, so a second close command during the
            // animation acts on the menu below.
            await menu.Close();

            if (back) ShowOnReturn();
            else if (_currentStackUI.Count > 0) _contract.CurrentMenuType.Value = _currentStackUI.Peek().MenuType;
        }
        
        private async void ShowOnReturn(){
            // Uses the menu's ShowOnReturn rather than Show, giving the revealed menu its own
            // return behaviour.
            var menu = _currentStackUI.Peek();
            
            await menu.ShowOnReturn();
            _contract.CurrentMenuType.Value = menu.MenuType;
        }

        private async void ShowPopup(PopupType type){
            // When a popup is already up, a new type is ignored and the current content stays; for
            // example ShowPopup(A) then ShowPopup(B) leaves A visible, with the flag true either
            // way.
            if (!_popupIsShown)
            {
                _uiRoot.Popup.InitPopup(type, null);
                await _uiRoot.Popup.Show();
            }
            _popupIsShown = true;
        }
        
        /// <summary>
        /// The flag stays true until the close animation finishes and is cleared even when no popup
        /// was shown.
        /// </summary>
        private async void ClosePopup(){
            if (_popupIsShown)
                await _uiRoot.Popup.Close();
            _popupIsShown = false;
        }

        /// <summary>
        /// Choice and information popups skip the flag check, so they re-initialise and replace any
        /// popup already on screen.
        /// </summary>
        private async void ShowChoicePopup(PopupData pData){
            _uiRoot.Popup.InitPopup(PopupType.Choice, pData);
            await _uiRoot.Popup.Show();
            _popupIsShown = true;
        }

        private async void ShowInfoPopup(PopupData pData){
            _uiRoot.Popup.InitPopup(PopupType.Information, pData);
            await _uiRoot.Popup.Show();
            _popupIsShown = true;
        }

        /// <summary>
        /// The crest is set up only after Show completes, so the menu first appears with whatever
        /// crest data it held before.
        /// </summary>
        private async void ShowCrestInfo(UICrestItem crest)
        {
            var menu = GetMenuByType(Menus.CrestInfo);

            _currentStackUI.Push(menu);
            await menu.Show();
            _contract.CurrentMenuType.Value = Menus.CrestInfo;

            ((UICrestInfo)menu).SetupCrest(crest);
        }

        /// <summary>
        /// Respawn is not a stacked menu: it is delegated to the GameMain menu and leaves the stack
        /// and CurrentMenuType untouched.
        /// </summary>
        private void ShowRespawn(PlayerInfoComponent killer)
        {
            ((UIGameMain)GetMenuByType(Menus.GameMain)).ShowRespawn(killer);
        }

        private async void ShowSettings(bool inGame)
        {
            var menu = GetMenuByType(Menus.Settings);

            _currentStackUI.Push(menu);
            await menu.Show();
            _contract.CurrentMenuType.Value = Menus.Settings;
            ((UISettingsMenu) menu).SetSettingsBlocks(inGame);
        }

        private async void ShowCurrencyTab(bool currency)
        {
            var menu = GetMenuByType(Menus.Store);

            // Store is pushed only if it is not already current, so switching tabs while the store
            // is open keeps a single store entry; opening skins then currency pushes once.
            if (_contract.CurrentMenuType.Value != Menus.Store) _currentStackUI.Push(menu);

            // The tab toggle is set before Show so the store opens on the requested tab.
            if (currency) ((UIStoreMenu)menu).CurrencyToggle.isOn = true;
            else ((UIStoreMenu) menu).SkinsToggle.isOn = true;

            await menu.Show();

            _contract.CurrentMenuType.Value = Menus.Store;
        }

        private async void ShowSkinsAndSelect(string showItemId)
        {
            var menu = GetMenuByType(Menus.Store);

            if (_contract.CurrentMenuType.Value != Menus.Store) _currentStackUI.Push(menu);

            var uiStore = (UIStoreMenu) menu;

            // The skins tab is turned on and shown before the item is selected, so the selection
            // happens in the active tab.
            uiStore.SkinsToggle.isOn = true;
            await menu.Show();
            uiStore.UiSkinsTab.SelectItem(showItemId);

            _contract.CurrentMenuType.Value = Menus.Store;
        }

        private async void ShowDailyReward(PF_CheckInResult reward)
        {
            var menu = GetMenuByType(Menus.DailyReward);

            _currentStackUI.Push(menu);
            await menu.Show();
            _contract.CurrentMenuType.Value = Menus.DailyReward;
            ((UIDailyReward)menu).SetupDailyRewards(reward);
        }

        private async void ShowGetReward(int reward)
        {
            // The reward is bound with true before showing; BindingRewardSum and BindingRewardItem
            // rebind the same menu later without pushing it again.
            var menu = GetMenuByType(Menus.GetReward);
            _currentStackUI.Push(menu);

            ((UIGetReward)menu).BindingReward(reward,true);
            await menu.Show();

            _contract.CurrentMenuType.Value = Menus.GetReward;
        }

        private void BindingRewardSum(int reward)
        {
            ((UIGetReward)GetMenuByType(Menus.GetReward)).BindingReward(reward, false);
        }

        private void BindingRewardItem(BaseStoreItem item)
        {
            ((UIGetReward)GetMenuByType(Menus.GetReward)).BindingReward(item);
        }

        private async void ShowFAQ(bool firstLaunch)
        {
            var menu = GetMenuByType(Menus.FAQ);

            _currentStackUI.Push(menu);
            await menu.Show();

            _contract.CurrentMenuType.Value = Menus.FAQ;
            ((UIFaq) menu).BindingMenu(firstLaunch);
        }

        private async void TryShowRateUs()
        {
            var menu = GetMenuByType(Menus.RateUs);

            // The menu itself decides whether to appear; when it does, the current menu is hidden
            // through the contract, stays on the stack and sits under the rate-us entry.
            if (await ((UIRateUs) menu).NeedToShowRateUs())
            {
                _contract.HideCurrentMenu.Execute();

                _currentStackUI.Push(menu);
                await menu.Show();
                _contract.CurrentMenuType.Value = Menus.RateUs;
            }
        }

        private void LoadWindowsByBlock(UIRoot.WindowBlocksEnum block)
        {
            _uiRoot.LoadWindows(block);
        }

        private void Update()
        {
            // GetKeyDown is true only on the frame the key goes down, so holding Escape triggers
            // one action.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // A popup that is showing or shown counts as open, and Escape closes it first. The
                // main menu's burger is shown again because the exit path below hides it.
                if (_uiRoot.Popup.State >= VisbilityStates.Showing)
                {
                    // Closing goes through the contract so it reaches ClosePopup and its flag
                    // handling rather than acting on the popup directly.
                    _contract.ClosePopup.Execute();
                    var menu = PeekMenu();
                    if (menu != null && menu.MenuType == Menus.MainMenu)
                        (menu as UIMainMenu)?.ShowBurger();
                }
                else
                {
                    var menu = PeekMenu();
                    // Escape does nothing with an empty stack or on gameplay, loading, reward and
                    // match-end screens.
                    if (menu == null || 
                        menu.MenuType == Menus.GameMain || 
                        menu.MenuType == Menus.Loading || 
                        menu.MenuType == Menus.GetReward ||
                        menu.MenuType == Menus.MatchEnded)
                        return;
                    
                    if (menu.MenuType == Menus.MainMenu)
                    {
                        // On Android the quit request is a call to an onQuit method on Unity's
                        // current activity, with 0 as argument; elsewhere the player confirms
                        // through a choice popup.
                        if (Application.platform == RuntimePlatform.Android)
                        {
                            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                            activity.Call<string>("onQuit", 0);
                        }
                        else
                        {
                            (menu as UIMainMenu)?.HideBurger();
                            ShowExitGamePopup();
                        }
                        
                        return;
                    }

                    // Passing true reaches CloseCurrentMenu with back set, so the menu below is
                    // shown again through ShowOnReturn.
                    _contract.CloseCurrentMenu.Execute(true);
                }
            }
        }

        private void ShowExitGamePopup()
        {
            // Yes quits the application; No restores the main menu's burger hidden before this
            // popup opened and then closes the popup through the contract.
            var pData = new PopupData
            {
                yesButtonAction = Application.Quit,
                noButtonAction = () =>
                {
                    var menu = PeekMenu();
                    if (menu != null && menu.MenuType == Menus.MainMenu)
                        (menu as UIMainMenu)?.ShowBurger();
                    _contract.ClosePopup.Execute();
                },
                choiceMessage = I2.Loc.LocalizationManager.GetTranslation("Лист1/STR_LEAVE")
            };
            // Sent through the contract, so ShowChoicePopup sets the popup flag and replaces any
            // popup already shown.
            _contract.ShowChoicePopup.Execute(pData);
        }

        private void ToggleBackVisibility(bool val)
        {
            // Writes enabled only when it differs from the requested value; the end result is
            // always enabled equal to val.
            if (val && !_uiRoot.MainBackground.enabled)
            {
                _uiRoot.MainBackground.enabled = true;
            }
            else if (!val && _uiRoot.MainBackground.enabled)
            {
                _uiRoot.MainBackground.enabled = false;
            }
        }

        private void TryShowBadge(BadgeTargetType bType)
        {
            // Badge, viewed and replaced handlers are thin forwarders; all state for them is kept
            // by the UI root.
            _uiRoot.ReloadBadge(bType);
        }

        private void SetItemInstanceAsViewed(string id)
        {
            _uiRoot.SetItemInstanceAsViewed(id);
        }

        private void SetItemInstanceAsReplaced(string id)
        {
            _uiRoot.SetItemInstanceAsReplaced(id);
        }

        /// <summary>
        /// Only logs; all wiring happens in OnEnable, which Unity calls after Awake on an active
        /// object.
        /// </summary>
        private void Awake() {
            Debug.Log("dev--------------------------------1000000000123232");
        }
    }
}
