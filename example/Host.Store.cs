using System.Collections.Generic;
using System.Linq;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.UI;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Host
    {
        /// <summary>
        /// The store's two tabs with their toggle group, the store items' prefabs, the player
        /// editor's paged crest grid and the new-item badges.
        /// </summary>
        static partial void BuildStoreWindows(GameObject prefabs, List<UIBase> menus)
        {
            // The tabs wait switched off until one toggle of the group shows its tab.
            var store = menus.OfType<UIStoreMenu>().Single();
            var group = store.gameObject.AddComponent<ToggleGroup>();
            var currencyTab = Part<UICurrencyTab>(store, store.gameObject, "_currencyTab", false);
            var skinsTab = Part<UISkinsTab>(store, store.gameObject, "_skinsTab", false);
            Part<Toggle>(store, store.gameObject, "_currencyTabToggle").group = group;
            var skinsToggle = Part<Toggle>(store, store.gameObject, "_skinsTabToggle");
            skinsToggle.group = group;
            skinsToggle.isOn = true;
            // The no-internet status waits switched off until the currency tab finds no connection.
            var offline = Part<Text>(store, store.gameObject, "_internetStatusText");
            offline.gameObject.AddComponent<Localize>().SetTerm("Лист1/STR_NO_INTERNET_CONNECTION");
            offline.enabled = false;
            // A skins page holds up to six skins, one page per category.
            skinsTab.gameObject.AddComponent<GridLayoutGroup>().constraintCount = 6;
            Set(currencyTab, "_currencyPackItemPrefab", Item<UICurrencyPackItem>(prefabs, "currencyPack", "_buyButton", "buyButton"));
            Set(currencyTab, "_freeCoinsPackItemPrefab", Item<UICurrencyPackItem>(prefabs, "freeCoinsPack", "_buyButton", "freeCoinsButton"));
            Set(currencyTab, "_starterPackItemPrefab", Item<UICurrencyPackItem>(prefabs, "starterPack", "_buyButton", "starterPackButton"));
            // A skin tile's price and mission progress each sit in the block its state shows.
            var skin = Item<UISkinItem>(prefabs, "skin", "_selfButton", "skinButton");
            Part<Text>(skin, Block(skin, skin.gameObject, "_priceInfoGo"), "_priceText");
            var status = Block(skin, skin.gameObject, "_statusInfoGo");
            Part<Text>(skin, status, "_missionProgressText");
            Part<Image>(skin, status, "_missionProgressFillImage");
            Set(skinsTab, "_uiSkinItemPrefab", skin);
            // The detail view's action button carries its label and the price it sells for.
            var action = Part<Button>(skinsTab, skinsTab.gameObject, "_actionButton").gameObject;
            Label(skinsTab, action, "_actionButtonText", "_actionButtonLocalize");
            Part<Text>(skinsTab, action, "_priceText");
            Part<Image>(skinsTab, action, "_coinImage");

            // The crests go into a grid on the scroll content; the snap pages through that grid
            // and marks the page with one of three dots.
            var editor = menus.OfType<UIPlayerEditorMenu>().Single();
            var scroll = Part<ScrollRect>(editor, editor.gameObject, "_scrollRect");
            var grid = scroll.content.gameObject.AddComponent<GridLayoutGroup>();
            Set(editor, "_gridLayoutGroup", grid);
            var snap = Part<UIGridHorizontalScrollSnap>(editor, editor.gameObject, "_gridSnap");
            Set(snap, "_gridLG", grid);
            Set(snap, "_scrollRect", scroll);
            var dots = Block(editor, editor.gameObject, "_togglesHolderGo");
            var dotGroup = dots.AddComponent<ToggleGroup>();
            Set(snap, "_dotToggles", Enumerable.Range(1, 3).Select(i =>
            {
                var dot = Child<Toggle>(dots, "pageDot" + i);
                dot.group = dotGroup;
                return dot;
            }).ToArray());
            // A crest tile is its button; its price sits in the block shown for a crest on sale.
            var crest = Item<UICrestItem>(prefabs, "crest", null, "crestButton");
            var price = Block(crest, crest.gameObject, "_priceElemsHolder");
            Part<Text>(crest, price, "_priceText");
            Part<Image>(crest, price, "_priceBackImage");
            Set(editor, "_uiCrestPrefab", crest);
            var info = menus.OfType<UICrestInfo>().Single();
            var infoAction = Part<Button>(info, info.gameObject, "_actionButton").gameObject;
            Label(info, infoAction, "_actionButtonText", "_actionButtonTextLocalize");
            Part<Text>(info, infoAction, "_crestPriceText");
            Part<Image>(info, infoAction, "_coinIcon");
            Label(info, info.gameObject, "_statusText", "_statusTextLocalize");

            // Map and game mode cards: the action button with its label (and a map's price).
            var map = Item<UIMapItem>(prefabs, "map", "_actionButton", "mapButton");
            Label(map, map.transform.GetChild(0).gameObject, "_buttonText", "_buttonTextLocalize");
            Part<Text>(map, map.transform.GetChild(0).gameObject, "_priceText");
            Set(menus.OfType<UIMapMenu>().Single(), "_mapItemPrefab", map);
            var mode = Item<UIGameModeItem>(prefabs, "gameMode", "_actionButton", "modeButton");
            Set(mode, "_buttonTextLocalize", Child<Text>(mode.transform.GetChild(0).gameObject, "buttonText").gameObject.AddComponent<Localize>());
            Set(menus.OfType<UIGameModeMenu>().Single(), "_gameModeItemPrefab", mode);

            // One badge per kind of item, shown while a new one waits to be viewed.
            var root = menus[0].transform.parent.gameObject;
            var badges = Part<BadgeController>(root.GetComponent<UIRoot>(), root, "_badgeController");
            Set(badges, "_badges", new[] { BadgeTargetType.Skin, BadgeTargetType.Crest, BadgeTargetType.Map, BadgeTargetType.GameMode }.Select(type =>
            {
                var badge = Child<UIBadge>(root, type + "Badge");
                Set(badge, "_badgeTargetType", type);
                Child<Text>(badge.gameObject, "badgeText").text = "new " + type;
                badge.gameObject.SetActive(false);
                return badge;
            }).ToList());
        }

        /// <summary>A text and the Localize that writes its term into it, on one object.</summary>
        private static void Label(Component owner, GameObject parent, string textField, string localizeField)
        {
            Set(owner, localizeField, Part<Text>(owner, parent, textField).gameObject.AddComponent<Localize>());
        }

        /// <summary>A store item's prefab, its button named so a person can tell the items' buttons apart.</summary>
        private static T Item<T>(GameObject prefabs, string name, string buttonField, string buttonName) where T : Component
        {
            var item = Child<T>(prefabs, name);
            var button = Child<Button>(item.gameObject, buttonName);
            if (buttonField != null)
            {
                Set(item, buttonField, button);
            }
            return item;
        }
    }
}
