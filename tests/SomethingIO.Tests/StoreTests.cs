/*
 * Drives the store, player editor, map, game-mode and ad flows of a booted game the way a player
 * would, then checks the user data, the server inventory and the save file. Each test boots a
 * fresh game at the main menu through TestGame.AtMainMenu and disposes it at the end. The helpers
 * here open menus, find listed tiles among live scene components and press buttons, then advance
 * frames until a condition holds or the wait times out. Coins come only from the server through
 * EarnOnServer, so a test that buys must earn first.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using SyvaNix.SomethingIO;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Systems;
using SyvaNix.SomethingIO.UI;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static SomethingIO.Tests.TestGame;
using Object = UnityEngine.Object;

namespace SomethingIO.Tests
{
    /// <summary>Jobs 12-18: skins, currency packs, crests, maps, game modes, badges and ads, as a person drives them.</summary>
    public class StoreTests
    {
        /// <summary>
        /// Resolved anew on each access, so after game.Restart these return the rebooted game's
        /// managers rather than stale ones.
        /// </summary>
        private static CUIManager UI => TestGame.Contract<CUIManager>();
        private static CUserDataManager User => TestGame.Contract<CUserDataManager>();
        private static CPlayFabManager PlayFab => TestGame.Contract<CPlayFabManager>();

        /// <summary>What the main menu's navigation buttons do, for the menus whose buttons it keeps hidden.</summary>
        private static void Open(Menus menu)
        {
            // Hiding the current menu first leaves only the requested one shown; WaitForMenu then
            // runs frames until the UI manager reports it current and its view is in the Shown
            // state.
            UI.HideCurrentMenu.Execute();
            UI.ShowMenu.Execute(menu);
            WaitForMenu(menu);
        }

        /// <summary>
        /// Only active components are found, so a tile counts as listed only while its GameObject
        /// is active; the helpers below use Single, which throws when an id matches zero tiles or
        /// several.
        /// </summary>
        private static T[] Shown<T>() where T : Component => Object.FindObjectsOfType<T>();

        private static UISkinItem Skin(string id) => Shown<UISkinItem>().Single(s => s.SkinItem.Id == id);

        private static UICurrencyPackItem Pack(string id) => Shown<UICurrencyPackItem>().Single(p => p.CurrencyPackId == id);

        private static UICrestItem Crest(string id) => Shown<UICrestItem>().Single(c => c.CrestItem.Id == id);

        /// <summary>The server pays won matches' ad-tripled rewards (300 coins each) and the game reloads its payload.</summary>
        private static void EarnOnServer(int matches = 1)
        {
            // The target is taken from the server balance before paying, e.g. 100 coins and two
            // matches give 700; waiting for this exact sum waits out the payload reload rather
            // than any earlier change.
            var expected = PlayFab.UserInventory.SoftCurrency.Value + 300 * matches;
            for (var i = 0; i < matches; i++)
            {
                PlayFab.Account.ExecuteGetMatchReward.Execute(new PF_MatchResult { Place = 1, Rewarded = true, GameMode = "Classic" });
            }
            // Rewards land only on the server until the payload is fetched again, which is what
            // moves User.SoftCurrency.
            PlayFab.UpdatePayload.Execute();
            TestGame.RunUntil(() => User.SoftCurrency.Value == expected, 5, "coins from the server");
        }

        private static void OpenSkins()
        {
            Click("skinAreaButton");
            WaitForMenu(Menus.Store);
            // Seventeen tiles means the whole list, B01 through B17, has been built; clicking
            // earlier could miss a tile.
            TestGame.RunUntil(() => Shown<UISkinItem>().Length == 17, 10, "skins listed");
        }

        /// <summary>Picks a skin in the list and presses the detail view's action (buy or select).</summary>
        private static void Act(string skin)
        {
            // The tile's first interactable button opens the detail view, whose actionButton buys
            // an unowned skin or selects an owned one; one second of frames lets the result
            // settle.
            ClickItem(Skin(skin));
            Click("actionButton");
            Engine.Run(1);
        }

        [Fact]
        public void SkinsAreListedByCategoryAndABoughtSkinSelectedAgainDressesTheMenuBurger()
        {
            using var game = TestGame.AtMainMenu();
            // Two rewards on top of the starting 100 coins give the 700 that the purchase below is
            // measured against.
            EarnOnServer(2);
            // Seven classic skins: more than a page's six columns, so the category takes a second page.
            TestGame.Contract<CMain>().ItemsData.Value.skins.Single(s => s.skindId == "B07").category = SyvaNix.SomethingIO.Data.SkinCategory.Classic;
            OpenSkins();
            // Each tile must sit under the category page that matches its skin's category.
            Assert.All(Shown<UISkinItem>(), s => Assert.Equal(s.SkinItem.Category, s.GetComponentInParent<UISkinCategory>().Category));
            var pages = Shown<UISkinCategory>().OrderBy(p => p.transform.GetSiblingIndex());
            // Walking the pages in sibling order must yield B01 through B17 in sequence, so the
            // order holds across categories and across the second Classic page.
            Assert.Equal(Enumerable.Range(1, 17).Select(i => $"B{i:00}"), pages.SelectMany(p => p.GetComponentsInChildren<UISkinItem>()).Select(s => s.SkinItem.Id));
            // Reads a tile's price from its child Text named priceText; int.Parse throws if that
            // text is not a plain number.
            int Price(string skin) => int.Parse(Skin(skin).GetComponentsInChildren<Text>().Single(t => t.name == "priceText").text);
            var price = Price("B02");

            Act("B02");
            Assert.Equal("B02", User.SkinID.Value);
            // 700 minus the listed price shows the server charged exactly what the tile displayed.
            Assert.Equal(700 - price, User.SoftCurrency.Value);
            Assert.Contains(PlayFab.UserInventory.Items, i => i.ItemId == "B02");

            // The purchase rebuilt the list from the pool; the console numbers the tiles as the screen lists them.
            Assert.Equal(10000, Price("B08"));
            // #1 is the first tile as listed, B01, the skin selected at start, so the action
            // selects it instead of buying.
            Click("skinButton#1");
            Click("actionButton");
            Assert.Equal("B01", User.SkinID.Value);
            Act("B02");
            // Reselecting B02 must reach the save file, not just the in-memory user data.
            Assert.Equal("B02", SaveSystem.LoadUserData().skinId);
            Click("uiCloseButton");
            WaitForMenu(Menus.MainMenu);
            // The main menu's burger shows the chosen skin through a SkinComponent whose object
            // name begins with SkinCheese.
            Assert.StartsWith("SkinCheese", Shown<UIBurger>().Single().GetComponentInChildren<SkinComponent>().name);
        }

        [Fact]
        public void AShortBalanceAndAnUnpaidPurchaseChangeNothingAndLeaveTheStoreFree()
        {
            using var game = TestGame.AtMainMenu();
            OpenSkins();

            // With only the starting 100 coins neither skin can be bought, so these presses must
            // leave balance, selection and inventory untouched.
            Act("B02");
            Act("B07");
            // What the skins tab's starter-pack button does: the pack is sold for real money.
            var starter = new CurrencyItem();
            starter.Init(PlayFab.Store.CatalogItems.Value.Single(i => i.ItemId == "coin_pack_starterpack"));
            // The purchase is recorded but never paid, so no coins or item may be granted, and the
            // popup must end hidden, leaving the store usable.
            starter.Purchase();
            Engine.Run(2);
            Assert.Equal(new[] { "coin_pack_starterpack" }, StandInStore.Purchases);
            Assert.Equal("B01", User.SkinID.Value);
            Assert.Equal(100, User.SoftCurrency.Value);
            Assert.DoesNotContain(PlayFab.UserInventory.Items, i => i.ItemId == "B02" || i.ItemId == "B07" || i.ItemId == "coin_pack_starterpack");
            Assert.Equal(VisbilityStates.Hidden, TestGame.Menu<UIPopup>().State);

            // Once enough coins arrive, the same B02 press buys and selects, proving the failed
            // attempts left nothing blocking.
            EarnOnServer(2);
            Assert.Equal("B01", User.SkinID.Value);
            Act("B02");
            Assert.Equal("B02", User.SkinID.Value);
        }

        [Fact]
        public void BackFromAMatchTheStoreSuggestsASkinThePlayerCanAfford()
        {
            using var game = TestGame.AtMainMenu();
            EarnOnServer(2);
            // What the get-reward screen does at the end of a match.
            TestGame.Contract<CMain>().MenuScenarios.Load.Execute(LoadMenuReferrer.MatchFinish);
            WaitForMenu(Menus.Store);
            TestGame.RunUntil(() => Shown<UISkinItem>().Length == 17, 10, "skins listed");
            Engine.Run(1);
            // With 700 coins the skin named in the suggestion must be one of these five.
            Assert.Contains(Shown<Text>().Single(t => t.name == "skinNameText").text, new[] { "Cheeseburger", "Double Burger", "Chicken Burger", "Fish Burger", "Veggie Burger" });
        }

        [Fact]
        public void CatalogPacksAreListedTheFreeOneWhileARewardedAdIsAvailableAndAPackClaimedByAnAdPaysOnceADay()
        {
            using var game = TestGame.AtMainMenu();
            // With the rewarded-video switch off the free pack is left out and four packs list;
            // switching it on and toggling tabs must bring the count to five.
            AdsManager.Instance.setAdsSwitch((int)AdsManager.ADS_TYPE.ADS_VIDEO, 0, false);
            Click("addCurrencyButton");
            WaitForMenu(Menus.Store);
            TestGame.RunUntil(() => Shown<UICurrencyPackItem>().Length == 4, 10, "packs but the free one");
            AdsManager.Instance.setAdsSwitch((int)AdsManager.ADS_TYPE.ADS_VIDEO, 0, true);
            // Switching tabs away and back rebuilds the pack list; && stops at the first toggle
            // that fails.
            Assert.True(ConsoleView.Toggle("skinsTabToggle") && ConsoleView.Toggle("currencyTabToggle"));
            TestGame.RunUntil(() => Shown<UICurrencyPackItem>().Length == 5, 10, "all packs");
            Assert.Contains(Pack("burger_pack_2").GetComponentsInChildren<Text>(), t => t.text == "1100");

            ClickItem(Pack("burger_pack_1"));
            // Claiming burger_pack_1 raises the balance from 100 to 500 coins.
            TestGame.RunUntil(() => User.SoftCurrency.Value == 500, 5, "pack paid");
            Click("uiCloseButton");
            WaitForMenu(Menus.MainMenu);
            Click("addCurrencyButton");
            TestGame.RunUntil(() => Shown<UICurrencyPackItem>().Length == 5, 10, "packs listed");
            // After reopening, the claimed pack's button stays disabled and the balance stays 500,
            // so the claim can't pay twice.
            Assert.False(Pack("burger_pack_1").GetComponentInChildren<Button>().interactable);
            Assert.Equal(500, User.SoftCurrency.Value);
        }

        [Fact]
        public void CrestsAreBoughtAndSelectedInTheGridThroughTheServer()
        {
            using var game = TestGame.AtMainMenu();
            EarnOnServer();
            Click("playerAreaButton");
            WaitForMenu(Menus.PlayerEditor);
            TestGame.RunUntil(() => Shown<UICrestItem>().Length == 11, 10, "crests listed");
            // Eleven crests list, and C09 is not among them.
            Assert.DoesNotContain(Shown<UICrestItem>(), c => c.CrestItem.Id == "C09");

            // C02, C01, C02 covers a buy, a switch back and a reselect of an owned crest; each
            // must reach the server account before the client value is checked.
            foreach (var crest in new[] { "C02", "C01", "C02" })
            {
                ClickItem(Crest(crest));
                WaitForMenu(Menus.CrestInfo);
                Click("actionButton");
                WaitForMenu(Menus.PlayerEditor);
                TestGame.RunUntil(() => PlayFab.Account.CrestID.Value == crest, 5, "crest on the server");
                Assert.Equal(crest, User.CrestID.Value);
            }
            // One reward took 100 to 400 coins, so 250 left means 150 spent across the three
            // presses.
            Assert.Equal(250, User.SoftCurrency.Value);

            // A mission's crest tells the mission in words.
            ClickItem(Crest("C10"));
            WaitForMenu(Menus.CrestInfo);
            // The info view for C10 must show the mission text in the console's description.
            Assert.Contains("| Eat food |", ConsoleView.Describe());
        }

        [Fact]
        public void AMapChosenFromDataAndCatalogIsTheSceneTheNextMatchLoads()
        {
            using var game = TestGame.AtMainMenu();
            Open(Menus.Map);
            var maps = Shown<UIMapItem>();
            Assert.Equal(5, maps.Length);

            // The last interactable map tile is picked; the choice returns to the main menu and
            // must become Scenes.Party.
            ClickItem(maps.Last(m => m.GetComponentsInChildren<Button>().Any(b => b.interactable)));
            WaitForMenu(Menus.MainMenu);
            Assert.Equal(Scenes.Party, User.SelectedMap.Value);
            var loaded = new List<Scenes>();
            // Collecting OnBeginLoading events shows which scene the play button really loads;
            // Single asserts exactly one load.
            TestGame.Contract<CMain>().Scenes.OnBeginLoading.Subscribe(loaded.Add);
            Click("playButton");
            TestGame.RunUntil(() => loaded.Count > 0, 10, "match loading");
            Assert.Equal(Scenes.Party, loaded.Single());
        }

        [Fact]
        public void TheChosenGameModeSwapsInItsConfig()
        {
            using var game = TestGame.AtMainMenu();
            // Bots are on in the default config; choosing the single mode must swap in a config
            // with them off.
            Assert.True(TestGame.Contract<CConfig>().Core.Bots.Enabled);
            Open(Menus.GameMode);

            // Exactly one game-mode tile is expected to be interactable.
            ClickItem(Shown<UIGameModeItem>().Single(m => m.GetComponentsInChildren<Button>().Any(b => b.interactable)));
            WaitForMenu(Menus.MainMenu);
            Assert.Equal(GameModes.Single, User.SelectedMode.Value);
            Assert.False(TestGame.Contract<CConfig>().Core.Bots.Enabled);
        }

        [Fact]
        public void ABadgeShowsForANewSkinUntilItIsViewed()
        {
            using var game = TestGame.AtMainMenu();
            EarnOnServer(2);
            OpenSkins();
            Act("B02");
            Act("B01");
            // A fresh install on the same account finds the bought skin new.
            SaveSystem.SaveItemInstances(new List<SyvaNix.SomethingIO.Items.ItemInstanceData>());
            game.Restart();
            WaitForMenu(Menus.MainMenu);
            // Badges are checked only after the controller initializes and one more second runs.
            TestGame.RunUntil(() => Object.FindObjectOfType<BadgeController>().IsInitialized.Value, 5, "badges");
            Engine.Run(1);
            OpenSkins();
            TestGame.RunUntil(() => ConsoleView.Describe().Contains("new Skin"), 10, "skin badge");

            // Opening B02's detail marks it viewed; back on the main menu after three seconds, no
            // "new Skin" badge may remain.
            Act("B02");
            Click("uiCloseButton");
            WaitForMenu(Menus.MainMenu);
            Engine.Run(3);
            Assert.DoesNotContain("new Skin", ConsoleView.Describe());
        }

        [Fact]
        public void AdCallsReachTheStandInAndARewardedResultComesBackOnce()
        {
            using var game = TestGame.AtMainMenu();
            var sent = new HashSet<string>();
            // Keeps each log message's text up to its first semicolon, collecting the distinct ad
            // calls such as adstype:0.
            Application.LogCallback log = (message, _, _) => sent.Add(message.Split(';')[0]);
            Application.logMessageReceived += log;
            var contract = TestGame.Contract<CAdsManager>();
            var ads = AdsManager.Instance;
            var finished = 0;
            contract.OnRewardedVideoFinished.Subscribe(_ => finished++);
            ads.setCPSwitchValue("3");

            contract.TryShowRewarded.Execute();
            Engine.Run(1);
            // As the main menu and the match screen do when they wake.
            ads.playBannerAds(AdsManager.BANNER_TYPE_INDEX.BANNER_INDEX0);
            OpenSkins();
            ClickItem(Skin("B03"));
            Click("uiCloseButton");
            WaitForMenu(Menus.MainMenu);
            // 121 seconds of game time let pending ad calls arrive before the listener is removed.
            Engine.Run(121);
            Application.logMessageReceived -= log;

            // The rewarded result must be reported exactly once and leave its flag set.
            Assert.Equal(1, finished);
            Assert.True(contract.RewardedVideoFinished.Value);
            // Subset lets other call kinds appear, but these five must all be among the logged
            // ones.
            Assert.Subset(sent, new HashSet<string> { "adstype:0", "adstype:2", "adstype:3", "adstype:5", "adstype:6" });

            // The switches the ad service sends reach every index of each kind.
            ads.setAdsSwitch((int)AdsManager.ADS_TYPE.ADS_PLAQUE, 2, false);
            ads.setAdsSwitch((int)AdsManager.ADS_TYPE.ADS_VIDEO, 4, false);
            ads.setAdsSwitch((int)AdsManager.ADS_TYPE.ADS_OPEN_NATIVE, 2, false);
            Assert.False(ads.getIsPlaqueOpen(AdsManager.PLAQUE_TYPE_INDEX.PLAQUE_INDEX2) || ads.getIsVideoOpen(AdsManager.VIDEO_TYPE_INDEX.VIDEO_INDEX4)
                         || ads.getIsNativeOpen(AdsManager.NATIVE_TYPE_INDEX.NATIVE_INDEX2));
        }
    }
}
