/*
 * Rebuilds the skin tab's list of pooled UI skin entries. It first builds skins from catalogue
 * entries that match local skin data, sorts them by SortingOrder and spawns one entry per skin
 * under its category holder. It then despawns those entries and repeats the same steps using every
 * local skin record. After a half-second wait it appends one page offset per skin category to
 * _pages and sets _canCheckCategory. Because the method is async void, callers cannot await it,
 * and the offsets appear some time after it first returns.
 */
using System;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Items;
using Lean.Pool;
using System.Linq;
using UniRx;
using System.Collections.Generic;
using UnityEngine;
using SyvaNix.SomethingIO.UI;
using PlayFab.ClientModels;
using UnityEngine.UI;
using SyvaNix.SomethingIO.Data;

namespace SyvaNix.SomethingIO.UI
{
    public partial class UISkinsTab : MonoBehaviour
    {
        public async void UpdateCatalog(bool checkInternet = true)
        {
            var cMain = App.Common.Resolve<CMain>();
            var cConfig = App.Common.Resolve<CConfig>();

            // The UI manager is resolved on first use and kept for later calls.
            if (_uiManager == null)
                _uiManager = App.Common.Resolve<CUIManager>();

            // Passing false keeps the detail view; items and page offsets from an earlier call are
            // cleared below either way.
            if (checkInternet)
                ResetView();

            _storeMenu.InternetStatusText.enabled = false;
            _skinCategoryText.gameObject.SetActive(true);

            _uiManager.ClosePopup.Execute();

            // Only catalogue entries whose ItemClass is exactly "SkinItem" and that the local skin
            // data holds become skins; other classes are ignored.
            var playfabSkins = _playFab.Store.CatalogItems.Value.FindAll(ip => ip.ItemClass == "SkinItem" && cMain.ItemsData.Value.skins.Exists(s => s.skindId == ip.ItemId)); 

            var skinItems = new List<SkinItem>();

           
            foreach (var itemPreview in playfabSkins)
            {
                var skinItem = new SkinItem();
                skinItem.Init(itemPreview);
                skinItems.Add(skinItem);
            }



            // OrderBy is stable, so skins with equal SortingOrder keep their catalogue order.
            var sortedSkins = skinItems.OrderBy(s => s.SortingOrder).ToList();
           
            ClearSkinItems();
            _skinItems = new List<UISkinItem>();

            for (int i = 0; i < sortedSkins.Count; i++)
            {
                var skin = sortedSkins[i];

                // The category comes from the local skin data SkinItem.Init found for this skin.
                var category = skin.skinDataElement.category;

                var categoryHolder = GetCategoryHolder(category);
                // Each pooled entry is parented to the holder for its skin's category, which
                // places it in that category's section.
                var uiSkinItem = LeanPool.Spawn(_uiSkinItemPrefab, Vector3.zero, Quaternion.identity, categoryHolder);
                uiSkinItem.Init(skin, this);
                _skinItems.Add(uiSkinItem);
            }





                    var localSkins= cMain.ItemsData.Value.skins;
                    List<SkinItem> localItems = new List<SkinItem>();
                    // Every local skin record becomes a SkinItem, whether or not the catalogue
                    // lists it, and each record's fields are written to the log first.
                    foreach (var localSkin in localSkins) {
                    UnityEngine.Debug.Log("dbg11------------------------:skindId:"+ localSkin.skindId);
                    UnityEngine.Debug.Log("dbg11------------------------:skinIcon:"+localSkin.skinIcon);
                    UnityEngine.Debug.Log("dbg11------------------------:category:"+localSkin.category);
                    UnityEngine.Debug.Log("dbg11------------------------:quality:"+localSkin.quality);
                    UnityEngine.Debug.Log("dbg11------------------------:rarity:"+localSkin.rarity);
                    UnityEngine.Debug.Log("dbg11------------------------:skinFromBasePack:"+localSkin.skinFromBasePack.ToString());
                    UnityEngine.Debug.Log("dbg11------------------------:skinType:"+localSkin.skinType);
                    UnityEngine.Debug.Log("dbg11------------------------:sortingOrder:"+localSkin.sortingOrder);
                    // This SkinItem is built straight from the local record, unlike the catalogue
                    // path above, which calls Init with a catalogue entry.
                    SkinItem newItem= new SkinItem(localSkin);
                    localItems.Add(newItem);
                    }
                    var sortedLocalSkins = localItems.OrderBy(s => s.SortingOrder).ToList();


                    // The catalogue items spawned above are despawned before the list is
                    // replaced, so each skin is listed once.
                    ClearSkinItems();
                    _skinItems = new List<UISkinItem>();

                    for (int i = 0; i < sortedLocalSkins.Count; i++)
                    {
                        var skin = sortedLocalSkins[i];

                        var category = skin.skinDataElement.category;

                        var categoryHolder = GetCategoryHolder(category);
                        var uiSkinItem = LeanPool.Spawn(_uiSkinItemPrefab, Vector3.zero, Quaternion.identity, categoryHolder);
                        uiSkinItem.Init(skin, this);
                        _skinItems.Add(uiSkinItem);
                    }


                // The method returns to its caller here, and the page offsets below are read only
                // after this half-second wait.
                await Observable.Timer(TimeSpan.FromSeconds(0.5));

            // Each offset is the category's anchored x minus half its width; for example, x 300
            // and width 200 give 200. New values are appended to _pages in the order of
            // _skinCategories.
            foreach (var skinCategory in _skinCategories)
                _pages.Add(skinCategory.RectTrans.anchoredPosition.x - skinCategory.RectTrans.sizeDelta.x / 2);

            // This flag is set only after _pages holds an offset for each category.
            _canCheckCategory = true;
        }
    }
}
