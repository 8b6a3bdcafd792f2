/*
 * Builds the skin list of the skins tab from two sources: store catalog previews whose ItemClass
 * is "SkinItem", and skin entries from the local items data. Both methods close the open popup and
 * hide the internet status text. They turn each source into SkinItem objects, sort them by
 * SortingOrder and spawn one pooled UISkinItem per item under the holder for its category. Each
 * spawn pass starts with ClearSkinItems and a fresh _skinItems list, so the local pass replaces
 * the list built by the catalog pass. After a half-second wait both methods add one page offset
 * per category to _pages and set _canCheckCategory. SetSkinItems2 differs only in giving local
 * skins names from a fixed list.
 */
namespace SyvaNix.SomethingIO.UI
{

    using System.Collections.Generic;
	using System.Linq;
	using SyvaNix.SomethingIO.Cloud;
	using SyvaNix.SomethingIO.Data;
	using SyvaNix.SomethingIO.Items;
	using SyvaNix.SomethingIO.Managers;
	using DG.Tweening;
	using UniRx;
	using UnityEngine;

	public partial class UISkinsTab : MonoBehaviour

	{
		/// <summary>
		/// This is async void, so callers cannot await it. Control returns to the caller at the
		/// timer below, and _canCheckCategory is set only once the wait is over.
		/// </summary>
		private async void SetSkinItems(bool checkInternet)
		{
			CMain cMain = App.Common.Resolve<CMain>();
			CConfig cConfig = App.Common.Resolve<CConfig>();

			// _uiManager is resolved from App.Common on first use and reused on later calls.
			if (this._uiManager == null)
			{
				this._uiManager = App.Common.Resolve<CUIManager>();
			}

			if (checkInternet)
			{
				// The detail view is reset only when checkInternet is true; entries already
				// present are cleared below either way.
				ResetView();
			}

			this._storeMenu.InternetStatusText.enabled = false;
			this._skinCategoryText.gameObject.SetActive(true);

			this._uiManager.ClosePopup.Execute();

			// The match on ItemClass is exact. An empty catalog leaves this pass with nothing to
			// spawn.
			List<ItemPreview> catalogSkins = this._playFab.Store.CatalogItems.Value.FindAll(ip => ip.ItemClass == "SkinItem");
			List<SkinItem> catalogItems = new List<SkinItem>();

			foreach (var item in catalogSkins)
			{
				// Init fills the SkinItem from the catalog preview, including the skinDataElement
				// read below.
				SkinItem newSkinItem = new SkinItem();
				newSkinItem.Init(item);
				catalogItems.Add(newSkinItem);
			}

			// OrderBy is stable: SortingOrder values 3, 1, 3 come out as 1, 3, 3, with the two 3s
			// still in catalog order.
			List<SkinItem> orderedCatalogItems = catalogItems.OrderBy(s => s.SortingOrder).ToList();
			ClearSkinItems();
			this._skinItems = new List<UISkinItem>();

			foreach (var skin in orderedCatalogItems)
			{
				// The local entry SkinItem.Init found for this catalog skin.
				SkinDataElement skinData = skin.skinDataElement;
				SkinCategory skinCategory = skinData.category;
				// Each entry is taken from the LeanPool at the origin and parented to the holder
				// that GetCategoryHolder returns for its category.
				var uiSkinItem = Lean.Pool.LeanPool.Spawn(
					this._uiSkinItemPrefab,
					Vector3.zero,
					Quaternion.identity,
					this.GetCategoryHolder(skinCategory));

				uiSkinItem.Init(skin, this);

				this._skinItems.Add(uiSkinItem);
			}

			// Local skins come from the items data held by CMain, not from the store.
			List<SkinDataElement> localSkins = cMain.ItemsData.Value.skins;
			List<SkinItem> localItems = new List<SkinItem>();
			Debug.Log("zys11------------------------:number:" + localSkins.Count);
			foreach (var item in localSkins)
			{
				Debug.Log("zys11------------------------:skindId:" + item.skindId);
				Debug.Log("zys11------------------------:skinIcon:" + item.skinIcon);
				Debug.Log("zys11------------------------:category:" + item.category);
				Debug.Log("zys11------------------------:quality:" + item.quality);
				Debug.Log("zys11------------------------:rarity:" + item.rarity);
				Debug.Log("zys11------------------------:skinFromBasePack:" + item.skinFromBasePack);
				Debug.Log("zys11------------------------:skinType:" + item.skinType);
				Debug.Log("zys11------------------------:sortingOrder:" + item.sortingOrder);
				// Unlike the catalog pass, this SkinItem is built directly from the local element.
				SkinItem newSkinItem = new SkinItem(item);
				localItems.Add(newSkinItem);
			}

			List<SkinItem> orderedLocalItems = localItems.OrderBy(s => s.SortingOrder).ToList();
			ClearSkinItems();
			// A new _skinItems list replaces the one filled above, so from here on it tracks only
			// the local-skin entries.
			this._skinItems = new List<UISkinItem>();

			foreach (var skin in orderedLocalItems)
			{
				SkinDataElement skinData = skin.skinDataElement;
				SkinCategory skinCategory = skinData.category;
				var uiSkinItem = Lean.Pool.LeanPool.Spawn(
					this._uiSkinItemPrefab,
					Vector3.zero,
					Quaternion.identity,
					this.GetCategoryHolder(skinCategory));

				uiSkinItem.Init(skin, this);

				this._skinItems.Add(uiSkinItem);
			}

			// Waits half a second before reading category positions. The code below runs after the
			// caller has already returned.
			await UniRx.Observable.Timer(System.TimeSpan.FromSeconds(0.5));

			foreach (var category in this._skinCategories)
			{
				// Subtracting half the width from anchoredPosition.x: x 600 and width 400 give
				// 200. ClearSkinItems emptied _pages above, so each category is added once.
				this._pages.Add(category.RectTrans.anchoredPosition.x - category.RectTrans.sizeDelta.x / 2);
			}

			this._canCheckCategory = true;
		}

