/*
 * Drives the daily-reward popup from a check-in result. SetupDailyRewards, called after OnEnable
 * has resolved the user data, sets each day element's state, the box sprite, and the collect
 * button or countdown. OnShowEnd starts the looping box shake and glow, and OnHideBegin stops both
 * tweens and restores the transforms they moved. Collecting hands the stored amount to the reward
 * screen, picks a new box colour, saves, and clears the account's check-in result. Subscriptions
 * live in one CompositeDisposable that OnDisable clears, so each enable starts from a clean set.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Globalization;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Data;

namespace SyvaNix.SomethingIO.UI
{
    public class UIDailyReward : UIBase
    {
        [SerializeField]
        private Vector3 _shakeStrength;
        [SerializeField]
        private Vector3 _endRotateValue;

        [Space(5)]
        [SerializeField]
        private ParticleSystem _fxGlowBox;
        [SerializeField]
        private ParticleSystem _coinWithFx;
        [Header("FX settings")]
        [SerializeField]
        private float _shakeBoxDuration = 3.0f;
        [SerializeField]
        private int _shakeBoxVibrato = 3;
        [SerializeField]
        private float _shakeBoxRandomness = 90f;
        [SerializeField]
        private float _rotateCoinDuration = 1f;

        [SerializeField]
        private Button _collectButton;
        [SerializeField]
        private Text _collectButtonText;
        [SerializeField]
        private Image _neonImageOnButton;

        /// <summary>
        /// Day elements in order; element i stands for day i + 1 of the streak.
        /// </summary>
        [SerializeField]
        private List<UIDailyRewardElement> _dailyRewards;

        [SerializeField]
        private Image _boxImage;
        /// <summary>
        /// Box sprites, indexed by the saved IndexColorOfFifthDayBox value.
        /// </summary>
        [SerializeField]
        private List<Sprite> _fifthDayBoxes;

        [SerializeField]
        private Button _infoOKButton;
        [SerializeField]
        private GameObject _rewardPanel;
        [SerializeField]
        private GameObject _infoPanel;

        /// <summary>
        /// Reward amount from the last check-in result, passed to the reward screen on collect.
        /// </summary>
        private int _rewardAmount;
        /// <summary>
        /// Element marked ReadyToCollect. While it is set, SetupDailyRewards keeps the element
        /// states as they are. Closing the popup or collecting sets it back to null.
        /// </summary>
        private UIDailyRewardElement _currentReward;
        /// <summary>
        /// Copied from the check-in result's Eligible flag; it gates the collect handler and the
        /// button layout.
        /// </summary>
        private bool _canCollect;
        private CUserDataManager _userData;
        private readonly CompositeDisposable _lifeTimeDisposables = new CompositeDisposable();
        private IDisposable _timer;
        private Tween _shakeTween;
        private Tween _coinTween;
        /// <summary>
        /// Coin transform rotated by _coinTween, kept so its rotation can be reset when the popup
        /// hides.
        /// </summary>
        private Transform _currentDayForAnimatedCoin;
        private async void OnEnable()
        {
            CloseButton.OnClickAsObservable()
                       .Subscribe(_ =>
                       {
                           ShowHideFX(false);
                           _currentReward = null;
                       })
                       .AddTo(_lifeTimeDisposables);

            _collectButton.OnClickAsObservable()
                          .Subscribe(_ => OnCollectButtonClick())
                          .AddTo(_lifeTimeDisposables);

            // SetupDailyRewards reads _userData, so it depends on this await having finished.
            _userData = await App.Common.ResolveAsync<CUserDataManager>();
        }

        /// <summary>
        /// Clearing disposes every subscription added in OnEnable, so enabling again does not stack
        /// duplicate click handlers.
        /// </summary>
        private void OnDisable()
        {
            _timer?.Dispose();
            _lifeTimeDisposables.Clear();
        }

        protected override Task OnShowEnd()
        {
            ShowHideFX(true);
            // Loops int.MaxValue times, so the shake runs until OnHideBegin kills it.
            _shakeTween = _boxImage.rectTransform.DOShakeScale(
               _shakeBoxDuration,
               _shakeStrength, 
               _shakeBoxVibrato,
               _shakeBoxRandomness)
                .SetLoops(int.MaxValue, LoopType.Restart);
            return Task.CompletedTask;
        }

        protected override Task OnHideBegin()
        {
            ShowHideFX(false);
            _timer?.Dispose();
            // Killing a tween leaves the transform wherever it stopped, so scale and rotation are
            // restored below.
            _shakeTween.Kill();
            _coinTween.Kill();
            _boxImage.transform.localScale = Vector3.one;
            if (_currentDayForAnimatedCoin != null)
                _currentDayForAnimatedCoin.localRotation = Quaternion.identity;
            
            return Task.CompletedTask;
        }

        private void OnCollectButtonClick()
        {
            // Cleared before acting, so a second click cannot grant the reward twice.
            if (!_canCollect)
                return;

            _canCollect = false;
            UIManager.CloseCurrentMenu.Execute(false);
            UIManager.GetReward.ShowReward.Execute(_rewardAmount);
            // Random.Range with ints excludes the upper bound, so the index always falls within
            // _fifthDayBoxes.
            _userData.IndexColorOfFifthDayBox.Value = UnityEngine.Random.Range(0, _fifthDayBoxes.Count);
            _userData.SaveUserData.Execute();
            _currentReward = null;
            App.Common.Resolve<CPlayFabManager>().Account.CheckInResult.Value = null;
        }

        public void SetupDailyRewards(PF_CheckInResult result)
        {
            if(!_userData.InformedAboutDailyReward.Value)
            {
                _infoPanel.SetActive(true);
                ShowHideFX(false);
                _rewardPanel.SetActive(false);
                CloseButton.gameObject.SetActive(false);
                CurrencyPanel.SetActive(false);

                _infoOKButton.OnClickAsObservable()
                        .Subscribe(_ => {
                            _userData.InformedAboutDailyReward.Value = true;
                            _userData.SaveUserData.Execute();
                            _infoPanel.SetActive(false);
                            _rewardPanel.SetActive(true);
                            ShowHideFX(true);
                        });
            }

            int currentDay = result.Streak;
            _canCollect = result.Eligible;
            _rewardAmount = result.Reward;
            
            _boxImage.sprite = _fifthDayBoxes[_userData.IndexColorOfFifthDayBox.Value];

            BindingButtons(result.NextGrant);

            if (_currentReward != null)
                return;

            // A streak of 0, or a finished streak of 5 that cannot be collected today, shows every
            // day as Blocked.
            if ((currentDay == 5 && !_canCollect) || currentDay == 0)
            {
                foreach (UIDailyRewardElement reward in _dailyRewards)
                    reward.SetupByState(DailyRewardState.Blocked);
                return;
            }

            if (_canCollect)
            {
                // With streak 3 and eligible: days 1 and 2 become Collected, day 3 becomes
                // ReadyToCollect, days 4 and 5 become Blocked.
                for (int i = 0; i < _dailyRewards.Count; i++)
                {
                    var dayIndex = i + 1;
                    if (dayIndex < currentDay)
                        _dailyRewards[i].SetupByState(DailyRewardState.Collected);
                    else if (dayIndex == currentDay)
                    {
                        _currentReward = _dailyRewards[i];
                        _dailyRewards[i].SetupByState(DailyRewardState.ReadyToCollect);
                    }
                    else
                        _dailyRewards[i].SetupByState(DailyRewardState.Blocked);
                }
            }
            else
            {
                // Not eligible: days up to and including the streak show as Collected, and the
                // rest show as Blocked.
                for (int i = 0; i < _dailyRewards.Count; i++)
                {
                    var dayIndex = i + 1;
                    _dailyRewards[i].SetupByState(dayIndex <= currentDay ? DailyRewardState.Collected : DailyRewardState.Blocked);
                }
                // The streak is used as a zero-based index here. With streak 3, the coin animation
                // goes on element 3, which is day 4.
                SetDayForCoinFx(currentDay);
            }
        }

        private void BindingButtons(string nextGrant)
        {
            // When collecting is possible, the close button is hidden, so the collect button is
            // the only way out.
            CloseButton.gameObject.SetActive(!_canCollect);
            _collectButton.interactable = _canCollect;
            _neonImageOnButton.enabled = _canCollect;

            if(_canCollect)
                _collectButtonText.text = I2.Loc.LocalizationManager.GetTranslation("Лист1/STR_COLLECT");
            else
                BindTimerToNextReward(nextGrant);
        }

        private void SaveTimestamp()
        {
            _userData.Timestamp.Value = App.Miscellaneous.ConvertDateTimeToUnixTimestamp(DateTime.Now)
                                                         .ToString(CultureInfo.InvariantCulture);
            _userData.SaveUserData.Execute();
        }

        private void RunTimer(TimeSpan diff)
        {
            ReactiveProperty<TimeSpan> timer = new ReactiveProperty<TimeSpan>(diff);
            
            // Lowers the countdown by one second per tick, starting from the gap handed in.
            _timer = Observable.Interval(TimeSpan.FromSeconds(1))
                               .Subscribe(_=> timer.Value -= TimeSpan.FromSeconds(1))
                               .AddTo(_lifeTimeDisposables);

            // With 1 h 2 min 5 s left, the button shows "01:02:05".
            timer.Subscribe(val => _collectButtonText.text = $"{val.Hours:D2}:{val.Minutes:D2}:{val.Seconds:D2}")
                 .AddTo(_lifeTimeDisposables);
        }

        private void BindTimerToNextReward(string nextGrant)
        {
            // nextGrant is a Unix timestamp string, so it is compared with the current UTC time.
            var diff = App.Miscellaneous.UnixTimestampToDateTime(nextGrant) - DateTime.Now.ToUniversalTime();
            
            RunTimer(diff);
        }

        private void ShowHideFX(bool show)
        {
            _fxGlowBox.gameObject.SetActive(show);

            if (show)
                _fxGlowBox.Play();
        }

        private void SetDayForCoinFx(int day)
        {
            if (day < 0)
                return;
            
            // Fifth-day elements get no coin animation.
            if (_dailyRewards[day].IsFifthDay)
                return;
            
            _coinWithFx.transform.SetParent(_dailyRewards[day].transform);
            _coinWithFx.transform.localPosition = _dailyRewards[day].CoinImage.transform.localPosition;
            _currentDayForAnimatedCoin = _dailyRewards[day].CoinImage.rectTransform;

            // LocalAxisAdd rotates by _endRotateValue from the current rotation, and Yoyo swings
            // back and forth until the tween is killed.
            _coinTween = _currentDayForAnimatedCoin.DORotate(_endRotateValue, _rotateCoinDuration, RotateMode.LocalAxisAdd)
                .SetLoops(int.MaxValue, LoopType.Yoyo);
        }
    }
}
