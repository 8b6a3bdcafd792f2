using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DG.Tweening;
using Lean.Pool;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using SyvaNix.SomethingIO.Managers;

namespace SyvaNix.SomethingIO.UI
{
    public class UIMatchEnded : UIBase
    {
        [SerializeField]
        private Image _backgroundImage;
        [SerializeField]
        private Button _getRewardButton;
        [SerializeField]
        private RectTransform _content; [SerializeField]
        private UIMatchEndedResultElement _uiMatchResultElemPrefab;
        [SerializeField]
        private Text _titleText;

        [SerializeField]
        private GameObject _classicGMPanel;
        [SerializeField]
        private GameObject _singleGMPanel;
        [SerializeField]
        private Text _singleResultText;
        [SerializeField]
        private Slider _singleResultSlider;
        [SerializeField]
        private UISingleGMRewardElement _singleGMRewardElemPrefab;
        [SerializeField]
        private float _singleGMRewardPosY = -72;
        [SerializeField]
        private float _singleGMRewardOffsetPosX = -52;
        [SerializeField]
        private float _handleOffsetX = 0.025f;

        private List<UIMatchEndedResultElement> _resultElements;
        private List<UISingleGMRewardElement> _rewardElements;
        private CCameraManager          _cameraManager;
        private CMatchManager           _match;

        private GameModes _playedMatchGM;
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        private int _rewardIndex;

        private async void OnEnable()
        {
            _getRewardButton.OnClickAsObservable().Subscribe((_) => OnGetRewardButtonClick( )).AddTo(_lifetimeDisposables);

            _cameraManager      = await App.Common.ResolveAsync<CCameraManager>();
            _cameraManager.MatchEndedScreenshot.Subscribe(BindBackground).AddTo(_lifetimeDisposables);

            _match              = await App.IngameVisibleOnly.ResolveAsync<CMatchManager>();
        }

        private void OnDisable()
        {
            AdsManager.Instance.closeNative();
            _lifetimeDisposables.Clear();
        }

        protected override Task OnShowBegin()
        {
            if (_match == null)
            {
                _match = App.IngameVisibleOnly.Resolve<CMatchManager>();
            }
            var playerMatchResults = _match.MatchResults;
            _playedMatchGM = App.Common.Resolve<CUserDataManager>().SelectedMode.Value;

           
            if (_playedMatchGM == GameModes.Classic)
            {
                _titleText.enabled = true;
                _classicGMPanel.SetActive(true);
                _singleGMPanel.SetActive(false);
                FillClassicResults(playerMatchResults.ToList());
            }
            else
            {
                _titleText.enabled = false;
                _classicGMPanel.SetActive(false);
                _singleGMPanel.SetActive(true);
                FillSingleResults();
            }
            _cameraManager.TakeMatchEndedScreenshot.Execute();

            return Task.CompletedTask;
        }

        protected override Task OnHideBegin()
        {
            ClearResults();

            return Task.CompletedTask;
        }

        protected override Task OnHideEnd()
        {
            _backgroundImage.sprite = null;

            _getRewardButton.gameObject.SetActive(false);
            _getRewardButton.image.color = new Color(1, 1, 1, 0);

            return Task.CompletedTask;
        }

        private async void FillClassicResults(List<PlayerMatchResult> results)
        {
            _resultElements = new List<UIMatchEndedResultElement>();

            float duration = UIManager.FxSettings.Value.matchEndedElemFxSettings.duration;
            foreach (var result in results)
            {
                Debug.Log("zys30----------------------------------name:" + result.Name);
                var matchResultElem     = LeanPool.Spawn(_uiMatchResultElemPrefab, Vector3.zero, Quaternion.identity, _content);
                matchResultElem.Init(result, UIManager);

                _resultElements.Add(matchResultElem);

                await Observable.Timer(TimeSpan.FromSeconds(duration));
            }

            ShowGetRewardButton();

#if !TRAINING
            AdsManager.Instance.playNativeAds(gameObject, "adsFunc_ts", AdsManager.NATIVE_TYPE_INDEX.NATIVE_INDEX1);
#endif
        }

