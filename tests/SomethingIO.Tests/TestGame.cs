using System;
using System.IO;
using System.Linq;
using Example;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SomethingIO.Tests
{
    /// <summary>
    /// Boots the game through the example host's boot code on a fresh engine, server and save
    /// folder, as a first start of the app would; a second boot on the same folder is a restart.
    /// </summary>
    public sealed class TestGame : IDisposable
    {
        private const System.Reflection.BindingFlags Flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

        public readonly string SaveFolder;

        public TestGame(string saveFolder = null)
        {
            SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "SomethingIO.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(SaveFolder);
            Restart(keepServer: false);
        }

        /// <summary>Starts the app again on the same save folder; the server keeps its players' file unless told otherwise.</summary>
        public void Restart(bool keepServer = true)
        {
            if (!keepServer)
            {
                PlayFab.PlayFabServer.Reset();
            }
            Engine.Reset();
            // The runtime doesn't run a type initializer twice, so the contract registries are emptied here.
            foreach (var registry in new[] { typeof(App.Common), typeof(App.IngameVisibleOnly) }.Select(t => t.GetField("Contracts", Flags).GetValue(null)))
            {
                registry.GetType().GetFields(Flags).ToList().ForEach(f => ((System.Collections.IDictionary)f.GetValue(registry)).Clear());
            }
            Host.Boot(SaveFolder);
        }

        /// <summary>A first start, past the intro comic, on the main menu; an offline one starts with the network down.</summary>
        public static TestGame AtMainMenu(bool offline = false)
        {
            var game = new TestGame();
            UnityEngine.Networking.Reachability.Offline = offline;
            RunUntil(() => Object.FindObjectOfType<Comics>(), 60, "comics");
            UnityEngine.UI.Clicks.Click(Object.FindObjectOfType<Comics>().SkipPageButton);
            RunUntil(() => Contract<CUIManager>().CurrentMenuType.Value == SyvaNix.SomethingIO.Menus.MainMenu && Menu<UIMainMenu>().State == VisbilityStates.Shown, 60, "main menu");
            return game;
        }

        /// <summary>Presses a visible button as a person would; fails the test if there is none.</summary>
        public static void Click(string button) => Xunit.Assert.True(ConsoleView.Click(button), $"{button} not clickable\n{ConsoleView.Describe()}");

        /// <summary>Presses a listed item's own button.</summary>
        public static void ClickItem(Component item) => Xunit.Assert.True(UnityEngine.UI.Clicks.Click(item.GetComponentsInChildren<UnityEngine.UI.Button>().First(b => b.interactable)), item.name);

        public static bool Shown(SyvaNix.SomethingIO.Menus menu) =>
            Contract<CUIManager>()?.CurrentMenuType.Value == menu
            && Object.FindObjectOfType<UIRoot>().AvailableMenus.Single(m => m.MenuType == menu).State == VisbilityStates.Shown;

        /// <summary>Runs until the menu is the current one and shown.</summary>
        public static void WaitForMenu(SyvaNix.SomethingIO.Menus menu, float seconds = 60) => RunUntil(() => Shown(menu), seconds, menu.ToString());

        public static T Menu<T>() where T : UIBase => Object.FindObjectsOfType<T>().Single();

        public static T Contract<T>() => App.Common.Resolve<T>();

        /// <summary>A private field's value, as the prefab or the game holds it.</summary>
        public static T Get<T>(object target, string field) => (T)target.GetType().GetField(field, Flags).GetValue(target);

        /// <summary>Runs frames until the condition holds; fails the test if it never does.</summary>
        public static void RunUntil(Func<bool> condition, float seconds = 30f, string what = "condition")
        {
            if (!Engine.RunUntil(condition, seconds))
            {
                throw new TimeoutException($"{what} not reached in {seconds} s of game time");
            }
        }

        public void Dispose()
        {
            Engine.Reset();
            Directory.Delete(SaveFolder, true);
        }
    }
}
