/*
 * Shows one skin in the skins store. Init stores the SkinItem and BindView paints colors, rarity,
 * mission progress and the price, check or current markers from its quality, rarity and state. The
 * two-argument Init also links the owning UISkinsTab and subscribes the button, whose clicks play
 * a native ad and push this item's view to the tab. Subscriptions are cleared in OnDisable. Both
 * purchase paths, OnPurchaseSuccessHandler and Buy2, select the skin, save user data and refill
 * the tab's skins.
 */
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Systems;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Managers;
using System;

namespace SyvaNix.SomethingIO.UI
{
	[DisallowMultipleComponent]
	public class UISkinItem : UIStoreBaseItem
	{
		//---------------------------------------------
		[SerializeField]private Button _selfButton;

		[SerializeField]
		private Image _neonImage;

		[SerializeField]
		private Image _topBackImage;

		[SerializeField]
		private Image _bottomBackImage;

		[SerializeField]
		private Gradient _gradient;

		[SerializeField]
		private Image _skinImage;

		[SerializeField]
		private Image _frameImage;
		
		[SerializeField]
		private GameObject _statusInfoGo;

		[SerializeField]
		private Text _missionProgressText;

		[SerializeField]
		private Image _missionProgressFillImage;
		
		[SerializeField]
		private GameObject _priceInfoGo;

		[SerializeField]
		private Image _checkImage;

		[SerializeField]
		private Text _priceText;

		[SerializeField]
		private Text _currentText;

		[SerializeField]
		private Text _rarityText;

		[SerializeField, Header("Rarity text colors")]
		private Color _topColor;

		[SerializeField]
		private Color _bestColor;
      
		[SerializeField]
		private Color _epicColor;

		[SerializeField]
		private Color _veganColor;

		[SerializeField]
		private GameObject _salePanel;

		//---------------------------------------------

		private SkinItem _skinItem;
		private UISkinsTab _skinsTab;

		public SkinItem SkinItem
		{
			get
			{
				return _skinItem;
			}
		}

     

        public bool FromStarterPack
        {
            get;
            private set;
        }
        
		/// <summary>
		/// Holds the click subscription; Clear in OnDisable disposes it but keeps the container
		/// usable, so a re-enabled item has no click handler until the two-argument Init runs
		/// again.
		/// </summary>
		private readonly CompositeDisposable _showTimeDisposables = new CompositeDisposable();

		private void OnDisable()
		{
			_showTimeDisposables.Clear();
		}

		//---------------------------------------------

		public void Init(SkinItem skinItem, UISkinsTab skinsTab)
		{
			// Must be set before Init below, because BindView calls back into _skinsTab when the
			// skin is selected.
			_skinsTab = skinsTab;
			Init(skinItem);
			
			// Each call adds another subscription; only OnDisable removes them.
			_selfButton.OnClickAsObservable().Subscribe(_ => OnClick())
				.AddTo(_showTimeDisposables);
		}

		//---------------------------------------------

		//---------------------------------------------

		public override void Init(BaseStoreItem baseItem)
		{
			base.Init(baseItem);

			// The cast throws InvalidCastException when the item is not a SkinItem.
			_skinItem = (SkinItem)baseItem;
          
			// Reset before BindView, so in the Unlocked state this path shows the price rather
			// than the sale panel.
			FromStarterPack = false;
			_skinImage.sprite = _skinItem.Icon;
			BindView();
		}
		
		//---------------------------------------------
		private void OnClick()
		{
			AdsManager.Instance.playNativeAds(this.gameObject, "", AdsManager.NATIVE_TYPE_INDEX.NATIVE_INDEX0);
			// Passes the rarity color that BindView chose, even though the rarity label itself is
			// hidden.
			_skinsTab.BindSkinItemView2(this, _rarityText.color);
		}
		
		//---------------------------------------------

		protected override void OnPurchaseSuccessHandler()
		{
			ItemsData itemsData = App.Common.Resolve<CMain>().ItemsData.Value;
			DevToDev.CustomEventParams customEventParams = new DevToDev.CustomEventParams();
			// The skin type is sent as an integer parameter named int.
			customEventParams.AddParam("int", (int)itemsData.GetSkinTypeById(this._skinItem.Id));
			DevToDev.Analytics.CustomEvent(DevToDevEvents.PLAYER_BUY_SKIN, customEventParams);
			SaveSystem.SaveExpenses(_skinItem.Price);

            CUserDataManager userDataManager = App.Common.Resolve<CUserDataManager>();
            userDataManager.SkinID.Value = _skinItem.Id;
            userDataManager.SaveUserData.Execute();

            // The id is copied now so the deferred callback marks the purchased skin even if this
            // view is later re-initialized with another item.
            string itemIdForSetAsViewed = _skinItem.Id;

            // First takes only the next inventory update, so the callback runs once and the
            // subscription then completes; it waits 0.25 seconds before marking the item viewed.
            InventoryProvider.InventoryUpdated.First().Subscribe(async _ =>
            {
                await Observable.Timer(TimeSpan.FromSeconds(0.25));
                UIManager.SetItemInstanceAsViewed.Execute(itemIdForSetAsViewed);
            });

            // Runs immediately, without waiting for the inventory update above.
            _skinsTab.RefillSkins();
		}