		/// <summary>
		/// Same flow as SetSkinItems, except that local skins also get an itemName from skinNames.
		/// </summary>
		private async void SetSkinItems2(bool checkInternet)
		{
			CMain cMain = App.Common.Resolve<CMain>();
			CConfig cConfig = App.Common.Resolve<CConfig>();

			if (this._uiManager == null)
			{
				this._uiManager = App.Common.Resolve<CUIManager>();
			}

			if (checkInternet)
			{
				ResetView();
			}

			this._storeMenu.InternetStatusText.enabled = false;
			this._skinCategoryText.gameObject.SetActive(true);

			this._uiManager.ClosePopup.Execute();

			List<ItemPreview> catalogSkins = this._playFab.Store.CatalogItems.Value.FindAll(ip => ip.ItemClass == "SkinItem");
			List<SkinItem> catalogItems = new List<SkinItem>();

			foreach (var preview in catalogSkins)
			{
				SkinItem catalogItem = new SkinItem();
				catalogItem.Init(preview);
				catalogItems.Add(catalogItem);
			}

			ClearSkinItems();
			this._skinItems = new List<UISkinItem>();

			foreach (var skin in catalogItems.OrderBy(s => s.SortingOrder).ToList())
			{
				SkinCategory category = skin.skinDataElement.category;
				var uiSkinItem = Lean.Pool.LeanPool.Spawn(
					this._uiSkinItemPrefab,
					Vector3.zero,
					Quaternion.identity,
					this.GetCategoryHolder(category));

				uiSkinItem.Init(skin, this);

				this._skinItems.Add(uiSkinItem);
			}

			List<SkinDataElement> localSkins = cMain.ItemsData.Value.skins;
			List<SkinItem> localItems = new List<SkinItem>();
			Debug.Log("zys11------------------------:number:" + localSkins.Count);
			// Names go by position in localSkins, before sorting. The first element gets the first
			// name whatever its SortingOrder is.
			string[] skinNames = { "汉堡王", "红刺星", "蘑菇", "牛角", "海星", "蝙蝠", "海胆", "魔鱼", "死侍", "猪头", "鸡仔", "大厨", "汉克狗", "按钮", "南瓜头", "海扁王", "青蛙王子" };
			int nameIndex = 0;
			foreach (var element in localSkins)
			{
				Debug.Log("zys11------------------------:skindId:" + element.skindId);
				Debug.Log("zys11------------------------:skinIcon:" + element.skinIcon);
				Debug.Log("zys11------------------------:category:" + element.category);
				Debug.Log("zys11------------------------:quality:" + element.quality);
				Debug.Log("zys11------------------------:rarity:" + element.rarity);
				Debug.Log("zys11------------------------:skinFromBasePack:" + element.skinFromBasePack);
				Debug.Log("zys11------------------------:skinType:" + element.skinType);
				Debug.Log("zys11------------------------:sortingOrder:" + element.sortingOrder);
				SkinItem localItem = new SkinItem(element);
				// Skins past the 17 names keep their display name.
				localItem.itemName = skinNames.ElementAtOrDefault(nameIndex) ?? localItem.DisplayName;
				localItems.Add(localItem);
				// The index moves on for every element, so each name is used at most once.
				nameIndex++;
			}

			ClearSkinItems();
			this._skinItems = new List<UISkinItem>();

			// Sorting happens after naming, so the displayed order can differ from the order of
			// the names.
			foreach (var skin in localItems.OrderBy(s => s.SortingOrder).ToList())
			{
				SkinCategory category = skin.skinDataElement.category;
				var uiSkinItem = Lean.Pool.LeanPool.Spawn(
					this._uiSkinItemPrefab,
					Vector3.zero,
					Quaternion.identity,
					this.GetCategoryHolder(category));

				uiSkinItem.Init(skin, this);

				this._skinItems.Add(uiSkinItem);
			}

			await UniRx.Observable.Timer(System.TimeSpan.FromSeconds(0.5));

			foreach (var skinCategory in this._skinCategories)
			{
				// This is the same left-edge offset as in SetSkinItems. For example, x 0 and width
				// 300 give -150.
				this._pages.Add(skinCategory.RectTrans.anchoredPosition.x - skinCategory.RectTrans.sizeDelta.x / 2);
			}

			this._canCheckCategory = true;
		}



	}
}
