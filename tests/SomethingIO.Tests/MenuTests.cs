using Example;
using SyvaNix.SomethingIO;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.UI;
using UnityEngine;
using Xunit;
using static SomethingIO.Tests.TestGame;

namespace SomethingIO.Tests
{
    /// <summary>Jobs 1-4: boot, the intro comic, menu navigation and popups, as a person at the console drives them.</summary>
    public class MenuTests
    {
        private static CUIManager UI => TestGame.Contract<CUIManager>();

        [Fact]
        public void FirstRunShowsTheComicThenTheMainMenuAndTheNextStartGoesStraightToIt()
        {
            using var game = new TestGame();
            TestGame.RunUntil(() => Object.FindObjectOfType<Comics>(), 60, "comics");

            Click("skipButton");
            TestGame.RunUntil(() => !Object.FindObjectOfType<Comics>(), 60, "comics closed");
            WaitForMenu(Menus.MainMenu);
            Assert.True(TestGame.Contract<CUserDataManager>().ComicsViewed.Value);

            game.Restart();
            WaitForMenu(Menus.MainMenu);
            Assert.Null(Object.FindObjectOfType<Comics>());
        }

        [Fact]
        public void MenusOpenAndCloseBackAlongTheStack()
        {
            using var game = new TestGame();
            TestGame.RunUntil(() => Object.FindObjectOfType<Comics>(), 60, "comics");
            Click("skipButton");
            WaitForMenu(Menus.MainMenu);

            Click("settingsButton");
            WaitForMenu(Menus.Settings);
            Click("uiCloseButton");
            WaitForMenu(Menus.MainMenu);

            // Switched off and on again, the UI manager still opens and closes menus.
            var manager = Object.FindObjectOfType<UIManager>();
            manager.enabled = false;
            manager.enabled = true;
            Click("settingsButton");
            WaitForMenu(Menus.Settings);
            Input.PressKey(KeyCode.Escape);
            WaitForMenu(Menus.MainMenu);

            // A store closed without back, as the game's own flows close menus, is stacked again
            // for its next tab, so closing it returns to the main menu.
            Click("skinAreaButton");
            WaitForMenu(Menus.Store);
            UI.CloseCurrentMenu.Execute(false);
            Engine.Run(1);
            UI.Store.ShowCurrencyTab.Execute();
            WaitForMenu(Menus.Store);
            Click("uiCloseButton");
            WaitForMenu(Menus.MainMenu);

            // After a switch to single mode the highscore shows as a share, also when a points
            // highscore comes in later.
            var user = TestGame.Contract<CUserDataManager>();
            user.SelectMode.Execute(GameModes.Single);
            TestGame.RunUntil(() => TestGame.Contract<CPlayFabManager>().IsLogged, 10, "signed in");
            TestGame.Contract<CPlayFabManager>().Statistics.UpdateStatistics.Execute(40);
            TestGame.RunUntil(() => user.Highscore.Value == 40, 10, "highscore");
            Assert.Contains("| 0 %", ConsoleView.Describe());
        }

        [Fact]
        public void AChoicePopupRunsTheAnswerGivenAndCloses()
        {
            using var game = new TestGame();
            TestGame.RunUntil(() => UI != null && Object.FindObjectOfType<UIPopup>(), 10, "UI");
            var answers = "";
            var data = new PopupData { yesButtonAction = () => answers += "yes", noButtonAction = () => answers += "no" };
            var popup = Object.FindObjectOfType<UIPopup>();

            UI.ShowChoicePopup.Execute(data);
            TestGame.RunUntil(() => popup.State == VisbilityStates.Shown, 5, "popup");
            Click("yesButton");
            TestGame.RunUntil(() => popup.State == VisbilityStates.Hidden, 5, "popup closed");

            UI.ShowChoicePopup.Execute(data);
            TestGame.RunUntil(() => popup.State == VisbilityStates.Shown, 5, "popup");
            Click("noButton");
            TestGame.RunUntil(() => popup.State == VisbilityStates.Hidden, 5, "popup closed");

            Assert.Equal("yesno", answers);
        }
    }
}