		//---------------------------------------------

		private void BindView()
		{
			// Uses the first view settings entry whose quality equals the skin's quality.
			var typeViewSettings = ItemsData.itemViewSettingsByQuality.Find(s => s.quality == _skinItem.Quality);

			_neonImage.color = typeViewSettings.neonColor;

			_topBackImage.color = typeViewSettings.backColor1;
			_bottomBackImage.color = typeViewSettings.backColor2;
			_gradient.Vertex1 = typeViewSettings.gradientColor1;
			_gradient.Vertex2 = typeViewSettings.gradientColor2;
			_frameImage.color = typeViewSettings.frameColor;

			// Mission progress takes priority; a priced skin without a mission shows a full bar
			// and empty text. A skin with price 0 and no mission leaves both as they were.
			if (_skinItem.Mission != null) {
				_missionProgressText.text = _skinItem.Mission.StringifyProgress;
				_missionProgressFillImage.fillAmount = _skinItem.Mission.ProgressPercentage;
			} else if(_skinItem.Price > 0) {
				_missionProgressText.text = string.Empty;
				_missionProgressFillImage.fillAmount = 1;
			}

			_rarityText.text = ItemsData.GetSkinRarityName(_skinItem.Rarity);
			_salePanel.SetActive(false);
			
			// Rarities not listed here leave the text color unchanged.
			switch (_skinItem.Rarity) {
			case SkinRarity.Vegan:
				_rarityText.color = _veganColor; break;
			case SkinRarity.Epic:
				_rarityText.color = _epicColor; break;
			case SkinRarity.Top:
				_rarityText.color = _topColor; break;
			case SkinRarity.Best:
				_rarityText.color = _bestColor; break;
			}

			_rarityText.gameObject.SetActive(false);

			// Locked shows mission status, Unlocked shows the price, Opened shows the check mark,
			// and Selected hides all three in favor of the current text and neon below.
			switch (_skinItem.State)
			{
			case ItemStoreState.Locked:
				Debug.Log("zys12----------------------------:001");
				_priceInfoGo.SetActive(false);
				_statusInfoGo.SetActive(true);
				_checkImage.enabled = false;
                    break;
			case ItemStoreState.Unlocked:
				Debug.Log("zys12----------------------------:002");
				if (FromStarterPack)
				{
					_salePanel.SetActive(true);
				}
				else
				{
                    _priceInfoGo.SetActive(true);
				_priceText.text = _skinItem.itemPrice.ToString();
                    _priceText.fontSize = 22;
				}
				_statusInfoGo.SetActive(false);
				_checkImage.enabled = false;
					break;
			case ItemStoreState.Opened:
				Debug.Log("zys12----------------------------:003");
                    _priceInfoGo.SetActive(false);
				_statusInfoGo.SetActive(false);
				_checkImage.enabled = true;
					break;
			case ItemStoreState.Selected:
				Debug.Log("zys12----------------------------:004");
                    _priceInfoGo.SetActive(false);
				_statusInfoGo.SetActive(false);
				_checkImage.enabled = false;
					break;
			}

			Debug.Log("zys12----------------------------:005");

			// Current text and neon glow are on only for the selected skin and switched off
			// otherwise.
			bool selected = _skinItem.State == ItemStoreState.Selected;
			_currentText.enabled = selected;
			_neonImage.enabled = selected;

			Debug.Log("zys12----------------------------:006");

			if (selected) {
				Debug.Log("zys12----------------------------:007");

				// A selected skin pushes its view to the tab during binding, which needs _skinsTab
				// to be set already.
				_skinsTab.BindSkinItemView2(this, _rarityText.color);
			}
		}


        /// <summary>
        /// Spends itemPrice from soft currency by adding its negative, so a balance of 500 and a
        /// price of 200 leaves 300. It then selects the skin by its data element id, marks it as
        /// from the base pack, saves that flag and the expense, saves user data and refills the
        /// tab.
        /// </summary>
        public virtual void Buy2()
        {
            base.Buy2();


            var user = App.Common.Resolve<CUserDataManager>();
            user._userSoftCurrency.Value += -this._skinItem.itemPrice;
            user.SkinID.Value = this._skinItem.skinDataElement.skindId;
            // Set on the in-memory element as well as saved below, so the refill reads the updated
            // flag.
            this._skinItem.skinDataElement.skinFromBasePack = true;
            SaveSystem.SaveStoreSkin(this._skinItem.skinDataElement.skindId, true);
            SaveSystem.SaveExpenses(this._skinItem.itemPrice);
            user.SaveUserData.Execute();
            _skinsTab.RefillSkins();
        }

	}
}
