/*
 * Drives the main menu screen: it binds player name, currency, skin and highscore labels to
 * reactive user data, routes button clicks to other menus, spawns and shows a burger and podium
 * for the orbit camera, and reacts to daily check-in and mission results. OnEnable resolves
 * services in order and subscribes; every subscription goes into one CompositeDisposable that
 * OnDisable clears. OnShowBegin sets button visibility and swaps matching English UI texts for
 * Chinese ones. OnShowEnd sets the crest, asks for badges and throttles the daily check-in
 * request.
 */
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Managers;
using Lean.Pool;
using System;
using System.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    /// <summary>
    /// Menu screen driven by the show and hide hooks of UIBase, plus Unity's OnEnable, OnDisable
    /// and Update callbacks.
    /// </summary>
    public class UIMainMenu : UIBase
    {
        [SerializeField] private Button _playButton;
        [SerializeField] private GameObject _currencyPanelInMainMenu;
        [SerializeField] private Button _addCurrencyButton;
        [SerializeField] private Text _softCurrencyText;

        [SerializeField] private Image _playerCrestIcon;
        [SerializeField] private Text _playerNameText;
        [SerializeField] private Text _highscoreText;

        [SerializeField] private Button _playerAreaButton;
        [SerializeField] private Button _skinEditorButton;

        [SerializeField] private Button _skinAreaButton;
        [SerializeField] private Button _leaderboardButton;
        [SerializeField] private Button _settingsButton;
        [SerializeField] private Button _dailyAwardButton;
        [SerializeField] private UIMainPlayerArea _playerNameArea;

        [SerializeField] private GameObject _burgerForMenuPrefab;
        [SerializeField] private GameObject _podiumPrefab;
        [SerializeField] private Button _qualityMenuButton;

        [SerializeField] private Button _comicsButton;

        [SerializeField] private Button _mapMenuButton;
        [SerializeField] private Button _gameModeButton;

        [SerializeField] private GameObject _freeCoinsBadge;

        /// <summary>
        /// Minimum seconds of game time between two check-in requests sent from OnShowEnd.
        /// </summary>
        [SerializeField] private float _checkInInterval = 30f;

        /// <summary>
        /// Pooled instances created on first ShowBurger and reused afterwards; they stay null until
        /// then.
        /// </summary>
        private GameObject _burgerGo;
        private GameObject _podiumGo;

        /// <summary>
        /// Game time of the last check-in request; its starting value of 0 makes the first
        /// OnShowEnd send one.
        /// </summary>
        private float _lastCheckInTime;

        private CCameraManager _cam;
        private CMain _mainManager;
        private CPlayFabManager _playFab;
        private CUserDataManager _userData;
        /// <summary>
        /// Holds every subscription made in OnEnable. OnDisable calls Clear rather than Dispose,
        /// and UniRx's Clear lets the container be used again, so re-enabling can subscribe anew.
        /// </summary>
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        /// <summary>
        /// Resolution order matters: ButtonSubscribes runs once the camera and main manager exist,
        /// because its handlers use _mainManager. The user data and account subscriptions start
        /// only after their own services resolve.
        /// </summary>
        async private void OnEnable()
        {
            _cam = await App.Common.ResolveAsync<CCameraManager>();
            _mainManager = await App.Common.ResolveAsync<CMain>();
            ButtonSubscribes();
            _userData = await App.Common.ResolveAsync<CUserDataManager>();
            // SubscribeToText writes each new name or currency value into its label for as long as
            // the subscription lives.
            _userData.PlayerName.SubscribeToText(_playerNameText).AddTo(_lifetimeDisposables);
            _userData.SoftCurrency.SubscribeToText(_softCurrencyText).AddTo(_lifetimeDisposables);

            // If the burger has not been spawned yet, ChangeCharacterSkin returns early, so
            // ShowBurger applies the saved skin itself when it spawns the burger.
            _userData.SkinID.Subscribe(ChangeCharacterSkin).AddTo(_lifetimeDisposables);
            // Holds the highscore label's subscription for the current mode only.
            var highscoreDisposables = new CompositeDisposable().AddTo(_lifetimeDisposables);
            // On each mode change the previous highscore binding is dropped before the new one is
            // added, so only one source writes the label. For example, Single shows "87 %" from
            // HighscoreSingle, and any other mode shows "1200 分" from Highscore.
            _userData.SelectedMode.Subscribe(val =>
            {
                highscoreDisposables.Clear();
                if (val == GameModes.Single)
                    _userData.HighscoreSingle.SubscribeToText(_highscoreText, hs => $"{hs} %").AddTo(highscoreDisposables);
                else _userData.Highscore.SubscribeToText(_highscoreText, h => $"{h} 分").AddTo(highscoreDisposables);
            }).AddTo(_lifetimeDisposables);

            _playFab = await App.Common.ResolveAsync<CPlayFabManager>();
            _playFab.Account.CheckInResult.Subscribe(val =>
            {
                // A null result or one that is not eligible brings up no reward window.
                if (val == null || val.Eligible == false) return;
                // If the daily reward menu is already current it is closed, with false passed,
                // before being shown again with the new result; otherwise the current menu is just
                // hidden.
                if (UIManager.CurrentMenuType.Value == Menus.DailyReward)
                    UIManager.CloseCurrentMenu.Execute(false);
                else UIManager.HideCurrentMenu.Execute();
                UIManager.DailyReward.ShowDailyReward.Execute(val);
                // The reward is also stored in StatsManager after the window is asked to show.
                StatsManager.DailyReward = val.Reward;
                App.Common.Resolve<CAudio>().OnWindowSelfOpen.Execute();
            }).AddTo(_lifetimeDisposables);
            // Mission progress can trigger the rate-us prompt, but only while the main menu is the
            // current menu.
            _playFab.Missions.MissionsProgress.Subscribe(val =>
            {
                if (UIManager.CurrentMenuType.Value != Menus.MainMenu) return;
                UIManager.TryShowRateUs.Execute();
            }).AddTo(_lifetimeDisposables);
            // The banner only starts once every await above has finished; OnDisable shuts it down.
            AdsManager.Instance.playBannerAds(AdsManager.BANNER_TYPE_INDEX.BANNER_INDEX0);
        }

        /// <summary>
        /// Relies on OnEnable having already resolved _userData. ShowBurger is async void and is
        /// not awaited, so the burger may appear after this method returns.
        /// </summary>
        protected override Task OnShowBegin()
        {
            UIManager.ToggleBackgroundVisibility.Execute(true);
            ShowBurger();

            // These six elements first follow the ShowButtonsInMainMenu flag.
            _dailyAwardButton.gameObject.SetActive(_userData.ShowButtonsInMainMenu.Value);
            _skinEditorButton.gameObject.SetActive(_userData.ShowButtonsInMainMenu.Value);
            _leaderboardButton.gameObject.SetActive(_userData.ShowButtonsInMainMenu.Value);
            _currencyPanelInMainMenu.gameObject.SetActive(_userData.ShowButtonsInMainMenu.Value);
            _gameModeButton.gameObject.SetActive(_userData.ShowButtonsInMainMenu.Value);
            _mapMenuButton.gameObject.SetActive(_userData.ShowButtonsInMainMenu.Value);
            // These four are then switched off whatever the flag says. That leaves only the
            // currency panel and the map button following the flag.
            _dailyAwardButton.gameObject.SetActive(false);
            _skinEditorButton.gameObject.SetActive(false);
            _leaderboardButton.gameObject.SetActive(false);
            _gameModeButton.gameObject.SetActive(false);
            // 找到所有 Text
            Text[] textArray = Resources.FindObjectsOfTypeAll(typeof(Text)) as Text[];
            // Resources.FindObjectsOfTypeAll also returns inactive objects and loaded assets, so
            // texts on hidden menus get replaced too. Matching is exact and case-sensitive, and a
            // text that matches no entry is left as it is. A replaced text no longer matches any
            // English key, so showing the menu again changes nothing further.
            Debug.Log("dev6--------------------------:count:" + textArray.Length);
            // 遍历所有 Text
            foreach (Text textInArray in textArray)
            {
                // 输出 Text 内容
                Debug.Log("dev13----------------------:text:" + textInArray.text + ":name:" + textInArray.name);
                // 修改中文背景
                if (textInArray.text == "welcome to the best food factory")
                {
                    textInArray.text = "欢迎来到最好的食品厂";
                }
                else if (textInArray.text == "secret sauce")
                {
                    textInArray.text = "秘密武器";
                }
                else if (textInArray.text == "make burgers great again")
                {
                    textInArray.text = "让汉堡再次变得美味";
                }
                else if (textInArray.text == "Classic")
                {
                    textInArray.text = "经典";
                }
                else if (textInArray.text == "Solo")
                {
                    textInArray.text = "个人";
                } else if (textInArray.text == "HA")
                {
                    textInArray.text = "哈";
                }
                else if (textInArray.text == "SETTINGS")
                {
                    textInArray.text = "设置";
                }
                else if (textInArray.text == "EFFECTS")
                {
                    textInArray.text = "效果";
                }
                else if (textInArray.text == "FAQ")
                {
                    textInArray.text = "常见问题解答";
                }
                else if (textInArray.text == "PRIVACY POLICY")
                {
                    textInArray.text = "隐私政策";
                }
                else if (textInArray.text == "RESTORE PURCHASES")
                {
                    textInArray.text = "恢复购买";
                }
                else if (textInArray.text == "GRAPHIC QUALITY")
                {
                    textInArray.text = "图像质量";
                }
                else if (textInArray.text == "LOW")
                {
                    textInArray.text = "低";
                }
                else if (textInArray.text == "MID")
                {
                    textInArray.text = "中";
                }
                else if (textInArray.text == "HIGH")
                {
                    textInArray.text = "高";
                }
                else if (textInArray.text == "Payer")
                {
                    textInArray.text = "玩家名字";
                }
                else if (textInArray.text == "Choose your name and avatar")
                {
                    textInArray.text = "选择你的名字和皮肤";
                }
                else if (textInArray.text == "Check internet connection")
                {
                    textInArray.text = "检查网络连接";
                }
                else if (textInArray.text == "SKIP")
                {
                    textInArray.text = "跳过";
                }
                else if (textInArray.text == "BEST PLAYERS")
                {
                    textInArray.text = "最好的玩家";
                }
                else if (textInArray.text == "day")
                {
                    // "day", "days" and "Day" all map to the same text, so singular and plural
                    // labels end up identical.
                    textInArray.text = "天";
                }
                else if (textInArray.text == "days")
                {
                    textInArray.text = "天";
                }
                else if (textInArray.text == "RANK")
                {
                    textInArray.text = "排名";
                }
                else if (textInArray.text == "NAME")
                {
                    textInArray.text = "名字";
                }
                else if (textInArray.text == "SCORE")
                {
                    textInArray.text = "分数";
                }
                else if (textInArray.text == "MAP")
                {
                    textInArray.text = "地图";
                }
                else if (textInArray.text == "GAME MODE")
                {
                    textInArray.text = "游戏模式";
                }
                else if (textInArray.text == "HIGHSCORE")
                {
                    textInArray.text = "高分";
                }
                else if (textInArray.text == "pts")
                {
                    textInArray.text = "分";
                }
                else if (textInArray.text == "PLAY")
                {
                    textInArray.text = "开始游玩";
                }
                else if (textInArray.text == "Select map:")
                {
                    textInArray.text = "选择地图";
                }
                else if (textInArray.text == "Select game mode:")
                {
                    textInArray.text = "选择游戏模式";
                }
                else if (textInArray.text == "Coins")
                {
                    textInArray.text = "硬币";
                }
                else if (textInArray.text == "Skins")
                {
                    textInArray.text = "皮肤";
                }
                else if (textInArray.text == "LOADING")
                {
                    // Each loading label with a different number of trailing dots gets its own
                    // entry, and the dots are kept in the replacement.
                    textInArray.text = "加载中";
                }
                else if (textInArray.text == "LOADING.")
                {
                    textInArray.text = "加载中.";
                }
                else if (textInArray.text == "LOADING..")
                {
                    textInArray.text = "加载中..";
                }
                else if (textInArray.text == "LOADING...")
                {
                    textInArray.text = "加载中...";
                }
                else if (textInArray.text == "Target")
                {
                    textInArray.text = "目标";
                }
                else if (textInArray.text == "Eat small yummies & other players to grow")
                {
                    textInArray.text = "吃小点心和其他玩家成长";
                }
                else if (textInArray.text == "Powerups")
                {
                    textInArray.text = "能力提升";
                }
                else if (textInArray.text == "Pick up powerups to move faster")
                {
                    textInArray.text = "捡起能源加快速度";
                }
                else if (textInArray.text == "GET READY!")
                {
                    textInArray.text = "准备!";
                }
                else if (textInArray.text == "Drag your finger to move")
                {
                    textInArray.text = "拖动手指移动";
                }
                else if (textInArray.text == "RESULTS")
                {
                    textInArray.text = "结果";
                }
                else if (textInArray.text == "SCO")
                {
                    textInArray.text = "分数";
                }
                else if (textInArray.text == "SELECT")
                {
                    textInArray.text = "选择";
                }
                else if (textInArray.text == "SELECTED")
                {
                    textInArray.text = "已选择";
                }
                else if (textInArray.text == "Coming soon...")
                {
                    textInArray.text = "即将开放";
                }
                else if (textInArray.text == "REWARD")
                {
                    textInArray.text = "奖励";
                }
                else if (textInArray.text == "Twist")
                {
                    textInArray.text = "西瓦";
                }
                else if (textInArray.text == "Suter")
                {
                    textInArray.text = "苏特";
                }
                else if (textInArray.text == "Orge")
                {
                    textInArray.text = "奥吉";
                }
                else if (textInArray.text == "Arisha")
                {
                    textInArray.text = "阿萨";
                }
                else if (textInArray.text == "Max")
                {
                    textInArray.text = "马克斯";
                }
                else if (textInArray.text == "Lans")
                {
                    textInArray.text = "兰斯";
                }
                else if (textInArray.text == "Viz")
                {
                    textInArray.text = "威利";
                }
                else if (textInArray.text == "GET REWARD")
                {
                    textInArray.text = "得到奖励";
                }
                else if (textInArray.text == "YOU REWARD")
                {
                    textInArray.text = "你的奖励";
                }
                else if (textInArray.text == "COLLECT")
                {
                    textInArray.text = "收集";
                }
                else if (textInArray.text == "DAILY REWARD")
                {
                    textInArray.text = "每日奖励";
                }
                else if (textInArray.text == "Day")
                {
                    textInArray.text = "天";
                }
                else if (textInArray.text == "MUSIC")
                {
                    textInArray.text = "音乐";
                }
                else if (textInArray.text == "SOUND FX")
                {
                    textInArray.text = "音效";
                }
                else if (textInArray.text == "VIBRATION")
                {
                    textInArray.text = "振动";
                }
                else if (textInArray.text == "EXIT GAME")
                {
                    textInArray.text = "退出游戏";
                }
                else if (textInArray.text == "REBIRTH IN")
                {
                    textInArray.text = "重生的";
                }
                else if (textInArray.text == "You've bean eaten by xxx")
                {
                    textInArray.text = "你被XXX吃掉了";
                }
            }
            // All the work above runs synchronously, so a completed task is returned.
            return Task.CompletedTask;
        }

        /// <summary>
        /// The crest and name width are refreshed on every show, so a crest or name changed in
        /// another menu appears here.
        /// </summary>
        protected override Task OnShowEnd()
        {
            _playerCrestIcon.sprite = GetPlayerCrest();
            _playerNameArea.SetWidthByNameLength();

            // The loop starts at 1 and casts the index, which skips the enum value 0 and treats
            // the values as running 0, 1, 2 and so on. With four values, badges are asked for 1, 2
            // and 3.
            for (int i = 1; i < Enum.GetValues(typeof(BadgeTargetType)).Length; i++)
                UIManager.TryShowBadge.Execute((BadgeTargetType)i);

            // No check-in is sent before the account service is resolved in OnEnable, or while the
            // menu buttons are turned off.
            if (_playFab == null || _userData.ShowButtonsInMainMenu.Value == false)
                return Task.CompletedTask;

            // A value under 0.01 means no check-in has been sent yet. With an interval of 30 and
            // the last check-in at 40, a show at 65 (25 seconds later) sends nothing, while a show
            // at 75 (35 seconds later) sends a new one.
            if (_lastCheckInTime < 0.01f || _checkInInterval < Time.time - _lastCheckInTime)
            {
                _playFab.Account.CheckIn.Execute();
                _lastCheckInTime = Time.time;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Dereferences both objects without a null check, so it relies on ShowBurger having
        /// spawned them; HideBurger is the null-checked form.
        /// </summary>
        protected override Task OnHideBegin()
        {
            _burgerGo.SetActive(false);
            _podiumGo.SetActive(false);
            return Task.CompletedTask;
        }

        private void OnDisable()
        {
            // Disposes every binding and button subscription, so a disabled menu no longer reacts
            // to data or clicks.
            _lifetimeDisposables.Clear();
            AdsManager.Instance.shutDownBannerAds(AdsManager.BANNER_TYPE_INDEX.BANNER_INDEX0);
        }

        /// <summary>
        /// Each click stream is added to _lifetimeDisposables, so calling this again after
        /// OnDisable does not stack handlers.
        /// </summary>
        private void ButtonSubscribes()//按钮订阅
        {
            _playButton.OnClickAsObservable().
                Subscribe(_ => OnPlayButtonClick()).AddTo(_lifetimeDisposables);
            _mapMenuButton.OnClickAsObservable().
                Subscribe(_ => ShowMenu(Menus.Map)).AddTo(_lifetimeDisposables);
            _gameModeButton.OnClickAsObservable().
                Subscribe(_ => ShowMenu(Menus.GameMode)).AddTo(_lifetimeDisposables);
            _addCurrencyButton.OnClickAsObservable().
                Subscribe(_ =>
                {
                    UIManager.HideCurrentMenu.Execute();
                    UIManager.Store.ShowCurrencyTab.Execute();
                }).AddTo(_lifetimeDisposables);

            _playerAreaButton.OnClickAsObservable().
                Subscribe(_ => ShowMenu(Menus.PlayerEditor)).AddTo(_lifetimeDisposables);

            _skinEditorButton.OnClickAsObservable().
                Subscribe(_ => ShowSkins()).AddTo(_lifetimeDisposables);

            _skinAreaButton.OnClickAsObservable().
                Subscribe(_ =>
                {
                    // A click that ends an orbit-camera drag is ignored, so rotating the burger
                    // does not open the skin store.
                    if (UIManager.OrbitCamControl.Value.IsDrag) return;
                    ShowSkins();
                }).AddTo(_lifetimeDisposables);

            _leaderboardButton.OnClickAsObservable().
                Subscribe(_ => ShowMenu(Menus.Leaderboard)).AddTo(_lifetimeDisposables);

            _settingsButton.OnClickAsObservable().
                Subscribe(_ => ShowSettings()).AddTo(_lifetimeDisposables);

            _dailyAwardButton.OnClickAsObservable().
                Subscribe(_ => ShowDailyReward()).AddTo(_lifetimeDisposables);

            _qualityMenuButton.OnClickAsObservable().
                Subscribe(_ => ShowMenu(Menus.QualitySettings)).AddTo(_lifetimeDisposables);
            // The quality button gets a subscription and is then hidden straight away, so it stays
            // unreachable unless something else reactivates it.
            _qualityMenuButton.gameObject.SetActive(false);
            _comicsButton.OnClickAsObservable().
                Subscribe(_ => Comics()).AddTo(_lifetimeDisposables);
        }

        /// <summary>
        /// Writes the current soft currency into the label every frame, on top of the
        /// SubscribeToText binding, once OnEnable has resolved _userData.
        /// </summary>
        public void Update()
        {
            if (_userData == null) return;
            _softCurrencyText.text = _userData.SoftCurrency.Value.ToString();
            Debug.Log("dev22------------------------:002:" + _softCurrencyText.text);
            Debug.Log("dev22------------------------:00200:" + _userData.SoftCurrency.Value);
        }

        /// <summary>
        /// async void, so callers cannot await it. It resolves the camera itself if OnEnable has
        /// not done so yet.
        /// </summary>
        async public void ShowBurger()
        {
            if (_cam == null)
                _cam = await App.Common.ResolveAsync<CCameraManager>();

            // The skin is applied right after spawning, because SkinID updates that arrived
            // earlier found no burger to change.
            if (_burgerGo == null)
            {
                _burgerGo = LeanPool.Spawn(_burgerForMenuPrefab, Vector3.zero, Quaternion.identity);//初始汉堡
                ChangeCharacterSkin(_userData.SkinID.Value); //根据保存的id更换皮肤
            }

            // Both objects are spawned at the origin with no rotation and kept for the lifetime of
            // the menu, so later calls only reactivate them.
            if (_podiumGo == null)  //领奖台
                _podiumGo = LeanPool.Spawn(_podiumPrefab, Vector3.zero, Quaternion.identity);

            _burgerGo.SetActive(true);
            _podiumGo.SetActive(true);

            // Points the orbit camera at the burger each time the menu is shown.
            _cam.SetTargetForOrbit.Execute(_burgerGo.transform);//镜头跟随
        }//实例化预制件

        /// <summary>
        /// Unlike OnHideBegin, this is safe to call before anything has been spawned.
        /// </summary>
        public void HideBurger()
        {
            if (_burgerGo != null)
            {
                _burgerGo.SetActive(false);
            }

            if (_podiumGo != null)
                _podiumGo.SetActive(false);
        }

        /// <summary>
        /// Looks up the skin type from the items data through _mainManager, so it needs OnEnable's
        /// resolution to have finished.
        /// </summary>
        private void ChangeCharacterSkin(string id)
        {
            if (_burgerGo == null) return;

            var type = _mainManager.ItemsData.Value.GetSkinTypeById(id);
            // The id "B17" passes 4 as the second SetSkin argument; every other id passes 5.
            if (id == "B17")
            {
                _burgerGo.GetComponent<UIBurger>().SetSkin(type, 4, false, true);
            }
            else
            {
                _burgerGo.GetComponent<UIBurger>().SetSkin(type, 5, false, true);
            }
        }

        /// <summary>
        /// Matches the saved crest id against the crest list and falls back to ChangeOldCrest when
        /// nothing matches.
        /// </summary>
        private Sprite GetPlayerCrest()
        {
            var targetCrest = _mainManager.ItemsData.Value.crests.Find(c => c.crestId == _userData.CrestID.Value);
            if (targetCrest != null)
                return targetCrest.crestIcon;

            return ChangeOldCrest();
        }

        /// <summary>
        /// Called when the saved crest id is no longer in the items data, for example a crest that
        /// has been removed. It replaces the id with that of the first crest.
        /// </summary>
        private Sprite ChangeOldCrest()
        {
            Debug.LogWarning("Old crest not found! Updated to new default crest!");
            // Index 0 requires a non-empty crest list.
            Sprite newCrest = _mainManager.ItemsData.Value.crests[0].crestIcon;
            _userData.CrestID.Value = _mainManager.ItemsData.Value.crests[0].crestId;
            // Sends the new id to the account so that the saved id and the account id stay in
            // step; this needs _playFab to be resolved already.
            _playFab.Account.UpdateCrestID.Execute(_userData.CrestID.Value);
            return newCrest;
        }

        // Commands
        private void OnPlayButtonClick()
        {
            // Hands control to the game scenario loader; this menu does not hide itself here.
            _mainManager.GameScenarios.LoadGame.Execute();
        }

        /// <summary>
        /// Shared by several buttons: it hides the current menu before asking for the target, so
        /// only one menu is shown at a time.
        /// </summary>
        private void ShowMenu(Menus menu)
        {
            UIManager.HideCurrentMenu.Execute();
            UIManager.ShowMenu.Execute(menu);
        }

        private void ShowDailyReward()
        {
            // Does nothing until the user is logged in and a check-in result exists.
            if (_playFab == null || _playFab.IsLogged == false || _playFab.Account.CheckInResult.Value == null) return;
            UIManager.HideCurrentMenu.Execute();
            // Reuses the last check-in result instead of sending a new request, so the window
            // shows whatever state the last OnShowEnd check-in returned.
            UIManager.DailyReward.ShowDailyReward.Execute(_playFab.Account.CheckInResult.Value);
        }

        private void ShowSettings()
        {
            UIManager.HideCurrentMenu.Execute();
            UIManager.ShowSettings.Execute(false);
        }

        /// <summary>
        /// Used by both the skin editor and the skin area buttons, and opens the store on its skins
        /// tab.
        /// </summary>
        private void ShowSkins()
        {
            UIManager.HideCurrentMenu.Execute();
            UIManager.Store.ShowSkinsTab.Execute();
        }

        private void Comics()
        {
            UIManager.HideCurrentMenu.Execute();
            UIManager.Comics.Show.Execute();
        }
    }
}
