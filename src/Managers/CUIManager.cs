using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.UI;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Managers
{
    /// <summary>
    /// Screen-level requests and the shared UI widgets; UIManager fills the outputs and handles
    /// every command. Sub-contracts are assigned in Initialize and stay null until it has run.
    /// </summary>
    public class CUIManager : Contract<CUIManager>
    {
        [Output] public readonly ReactiveProperty<Joystick> Joystick = new ReactiveProperty<Joystick>();
        [Output] public readonly ReactiveProperty<OrbitCamControl> OrbitCamControl = new ReactiveProperty<OrbitCamControl>();
        [Output] public readonly ReactiveProperty<UICloseButton> UICloseButton = new ReactiveProperty<UICloseButton>();
        [Output] public readonly ReactiveProperty<UICurrencyPanel> UICurrencyPanel = new ReactiveProperty<UICurrencyPanel>();
        [Output] public readonly ReactiveProperty<Transform> BotInfosHolder = new ReactiveProperty<Transform>();
        [Output] public readonly ReactiveProperty<UIEffectsSettings> FxSettings = new ReactiveProperty<UIEffectsSettings>();
        [Output] public readonly ReactiveProperty<Vector2> ReferenceResolution = new ReactiveProperty<Vector2>();
        /// <summary>
        /// Set once a menu's show has finished, so it lags behind the menu stack during a show.
        /// </summary>
        [Output] public readonly ReactiveProperty<Menus> CurrentMenuType = new ReactiveProperty<Menus>();

        [Input] public readonly ReactiveCommand<Menus> ShowMenu = new ReactiveCommand<Menus>();
        [Input] public readonly ReactiveCommand HideCurrentMenu = new ReactiveCommand();
        /// <summary>
        /// The flag asks to show the menu below again after the close.
        /// </summary>
        [Input] public readonly ReactiveCommand<bool> CloseCurrentMenu = new ReactiveCommand<bool>();
        [Input] public readonly ReactiveCommand<PopupType> ShowPopup = new ReactiveCommand<PopupType>();
        [Input] public readonly ReactiveCommand<PopupData> ShowChoicePopup = new ReactiveCommand<PopupData>();
        [Input] public readonly ReactiveCommand<PopupData> ShowInfoPopup = new ReactiveCommand<PopupData>();
        [Input] public readonly ReactiveCommand ClosePopup = new ReactiveCommand();
        /// <summary>
        /// The flag tells the settings screen whether it opens during a match.
        /// </summary>
        [Input] public readonly ReactiveCommand<bool> ShowSettings = new ReactiveCommand<bool>();
        [Input] public readonly ReactiveCommand<Camera> BindCamera = new ReactiveCommand<Camera>();
        [Input] public readonly ReactiveCommand TryShowRateUs = new ReactiveCommand();
        [Input] public readonly ReactiveCommand<bool> ToggleBackgroundVisibility = new ReactiveCommand<bool>();
        [Input] public readonly ReactiveCommand<BadgeTargetType> TryShowBadge = new ReactiveCommand<BadgeTargetType>();
        [Input] public readonly ReactiveCommand<string> SetItemInstanceAsViewed = new ReactiveCommand<string>();
        [Input] public readonly ReactiveCommand<string> SetItemInstanceAsReplaced = new ReactiveCommand<string>();
        [Input] public readonly ReactiveCommand LoadInGameWindows = new ReactiveCommand();
        [Input] public readonly ReactiveCommand LoadInMenuWindows = new ReactiveCommand();

        [Output] public CCrestInfo CrestInfo { get; private set; }
        [Output] public CRespawn Respawn { get; private set; }
        [Output] public CStore Store { get; private set; }
        [Output] public CDailyReward DailyReward { get; private set; }
        [Output] public CGetReward GetReward { get; private set; }
        [Output] public CFAQ FAQ { get; private set; }
        [Output] public CComics Comics { get; private set; }
        [Output] public CTabBar TabBar { get; private set; }

        protected override void Initialize()
        {
            CrestInfo = GetSub<CCrestInfo>();
            Respawn = GetSub<CRespawn>();
            Store = GetSub<CStore>();
            DailyReward = GetSub<CDailyReward>();
            GetReward = GetSub<CGetReward>();
            FAQ = GetSub<CFAQ>();
            Comics = GetSub<CComics>();
            TabBar = GetSub<CTabBar>();
        }

        public class CCrestInfo : Contract<CCrestInfo>
        {
            [Input] public readonly ReactiveCommand<UICrestItem> Show = new ReactiveCommand<UICrestItem>();
        }

        public class CRespawn : Contract<CRespawn>
        {
            /// <summary>
            /// Carries the player who ate the local one.
            /// </summary>
            [Input] public readonly ReactiveCommand<PlayerInfoComponent> Show = new ReactiveCommand<PlayerInfoComponent>();
        }

        public class CStore : Contract<CStore>
        {
            [Input] public readonly ReactiveCommand ShowSkinsTab = new ReactiveCommand();
            [Input] public readonly ReactiveCommand ShowCurrencyTab = new ReactiveCommand();
            /// <summary>
            /// Opens the skins tab with the skin of this id selected.
            /// </summary>
            [Input] public readonly ReactiveCommand<string> ShowSkinsAndSelect = new ReactiveCommand<string>();
        }

        public class CDailyReward : Contract<CDailyReward>
        {
            [Input] public readonly ReactiveCommand<PF_CheckInResult> ShowDailyReward = new ReactiveCommand<PF_CheckInResult>();
        }

        public class CGetReward : Contract<CGetReward>
        {
            /// <summary>
            /// Shows the reward screen with this sum; the binding commands only fill it.
            /// </summary>
            [Input] public readonly ReactiveCommand<int> ShowReward = new ReactiveCommand<int>();
            [Input] public readonly ReactiveCommand<int> BindingRewardSum = new ReactiveCommand<int>();
            [Input] public readonly ReactiveCommand<BaseStoreItem> BindingItemReward = new ReactiveCommand<BaseStoreItem>();
        }

        public class CFAQ : Contract<CFAQ>
        {
            /// <summary>
            /// The flag marks the first launch, when the help is shown before the first match.
            /// </summary>
            [Input] public readonly ReactiveCommand<bool> Show = new ReactiveCommand<bool>();
        }

        public class CComics : Contract<CComics>
        {
            [Input] public readonly ReactiveCommand Show = new ReactiveCommand();
            [Input] public readonly ReactiveCommand Hide = new ReactiveCommand();
        }

        /// <summary>
        /// The store tab bar's selected tab; it stays Store unless something sets it.
        /// </summary>
        public class CTabBar : Contract<CTabBar>
        {
            [Output] public MenuTabButton.TabType TabState;
        }
    }
}
