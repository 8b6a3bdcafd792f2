/*
 * Shows one currency pack in the store and lets the player claim it once per UTC day by watching a
 * rewarded video. Init casts the store item and calls BindItem2, which colours the card by the
 * item's quality and sets the price text and button state from the saved claim day. It also hooks
 * the button to Buy2, which starts a video ad whose result comes back to adsFunc_ts. adsFunc_ts
 * credits the coins, locks the button and saves today's day number, which the next binding reads.
 * All subscriptions live in _showTimeDisposables, and OnDisable clears them.
 */
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Systems;
using DG.Tweening;
using Lean.Pool;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace SyvaNix.SomethingIO.UI
{
  public class UICurrencyPackItem : UIStoreBaseItem
  {
    [SerializeField]
    private RectTransform _fxHolder;
    [SerializeField]
    private Button _buyButton;
    [SerializeField]
    private Text _priceText;
    [SerializeField]
    private Text _coinsAmountText;
    [SerializeField]
    private Image _frameImage;
    [SerializeField]
    private Image _topBackImage;
    [SerializeField]
    private Image _bottomBackImage;
    [SerializeField]
    private Image _coinBackImage;
    [SerializeField]
    private UnityEngine.UI.Extensions.Gradient _gradient;
    [SerializeField]
    private Image _noAdsImage;
    private CurrencyItem _currencyItem;
    private UICurrencyTab _currencyTab;
    /// <summary>
    /// Holds the button and ad subscriptions made during binding. Binding twice without clearing
    /// would make one click run Buy2 once per binding.
    /// </summary>
    private readonly CompositeDisposable _showTimeDisposables = new CompositeDisposable();
    /// <summary>
    /// Pooled particle instance parented under _fxHolder. It stays null until a binding reaches its
    /// spawn step, so FxPlay checks it first.
    /// </summary>
    private ParticleSystem _fx;

    public RectTransform FxHolderRectTrans
    {
      get
      {
        return this._fxHolder;
      }
    }

    public string CurrencyPackId
    {
      get
      {
        // Throws until Init has set _currencyItem.
        return this._currencyItem.Id;
      }
    }

    private void OnDisable()
    {
      this._showTimeDisposables.Clear();
    }

    public void Init(BaseStoreItem baseItem, UICurrencyTab currTab)
    {
      // Binding runs before _currencyTab is set; this works because the click handlers read
      // _currencyTab only when a click happens.
      Init(baseItem);
      this._currencyTab = currTab;
    }

    public override void Init(BaseStoreItem baseItem)
    {
      base.Init(baseItem);
      // The cast throws if the store item is not a CurrencyItem.
      this._currencyItem = (CurrencyItem) baseItem;
      BindItem2();
    }

    /// <summary>
    /// Alternative binding keyed on the item id. A "free" id goes through a rewarded video via
    /// CAdsManager; other ids show a localized in-app price or a virtual currency price. "starter"
    /// ids skip the coin display and effect.
    /// </summary>
    private void BindItem()
    {
      CMain main = App.Common.Resolve<CMain>();
      var viewSettingsByQuality = main.ItemsData.Value.itemViewSettingsByQuality.Find((c =>  c.quality == this._currencyItem.Quality ));
      if (viewSettingsByQuality == null)
        return;
      if (this._currencyItem.ItemPreview.ItemId.Contains("free"))
      {
        this._priceText.text = "免费";
        var ads = App.Common.Resolve<CAdsManager>();
        ads.OnRewardedVideoClosed.Subscribe(_ =>
        {
          // If the video closes unfinished, the loading popup opened on click is closed; a
          // finished video buys through OnRewardedVideoFinished instead.
          if (ads.RewardedVideoFinished.Value == false)
          {
            UIManager.ClosePopup.Execute();
          }
        }).AddTo(_showTimeDisposables);
        ads.OnRewardedVideoFinished.Subscribe(_ =>
        {
          this._currencyTab.SetVisibilityFx(false);
          base.Buy();
        }).AddTo(this._showTimeDisposables);
        this._buyButton.OnClickAsObservable().Subscribe(_ =>
        {
          UIManager.ShowPopup.Execute(PopupType.LoadingProcess);
          ads.TryShowRewarded.Execute();
        }).AddTo(this._showTimeDisposables);
      }
      else
      {
        this._priceText.text = this._currencyItem.ItemPreview.IsInAppPurchase ? this._currencyItem.ItemPreview.LocalizedPrice : this._currencyItem.ItemPreview.VirtualCurrencyPrice.ToString();
        this._buyButton.OnClickAsObservable().Subscribe(_ =>
        {
          this._currencyTab.SetVisibilityFx(false);
          base.Buy();
        }).AddTo(this._showTimeDisposables);
      }
      this._frameImage.color = viewSettingsByQuality.frameColor;
      this._topBackImage.color = viewSettingsByQuality.backColor2;
      this._bottomBackImage.color = viewSettingsByQuality.backColor1;
      if (this._currencyItem.ItemPreview.ItemId.Contains("starter"))
        return;
      this._coinsAmountText.text = this._currencyItem.ItemPreview.Bundle.BundledVirtualCurrencies[VirtualCurrencyEnum.CO.ToString()].ToString();
      this._coinBackImage.enabled = true;
      this._coinBackImage.sprite = this._currencyItem.Icon;
      this._gradient.Vertex1 = viewSettingsByQuality.gradientColor1;
      this._gradient.Vertex2 = viewSettingsByQuality.gradientColor2;
      this._noAdsImage.enabled = false;
      // The pack must have an entry in currencyPacks, or reading fxPrefab fails.
      ParticleSystem fx = main.ItemsData.Value.currencyPacks.Find((c => c.currencyPackId == this._currencyItem.Id )).fxPrefab;
      this._fx = LeanPool.Spawn<ParticleSystem>(fx, fx.transform.localPosition, fx.transform.localRotation, this._fxHolder);
    }

    public void FxPlay()
    {
      if (this._fx == null)
        return;
      this._fx.Play();
    }

    /// <summary>
    /// The reward view is bound to this item before the GetReward menu is shown, so the menu opens
    /// with this pack's data.
    /// </summary>
    protected override void OnPurchaseSuccessHandler()
    {
        Debug.Log("dev16----------------------------------:001+1");
        this._currencyTab.SetVisibilityFx(true);
        Debug.Log("dev16----------------------------------:001+2");
        UIManager.HideCurrentMenu.Execute();
        Debug.Log("dev16----------------------------------:001+3");
        UIManager.GetReward.BindingItemReward.Execute(this._currencyItem);
        Debug.Log("dev16----------------------------------:001+4");
        UIManager.ShowMenu.Execute(Menus.GetReward);
        Debug.Log("dev16----------------------------------:001+5");
        SaveSystem.SaveIncome(this._currencyItem.CurrencyAmount);
        Debug.Log("dev16----------------------------------:002+6");
    }

    private void BindItem2()
    {
      CMain main = App.Common.Resolve<CMain>();
      var viewSettingsByQuality = main.ItemsData.Value.itemViewSettingsByQuality.Find((c => c.quality == this._currencyItem.Quality));
      if (viewSettingsByQuality == null)
        return;
      // The free pack keeps its claim day in one dedicated save slot; every other pack keeps one
      // per pack id, matching the writes in adsFunc_ts.
      if(this._currencyItem.currencyPackDataElement.currencyPackId == "burger_pack_free")
      {
            int nowDay = GetDaysSince1970();
            int freeDay = SaveSystem.LoadFreeCurrencyDay();
            // Already claimed today, or the saved day lies ahead, so the button is disabled. For
            // example, saved day 19700 and today 19700 disables it; on day 19701 it is enabled.
            if(nowDay <= freeDay)
            {
                this._priceText.text = "每天只能领一次";
                // Each message is given its own font size.
                this._priceText.fontSize = 22;
                _buyButton.interactable = false;
            }
            else
            {
                this._priceText.text = "免费";
                this._priceText.fontSize = 28;
                _buyButton.interactable = true;
            }
        this._buyButton.OnClickAsObservable().Subscribe(_ =>
        {
          this._currencyTab.SetVisibilityFx(false);
          Buy2();
        }).AddTo(this._showTimeDisposables);
      }
      else
      {
            int nowDay = GetDaysSince1970();
            int freeDay = SaveSystem.LoadCurrencyDay(_currencyItem.currencyPackDataElement.currencyPackId);
            if (nowDay <= freeDay)
            {
                this._priceText.text = "每天只能领一次";
                this._priceText.fontSize = 22;
                _buyButton.interactable = false;
            }
            else
            {
                // Paid packs are also claimed through the ad; this text points the player to it.
                this._priceText.text = "付费未开通，可看广告获取";
                this._priceText.fontSize = 20;
                _buyButton.interactable = true;
            }
        this._buyButton.OnClickAsObservable().Subscribe(_ =>
        {
          this._currencyTab.SetVisibilityFx(false);
          Buy2();
        }).AddTo(this._showTimeDisposables);
      }
      this._frameImage.color = viewSettingsByQuality.frameColor;
      this._topBackImage.color = viewSettingsByQuality.backColor2;
      this._bottomBackImage.color = viewSettingsByQuality.backColor1;
      // The amount comes from CurrencyAmount, the same value adsFunc_ts credits.
      this._coinsAmountText.text = this._currencyItem.CurrencyAmount.ToString();
      this._coinBackImage.enabled = true;
      this._coinBackImage.sprite = this._currencyItem.Icon;
      this._gradient.Vertex1 = viewSettingsByQuality.gradientColor1;
      this._gradient.Vertex2 = viewSettingsByQuality.gradientColor2;
      this._noAdsImage.enabled = false;
      // The effect is spawned at the prefab's own local position and rotation, relative to
      // _fxHolder.
      ParticleSystem fx = this._currencyItem.currencyPackDataElement.fxPrefab;
      this._fx = LeanPool.Spawn<ParticleSystem>(fx, fx.transform.localPosition, fx.transform.localRotation, this._fxHolder);
    }

    public override void  Buy2()
    {
         base.Buy2();
       // The string matches the adsFunc_ts method on this object, which receives the ad result.
       // Renaming one means renaming the other.
       AdsManager.Instance.playVideoAds(base.gameObject, "adsFunc_ts", AdsManager.VIDEO_TYPE_INDEX.VIDEO_INDEX0);
    }

    /// <summary>
    /// The result is compared with the day stored at the last claim.
    /// </summary>
    private int GetDaysSince1970()
    {
        System.DateTime now = System.DateTime.UtcNow;
        now = now.ToUniversalTime();
        // Integer division truncates to whole days since the epoch. For example, 1.5 days of ticks
        // gives 129600 seconds, then 36 hours, then day 1. The count rolls over at UTC midnight,
        // not local midnight.
        var days =( now.Ticks - new System.DateTime(1970, 1, 1).Ticks) / System.TimeSpan.TicksPerSecond / 3600 / 24 ;
        
        return (int)days;
    }

    /// <summary>
    /// Acts only when the ad reports success. On failure nothing is credited and the button stays
    /// enabled for another try.
    /// </summary>
    public void adsFunc_ts(SendInfo info)
    {
        if (info.isScucc)
        {
            Debug.Log("dev16----------------------------------:001+1");
            _currencyTab.SetVisibilityFx(true);
            // The amount is recorded as income, then added to the user's soft currency, then
            // saved.
            SaveSystem.SaveIncome(_currencyItem.CurrencyAmount);
            CUserDataManager userData = App.Common.Resolve<CUserDataManager>();
            userData._userSoftCurrency.Value += this._currencyItem.CurrencyAmount;
            userData.SaveUserData.Execute();

            // Locks the card at once, with the same text and size BindItem2 shows for an
            // already-claimed day.
            this._priceText.text = "每天只能领一次";
            this._priceText.fontSize = 22;
            this._buyButton.interactable = false;

            Debug.Log("dev26----------------------------------:day:"+(GetDaysSince1970()));
            // Today's day is saved under the same key BindItem2 reads, so the lock survives
            // rebinding until the next UTC day.
            if (this._currencyItem.currencyPackDataElement.currencyPackId == "burger_pack_free")
            {
                SaveSystem.SaveFreeCurrencyDay(GetDaysSince1970());
            }
            else
            {
                SaveSystem.SaveCurrencyDay(_currencyItem.currencyPackDataElement.currencyPackId , GetDaysSince1970());
            }
        }
    }
  }
}
