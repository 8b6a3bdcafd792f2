/*
 * Starts a match: a loading menu is shown, the game scene is picked and loaded, the map is
 * initialized, and the local player and bots are spawned before in-game managers and systems are
 * switched on and the loader closes. The order is load-bearing. The map is awaited before anything
 * is spawned, and the match manager is resolved only after the in-game managers are activated. At
 * the end, either the match starts at once or TryShowInfoAboutGameplay checks the player's PlayFab
 * statistics to choose between starting the match and showing the FAQ.
 */
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using Common;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Scenarios
{
    public class StartGameScenario : Scenario<Unit>
    {
        /// <summary>
        /// Being async void, Run returns to its caller at the first await and the rest of the
        /// sequence continues later with nothing to await or catch.
        /// </summary>
        public override async void Run(Unit noParams)
        {
            Log("StartGameScenario.Run");

            CMain main = App.Common.Resolve<CMain>();
            CUIManager uiManager = App.Common.Resolve<CUIManager>();
            CConfig config = App.Common.Resolve<CConfig>();
            CUserDataManager userData = App.Common.Resolve<CUserDataManager>();

            // open loader window
            uiManager.CloseCurrentMenu.Execute(false);
            uiManager.ShowMenu.Execute(Menus.Loading);
            uiManager.LoadInGameWindows.Execute();

            // The scene comes from GetGameScene, so a developer override in the config replaces
            // the user's selected map.
            Scenes gameScene = GetGameScene(userData, config);

            // load game scene
            main.Scenes.Load.Execute(gameScene);

            // init map. it's important that all the local and singleton data has been initialized before that moment
            CMapManager mapManager = App.Common.Resolve<CMapManager>();
            CObjectManager objectManager = App.Common.Resolve<CObjectManager>();
            // Awaited so the map data exists before the player, the bots and the map objects are
            // created below.
            await mapManager.InitMap();

            // init map
            {
                GameObject selfPlayerEntity;

                // os player
                {
                    CPlayerManager playerManager = App.Common.Resolve<CPlayerManager>();

                    // spawn player
                    selfPlayerEntity = objectManager.CreatePlayer();
                    // The player object is created by the object manager first, then placed by the
                    // map manager, then initialized by the player manager, in that order.
                    mapManager.SpawnPlayer.Execute(selfPlayerEntity);

                    // show up player
                    playerManager.InitPlayer.Execute(selfPlayerEntity);

                    // Log Player Skin Type
                    DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
                    // The skin type enum is sent as its integer value under the parameter name
                    // "int".
                    parameters.AddParam("int", (int)playerManager.SelfPlayer.Value.SkinType.Value);
                    DevToDev.Analytics.CustomEvent(DevToDevEvents.PLAYER_GET_SKIN, parameters);

                    // create bots
                    if (config.Core.Bots.Enabled)
                    {
                        if (config.Core.Bots.SpawnAccordingToUserSkill)
                        {
                            if (config.Core.Bots.LogDifficultyLevels)
                            {
                                Debug.LogError("DIFFICULTY: " + userData.DifficultyLevel.Value);
                            }

                            // Bots follow a difficulty scheme derived from the user's current
                            // difficulty level; with this flag off, each configured bot type gets
                            // one CreateBotPlayersByType call instead.
                            BotDifficulty[] schemeByLevel = BotsHelper.GetSchemeByLevel(userData.DifficultyLevel.Value);
                            playerManager.CreateBotsByDifficulties.Execute(schemeByLevel);
                        }
                        else
                        {
                            config.Core.Bots.Types.ForEach(type => { playerManager.CreateBotPlayersByType.Execute(type); });
                        }
                    }
                }

                // init objects, like: walls, spawners, wells, etc
                {
                    mapManager.InitMapObjects.Execute();
                }

                // Both calls depend on earlier steps: the setup data comes from the map
                // initialized above, and the camera follows the spawned player's transform.
                App.Common.Resolve<CQualitySettingsManager>().CheckMapSetup.Execute(mapManager.Data.Value.SetupData);
                App.Common.Resolve<CCameraManager>().SetGameCamera.Execute(selfPlayerEntity.transform);
            }

            // notify other game managers to start their initialization process
            main.SetIngameManagersActive.Execute(true);

            // initialize match manager. It's important to do it here, after the registration of all the public IGameManages
            CMatchManager matchManager = await App.IngameVisibleOnly.ResolveAsync<CMatchManager>();
            // Entity storage is initialized only after the in-game managers were activated just
            // above.
            matchManager.InitEntitiesStorage.Execute();

            // allow to do logic
            main.SetIngameSystemsActive.Execute(true);

            // One second, a garbage collection, then another second, all while the loader still
            // covers the screen.
            await TimeSpan.FromSeconds(1d);
            System.GC.Collect();
            await TimeSpan.FromSeconds(1d);

            // Close loader
            uiManager.CloseCurrentMenu.Execute(false);

            // Users already informed about gameplay go straight to the main game menu and the
            // match; others go through the statistics check.
            if (!userData.InformedAboutGameplay.Value)
            {
                TryShowInfoAboutGameplay();
            }
            else
            {
                uiManager.ShowMenu.Execute(Menus.GameMain);
                matchManager.RunMatch.Execute();
            }

            App.Common.Resolve<CAudio>().PlayGameTheme.Execute();
            DevToDev.Analytics.CustomEvent(DevToDevEvents.PLAYER_START_GAME);
        }

        /// <summary>
        /// Example: with OverrideGameScene true, config.Dev.GameScene is returned whatever map the
        /// user selected.
        /// </summary>
        private Scenes GetGameScene(CUserDataManager userData, CConfig config)
        {
            Scenes gameScene;

            if (config.Dev.OverrideGameScene)
            {
                gameScene = config.Dev.GameScene;
            }
            else
            {
                gameScene = userData.SelectedMap.Value;
            }

            return gameScene;
        }

        private async void TryShowInfoAboutGameplay()
        {
            CUIManager uiManager = App.Common.Resolve<CUIManager>();

            // The null-conditional chain yields null when the payload or profile is missing, and
            // that case falls through to showing the FAQ.
            List<StatisticModel> stats = App.Common.Resolve<CPlayFabManager>().Payload.Value?.PlayerProfile?.Statistics;
            if (stats != null && stats.Count > 0)
            {
                StatisticModel winCountStat = stats.Find(s => s.Name == StatisticNameEnum.Total_MatchesWins.ToString());
                StatisticModel playCountStat = stats.Find(s => s.Name == StatisticNameEnum.Total_MatchesPlayed.ToString());

                // Either one win or three matches played is enough. For example, 0 wins and 3
                // played starts the match, while 0 wins and 2 played shows the FAQ.
                if ((winCountStat != null && winCountStat.Value >= 1) || (playCountStat != null && playCountStat.Value >= 3))
                {
                    CUserDataManager userData = App.Common.Resolve<CUserDataManager>();
                    // The flag is saved, so on later starts Run takes the direct path and skips
                    // this check.
                    userData.InformedAboutGameplay.Value = true;
                    userData.SaveUserData.Execute();

                    uiManager.ShowMenu.Execute(Menus.GameMain);

                    CMatchManager matchManager = await App.IngameVisibleOnly.ResolveAsync<CMatchManager>();
                    matchManager.RunMatch.Execute();
                }
                else
                {
                    // On this path and the one below, only the FAQ is shown; this method does not
                    // call RunMatch here.
                    uiManager.FAQ.Show.Execute(true);
                }
            }
            else
            {
                uiManager.FAQ.Show.Execute(true);
            }
        }
    }
}
