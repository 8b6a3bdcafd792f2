/*
 * Ends a match for the local player by notifying the player manager, passing it the player's own
 * result, switching off ingame systems and closing the current menu. A win or loss is then added
 * to user data. The bool argument picks the next step: either save the match count and match data
 * and show the MatchEnded menu, or load the menu scenarios with the MatchExit referrer. Both paths
 * save user data, and map objects are deinitialized last.
 */
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Systems;
using UnityEngine;

namespace SyvaNix.SomethingIO.Scenarios
{
    public class MatchEndedScenario : Common.Scenario<bool>
    {
         public override void Run(bool showResults)
        {
            Debug.Log($"zys4-----------------------------:001");
            CUIManager uiManager = App.Common.Resolve<CUIManager>();
            // Unlike the other managers, this one comes from App.IngameVisibleOnly rather than
            // App.Common.
            CMatchManager matchManager = App.IngameVisibleOnly.Resolve<CMatchManager>();
            CUserDataManager userDataManager = App.Common.Resolve<CUserDataManager>();
            CConfig configManager = App.Common.Resolve<CConfig>();
            var playerManager = App.Common.Resolve<CPlayerManager>();
            playerManager.OnMatchEnded.Execute();
            playerManager.SetLastMatchResult.Execute(matchManager.SelfMatchResults.Value);
            
            var main = App.Common.Resolve<CMain>();
            // Ingame systems are switched off before either branch shows a menu or loads the menu
            // scenarios.
            main.SetIngameSystemsActive.Execute(false);
            uiManager.CloseCurrentMenu.Execute(false);

            Debug.Log($"zys4-----------------------------:002");
            // Only first place counts as a victory. Every other place, including second, and a
            // match left before its end (no result yet) are recorded as a defeat.
            if (matchManager.SelfMatchResults.Value?.Place == 1)
            {
                Debug.Log($"zys4-----------------------------:003");
                userDataManager.AddVictory.Execute();
            }
            else
            {
                Debug.Log($"zys4-----------------------------:004");
                userDataManager.AddDefeat.Execute();
            }

            if (showResults)
            {
                Debug.Log($"zys4-----------------------------:005");
                SaveSystem.IncAndSaveMatchCount();
                SaveSystem.SaveMatchData(new PlayerMatchData
                {
                    Map = userDataManager.SelectedMap.Value,
                    Mode = userDataManager.SelectedMode.Value
                });
                Debug.Log($"zys4-----------------------------:006");
                // The results path alone asks the network manager for a connection status update,
                // using the configured DurationCheckOnMatchEnded.
                App.Common.Resolve<CNetworkManager>().UpdateConnectionStatus.Execute(configManager.Core.DurationCheckOnMatchEnded);

                uiManager.ShowMenu.Execute(Menus.MatchEnded);

                // Each flag is only ever raised to true here. The SaveUserData call below persists
                // them.
                if (!userDataManager.FirstMatchPlayed.Value)
                    userDataManager.FirstMatchPlayed.Value = true;

                if (!userDataManager.ShowButtonsInMainMenu.Value)
                    userDataManager.ShowButtonsInMainMenu.Value = true;

                userDataManager.SaveUserData.Execute();
                Debug.Log($"zys4-----------------------------:007");
            }
            else
            {
                Debug.Log($"zys4-----------------------------:008");
                // The exit path raises only ShowButtonsInMainMenu, so leaving without results does
                // not set FirstMatchPlayed.
                if (!userDataManager.ShowButtonsInMainMenu.Value)
                    userDataManager.ShowButtonsInMainMenu.Value = true;

                userDataManager.SaveUserData.Execute();
                
                main.MenuScenarios.Load.Execute(LoadMenuReferrer.MatchExit);
            }
            Debug.Log($"zys4-----------------------------:009");
            // This runs after either branch, once the results menu is shown or the menu load has
            // been requested.
            App.Common.Resolve<CMapManager>().DeinitMapObjects.Execute();
            Debug.Log($"zys4-----------------------------:010");
        }
    }
}
