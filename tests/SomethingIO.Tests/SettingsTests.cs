/*
 * Checks the settings and the side services by driving the game as a person would: clicking
 * buttons and flipping toggles. It then reads the user-data contract, the audio mixer, the haptics
 * log, quality and physics settings, opened URLs, scheduled notifications and the crash marker.
 * Several tests call game.Restart to prove a value is saved and read back at the next start.
 * OpenSettings waits half a second after the menu appears. Volume reads AudioManager's private
 * mixer by reflection.
 */
using System;
using System.Linq;
using System.Threading;
using Example;
using MoreMountains.NiceVibrations;
using SyvaNix.SomethingIO;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.DebugHelpers;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Systems;
using SyvaNix.SomethingIO.UI;
using Unity.Notifications.Android;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;
using static SomethingIO.Tests.TestGame;
using Object = UnityEngine.Object;

namespace SomethingIO.Tests
{
    /// <summary>Jobs 29-34: settings, audio, vibration, quality, help, rate-us, reminder, language, crash marker.</summary>
    public class SettingsTests
    {
        private static CUIManager UI => TestGame.Contract<CUIManager>();

        private static CUserDataManager User => TestGame.Contract<CUserDataManager>();

        /// <summary>
        /// On failure the message carries the console description, showing what was on screen.
        /// </summary>
        private static void Toggle(string toggle) => Assert.True(ConsoleView.Toggle(toggle), $"{toggle} not visible\n{ConsoleView.Describe()}");

        private static void OpenSettings()
        {
            Click("settingsButton");
            WaitForMenu(Menus.Settings);
            Engine.Run(0.5f);
        }

