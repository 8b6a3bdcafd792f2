/*
 * Builds and drives a store tab that lists skins in horizontal pages of one grid row each, grouped
 * by category, and shows a detail panel for the chosen skin. FillSkins reads the stored skin list
 * and adjusts each skin's state from price, ad/purchase settings and the online inventory. It then
 * spawns pooled category pages and item views. ClearSkinItems returns them to the pool; OnDisable,
 * Hide and RefillSkins call it. BindSkinItemView sets up the panel and the action button's click
 * handler for the skin's state. Those handlers live in _showTimeDisposables, which is cleared on
 * each bind and on disable, so the button keeps only the latest bind's handler. Selecting a skin
 * saves it as the user's skin and rebuilds the whole list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using I2.Loc;
using Lean.Pool;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;

namespace SyvaNix.SomethingIO.UI
{
	public partial class UISkinsTab : MonoBehaviour
	{
		[SerializeField] private UIStoreMenu _storeMenu;
		[SerializeField] private UISkinItem _uiSkinItemPrefab;
		[SerializeField] private UISkinCategory _uiSkinCategoryPrefab;
		[SerializeField] private ScrollRect _scrollRect;
		[SerializeField] private Image _skinImage;
		[SerializeField] private Text _skinNameText;
		[SerializeField] private Text _skinCategoryText;
		[SerializeField] private Image _standImage;
		[SerializeField] private Text _missionDescText;
		[SerializeField] private Text _missionProgressText;
		[SerializeField] private Button _actionButton;
		[SerializeField] private Image _neonImage;
		[SerializeField] private Text _actionButtonText;
		[SerializeField] private Localize _actionButtonLocalize;
		[SerializeField] private Image _coinImage;
		[SerializeField] private Text _priceText;
		[SerializeField] private RectTransform _content;
		[SerializeField] private GameObject _starterPackPanel;

		/// <summary>
		/// Absolute local X of the first page of each category, in the order the pages were
		/// spawned; LateUpdate matches the scroll offset against these values.
		/// </summary>
		private readonly List<float> _pages = new List<float>();
		private readonly List<UISkinCategory> _skinCategories = new List<UISkinCategory>();
		/// <summary>
		/// Click subscriptions made by the current bind of the detail panel.
		/// </summary>
		private readonly CompositeDisposable _showTimeDisposables = new CompositeDisposable();

		/// <summary>
		/// Set only after FillSkins finishes spawning, and cleared in ClearSkinItems, so LateUpdate
		/// never reads _pages while it is being filled.
		/// </summary>
		private bool _canCheckCategory;
		private int _prevIndexCat;
		private int _indexCat;
		/// <summary>
		/// Price text X captured in Awake, so ResetView can undo the starter-pack layout that moves
		/// the price to X = 0.
		/// </summary>
		private float _priceTextOffsetX;

		private List<UISkinItem> _skinItems;
		private CPlayFabManager _playFab;
		private CUIManager _uiManager;

		private Coroutine _selectItemRoutine;

		/// <summary>
		/// _uiManager is assigned only after the await, so SelectBurger and the starter-pack
		/// success callback depend on Awake having got past it.
		/// </summary>
		private async void Awake()
		{
			_priceTextOffsetX = _priceText.rectTransform.anchoredPosition.x;
			_uiManager = await App.Common.ResolveAsync<CUIManager>();
		}

		private void OnDisable()
		{
			ClearSkinItems();
			_showTimeDisposables.Clear();
		}

		private void LateUpdate()
		{
			if (!_canCheckCategory)
				return;

			// Scrolling moves content to negative X, so the absolute value is compared with the
			// absolute page offsets.
			var posX = Mathf.Abs(_content.anchoredPosition.x);
			// Finds the page offset nearest the scroll position. Example: pages 0, 1080 and 2160
			// with posX 1500 gives 1080. DefaultIfEmpty turns an empty list into 0, so Aggregate
			// does not throw.
			var closest = _pages.DefaultIfEmpty().Aggregate((x, y) => Mathf.Abs(x - posX) < Mathf.Abs(y - posX) ? x : y);
			_indexCat = _pages.IndexOf(v => Mathf.Abs(v - closest) < 0.1f);
			// Only a new index, or an empty category label, gets past this check. A negative index
			// is never stored.
			if (_prevIndexCat == _indexCat
			    && !string.IsNullOrEmpty(_skinCategoryText.text)
			    || _indexCat < 0)
				return;
			_prevIndexCat = _indexCat;
		}
		
		public void Show()
		{
			gameObject.SetActive(true);
			// Resolved before FillSkins because FillSkins and BindSkinItemView read
			// _playFab.UserInventory.
			if (_playFab == null)
                _playFab = App.Common.Resolve<CPlayFabManager>();
			FillSkins(true);
			// Starts the scroll view at the left edge, on the first category page.
			_scrollRect.horizontalNormalizedPosition = 0;
		}

		public void SelectItem(string id)
		{
			// Stops an earlier selection still waiting, so only the latest id is bound.
			if (_selectItemRoutine != null)
				StopCoroutine(_selectItemRoutine);
			Debug.Log("zys99--------------------:0");
			AdsManager.Instance.playNativeAds(gameObject, "", AdsManager.NATIVE_TYPE_INDEX.NATIVE_INDEX0);
			_selectItemRoutine = StartCoroutine(SelectItemRoutine(id));
		}

		private IEnumerator SelectItemRoutine(string id)
		{
			// Waits frame by frame until FillSkins has spawned item views, because FillSkins is
			// async and can finish after this call. The wait also ends if the component is
			// disabled.
			while (enabled &&
			       (_skinItems == null || _skinItems.Count == 0))
				yield return null;

			// List.Find returns null when no view has this id, and that value goes straight to
			// BindSkinItemView.
			var item = _skinItems.Find(i => i.SkinItem.Id == id);
			BindSkinItemView(item, Color.white);
		}

		public void Hide()
		{
			AdsManager.Instance.closeNative();
			ClearSkinItems();
			gameObject.SetActive(false);
		}

		/// <summary>
		/// async void: callers do not wait for it, so skin views appear only after the network
		/// check below completes.
		/// </summary>
		private async void FillSkins(bool checkInternet)
		{
			// Stays empty unless an internet check runs and succeeds, so no skin becomes Opened
			// because of inventory ownership. RefillSkins always takes that path.
			var UserInventory = new List<PlayFab.ClientModels.ItemInstance>();
			if (checkInternet)
			{
				var network = await App.Common.ResolveAsync<CNetworkManager>();
				// Takes only the first reported status, and treats any status above zero as
				// online.
				var availableInternetObservable = network.InternetStatus
					.Select(val => (int) val > 0)
					.Take(1);

				var netAvailable = await availableInternetObservable.ToTask();
               
				if (netAvailable)
				{
                    UserInventory = _playFab.UserInventory.Items;
				}
			}
           
			// can be already destroyed and have null reference
			if (this == null)
				return;

			// Each SkinItem is built anew from stored data, so states set below apply only to this
			// fill.
			var storedSkins = App.Common.Resolve<CMain>().ItemsData.Value.skins;
			var localSkins = storedSkins.ConvertAll(s => new SkinItem(s));
			var skinPages = new List<Tuple<SkinCategory, List<SkinItem>>>();
			foreach (SkinItem skin in localSkins.OrderBy(s => s.SortingOrder))
			{
				if (skin.Price <= 0 && skin.CheckCurrentState() == ItemStoreState.Unlocked)
				{
					skin.CheckCurrentState();
				}
				var bpLogAsset = App.Common.Resolve<CBPLogAsset>();
				// A skin priced from 10000 to 16666 that is Unlocked is set to LockBuy when
				// ads_iap is false.
				if (skin.Price >= 10000 && skin.Price <= 16666 && !bpLogAsset.ads_iap && skin.CheckCurrentState() == ItemStoreState.Unlocked)
				{
					skin.State = ItemStoreState.LockBuy;
				}
                
				SkinCategory cat = skin.Category;
				// Groups skins by category while keeping SortingOrder order inside each group.
				// SingleOrDefault is safe here because each category is added only once.
				var page = skinPages.SingleOrDefault(i => i.Item1 == cat);
				if (page == null)
				{
					page = new Tuple<SkinCategory, List<SkinItem>>(cat, new List<SkinItem>());
					skinPages.Add(page);
				}
				page.Item2.Add(skin);
			}

			// Pages follow the category order; skins inside a page keep their SortingOrder from the
			// loop above.
			skinPages = skinPages.OrderBy(i => i.Item1).ToList();
			// Number of skins placed on one page, taken from the GridLayoutGroup on this object.
			int columnCount = GetComponent<GridLayoutGroup>().constraintCount;
			foreach (Tuple<SkinCategory, List<SkinItem>> page in skinPages)
			{
				// Only a category's first page records an offset in _pages, so scroll matching
				// resolves to categories, not to every page. Example: 7 skins with columnCount 3
				// give pages of 3, 3 and 1, and only the first page is recorded.
				bool isFirstPage = true;
				// j is advanced only by the inner column loop, so each outer pass spawns one page
				// holding up to columnCount skins.
				for (int j = 0; j < page.Item2.Count;)
				{
					UISkinCategory cat = LeanPool.Spawn(_uiSkinCategoryPrefab, Vector3.zero, Quaternion.identity, _content);
					cat.SetCategory(page.Item1);
					// Pages are appended in creation order after the pages already built.
					cat.RectTrans.SetSiblingIndex(_skinCategories.Count);

					if (isFirstPage)
					{
						isFirstPage = false;
						float x = cat.RectTrans.localPosition.x;
						// Reads localPosition just after spawning, before a layout pass could
						// place the page.
						_pages.Add(Mathf.Abs(x));
					}

					_skinCategories.Add(cat);
					// Page size scales the content rect by 1080 by 1920 rather than copying it.
					cat.RectTrans.sizeDelta = new Vector2(1080 * _content.rect.width, 1920 * _content.rect.height);
					cat.RectTrans.localScale = new Vector3(1, 1, 1);
					for (int c = 0; c < columnCount && j < page.Item2.Count; c++, j++)
					{
						SkinItem skin = page.Item2[j];
						if(storedSkins.Count <= 0)
						{
							skin.State = ItemStoreState.Locked;
							continue;
						}
						// Free skins the player owns according to the online inventory become
						// Opened. Starter-pack skins are never opened this way.
						if(!skin.FromStarterPack &&
						   skin.Price <= 0 &&
						   (UserInventory != null
						          && (UserInventory.Exists(item => item.ItemId == skin.Id))))
						{
							skin.State = ItemStoreState.Opened;
						}

						UISkinItem skinItem = LeanPool.Spawn(_uiSkinItemPrefab, Vector3.zero, Quaternion.identity, cat.RectTrans);
						if (_skinItems == null)
							_skinItems = new List<UISkinItem>();
						_skinItems.Add(skinItem);
						// Init gets this tab so the item view can call back into it, for example
						// to bind the detail panel.
						skinItem.Init(skin, this);
						// Places the view in its column slot within the page.
						skinItem.transform.SetSiblingIndex(c);
					}
				}
			}

			_canCheckCategory = true;
		}

		private void ClearSkinItems()
		{
			// When no item views exist, this returns before categories and _pages are cleared.
			if (_skinItems == null || _skinItems.Count <= 0)
				return;

			foreach (UISkinItem skinItem in _skinItems)
				LeanPool.Despawn(skinItem.gameObject, 0f);

			_skinItems.Clear();
			// Set to null as well as cleared, so SelectItemRoutine keeps waiting until FillSkins
			// creates a new list.
			_skinItems = null;

			_canCheckCategory = false;
			foreach (UISkinCategory cat in _skinCategories)
			{
				LeanPool.Despawn(cat);
			}
			_skinCategories.Clear();
			_pages.Clear();
		}

		public void BindSkinItemView(UISkinItem uiSkin, Color skinRarityColor)
		{
			ResetView();
			// Treats any inventory item whose ID contains "starter" as proof the starter pack was
			// bought.
			var containsSkinInInventory = _playFab.UserInventory.Items.Exists(item => item.ItemId.Contains("starter"));
			// A starter-pack skin shows the starter-pack panel and hint only while the pack is
			// unbought.
			var fromStarterPack = uiSkin.FromStarterPack && !containsSkinInInventory;

			_skinImage.sprite = uiSkin.SkinItem.Icon;
			_skinImage.enabled = !fromStarterPack;
			_skinNameText.enabled = true;
			_skinNameText.text = fromStarterPack ? I2.Loc.LocalizationManager.GetTranslation("Лист1/STR_STARTER_PACK_HINT") : uiSkin.SkinItem.DisplayName;

			_standImage.enabled = !fromStarterPack;
			_starterPackPanel.SetActive(fromStarterPack);
			CStoreController store = App.Common.Resolve<CPlayFabManager>().Store;
			// Catalog entry used for the starter price and purchase.
			var starterPack = store.CatalogItems.Value.Find(ip => ip.ItemId.Contains("starter"));

			_actionButton.gameObject.SetActive(true);
			_actionButton.interactable = true;
			_missionDescText.enabled = false;
			_missionProgressText.enabled = false;

			switch (uiSkin.SkinItem.State)
			{
				// Locked skins have no button; the panel shows the unlock mission and its progress
				// instead.
				case ItemStoreState.Locked:
					_actionButton.gameObject.SetActive(false);
					_missionDescText.enabled = true;
					_missionDescText.text = uiSkin.SkinItem.Mission.Description;

					_missionProgressText.enabled = true;
					_missionProgressText.text = uiSkin.SkinItem.Mission.StringifyProgress;
					break;
				case ItemStoreState.Unlocked:
					_actionButtonText.enabled = false;
					_priceText.enabled = true;
					// An unbought starter skin shows the pack's localized store price with no coin
					// icon; other skins show their coin price.
					_priceText.text = fromStarterPack ? starterPack.LocalizedPrice : uiSkin.SkinItem.Price.ToString();
					_coinImage.enabled = !fromStarterPack;
                    
					if (fromStarterPack)
					{
						_neonImage.enabled = true;
						_priceText.rectTransform.anchoredPosition = new Vector2(0, _priceText.rectTransform.anchoredPosition.y);
						// A successful pack purchase equips the skin, closes the current menu and
						// opens the reward menu bound to the purchased pack.
						_actionButton
							.OnClickAsObservable()
							.Subscribe(a =>
							{
								var starter = new CurrencyItem();
								starter.Init(starterPack);
								starter.OnItemPurchaseSuccess += () =>
								{
									SelectBurger(uiSkin.SkinItem.skinDataElement.skindId);
									_uiManager.HideCurrentMenu.Execute();
									_uiManager.GetReward.BindingItemReward.Execute(starter);
									_uiManager.ShowMenu.Execute(Menus.GetReward);
								};
								starter.Purchase();
							})
							.AddTo(_showTimeDisposables);
					}
					else
					{
						_actionButton
							.OnClickAsObservable()
							.Subscribe(a => uiSkin.Buy())
							.AddTo(_showTimeDisposables);
					}
					break;
				// Owned skins get a button that equips them.
				case ItemStoreState.Opened:
					_actionButtonText.enabled = true;
					_actionButtonLocalize.SetTerm("Лист1/STR_SELECT");
					_actionButton
						.OnClickAsObservable()
						.Subscribe(a => SelectBurger(uiSkin.SkinItem.skinDataElement.skindId))
						.AddTo(_showTimeDisposables);
					_priceText.enabled = false;
					_coinImage.enabled = false;
					break;
				// The equipped skin shows a disabled button.
				case ItemStoreState.Selected:
					_actionButtonText.enabled = true;
					_actionButtonLocalize.SetTerm("Лист1/STR_SELECTED");
					_actionButton.interactable = false;
					_priceText.enabled = false;
					_coinImage.enabled = false;
					break;
			}
		}

		/// <summary>
		/// Same flow as BindSkinItemView, except the name comes from itemName and the price is
		/// always itemPrice, even for the starter pack.
		/// </summary>
		public void BindSkinItemView2(UISkinItem uiSkin, Color skinRarityColor)
		{
			Debug.Log("zys19------------------:" + uiSkin.SkinItem.skinDataElement.skindId);
			ResetView();
			var containsSkinInInventory = _playFab.UserInventory.Items.Exists(item => item.ItemId.Contains("starter"));
			var userDataManager = App.Common.Resolve<CUserDataManager>();
			var fromStarterPack = uiSkin.FromStarterPack && !containsSkinInInventory;

			_skinImage.sprite = uiSkin.SkinItem.Icon;
			_skinImage.enabled = !fromStarterPack;
			_skinNameText.enabled = true;
			_skinNameText.text = uiSkin.SkinItem.itemName;

			_standImage.enabled = !fromStarterPack;
			_starterPackPanel.SetActive(fromStarterPack);
			CStoreController store = App.Common.Resolve<CPlayFabManager>().Store;
			var starterPack = store.CatalogItems.Value.Find(ip => ip.ItemId.Contains("starter"));

			_actionButton.gameObject.SetActive(true);
			_actionButton.interactable = true;
			_missionDescText.enabled = false;
			_missionProgressText.enabled = false;
			Debug.Log("zys19------------------ this._skinNameText.text:" + _skinNameText.text);
			Debug.Log("zys19------------------ uiSkin.SkinItem.State:" + uiSkin.SkinItem.State);

			switch (uiSkin.SkinItem.State)
			{
				case ItemStoreState.Locked:
					_actionButton.gameObject.SetActive(false);
					_missionDescText.enabled = true;
					_missionDescText.text = uiSkin.SkinItem.Mission.Description;

					_missionProgressText.enabled = true;
					_missionProgressText.text = uiSkin.SkinItem.Mission.StringifyProgress;
					break;
				case ItemStoreState.Unlocked:
					_actionButtonText.enabled = false;
					_priceText.enabled = true;
					_priceText.text = uiSkin.SkinItem.itemPrice.ToString();
					_coinImage.enabled = !fromStarterPack;
					Debug.Log("zys19------------------00000001");

					if (fromStarterPack)
					{
						Debug.Log("zys19------------------00000002");
						_neonImage.enabled = true;
						_priceText.rectTransform.anchoredPosition = new Vector2(0, _priceText.rectTransform.anchoredPosition.y);
						_actionButton
							.OnClickAsObservable()
							.Subscribe(a =>
							{
								var starter = new CurrencyItem();
								starter.Init(starterPack);
								starter.OnItemPurchaseSuccess += () =>
								{
									SelectBurger(uiSkin.SkinItem.skinDataElement.skindId);
									_uiManager.HideCurrentMenu.Execute();
									_uiManager.GetReward.BindingItemReward.Execute(starter);
									_uiManager.ShowMenu.Execute(Menus.GetReward);
								};
								starter.Purchase();
							})
							.AddTo(_showTimeDisposables);
					}
					else
					{
						Debug.Log("zys19------------------00000003:" + userDataManager.SoftCurrency.Value);
						Debug.Log("zys19------------------000000030:" + uiSkin.SkinItem.itemPrice);
						_actionButton
							.OnClickAsObservable()
							.Subscribe(a => uiSkin.Buy())
							.AddTo(_showTimeDisposables);
					}
					break;
				case ItemStoreState.Opened:
					_actionButtonText.enabled = true;
					_actionButtonLocalize.SetTerm("Лист1/STR_SELECT");
					_actionButton
						.OnClickAsObservable()
						.Subscribe(a => SelectBurger(uiSkin.SkinItem.skinDataElement.skindId))
						.AddTo(_showTimeDisposables);
					_priceText.enabled = false;
					_coinImage.enabled = false;
					break;
				case ItemStoreState.Selected:
					_actionButtonText.enabled = true;
					_actionButtonLocalize.SetTerm("Лист1/STR_SELECTED");
					_actionButton.interactable = false;
					_priceText.enabled = false;
					_coinImage.enabled = false;
					break;
			}
		}

		/// <summary>
		/// Returns the holder for a category, spawning and registering one the first time.
		/// </summary>
		private RectTransform GetCategoryHolder(SkinCategory cat)
		{
			UISkinCategory holder = _skinCategories.Find(c => c.Category == cat);
			if (holder != null)
				return holder.RectTrans;

			holder = LeanPool.Spawn(_uiSkinCategoryPrefab, Vector3.zero, Quaternion.identity, _content);
			holder.SetCategory(cat);
			_skinCategories.Add(holder);
			
			return holder.RectTrans;
		}
		
		/// <summary>
		/// Disposes the previous bind's click handlers first, so a new bind never stacks a second
		/// handler on the button.
		/// </summary>
		private void ResetView()
		{
			_showTimeDisposables.Clear();

			_skinCategoryText.gameObject.SetActive(false);
			_neonImage.enabled = false;
			_starterPackPanel.SetActive(false);
			_skinNameText.text = String.Empty;
			_priceText.rectTransform.anchoredPosition = new Vector2(_priceTextOffsetX,
				_priceText.rectTransform.anchoredPosition.y);
			_skinImage.enabled = false;
			_skinImage.color = Color.white;
			_skinNameText.enabled = false;
			_standImage.enabled = false;
			_actionButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Marks the skin as viewed, stores it as the current skin and saves user data. It then
		/// rebuilds the list so every view shows the new Selected and Opened states.
		/// </summary>
		private async void SelectBurger(string id)
		{
			_uiManager.SetItemInstanceAsViewed.Execute(id);

			CUserDataManager userDataManager = await App.Common.ResolveAsync<CUserDataManager>();
			userDataManager.SkinID.Value = id;
			userDataManager.SaveUserData.Execute();

			RefillSkins();
		}

		/// <summary>
		/// Rebuild without the internet check; see FillSkins for what that skips.
		/// </summary>
		public void RefillSkins()
		{
			ClearSkinItems();
			FillSkins(checkInternet: false);
		}
	}
}
