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
            var currencyTab = Part<UICurrencyTab>(store, "currencyTab", store.gameObject, false);
            var skinsTab = Part<UISkinsTab>(store, "skinsTab", store.gameObject, false);
            Part<Toggle>(store, "currencyTabToggle", store.gameObject).group = group;
            var skinsToggle = Part<Toggle>(store, "skinsTabToggle", store.gameObject);
            skinsToggle.group = group;
            skinsToggle.isOn = true;
            // A skins page holds up to six skins, one page per category.
            skinsTab.gameObject.AddComponent<GridLayoutGroup>().constraintCount = 6;
            Set(currencyTab, "_currencyPackItemPrefab", Item<UICurrencyPackItem>(prefabs, "currencyPack", "_buyButton", "buyButton"));
            Set(currencyTab, "_freeCoinsPackItemPrefab", Item<UICurrencyPackItem>(prefabs, "freeCoinsPack", "_buyButton", "freeCoinsButton"));
            Set(currencyTab, "_starterPackItemPrefab", Item<UICurrencyPackItem>(prefabs, "starterPack", "_buyButton", "starterPackButton"));
            // A skin tile's price and mission progress each sit in the block its state shows.
            var skin = Item<UISkinItem>(prefabs, "skin", "_selfButton", "skinButton");
            Part<Text>(skin, "priceText", Holder(skin, "priceInfoGo"));
            var status = Holder(skin, "statusInfoGo");
            Part<Text>(skin, "missionProgressText", status);
            Part<Image>(skin, "missionProgressFillImage", status);
            Set(skinsTab, "_uiSkinItemPrefab", skin);
            // The detail view's action button carries its label and the price it sells for.
            var action = Part<Button>(skinsTab, "actionButton", skinsTab.gameObject).gameObject;
            Label(skinsTab, action, "actionButtonText", "actionButtonLocalize");
            Part<Text>(skinsTab, "priceText", action);
            Part<Image>(skinsTab, "coinImage", action);

            // The crests go into a grid on the scroll content; the snap pages through that grid
            // and marks the page with one of three dots.
            var editor = menus.OfType<UIPlayerEditorMenu>().Single();
            var scroll = Part<ScrollRect>(editor, "scrollRect", editor.gameObject);
            var grid = scroll.content.gameObject.AddComponent<GridLayoutGroup>();
            Set(editor, "_gridLayoutGroup", grid);
            var snap = Part<UIGridHorizontalScrollSnap>(editor, "gridSnap", editor.gameObject);
            Set(snap, "_gridLG", grid);
            Set(snap, "_scrollRect", scroll);
            var dots = Holder(editor, "togglesHolderGo");
            var dotGroup = dots.AddComponent<ToggleGroup>();
            Set(snap, "_dotToggles", Enumerable.Range(1, 3).Select(i =>
            {
                var dot = Child<Toggle>(dots, "pageDot" + i);
                dot.group = dotGroup;
                return dot;
            }).ToArray());
            // A crest tile is its button; its price sits in the block shown for a crest on sale.
            var crest = Item<UICrestItem>(prefabs, "crest", null, "crestButton");
            var price = Holder(crest, "priceElemsHolder");
            Part<Text>(crest, "priceText", price);
            Part<Image>(crest, "priceBackImage", price);
            Set(editor, "_uiCrestPrefab", crest);
            var info = menus.OfType<UICrestInfo>().Single();
            var infoAction = Part<Button>(info, "actionButton", info.gameObject).gameObject;
            Label(info, infoAction, "actionButtonText", "actionButtonTextLocalize");
            Part<Text>(info, "crestPriceText", infoAction);
            Part<Image>(info, "coinIcon", infoAction);
            Label(info, info.gameObject, "statusText", "statusTextLocalize");

            // Map and game mode cards: the action button with its label (and a map's price).
            var map = Item<UIMapItem>(prefabs, "map", "_actionButton", "mapButton");
            Label(map, map.transform.GetChild(0).gameObject, "buttonText", "buttonTextLocalize");
            Part<Text>(map, "priceText", map.transform.GetChild(0).gameObject);
            Set(menus.OfType<UIMapMenu>().Single(), "_mapItemPrefab", map);
            var mode = Item<UIGameModeItem>(prefabs, "gameMode", "_actionButton", "modeButton");
            Set(mode, "_buttonTextLocalize", Child<Text>(mode.transform.GetChild(0).gameObject, "buttonText").gameObject.AddComponent<Localize>());
            Set(menus.OfType<UIGameModeMenu>().Single(), "_gameModeItemPrefab", mode);

            // One badge per kind of item, shown while a new one waits to be viewed.
            var root = menus[0].transform.parent.gameObject;
            var badges = Child<BadgeController>(root, "badgeController");
            Set(root.GetComponent<UIRoot>(), "_badgeController", badges);
            Set(badges, "_badges", new[] { BadgeTargetType.Skin, BadgeTargetType.Crest, BadgeTargetType.Map, BadgeTargetType.GameMode }.Select(type =>
            {
                var badge = Child<UIBadge>(root, type + "Badge");
                Set(badge, "_badgeTargetType", type);
                Child<Text>(badge.gameObject, "badgeText").text = "new " + type;
                badge.gameObject.SetActive(false);
                return badge;
            }).ToList());
        }

        /// <summary>A part of a window held in its field, named after it; some wait switched off.</summary>
        private static T Part<T>(Component window, string field, GameObject parent, bool active = true) where T : Component
        {
            var part = Child<T>(parent, field);
            part.gameObject.SetActive(active);
            Set(window, "_" + field, part);
            return part;
        }

        /// <summary>A text and the Localize that writes its term into it, on one object.</summary>
        private static void Label(Component owner, GameObject parent, string textField, string localizeField)
        {
            Set(owner, "_" + localizeField, Part<Text>(owner, textField, parent).gameObject.AddComponent<Localize>());
        }

        /// <summary>A block of a window or item held in its GameObject field.</summary>
        private static GameObject Holder(Component owner, string field)
        {
            var go = new GameObject(field);
            go.transform.SetParent(owner.transform, false);
            Set(owner, "_" + field, go);
            return go;
        }

        private static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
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