        private static float Volume(string name)
        {
            // Reflects on AudioManager's private _mixer field, so renaming that field breaks this
            // helper.
            var mixer = typeof(AudioManager).GetField("_mixer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // GetFloat reports false for an unknown exposed parameter; NaN then keeps a wrong name
            // from passing as 0 or -80.
            return ((AudioMixer)mixer.GetValue(Object.FindObjectOfType<AudioManager>())).GetFloat(name, out var value) ? value : float.NaN;
        }

        [Fact]
        public void SoundMusicAndVibrationTogglesSetTheMixerAndAreLoadedAtTheNextStart()
        {
            using var game = TestGame.AtMainMenu();
            // With sound and music on, both mixer groups sit at 0 dB.
            Assert.Equal((0f, 0f), (Volume("EffectsVol"), Volume("MusicVol")));
            var music = Object.FindObjectsOfType<AudioSource>().Single(s => s.name == "musicSource");
            Assert.Equal(TestGame.Contract<CConfig>().View.Sounds.MenuTheme, music.Played.Last());

            OpenSettings();
            Toggle("soundToggle");
            Toggle("musicToggle");
            Toggle("vibrationToggle");
            // Each first flip turns its setting off, to 0.
            Assert.Equal((0, 0, 0), (User.SoundSetting.Value, User.MusicSetting.Value, User.VibrationSetting.Value));
            // Off puts each group at -80 dB.
            Assert.Equal((-80f, -80f), (Volume("EffectsVol"), Volume("MusicVol")));
            Click("uiCloseButton");
            WaitForMenu(Menus.MainMenu);

            game.Restart();
            // Switched off while it waits for the user data, the audio manager plays nothing until
            // it is on again, and then binds once.
            var audio = Object.FindObjectOfType<AudioManager>();
            audio.enabled = false;
            TestGame.RunUntil(() => User != null, 30, "user data");
            Engine.Run(2);
            music = Object.FindObjectsOfType<AudioSource>().Single(s => s.name == "musicSource");
            // Nothing was played while the manager was switched off.
            Assert.Empty(music.Played);
            audio.enabled = true;
            WaitForMenu(Menus.MainMenu);
            // The saved settings were read back after the restart.
            Assert.Equal((0, 0, 0), (User.SoundSetting.Value, User.MusicSetting.Value, User.VibrationSetting.Value));
            Assert.Equal((-80f, -80f), (Volume("EffectsVol"), Volume("MusicVol")));
            Assert.Single(music.Played);
        }

        [Fact]
        public void VibrationCallsTheHapticsOnlyWhileItIsOn()
        {
            using var game = TestGame.AtMainMenu();
            // Handheld.Vibrations counts plain device vibrations apart from the haptics log.
            var deaths = Handheld.Vibrations;
            void Buzz()
            {
                MMVibrationManager.Haptics.Clear();
                VibrationManager.VibrateEvent(VibrationEvents.Death);
                VibrationManager.VibrateEvent(VibrationEvents.Tick);
                VibrationManager.Vibrate(HapticTypes.Success);
            }

            OpenSettings();
            // The first flip switches vibration off.
            Toggle("vibrationToggle");
            Buzz();
            // While off, nothing is logged and the device count is unchanged.
            Assert.Equal((0, deaths), (MMVibrationManager.Haptics.Count, Handheld.Vibrations));
            Toggle("vibrationToggle");
            Buzz();
            // While on, the tick event logs a Warning, the direct call logs Success, and the death
            // event raises the device count by one.
            Assert.Equal(new[] { HapticTypes.Warning, HapticTypes.Success }, MMVibrationManager.Haptics);
            Assert.Equal(deaths + 1, Handheld.Vibrations);
        }

        [Fact]
        public void QualityPresetsAndTheSettingsGroupApplyTheLevelAndThePhysicsStep()
        {
            using var game = TestGame.AtMainMenu();
            // Opens the quality menu directly rather than through a button.
            UI.HideCurrentMenu.Execute();
            UI.ShowMenu.Execute(Menus.QualitySettings);
            WaitForMenu(Menus.QualitySettings);
            Click("lowPresetButton");
            // The low preset gives quality 0 and a 0.04 s fixed step; medium below gives 1 and
            // 0.03 s.
            Assert.Equal((0, 0, 0.04f), (User.QualitySetting.Value, QualitySettings.Level, Time.fixedDeltaTime));
            Click("uiCloseButton");
            WaitForMenu(Menus.MainMenu);

            OpenSettings();
            Assert.Contains("lowQualityToggle=on mediumQualityToggle=off highQualityToggle=off", ConsoleView.Describe());
            Toggle("mediumQualityToggle");
            // The quality toggles work as a group, with one on at a time.
            Assert.Contains("lowQualityToggle=off mediumQualityToggle=on highQualityToggle=off", ConsoleView.Describe());
            Assert.Equal((1, 1, 0.03f), (User.QualitySetting.Value, QualitySettings.Level, Time.fixedDeltaTime));
        }

        [Fact]
        public void AutomaticQualityGoesByTheDeviceMemory()
        {
            using var game = new TestGame();
            // Waits until the automatic choice has become a level.
            TestGame.RunUntil(() => User != null && User.QualitySetting.Value != -1, 30, "auto quality");
            try
            {
                // Each pair sits on one side of a threshold in megabytes: 1399 gives 0, 1400 and
                // 2979 give 1, and 2980 gives 2.
                foreach (var (memory, level) in new[] { (1399, 0), (1400, 1), (2979, 1), (2980, 2) })
                {
                    SystemInfo.systemMemorySize = memory;
                    // Assigning -1 makes the manager choose from systemMemorySize, so the value
                    // read back is a level.
                    User.QualitySetting.Value = -1;
                    Assert.Equal((level, level), (User.QualitySetting.Value, QualitySettings.Level));
                }
            }
            finally
            {
                // Restores the memory size for later tests even when an assert fails.
                SystemInfo.systemMemorySize = 4096;
            }
        }

        [Fact]
        public void HelpAndPrivacyOpenFromTheSettingsAndTheHelpsSkipStartsAnEarlyMatch()
        {
            using var game = TestGame.AtMainMenu();
            OpenSettings();
            Click("privacyPolicyButton");
            // The privacy button opens the configured URL, which Application.OpenedURLs records.
            Assert.Equal(TestGame.Contract<CConfig>().Core.PrivacyPolicyURL, Application.OpenedURLs.Last());
            Click("faqButton");
            WaitForMenu(Menus.FAQ);
            // Help opened from the settings offers no skip; help opened by Play offers skip but no
            // close.
            Assert.DoesNotContain("skipButton", ConsoleView.Describe());
            Click("uiCloseButton");
            WaitForMenu(Menus.Settings);
            Click("uiCloseButton");
            WaitForMenu(Menus.MainMenu);

            Click("playButton");
            WaitForMenu(Menus.FAQ);
            Assert.DoesNotContain("uiCloseButton", ConsoleView.Describe());
            var match = App.IngameVisibleOnly.Resolve<CMatchManager>();
            // The match exists while the help is shown, but it has not started.
            Assert.Equal(MatchState.None, match.State.Value);
            // Cleared so that only the countdown's haptics are counted.
            MMVibrationManager.Haptics.Clear();
            Click("skipButton");
            WaitForMenu(Menus.GameMain);
            TestGame.RunUntil(() => match.State.Value == MatchState.Game, 10, "countdown");
            // The countdown's ticks vibrate while vibration is on.
            Assert.Contains(HapticTypes.Warning, MMVibrationManager.Haptics);
        }

        [Fact]
        public void RateUsComesAfterAFirstWinAndItsButtonOpensTheStoreAndSavesTheRating()
        {
            using var game = TestGame.AtMainMenu();
            var statistics = TestGame.Contract<CPlayFabManager>().Statistics;
            statistics.UpdateStatValue(StatisticNameEnum.Total_MatchesWins);
            statistics.UpdateStatValue(StatisticNameEnum.Total_MatchesPlayed, 2);
            // One win and two matches played, then a statistics update, make the rate-us window
            // open.
            statistics.UpdateStatistics.Execute(10);
            WaitForMenu(Menus.RateUs);
            var opened = Application.OpenedURLs.Count;

            Click("actionButton");
            WaitForMenu(Menus.MainMenu);
            Assert.Equal(opened + 1, Application.OpenedURLs.Count);
            // Accepting sets the next request to 7.
            Assert.Equal(7, User.NextRequestAboutRateUs.Value);

            game.Restart();
            WaitForMenu(Menus.MainMenu);
            Assert.True(User.PlayerGaveRating.Value);
        }

        [Fact]
        public void RateUsRuleGoesByWinsPlayedMatchesTheNextRequestAndTheRating()
        {
            using var game = TestGame.AtMainMenu();
            var playFab = TestGame.Contract<CPlayFabManager>();
            // Waits for the loaded statistics, since Need edits them in place.
            TestGame.RunUntil(() => playFab.Payload.Value.PlayerProfile.Statistics?.Count > 0, 10, "statistics");
            var stats = playFab.Payload.Value.PlayerProfile.Statistics;
            // Writes wins, matches played and the next request straight into the loaded data, then
            // blocks on the rule through Result.
            bool Need(int wins, int played, int next)
            {
                stats.Single(s => s.Name == StatisticNameEnum.Total_MatchesWins.ToString()).Value = wins;
                stats.Single(s => s.Name == StatisticNameEnum.Total_MatchesPlayed.ToString()).Value = played;
                User.NextRequestAboutRateUs.Value = next;
                return TestGame.Menu<UIRateUs>().NeedToShowRateUs().Result;
            }

            // One win asks at 2 played but not at 1. No wins asks at 5 played but not at 4 or 6.
            // With 3 wins and 12 played, it asks when the next request is 12 but not when it is
            // 17.
            Assert.Equal(
                new[] { true, false, true, false, false, true, false },
                new[] { Need(1, 2, 0), Need(1, 1, 0), Need(0, 5, 0), Need(0, 4, 0), Need(0, 6, 0), Need(3, 12, 12), Need(3, 12, 17) });
            // A rating already given blocks a request that would otherwise be made.
            User.PlayerGaveRating.Value = true;
            Assert.False(Need(1, 2, 0));

            // Asked at the next start before the rate-us window was ever switched on.
            game.Restart();
            // Found through the root's menu list because the window is inactive, and
            // FindObjectOfType skips inactive objects.
            var rateUs = Object.FindObjectOfType<UIRoot>().AvailableMenus.OfType<UIRateUs>().Single();
            var need = rateUs.NeedToShowRateUs();
            // The rule is asynchronous, so it must finish before Result is read.
            TestGame.RunUntil(() => need.IsCompleted, 10, "rate-us rule");
            Assert.False(rateUs.isActiveAndEnabled);
            Assert.False(need.Result);
        }

        [Fact]
        public void TheReminderIsScheduledAtEachStartForADayLaterReplacingTheLastOne()
        {
            using var game = new TestGame();
            // The saved notification id reads 0 until a reminder has been scheduled.
            TestGame.RunUntil(() => SaveSystem.Load24NotificationAndroidId() != 0, 60, "reminder");
            var first = SaveSystem.Load24NotificationAndroidId();
            var reminder = AndroidNotificationCenter.Scheduled[first];
            Assert.Equal(("We miss you!", "Come back and grow your burger!"), (reminder.Title, reminder.Text));
            // The fire time falls between 23.9 and 24 hours from now.
            Assert.InRange(reminder.FireTime, DateTime.Now.AddHours(23.9), DateTime.Now.AddHours(24));

            game.Restart();
            TestGame.RunUntil(() => SaveSystem.Load24NotificationAndroidId() != first, 60, "second reminder");
            // After the restart the old reminder is no longer scheduled, and the new id is.
            Assert.False(AndroidNotificationCenter.Scheduled.ContainsKey(first));
            Assert.True(AndroidNotificationCenter.Scheduled.ContainsKey(SaveSystem.Load24NotificationAndroidId()));
        }

        [Fact]
        public void TheLanguageIsSetAtStartAndTextsComeFromItsTerms()
        {
            // An unknown language code set before start is replaced by EN.
            I2.Loc.LocalizationManager.CurrentLanguage = "XX";
            using var game = new TestGame();
            Assert.Equal("EN", I2.Loc.LocalizationManager.CurrentLanguage);
            TestGame.RunUntil(() => ConsoleView.Describe().Contains("texts: Loading"), 10, "loading text");
        }

        [Fact]
        public void TheCrashMarkerShowsWhenAnExceptionIsLogged()
        {
            using var game = new TestGame();
            // Passing true includes inactive children, so the hidden marker image is found.
            var marker = Object.FindObjectOfType<CrashCatcher>().GetComponentInChildren<Image>(true).gameObject;
            // A plain error log, with no exception, leaves the marker hidden.
            Debug.LogError("not an exception");
            Assert.False(marker.activeSelf);

            // Turned off, the catcher no longer marks; turned on again, it marks once more.
            var catcher = Object.FindObjectOfType<CrashCatcher>().gameObject;
            catcher.SetActive(false);
            // Throws from a posted callback, so the exception surfaces during the engine run that
            // follows.
            SynchronizationContext.Current.Post(_ => throw new InvalidOperationException("crash"), null);
            Engine.Run(0.1f);
            Assert.False(marker.activeSelf);
            catcher.SetActive(true);

            SynchronizationContext.Current.Post(_ => throw new InvalidOperationException("crash"), null);
            Engine.Run(0.1f);
            Assert.True(marker.activeSelf);
        }
    }
}
