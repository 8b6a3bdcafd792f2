/*
 * Drives the game through its menus and the PlayFab client to check the account features: sign-in
 * and the saved profile across restarts, behaviour with no network, display-name edits and their
 * limits, the leaderboard tabs, the daily reward and its countdown, a mission that opens a crest,
 * batched statistics uploads, and locally saved data. Each test starts a game at the main menu
 * through TestGame. It acts with Click, WaitForMenu and ConsoleView, and uses RunUntil to wait for
 * a condition within a time limit. The PlayFab, UserData and UI properties resolve their contract
 * again on every access rather than keeping one, so each read after game.Restart asks for the
 * current manager. Rename and ClaimTheDailyReward replay whole menu paths and end on a known menu,
 * so the next step can start from there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using PlayFab;
using PlayFab.ClientModels;
using SyvaNix.SomethingIO;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Items;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Systems;
using SyvaNix.SomethingIO.UI;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using static SomethingIO.Tests.TestGame;

namespace SomethingIO.Tests
{
    /// <summary>Jobs 5-11: sign-in and profile, name edit, leaderboards, daily reward, missions, statistics, saved data.</summary>
    public class AccountTests
    {
        private static CPlayFabManager PlayFab => TestGame.Contract<CPlayFabManager>();

        private static CUserDataManager UserData => TestGame.Contract<CUserDataManager>();

        private static CUIManager UI => TestGame.Contract<CUIManager>();

        /// <summary>
        /// Value of the named statistic in the last payload's profile, or -1 when no statistic has
        /// that name; SingleOrDefault throws if the name appears twice.
        /// </summary>
        private static int Stat(string name) => PlayFab.Payload.Value.PlayerProfile.Statistics.SingleOrDefault(s => s.Name == name)?.Value ?? -1;

        /// <summary>Turns the object of a controller off and on again, as a scene change may.</summary>
        private static void Reenable<T>() where T : Component
        {
            // Switching the object off and on runs the controller's OnDisable and OnEnable, so the
            // test then exercises whatever the controller sets up again on enable.
            var go = UnityEngine.Object.FindObjectOfType<T>().gameObject;
            go.SetActive(false);
            go.SetActive(true);
        }

        private static void Rename(string typed)
        {
            // Opens the player editor from the main menu and types the name. Closing the editor is
            // what hands the name on, and the helper returns only once the main menu is back.
            Click("playerAreaButton");
            WaitForMenu(Menus.PlayerEditor);
            Assert.True(ConsoleView.Type("playerNameInputField", typed));
            Click("uiCloseButton");
            WaitForMenu(Menus.MainMenu);
        }

        /// <summary>The main menu shown again with its buttons on, as after the first match, checks in; the reward is due.</summary>
        private static void ClaimTheDailyReward()
        {
            // Setting this flag stands for the main menu coming back with its buttons. Opening and
            // closing settings then returns to the main menu, and with the reward due the daily
            // reward window comes up in its place.
            UserData.ShowButtonsInMainMenu.Value = true;
            Click("settingsButton");
            WaitForMenu(Menus.Settings);
            Click("uiCloseButton");
            WaitForMenu(Menus.DailyReward);
            // The info pop-up is dismissed first; collect then leads to the reward screen, which
            // must show 50.
            Click("infoOKButton");
            Click("collectButton");
            WaitForMenu(Menus.GetReward);
            // Half a second lets the reward screen show before its text is read.
            Engine.Run(0.5f);
            Assert.Contains("| 50 |", ConsoleView.Describe());
            Click("collectButton");
            // The claim counts as done once the server reports the player no longer eligible.
            TestGame.RunUntil(() => PlayFab.Account.CheckInResult.Value?.Eligible == false, 5, "checked in again");
        }

        [Fact]
        public void FirstStartSignsInWithANewProfileAndTheNextStartLoadsIt()
        {
            using var game = TestGame.AtMainMenu();
            // Eighteen statistics in the profile mean the new account's statistics are set up; a
            // new profile has the name Player and crest C01.
            TestGame.RunUntil(() => PlayFab.Payload.Value.PlayerProfile.Statistics.Count == 18, 10, "statistics set up");
            Assert.True(PlayFab.IsLogged);
            Assert.Equal(("Player", "C01"), (UserData.PlayerName.Value, UserData.CrestID.Value));
            var id = PlayFab.PlayFabID.Value;
            // The crest is changed through the account. After the restart it must come back both
            // in the user data and in the locally saved file.
            PlayFab.Account.UpdateCrestID.Execute("C05");
            TestGame.RunUntil(() => PlayFab.Account.CrestID.Value == "C05", 5, "crest sent");

            game.Restart();
            WaitForMenu(Menus.MainMenu);
            TestGame.RunUntil(() => PlayFab.IsLogged, 5, "signed in");
            // The same PlayFab ID shows the restart signed into the account made at first start
            // rather than a new one.
            Assert.Equal(id, PlayFab.PlayFabID.Value);
            Assert.Equal(("Player", "C05"), (UserData.PlayerName.Value, UserData.CrestID.Value));
            var saved = SaveSystem.LoadUserData();
            Assert.Equal(("Player", "C05"), (saved.playerName, saved.crestId));
            // The restart by itself makes no daily check-in.
            Assert.Null(PlayFab.Account.CheckInResult.Value);
        }

        [Fact]
        public void WhileTheNetworkIsDownTheServerTakesNoCallsAndAnOfflineFirstStartShowsTheDefaultName()
        {
            using (var game = TestGame.AtMainMenu())
            {
                // Going offline after sign-in: the rename made now must not reach the server, so
                // the name there stays Player while the game still counts as signed in.
                Reachability.Offline = true;
                Rename("Nomad");
                Engine.Run(1);
                Assert.True(PlayFab.IsLogged);
                Assert.Equal("Player", PlayFab.Account.DisplayName.Value);
            }

            // A start with no network never signs in, and the main menu shows 0 coins and the
            // default name. Opening the store must report no connection within 10 s.
            using var offline = TestGame.AtMainMenu(offline: true);
            Assert.False(PlayFab.IsLogged);
            Assert.Contains("texts: 0 | Player |", ConsoleView.Describe());
            Click("addCurrencyButton");
            TestGame.RunUntil(() => ConsoleView.Describe().Contains("No internet connection"), 10, "the store's offline status");
        }

        [Fact]
        public void ANameTypedInThePlayerEditorIsCorrectedSentAndShownBack()
        {
            using var game = TestGame.AtMainMenu();
            // The account controller is switched off and on first, so the rename is also checked
            // after a re-enable.
            Reenable<AccountController>();
            Rename("Al");

            // The two-letter Al comes back from the server as Al_, padded to three characters. The
            // same name must be in the user data and on the main menu.
            TestGame.RunUntil(() => PlayFab.Account.DisplayName.Value == "Al_", 5, "name from the server");
            Assert.Equal("Al_", UserData.PlayerName.Value);
            Assert.Contains("| Al_ |", ConsoleView.Describe());

            // An edit typed back to the saved name before closing keeps the saved name.
            Click("playerAreaButton");
            WaitForMenu(Menus.PlayerEditor);
            Assert.True(ConsoleView.Type("playerNameInputField", "Zed") && ConsoleView.Type("playerNameInputField", "Al_"));
            Click("uiCloseButton");
            WaitForMenu(Menus.MainMenu);
            // One second gives any upload time to land before both copies of the name are
            // compared.
            Engine.Run(1);
            Assert.Equal(("Al_", "Al_"), (UserData.PlayerName.Value, PlayFab.Account.DisplayName.Value));
        }

        [Fact]
        public void AnEmptyNameRevertsAndANameOutsideThreeToTwelveCharactersIsNotSent()
        {
            using var game = TestGame.AtMainMenu();
            // An empty name typed in the editor is dropped.
            Rename("");
            // Two and thirteen characters lie just outside the 3 to 12 range; sent straight
            // through the account's command, neither may reach the server.
            PlayFab.Account.UpdatePlayerName.Execute("ab");
            PlayFab.Account.UpdatePlayerName.Execute("ThirteenChars");
            // Refreshing the payload reads the profile back, so a null display name there proves
            // no name was accepted, and the local name stays Player.
            PlayFab.UpdatePayload.Execute();
            Engine.Run(1);

            Assert.Null(PlayFab.Payload.Value.PlayerProfile.DisplayName);
            Assert.Equal("Player", UserData.PlayerName.Value);
        }

        [Fact]
        public void LeaderboardTabsFillFromTheServerWithTheRowsAroundAPlayerBelowTheTop()
        {
            using var game = TestGame.AtMainMenu();
            // The player posts 50 daily points before any rival exists.
            PlayFab.Statistics.UpdateStatistics.Execute(50);
            TestGame.RunUntil(() => Stat("Daily_Points") == 50, 5, "points sent");
            // Eleven rival accounts are made directly through the client API, each named and
            // scored right after its own login: Rival1 gets 100 daily points and Rival11 gets
            // 1100.
            for (var i = 1; i <= 11; i++)
            {
                PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = "rival" + i, CreateAccount = true }, null, null);
                PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = "Rival" + i }, null, null);
                PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest
                {
                    Statistics = new List<StatisticUpdate> { new StatisticUpdate { StatisticName = "Daily_Points", Value = 100 * i } }
                }, null, null);
            }
            game.Restart();
            WaitForMenu(Menus.MainMenu);

            // With the controller re-enabled, the main menu is hidden and the leaderboard shown
            // directly.
            Reenable<LeaderboardController>();
            UI.HideCurrentMenu.Execute();
            UI.ShowMenu.Execute(Menus.Leaderboard);
            WaitForMenu(Menus.Leaderboard);
            // With eleven rivals above, the player's 50 ranks 12th. Rival11's 1100 tops the board
            // and Rival1's 100 is row 11, so the board shows the top rows together with the rows
            // around a player below them.
            TestGame.RunUntil(() => ConsoleView.Describe().Contains("12 | YOU | 50"), 5, "daily board");
            var daily = ConsoleView.Describe();
            Assert.Contains("1 | Rival11 | 1100", daily);
            Assert.Contains("11 | Rival1 | 100", daily);

            // The rivals posted only daily points, so the weekly board holds the player alone at
            // row 1, and only the weekly tab stays on.
            Assert.True(ConsoleView.Toggle("weeklyToggle"));
            TestGame.RunUntil(() => ConsoleView.Describe().Contains("1 | YOU | 50"), 5, "weekly board");
            Assert.DoesNotContain("Rival", ConsoleView.Describe());
            Assert.Contains("dailyToggle=off weeklyToggle=on", ConsoleView.Describe());
        }

        [Fact]
        public void TheDailyRewardIsClaimedThroughTheRewardScreenOnceADayAndTheServerCreditsIt()
        {
            using var game = TestGame.AtMainMenu();
            ClaimTheDailyReward();
            WaitForMenu(Menus.MainMenu);
            // The claimed 50 on top of the starting 100 coins gives 150 on the main menu.
            TestGame.RunUntil(() => ConsoleView.Describe().Contains("texts: 150 |"), 5, "coins credited and shown");
            Assert.True(UserData.InformedAboutDailyReward.Value);

            // A paid pack's reward on the same screen, as a purchase shows it, closes through OK only.
            var pack = new CurrencyItem();
            pack.Init(PlayFab.Store.CatalogItems.Value.Single(i => i.ItemId == "burger_pack_1"));
            UI.HideCurrentMenu.Execute();
            // The pack is bound as the reward before the screen opens, so the screen shows a
            // purchase's reward.
            UI.GetReward.BindingItemReward.Execute(pack);
            UI.ShowMenu.Execute(Menus.GetReward);
            WaitForMenu(Menus.GetReward);
            Engine.Run(0.5f);
            Assert.DoesNotContain("collectButton", ConsoleView.Describe());
            Click("okButton");
            WaitForMenu(Menus.MainMenu);
        }

        [Fact]
        public void ADayAfterAClaimTheNextDayIsDueAndUntilThenTheWindowCountsDown()
        {
            using var game = TestGame.AtMainMenu();
            ClaimTheDailyReward();
            game.Restart();
            WaitForMenu(Menus.MainMenu);
            TestGame.RunUntil(() => PlayFab.IsLogged, 5, "signed in");
            // After the restart a check-in is requested directly; it must report not eligible,
            // since the claim came before the restart.
            PlayFab.Account.CheckIn.Execute();
            TestGame.RunUntil(() => PlayFab.Account.CheckInResult.Value?.Eligible == false, 5, "claimed before the restart");
            UI.HideCurrentMenu.Execute();
            // Shown with that ineligible result, the window offers no info OK button and counts
            // down. After 1.5 s it must read 23:59:5x, just under a day from the claim.
            UI.DailyReward.ShowDailyReward.Execute(PlayFab.Account.CheckInResult.Value);
            WaitForMenu(Menus.DailyReward);
            Engine.Run(1.5f);
            Assert.Matches(@"texts: 23:59:5\d", ConsoleView.Describe());
            Assert.DoesNotContain("infoOKButton", ConsoleView.Describe());
            Click("uiCloseButton");

            // Moving the server clock 25 hours ahead makes the next check-in eligible again.
            PlayFabServer.Clock = () => DateTime.UtcNow.AddHours(25);
            PlayFab.Account.CheckIn.Execute();
            TestGame.RunUntil(() => PlayFab.Account.CheckInResult.Value?.Eligible == true, 5, "next day");
        }

        [Fact]
        public void AMissionCompletedByAStatisticOpensItsCrest()
        {
            using var game = TestGame.AtMainMenu();
            // The catalog and mission progress must be loaded before a crest item can be built and
            // its state judged.
            TestGame.RunUntil(() => PlayFab.Store.CatalogIsInitialized.Value && PlayFab.Missions.MissionsProgress.Value != null, 10, "catalog and missions");
            // Builds a fresh CrestItem from the C10 catalog entry on each call, so the state it
            // returns reflects mission progress at that moment.
            ItemStoreState State()
            {
                var crest = new CrestItem();
                crest.Init(PlayFab.Store.CatalogItems.Value.Single(i => i.ItemId == "C10"));
                return crest.State;
            }
            Assert.Equal(ItemStoreState.Locked, State());

            // Adding 500 to Total_EatenFood and uploading with 0 points must complete the EatFood
            // mission, which moves C10 from Locked to Opened.
            PlayFab.Statistics.UpdateStatValue(StatisticNameEnum.Total_EatenFood, 500);
            PlayFab.Statistics.UpdateStatistics.Execute(0);
            TestGame.RunUntil(() => PlayFab.Missions.MissionsProgress.Value.Single(m => m.Id == "EatFood").IsCompleted, 5, "mission completed");
            Assert.Equal(ItemStoreState.Opened, State());

            // Selected in the player editor, the opened crest is granted without coins.
            Click("playerAreaButton");
            WaitForMenu(Menus.PlayerEditor);
            // The editor lists 11 crests, and C10 is clicked among them.
            TestGame.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UICrestItem>().Length == 11, 10, "crests listed");
            ClickItem(UnityEngine.Object.FindObjectsOfType<UICrestItem>().Single(c => c.CrestItem.Id == "C10"));
            WaitForMenu(Menus.CrestInfo);
            // The action grants C10 into the inventory while the coins stay at 100.
            Click("actionButton");
            TestGame.RunUntil(() => PlayFab.UserInventory.Items.Exists(i => i.ItemId == "C10"), 5, "crest granted");
            Assert.Equal(100, UserData.SoftCurrency.Value);
        }

        [Fact]
        public void StatisticsQueuedDuringAMatchAreSentWithThePointsAfterIt()
        {
            using var game = TestGame.AtMainMenu();
            // Total_EatenFood at 0 means the statistics exist on the server before anything is
            // queued.
            TestGame.RunUntil(() => Stat("Total_EatenFood") == 0, 10, "statistics set up");
            var statistics = PlayFab.Statistics;
            // Queued changes stay local until an upload. Total_EatenFood adds up to 3 + 4 = 7,
            // while PerMatch_Mass keeps the later value, 20.
            statistics.UpdateStatValue(StatisticNameEnum.Total_EatenFood, 3);
            statistics.UpdateStatValue(StatisticNameEnum.Total_EatenFood, 4);
            statistics.UpdateStatValue(StatisticNameEnum.PerMatch_Mass, 30);
            statistics.UpdateStatValue(StatisticNameEnum.PerMatch_Mass, 20);
            Assert.Equal(0, Stat("Total_EatenFood"));

            Reenable<StatisticController>();
            // The upload with 40 points sends the queue, and the 40 appears as both Highscore and
            // Daily_Points.
            statistics.UpdateStatistics.Execute(40);
            statistics.UpdateStatValue(StatisticNameEnum.Total_EatenFood, 5); // queued while the upload is in flight
            TestGame.RunUntil(() => Stat("Highscore") == 40, 5, "statistics sent");
            Assert.Equal((7, 20, 40), (Stat("Total_EatenFood"), Stat("PerMatch_Mass"), Stat("Daily_Points")));
            // The 5 queued during the first upload goes out with the next one, so 7 + 5 = 12, and
            // the queue ends empty.
            statistics.UpdateStatistics.Execute(0);
            TestGame.RunUntil(() => Stat("Total_EatenFood") == 12, 5, "the change queued in flight sent next");
            Assert.Empty(statistics.StatisticsForUpdate);
            // The second upload's 0 points leaves the highscore at 40.
            Assert.Equal(40, UserData.Highscore.Value);
        }

        [Fact]
        public void SavedDataIsLoadedByAnOfflineStartAndItsCoinsReachTheServerOnTheNextSignIn()
        {
            using var game = TestGame.AtMainMenu();
            // The name, sound setting 0 and the starting 100 coins are saved locally before the
            // restart.
            Rename("Saver");
            UserData.SoundSetting.Value = 0;
            UserData.SaveSettings.Execute();
            TestGame.RunUntil(() => PlayFab.Account.DisplayName.Value == "Saver", 5, "name sent");

            game.Restart();
            // Going offline right after the restart makes the new start's sign-in end as not
            // reachable.
            Reachability.Offline = true;
            // Switched off while it waits for the sign-in, the user data manager loads nothing
            // until it is on again.
            var userDataManager = UnityEngine.Object.FindObjectOfType<UserDataManager>();
            userDataManager.enabled = false;
            TestGame.RunUntil(() => PlayFab.LoginState.Value == PlayFabManager.LoginState.NotReachable, 30, "offline sign-in");
            Engine.Run(1);
            // No user data contract exists yet, even after the failed sign-in.
            Assert.Null(UserData);
            userDataManager.enabled = true;
            WaitForMenu(Menus.MainMenu);
            Assert.False(PlayFab.IsLogged);
            // Once re-enabled, the manager loads the saved name, sound setting and 100 coins while
            // offline.
            Assert.Equal(("Saver", 0, 100), (UserData.PlayerName.Value, UserData.SoundSetting.Value, UserData.SoftCurrency.Value));
            Assert.Contains("texts: 100 | Saver |", ConsoleView.Describe());

            // Switched off and on again, the sign-in manager still signs in; coins added through
            // the user data's input are synced.
            var playFabManager = UnityEngine.Object.FindObjectOfType<PlayFabManager>();
            playFabManager.enabled = false;
            playFabManager.enabled = true;
            // Thirty coins go in through addCurrecy while offline. With the network back and a new
            // connection check, the next sign-in must bring the server's coins to 100 + 30 = 130,
            // and the user data must show the same.
            UserData.addCurrecy.Value = 30;
            Reachability.Offline = false;
            TestGame.Contract<CNetworkManager>().UpdateConnectionStatus.Execute(5);
            TestGame.RunUntil(() => PlayFab.IsLogged && PlayFab.UserInventory.SoftCurrency.Value == 130, 10, "coins synced");
            Assert.Equal(130, UserData.SoftCurrency.Value);
        }
    }
}