        public void adsFunCall(SendInfo info)
        {
            UIManager.CloseCurrentMenu.Execute(false);
            
            UIManager.ShowMenu.Execute(Menus.GetReward);

            if (_playedMatchGM == GameModes.Classic)
            {
                UIManager.GetReward.BindingRewardSum.Execute(App.IngameVisibleOnly.Resolve<CMatchManager>().SelfMatchResults.Value.Reward);
            }
            else
            {
                UIManager.GetReward.BindingRewardSum.Execute(App.Common.Resolve<CConfig>().Core.SingleRewards[_rewardIndex].count);
            }
        }

        public void adsFunc_ts(SendInfo info)
        {

        }

        private async void FillSingleResults()
        {
            _singleResultSlider.value = 0f;
            _rewardIndex = 0;

            //在蛇的位置将大小换算成指定模式的奖励目标的大小，以决定此目标的显示
            float foodEatenPercentage = _match.SelfMatchResults.Value.FoodEatenPercentage / 100f;
            //在滑块的起始两端，handle覆盖不到reward的显示，将offset加在rewardElement的实际位置
            if (foodEatenPercentage < _handleOffsetX) foodEatenPercentage = 0f;
            else if (foodEatenPercentage >= 1f - _handleOffsetX) { }
            else
            {
                foodEatenPercentage -= _handleOffsetX;
            }

            var rewardArray = App.Common.Resolve<CConfig>().Core.SingleRewards;
            var rewardElems = _rewardElements = new List<UISingleGMRewardElement>();
            for (int i = 0; i < rewardArray.Length; i++)
            {
                var singleReward = rewardArray[i];
                bool isGet = _match.SelfMatchResults.Value.FoodEatenPercentage / 100f >= singleReward.targetInPercent / 100f;
                if (isGet)
                {
                    _rewardIndex = i;
                    if (i > 0) rewardElems[i - 1].Bind(i, false, 0);
                }
                float width = ((RectTransform)_singleResultSlider.transform).sizeDelta.x;
                var pos = new Vector3(width * (singleReward.targetInPercent / 100f) + _singleGMRewardOffsetPosX, _singleGMRewardPosY, 0);
                var rewardElem = LeanPool.Spawn(_singleGMRewardElemPrefab, Vector3.zero, Quaternion.identity, _singleResultSlider.transform);
                ((RectTransform)rewardElem.transform).anchoredPosition = pos;
                rewardElem.Bind(i, isGet, singleReward.count);
                rewardElems.Add(rewardElem);
            }
            _singleResultText.text = Mathf.FloorToInt(_match.SelfMatchResults.Value.FoodEatenPercentage) + "%";
            _singleResultSlider.DOValue(foodEatenPercentage, UIManager.FxSettings.Value.matchEndedElemFxSettings.getRewardButtonDelay, false);

            await Observable.Timer(TimeSpan.FromSeconds(UIManager.FxSettings.Value.matchEndedElemFxSettings.getRewardButtonDelay));

            ShowGetRewardButton();
        }

        private void ClearResults()
        {
            _rewardElements?.ForEach(elem => LeanPool.Despawn(elem));
            _rewardElements = null;

            if (_resultElements == null || _resultElements.Count == 0)
            {
                return;
            }

            foreach (var elem in _resultElements)
            {
                LeanPool.Despawn(elem);
            }

            _resultElements.Clear();
            _resultElements = null;
        }

        private void ShowGetRewardButton()
        {
            _getRewardButton.gameObject.SetActive(true);
            float delay = UIManager.FxSettings.Value.matchEndedElemFxSettings.getRewardButtonDelay;
            _getRewardButton.image.DOFade(1, delay);
        }

        private void OnGetRewardButtonClick()
        {
            if (AdsManager.Instance.cpSwitchValue == 0)
            {
                adsFunCall(new SendInfo());
            }
            else
            {
                  AdsManager.Instance.playVideoAds(gameObject, "adsFunCall", AdsManager.VIDEO_TYPE_INDEX.VIDEO_INDEX4);
            }
           
        }

        private void BindBackground(Sprite back)
        {
            if (back == null)
            {
                return;
            }

            _backgroundImage.sprite = back;
        }
    }
}
