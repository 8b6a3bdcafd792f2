/*
 * Shows a reward popup for a daily reward, a finished match or a bought store item, and passes the
 * player's choice back to the user-data manager and the UI manager. A caller first runs one of the
 * BindingReward overloads, which set the flags, reward type, sprites and texts. The show hooks
 * then read those flags to pick the title and caption, play the particle effect, and either reveal
 * the collect button after a short timer or show OK for store items. Button clicks close the menu
 * and execute the matching reward command. OnHideBegin resets the per-show state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using DG.Tweening;
using I2.Loc;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public class UIGetReward : UIBase
    {
        #region UI
        [SerializeField] private ParticleSystem _fx;
        [SerializeField] private Text _titleText;
        [SerializeField] private Text _rewardText;
        [SerializeField] private Image _coinImage;
        [SerializeField] private GameObject _starterPackView;
        [SerializeField] private Text _getButtonText;
        [SerializeField] private Text _fixedRewardText;
        [SerializeField] private Image _x3Image;
        [SerializeField] private Button _collectButton;
        [SerializeField] private Button _getTripleRewardButton;
        [SerializeField] private Button _okButton;
        [SerializeField] private CanvasGroup _getTripleRewardCanvasGroup;
        [SerializeField] private Image _getTripleRewardNeonImage;
        [SerializeField] private Sprite _greenButtonSprite;
        [SerializeField] private Sprite _greyButtonSprite;
        [SerializeField] private Image _boxImage;
        [SerializeField] private Sprite _defaultSprite;
        /// <summary>
        /// Indexed by the user data's IndexColorOfFifthDayBox value in BindDailyBoxSprite, so it
        /// needs an entry for every index that value can hold.
        /// </summary>
        [SerializeField] private List<Sprite> _dailyBoxes;
        /// <summary>
        /// Title font size for match and daily rewards; store items use _receivedFontSize instead.
        /// </summary>
        [SerializeField] private int _defaultFontSize = 90;
        [SerializeField] private int _receivedFontSize = 60;
        /// <summary>
        /// Widths for the triple-reward button, chosen in BindGetButton; the fixed width applies
        /// when the fixed-amount text replaces the x3 image.
        /// </summary>
        [SerializeField] private float _getButtonWidthWhenTriple = 440f;
        [SerializeField] private float _getButtonWidthWhenFixed = 390.4f;
        #endregion
        
        #region Variables
        /// <summary>
        /// Holds the button-click subscriptions made in OnEnable; clearing it in OnDisable keeps a
        /// later enable from stacking duplicate handlers.
        /// </summary>
        private readonly CompositeDisposable _lifeTimeDisposables = new CompositeDisposable();
        /// <summary>
        /// Holds the collect-button timer started in OnShowEnd; clearing it in OnHideBegin cancels
        /// a reveal that has not fired yet.
        /// </summary>
        private readonly CompositeDisposable _showTimeDisposables = new CompositeDisposable();

        /// <summary>
        /// Only the displayed amount; the reward commands executed on collect take no amount from
        /// here.
        /// </summary>
        private int _reward;
        /// <summary>
        /// Set by the daily binding and cleared on collect; it decides which reward command runs
        /// and what is passed to CloseCurrentMenu.
        /// </summary>
        private bool _isDailyReward;
        /// <summary>
        /// Set by the store-item overload and cleared only in OnOkButtonClick; the int overload
        /// leaves it untouched.
        /// </summary>
        private bool _isStoreItem;
        private bool _isStarterPack;
        /// <summary>
        /// True when a non-single-mode match ended below second place; daily and single-mode
        /// bindings leave it as it was, and OnHideBegin resets it.
        /// </summary>
        private bool _isFixedRewardForAdsVideo;
        /// <summary>
        /// Both show hooks read this to choose the collect caption: Daily gets one string, every
        /// other type the other.
        /// </summary>
        private RewardType _currentRewardType = RewardType.None;
        /// <summary>
        /// Captured on enable, before any starter-pack binding moves the text, so non-starter items
        /// can put it back.
        /// </summary>
        private Vector2 _rewardTextDefaultAnchorPos;
        /// <summary>
        /// Fetched lazily in OnShowBegin; OnShowEnd writes to it and depends on that earlier fetch.
        /// </summary>
        private GetRewardFxSettings _fxSettings;
        private bool _rewardedVideoFinished = true;
        #endregion
        
        private CMain _main;
        private CUserDataManager _userData;
        public Text collectText;
        
        #region MonoBehaviour
        /// <summary>
        /// The click handlers are subscribed before the awaits, so they are live even while the
        /// managers are still resolving.
        /// </summary>
        private async void OnEnable()
        {
            _rewardTextDefaultAnchorPos = _rewardText.rectTransform.anchoredPosition;
            _collectButton.OnClickAsObservable().Subscribe(_ => OnGetRewardButtonClick()).AddTo(_lifeTimeDisposables);
            _getTripleRewardButton.gameObject.SetActive(false);
            _getTripleRewardButton.OnClickAsObservable().Subscribe(_ => OnGetTripleRewardButtonClick()).AddTo(_lifeTimeDisposables);
            _okButton.OnClickAsObservable().Subscribe(_ => OnOkButtonClick()).AddTo(_lifeTimeDisposables);

            // The async resolves may not finish before the first binding or show. BindingReward and
            // OnShowBegin fall back to synchronous Resolve for any that are still null.
            if(_main == null)
            {
                _main = await App.Common.ResolveAsync<CMain>();
            }

            if(_userData == null)
            {
                _userData = await App.Common.ResolveAsync<CUserDataManager>();
            }
        }

        private void OnDisable()
        {
            _lifeTimeDisposables.Clear();
        }
        #endregion
        
        #region BaseAnimationUI
        
        protected override Task OnShowBegin()
        {
            Debug.Log("dbg18-------------------:5UIGetRewardname:" + name);
            
            
            // collectText is an optional public reference; Unity's object bool conversion skips it
            // when unassigned or destroyed.
            if (collectText)
            {
                if (_currentRewardType == RewardType.Daily)
                {
                    collectText.text = "继续";
                }
                else
                {
                    collectText.text = "领取";
                }
            }


            if (_main == null)
            {
                _main = App.Common.Resolve<CMain>();
            }
            
            if (_userData == null)
            {
                _userData = App.Common.Resolve<CUserDataManager>();
            }

            if(_fxSettings == null)
            {
                _fxSettings = UIManager.FxSettings.Value.getRewardFxSettings;
            }

            Debug.Log("this._getTripleRewardButton.gameObject.SetActive(!this._isStoreItem);");
            // The triple-reward button is hidden on every show, and OK is visible only for store
            // items.
            _getTripleRewardButton.gameObject.SetActive(false);
            _okButton.gameObject.SetActive(_isStoreItem);

            // Store items get the received-reward title at the smaller font size; match and daily
            // rewards get the your-reward key at the default size.
            if (_isStoreItem)
            {
                _titleText.text = I2.Loc.LocalizationManager.GetTranslation("Лист1/STR_RECEIVED_REWARD");
                _titleText.fontSize = _receivedFontSize;
            }
            else
            {
                _titleText.text = I2.Loc.LocalizationManager.GetTranslation("Лист1/STR_YOUR_REWARD");
                _titleText.fontSize = _defaultFontSize;
            }

            return Task.CompletedTask;
        }

        protected override Task OnShowEnd()
        {
            Debug.Log("dbg18-------------------:6UIGetRewardname:" + name);

            if (collectText)
            {
                if (_currentRewardType == RewardType.Daily)
                {
                    collectText.text = "继续";
                }
                else
                {
                    collectText.text = "领取";
                }
            }
            
            // The effect plays for everything except the starter pack, whose own view is shown
            // instead.
            ShowHideFX(!_isStarterPack);

            // Store items skip the collect-button reveal, so the button stays hidden from the last
            // hide.
            if(_isStoreItem)
            {
                return Task.CompletedTask;
            }

            // With both set to 0.1 s, the button appears 0.1 s after the show ends and its image
            // fades to full alpha over another 0.1 s.
            _fxSettings.collectButtonFadeDuration = 0.1f;
            _fxSettings.collectButtonDelay = 0.1f;

            Observable.Timer(TimeSpan.FromSeconds(_fxSettings.collectButtonDelay))
                .Subscribe(_ =>
                {
                    _collectButton.gameObject.SetActive(true);
                    _collectButton.image.DOFade(1f, _fxSettings.collectButtonFadeDuration);
                })
                .AddTo(_showTimeDisposables);

            return Task.CompletedTask;
        }

        protected override Task OnHideBegin()
        {
            Debug.Log("dbg18-------------------:7UIGetRewardname:" + name);

            // Clearing this keeps a following single-mode or daily binding from inheriting the
            // last match placement.
            _isFixedRewardForAdsVideo = false;
            ShowHideFX(false);
            // Restores full alpha and hides the button; the next show turns it on after its delay,
            // except for store items, which close through OK.
            _collectButton.image.color = Color.white;
            _collectButton.gameObject.SetActive(false);
            _showTimeDisposables.Clear();
            // With the type back at None, a show without a new binding uses the non-daily caption.
            _currentRewardType = RewardType.None;
            _rewardedVideoFinished = true;
            return Task.CompletedTask;
        }
        #endregion

        #region Methods

        private void InvokeGetReward(bool videoRewarded)
        {
            Debug.Log("dbg18-------------------:8UIGetRewardname:" + name);
            if (_isDailyReward)
            {
                if(videoRewarded)
                {
                    _userData.GetAdIncreasedDailyReward.Execute();
                }
                else
                {
                    _userData.GetDailyReward.Execute();
                }
                _isDailyReward = false;
                return;
            }
            if (videoRewarded)
            {
                _userData.GetAdIncreasedBattleReward.Execute();
            }
            else
            {
                _userData.GetBattleReward.Execute();
            }
        }
        private void OnOkButtonClick()
        {
            
            // Clearing both flags keeps the show hooks from treating the next int-overload binding
            // as a store item or starter pack.
            _isStarterPack = false;
            _isStoreItem = false;
            UIManager.CloseCurrentMenu.Execute(true);
        }
        private void OnGetRewardButtonClick()
        {
            Debug.Log("dbg18-------------------:9UIGetRewardname:" + name);
            DevToDev.Analytics.CustomEvent(DevToDevEvents.PLAYER_PRESS_COLLECT);

            // The menu is closed first, with the daily flag as its argument, and only then is the
            // reward command executed.
            UIManager.CloseCurrentMenu.Execute(_isDailyReward);

            if (_isDailyReward)
            {
                // Cleared before GetDailyReward runs so the daily path fires once per binding.
                _isDailyReward = false;
                _userData.GetDailyReward.Execute();
                return;
            }

            // Match rewards additionally reload the menu scenario, tagged with the MatchFinish
            // referrer.
            _userData.GetBattleReward.Execute();
            _main.MenuScenarios.Load.Execute(LoadMenuReferrer.MatchFinish);
        }

        private void OnGetTripleRewardButtonClick()
        {
            DevToDev.Analytics.CustomEvent(DevToDevEvents.PLAYER_WATCH_ADS_X3);

            _rewardedVideoFinished = false;
        }
        /// <summary>
        /// Binds a coin amount. For example, a non-daily binding in a non-single mode with Place 3
        /// sets the fixed-ads flag, since 3 &gt; 2; Place 1 or 2 clears it.
        /// </summary>
        public void BindingReward(int rewardSum, bool isDaily = false)
        {
            Debug.Log("dbg18-------------------:10UIGetRewardname:" + name);
            if (_userData == null)
            {
                _userData = App.Common.Resolve<CUserDataManager>();
            }

            // Runs after _userData is resolved because the daily sprite index is read from it.
            BindDailyBoxSprite(isDaily);

            if (isDaily)
            {
                _isDailyReward = true;
                _currentRewardType = RewardType.Daily;
            }
            else
            {
                _currentRewardType = RewardType.Match;
                if (_userData.SelectedMode.Value != GameModes.Single)
                {
                    // LastMatchResults must already hold the finished match when this binding
                    // runs.
                    var playerMatchResult = App.Common.Resolve<CPlayerManager>().LastMatchResults.Value;
                    _isFixedRewardForAdsVideo = playerMatchResult.Place > 2;
                }
                UIManager.ToggleBackgroundVisibility.Execute(true);
            }

            // Runs after the fixed-ads flag is decided so the button layout matches it.
            BindGetButton();

            _reward = rewardSum;
            _rewardText.text = _reward.ToString();
        }

        public void BindingReward(BaseStoreItem item)
        {
            Debug.Log("dbg18-------------------:11UIGetRewardname:" + name);
            _currentRewardType = RewardType.PurchaseItem;
            _isStoreItem = true;
            // A case-sensitive substring check on the item Id decides the starter-pack layout.
            _isStarterPack = item.Id.Contains("starter");

            _coinImage.enabled = !_isStarterPack;

            _boxImage.sprite = _defaultSprite;
            _boxImage.enabled = !_isStarterPack;

            _starterPackView.SetActive(_isStarterPack);
            
            if (_isStarterPack)
            {
                // The starter pack centres the text at x 0, keeps the default y, and shows a
                // localized label instead of a number.
                _rewardText.rectTransform.anchoredPosition = new Vector2(0f, _rewardTextDefaultAnchorPos.y);
                _rewardText.text = I2.Loc.LocalizationManager.GetTranslation("Лист1/STR_STARTER_PACK");
            }
            else
            {
                _rewardText.rectTransform.anchoredPosition = _rewardTextDefaultAnchorPos;
                // Reads the coin count from the bundle's currency dictionary keyed by the CO enum
                // name; a bundle without that key makes the indexer throw KeyNotFoundException.
                _rewardText.text = item.ItemPreview.Bundle.BundledVirtualCurrencies[VirtualCurrencyEnum.CO.ToString()].ToString();
            }
        }

        /// <summary>
        /// Chooses between the x3 image with its caption and the fixed-amount text on the
        /// triple-reward button, then sets the button width to match.
        /// </summary>
        private void BindGetButton()
        {
            if (_isFixedRewardForAdsVideo)
            {
                var coreData = App.Common.Resolve<CConfig>().Core;
                // PlaceForFixedAdsVideoReward is 1-based, so a value of 3 reads Rewards[2]; 0 or a
                // value above the array length would throw.
                _fixedRewardText.text = coreData.Rewards[coreData.PlaceForFixedAdsVideoReward-1].ToString();
            }
            _fixedRewardText.gameObject.SetActive(_isFixedRewardForAdsVideo);
            _x3Image.enabled = !_isFixedRewardForAdsVideo;
            _getButtonText.enabled = !_isFixedRewardForAdsVideo;
            
            RectTransform rectTransform = (RectTransform)_getTripleRewardButton.transform;
            rectTransform.sizeDelta = new Vector2(_isFixedRewardForAdsVideo ? _getButtonWidthWhenFixed : _getButtonWidthWhenTriple,rectTransform.sizeDelta.y);
        }

        /// <summary>
        /// Resets the starter-pack view and re-enables the coin and box images, which the
        /// store-item overload may have turned off.
        /// </summary>
        private void BindDailyBoxSprite(bool isDaily)
        {
            _starterPackView.SetActive(false);
            _coinImage.enabled = true;
            _boxImage.enabled = true;
            // Daily rewards pick the box sprite by the colour index in user data; other rewards
            // use the default sprite.
            _boxImage.sprite = isDaily ? _dailyBoxes[_userData.IndexColorOfFifthDayBox.Value] : _defaultSprite;
        }

        private void ShowHideFX(bool show)
        {
            // Deactivating the object stops the effect; Play is called only when showing.
            _fx.gameObject.SetActive(show);
            if (show)
            {
                _fx.Play();
            }
        }
        #endregion
    }
}
