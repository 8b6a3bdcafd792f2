/*
 * Drives whole matches through the test harness. Each test starts the game at the main menu and
 * presses Play. It then moves players and food by hand and runs the engine for game time. Finally
 * it checks the match, player, config and user-data contracts, plus on-screen text, audio and
 * haptics. The private helpers hold the shared steps: Play and BackToMenu wait on menu changes,
 * SetLevel sets points and waits for the level to follow, and Field and State read private bot AI
 * fields through Get. The static properties resolve their contracts on every read, so they follow
 * whichever match currently exists.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using MoreMountains.NiceVibrations;
using SyvaNix.SomethingIO;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.UI;
using UnityEngine;
using Xunit;
using static SomethingIO.Tests.TestGame;
using Object = UnityEngine.Object;

namespace SomethingIO.Tests
{
    /// <summary>Jobs 19-23, 27 and 28: a match from the Play button to the results and back to the menu.</summary>
    public class MatchTests
    {
        /// <summary>
        /// Resolved on every read; once the match is torn down this reads null, which is what
        /// BackToMenu waits for.
        /// </summary>
        private static CMatchManager Match => App.IngameVisibleOnly.Resolve<CMatchManager>();

        private static PlayerInfoComponent Self => TestGame.Contract<CPlayerManager>().SelfPlayer.Value;

        /// <summary>
        /// Indexes only the non-self players, in AllPlayers order, so Bot(0) is the first bot even
        /// when the self player comes first; the list is filtered again on each call.
        /// </summary>
        private static PlayerInfoComponent Bot(int i) => Match.AllPlayers.Where(p => !p.IsSelf.Value).ElementAt(i);

        private static CoreData Core => TestGame.Contract<CConfig>().Core;

        private static CUserDataManager User => TestGame.Contract<CUserDataManager>();

        /// <summary>
        /// Single throws unless exactly one Text carries the name, so a missing or duplicated label
        /// fails the test.
        /// </summary>
        private static string Text(string name) => Object.FindObjectsOfType<UnityEngine.UI.Text>().Single(t => t.name == name).text;

        /// <summary>Play from the main menu; a first match shows the gameplay help, whose skip starts the match.</summary>
        private static void Play(bool run = true)
        {
            Click("playButton");
            // Either screen may come first, so both are accepted within 30 seconds.
            TestGame.RunUntil(() => Shown(Menus.FAQ) || Shown(Menus.GameMain), 30, "match screen");
            // With run false the caller wants to inspect the help screen before anything starts,
            // so skip is not pressed.
            if (run && Shown(Menus.FAQ))
            {
                Click("skipButton");
            }
            // With run false the condition is true at once and no wait happens.
            TestGame.RunUntil(() => !run || Match.State.Value == MatchState.Game, 10, "match running");
        }

        /// <summary>Back on the main menu; a daily reward offered on the way is put aside.</summary>
        private static void BackToMenu()
        {
            // Requires both the match to be gone and a menu to be visible, so a menu drawn over a
            // still-live match does not count.
            TestGame.RunUntil(() => Match == null && (Shown(Menus.MainMenu) || Shown(Menus.DailyReward)), 30, "menu");
            if (Shown(Menus.DailyReward))
            {
                // Escape acts as back and dismisses the reward offer.
                Input.PressKey(KeyCode.Escape);
                WaitForMenu(Menus.MainMenu, 5);
            }
        }

        private static void ToRewardScreen()
        {
            // RunUntil repeats the click until ConsoleView reports success, which waits out the
            // button's appearance.
            TestGame.RunUntil(() => ConsoleView.Click("getRewardButton"), 10, "get reward");
            TestGame.RunUntil(() => ConsoleView.Describe().Contains("collectButton"), 5, "collect");
        }

        private static TestGame StartMatch(bool run = true)
        {
            var game = TestGame.AtMainMenu();
            Play(run);
            return game;
        }

        private static void SetLevel(PlayerInfoComponent p, int level)
        {
            // Sets the points to the target level's threshold, then waits for the level to follow:
            // SetLevel(p, 2) assigns Levels[2].Points and waits up to 5 seconds for p.Level to
            // read 2.
            p.Points.Value = Core.PlayersConfig.Levels[level].Points;
            TestGame.RunUntil(() => p.Level.Value == level, 5, "level " + level);
        }

        /// <summary>
        /// Reads a private field of the bot's AI object by name through the Get helper.
        /// </summary>
        private static object Field(PlayerInfoComponent bot, string name) =>
            Get<object>(bot.BotAI.Value, name);

        /// <summary>
        /// The AI state as its name text, compared with names such as Pursuit and Escape.
        /// </summary>
        private static string State(PlayerInfoComponent bot) => Field(bot, "_state").ToString();

        /// <summary>Keeps the player within the bot's sight.</summary>
        private static bool Near(PlayerInfoComponent bot)
        {
            // Moves the player to 2.5 units along x from the bot on every poll. Returning true
            // lets it lead a RunUntil condition, so the move runs before each state check.
            Self.transform.position = bot.transform.position + new Vector3(2.5f, 0, 0);
            return true;
        }

        [Fact]
        public void PlaySpawnsThePlayerAndBotsThenTheHelpStartsTheCountdownTimerAndMusic()
        {
            // run: false leaves the help screen up so the state before the countdown can be
            // checked.
            using var game = StartMatch(run: false);
            Assert.True(Shown(Menus.FAQ));
            Assert.Equal(VisbilityStates.Hidden, TestGame.Menu<UILoading>().State);
            Assert.Equal(Core.Bots.TotalCount, TestGame.Contract<CPlayerManager>().AllBots.Count);
            // One entry per configured bot plus the self player.
            Assert.Equal(Core.Bots.TotalCount + 1, Match.AllPlayers.Count);
            Assert.Equal(MatchState.None, Match.State.Value);

            Click("skipButton");
            WaitForMenu(Menus.GameMain, 5);
            Assert.Equal(MatchState.StartCountdown, Match.State.Value);
            // Right after skip, the countdown label shows the whole prepare time.
            Assert.Equal(Core.PrepareTime.ToString(), Text("startCountdownText"));
            // One second of slack beyond the prepare time.
            TestGame.RunUntil(() => Match.State.Value == MatchState.Game, Core.PrepareTime + 1, "game");
            Engine.Run(2);
            var t = Match.RemainingTicks.Value;
            // Two seconds of play take two off the remaining ticks, so a RoundTime of 120 would
            // leave 118.
            Assert.Equal(Core.RoundTime - 2, t);
            // Minutes and seconds, two digits each: 118 ticks reads "01 : 58".
            Assert.Equal($"{t / 60:D2} : {t % 60:D2}", Text("timeText"));
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip == TestGame.Contract<CConfig>().View.Sounds.GameTheme);
            var camera = TestGame.Contract<CCameraManager>().GameCamera.Value.transform.position;
            // The game camera tracks the player along x to within one decimal place.
            Assert.Equal(Self.transform.position.x, camera.x, 1);
        }

        [Fact]
        public void TheJoystickMovesThePlayerOnceTheCountdownRunsAndTheDashPushesItOn()
        {
            using var game = StartMatch(run: false);
            var start = Self.transform.position;
            // Stick input before the help is skipped must leave the player where it is.
            ConsoleView.Move(1, 0);
            Engine.Run(1);
            Assert.Equal(start, Self.transform.position);

            Click("skipButton");
            Engine.Run(1);
            Assert.True(Self.Move.Value.IsMoving.Value);
            // One second of rightward input covers 3 to 6 units along x, while z stays unchanged.
            Assert.InRange(Self.transform.position.x - start.x, 3f, 6f);
            Assert.Equal(start.z, Self.transform.position.z, 1);

            // The stick flipped straight over turns the player straight back.
            var right = Self.transform.position;
            ConsoleView.Move(-1, 0);
            Engine.Run(0.5f);
            Assert.True(Self.transform.position.x < right.x, "turned back");
            // Rightward input is restored before release, so the stop below starts from a moving
            // player.
            ConsoleView.Move(1, 0);
            Engine.Run(0.5f);

            ConsoleView.Move(0, 0);
            Engine.Run(0.5f);
            Assert.False(Self.Move.Value.IsMoving.Value);
            var stopped = Self.transform.position;
            // E dashes; the player must advance along x even with the stick released.
            Input.PressKey(KeyCode.E);
            Engine.Run(0.5f);
            Assert.True(Self.transform.position.x > stopped.x, "dash");
        }

        [Fact]
        public void ABoostFoodEatenInTheMatchSpeedsThePlayerUpForTheBoostTimeAndTheMatchGoesOn()
        {
            using var game = StartMatch();
            // A second boost and a poison wait off the map, out of the bots' way, until the player takes them.
            var boosts = Match.AllFoods.Where(f => f.IsSpeedBoost).ToList();
            var poison = Match.AllFoods.First(f => f.IsPoisoned);
            boosts[1].transform.position = poison.transform.position = new Vector3(500, 0, 500);
            // Food dropped on the player is eaten within 2 seconds.
            boosts[0].transform.position = Self.transform.position;
            TestGame.RunUntil(() => Self.IsSpeedBoosted.Value, 2, "boosted");
            Assert.Equal(Core.SpeedBoost.BoostRatio, Self.SpeedMultiplier.Value);
            // The energy icon is kept so the same object can be checked again once it is reused
            // for poison.
            var icon = Object.FindObjectsOfType<UIDebuff>().Single(d => d.DebuffType == DebuffEnum.Energy);
            var ticks = Match.RemainingTicks.Value;
            TestGame.RunUntil(() => !Self.IsSpeedBoosted.Value, Core.SpeedBoost.EffectTime + 1, "boost over");
            Assert.Equal(1f, Self.SpeedMultiplier.Value);
            // The match clock kept counting down during the boost.
            Assert.True(Match.RemainingTicks.Value < ticks);

            // A second boost at once, then a poison: the pooled icon's colour loops end with their
            // boosts, so the poison icon keeps the poison colour.
            boosts[1].transform.position = Self.transform.position;
            TestGame.RunUntil(() => Self.IsSpeedBoosted.Value, 2, "boosted again");
            TestGame.RunUntil(() => !Self.IsSpeedBoosted.Value, Core.SpeedBoost.EffectTime + 1, "second boost over");
            poison.transform.position = Self.transform.position;
            TestGame.RunUntil(() => Self.IsPoisoned.Value, 2, "poisoned");
            // The same icon object now carries the poison type.
            Assert.Equal(DebuffEnum.Poison, icon.DebuffType);
            var image = icon.GetComponentsInChildren<UnityEngine.UI.Image>().Single(i => i.name == "debuffImage");
            var poisonColor = image.color;
            // After 1.5 more seconds the colour must be unchanged, so no leftover boost loop
            // recolours it.
            Engine.Run(1.5f);
            Assert.Equal(poisonColor, image.color);
        }

        [Fact]
        public void BotsGoForFoodChaseSmallerPlayersAndFleeBiggerOnes()
        {
            using var game = StartMatch();
            // Any bot eating food shows that bots seek food on their own.
            TestGame.RunUntil(() => Match.AllPlayers.Any(p => !p.IsSelf.Value && p.FoodEaten.Value > 0), 15, "a bot eating");

            // One that hunts only the player, not other bots.
            var hunter = Match.AllPlayers.First(p => !p.IsSelf.Value && !((BotTypeData)Field(p, "_typeData")).CanPursueNonPlayers);
            SetLevel(hunter, 2);
            TestGame.RunUntil(() => Near(hunter) && State(hunter) == "Pursuit", 10, "pursuit");
            // Stays near the hunter until it eats the player.
            TestGame.RunUntil(() => !Self.IsAlive.Value, 10, "self eaten by the hunter");

            var prey = Match.AllPlayers.First(p => !p.IsSelf.Value && p != hunter);
            // Raising the player to level 4 should make another bot switch to Escape once the
            // player is beside it.
            SetLevel(Self, 4);
            TestGame.RunUntil(() => Near(prey) && State(prey) == "Escape", 10, "escape");
        }

        [Fact]
        public void FoodGivesPointsLevelsAndSizeAndLostPointsTakeTheLevelBack()
        {
            using var game = StartMatch();
            // Haptics count taken before eating, so the vibration from eating can be seen.
            var haptics = MMVibrationManager.Haptics.Count;
            var eatFood = TestGame.Contract<CConfig>().View.Sounds.EatFood;
            var (points, eaten) = (Self.Points.Value, Self.FoodEaten.Value);
            // The player view's private fire effect; its starting scale is kept to check it
            // returns later.
            var fire = Get<ParticleSystem>(Self.View.Value, "_onFireEffect").transform;
            var fireScale = fire.localScale;
            // Takes as many live foods as level 1's point threshold, enough to reach level 1 if
            // each gives at least one point.
            var foods = Match.FoodStorage[0].Where(f => f.IsAlive.Value).Take(Core.PlayersConfig.Levels[1].Points).ToList();
            foods.ForEach(f => f.transform.position = Self.transform.position);
            // Every moved food must be switched off and the level must have risen.
            TestGame.RunUntil(() => foods.All(f => !f.gameObject.activeSelf) && Self.Level.Value == 1, 5, "food eaten");

            Assert.Equal(points + foods.Sum(f => f.Points), Self.Points.Value);
            Assert.Equal(eaten + foods.Count, Self.FoodEaten.Value);
            Assert.Equal(Core.PlayersConfig.Levels[1].SizeCoeff, Self.SizeCoeff.Value);
            Assert.Equal(Self.Points.Value.ToString(), Text("pointsText"));
            // The played clips of some audio source include one of the eat-food clips.
            Assert.Contains(Object.FindObjectsOfType<AudioSource>().SelectMany(s => s.Played), eatFood.Contains);
            Assert.True(MMVibrationManager.Haptics.Count > haptics);
            // Players are listed per level in PlayersStorage: after growing, the player leaves
            // list 0 and joins list 1.
            Assert.DoesNotContain(Self, Match.PlayersStorage[0]);
            Assert.Contains(Self, Match.PlayersStorage[1]);

            // A grown player switched off and on, as when reused, shrinks its effects back to the start size.
            Self.gameObject.SetActive(false);
            Self.gameObject.SetActive(true);
            // Zero points takes the level back to 0.
            Self.Points.Value = 0;
            TestGame.RunUntil(() => Self.Level.Value == 0, 5, "level 0");
            Assert.Equal(Core.PlayersConfig.Levels[0].SizeCoeff, Self.SizeCoeff.Value);
            Assert.Equal(fireScale, fire.localScale);
            Assert.DoesNotContain(Self, Match.PlayersStorage[1]);
            // Exactly one entry in list 0, with no duplicate left by the switch off and on.
            Assert.Equal(1, Match.PlayersStorage[0].Count(p => p == Self));
        }

        [Fact]
        public void FoodInTheMouthIsPulledInOnTheFloorPlane()
        {
            using var game = StartMatch();
            // Bots are moved 60 units away so none of them takes the food.
            Match.AllPlayers.Where(p => !p.IsSelf.Value).ToList().ForEach(p => p.transform.position += new Vector3(60, 0, 0));
            // Identity rotation faces +z, so food 1.05 units along z sits right in front of the
            // player.
            Self.transform.rotation = Quaternion.identity;
            var eaten = Self.FoodEaten.Value;
            var food = Match.FoodStorage[0].First(f => f.IsAlive.Value);
            food.transform.position = Self.transform.position + new Vector3(0, 0, 1.05f);
            TestGame.RunUntil(() => !food.gameObject.activeSelf, 5, "food eaten");
            Assert.Equal(eaten + 1, Self.FoodEaten.Value);
            // Pulled until 1 unit away, not dropped straight onto the player.
            Assert.InRange((food.transform.position - Self.transform.position).magnitude, 0.9f, 1.05f);
        }

        [Fact]
        public void ABiggerPlayerEatsASmallerOneWhoRespawnsAndOnlyTheSelfPlayersMealsCount()
        {
            using var game = StartMatch();
            // At level 1 the player can eat the level-0 bot placed on it.
            SetLevel(Self, 1);
            var meal = Bot(0);
            meal.transform.position = Self.transform.position;
            TestGame.RunUntil(() => !meal.IsAlive.Value, 5, "bot eaten");
            // The expected total is level 1's threshold from SetLevel plus the points for eating a
            // level-0 player.
            Assert.Equal(Core.PlayersConfig.Levels[1].Points + Core.PlayersConfig.Levels[0].PlayerEatenPoints, Self.Points.Value);
            Assert.Equal(1, Match.MatchStats.EatenEnemies);
            // The eaten bot is moved off so it stays clear of what follows.
            meal.transform.position += new Vector3(30, 0, 0);

            var big = Bot(1);
            SetLevel(big, 3);
            Bot(2).transform.position = big.transform.position;
            // One bot eating another must leave the self player's EatenEnemies count at 1.
            TestGame.RunUntil(() => !Bot(2).IsAlive.Value, 5, "bot eaten by a bot");
            Assert.Equal(1, Match.MatchStats.EatenEnemies);

            big.transform.position = Self.transform.position;
            TestGame.RunUntil(() => !Self.IsAlive.Value, 5, "self eaten");
            // Being eaten is counted once in EatenByEnemy.
            Assert.Equal(1, Match.MatchStats.EatenByEnemy);
            var respawn = Object.FindObjectOfType<UIRespawn>();
            // The respawn screen names the eater, and the burger view wears a skin whose name
            // starts with "Skin" and the eater's skin type.
            Assert.Contains(respawn.GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text == big.Name.Value);
            Assert.StartsWith("Skin" + big.SkinType.Value, Object.FindObjectOfType<UIBurger>().GetComponentInChildren<SkinComponent>().name);
            // The respawn is allowed one second beyond RespawnTime.
            TestGame.RunUntil(() => Self.IsAlive.Value && !respawn.gameObject.activeSelf, Core.RespawnTime + 1, "self respawned");
        }

        [Fact]
        public void TheTimerEndsTheMatchWithPlacesThenTheRewardIsCreditedAndALaterExitIsADefeat()
        {
            using var game = StartMatch();
            var coins = User.SoftCurrency.Value;
            // 200 points are expected to put the player first.
            Self.Points.Value = 200;
            WaitForMenu(Menus.MatchEnded, Core.RoundTime + 5);
            Assert.Equal(Enumerable.Range(1, Core.Bots.TotalCount + 1), Match.MatchResults.Select(r => r.Place));
            // Pairs each result with the next one to check that points never rise down the list.
            Assert.True(Match.MatchResults.Zip(Match.MatchResults.Skip(1), (a, b) => a.Points >= b.Points).All(x => x));
            // First place pays Rewards[0].
            Assert.Equal((1, Core.Rewards[0]), (Match.SelfMatchResults.Value.Place, Match.SelfMatchResults.Value.Reward));
            Assert.Equal(1, User.DifficultyLevel.Value);
            var bots = Match.AllPlayers.Where(p => !p.IsSelf.Value).ToList();
            // Where each bot stands on the ground: one falling through the floor goes on falling.
            List<Vector2> Standing() => bots.Select(b => new Vector2(b.transform.position.x, b.transform.position.z)).ToList();
            var standing = Standing();
            Engine.Run(2);
            // The bots' ground positions are unchanged two seconds after the end.
            Assert.Equal(standing, Standing());

            ToRewardScreen();
            Click("collectButton");
            BackToMenu();
            Assert.Equal(coins + Core.Rewards[0], User.SoftCurrency.Value);

            // Leaving a match midway from the pause menu counts as a defeat and takes difficulty
            // from 1 back to 0.
            Play();
            Click("settingsButton");
            Click("exitGameButton");
            Click("yesButton");
            BackToMenu();
            Assert.Equal(0, User.DifficultyLevel.Value);
        }

        [Fact]
        public void TheRewardScreenAndTheCreditAgreeOnThePlacesRewardWithAndWithoutTheAd()
        {
            using var game = StartMatch();
            var coins = User.SoftCurrency.Value;
            for (var i = 0; i < Core.Bots.TotalCount; i++)
            {
                // The bots get 20, 21, 22 and so on, so the self player ends last.
                Bot(i).Points.Value = 20 + i;
            }
            WaitForMenu(Menus.MatchEnded, Core.RoundTime + 5);
            // Rewards are indexed by place minus one, so last place uses index TotalCount; with 4
            // bots, place 5 reads Rewards[4].
            var last = Core.Rewards[Core.Bots.TotalCount];
            Assert.Equal(last, Match.SelfMatchResults.Value.Reward);
            ToRewardScreen();
            // The ad reward is the reward for place PlaceForFixedAdsVideoReward, taken as a
            // 1-based place and turned into a 0-based index.
            var adReward = Core.Rewards[Core.PlaceForFixedAdsVideoReward - 1];
            Assert.Equal((last.ToString(), adReward.ToString()), (Text("rewardText"), Text("fixedRewardText")));

            Click("collectButton");
            Assert.Equal(coins + last, User.SoftCurrency.Value);
            // Runs the ad reward command directly; it adds the ad amount on top of the reward
            // already collected.
            User.GetAdIncreasedBattleReward.Execute();
            Assert.Equal(coins + last + adReward, User.SoftCurrency.Value);
        }

        [Fact]
        public void ASingleMatchScoresTheShareOfAllFoodEatenAndPaysTheTargetReached()
        {
            using var game = TestGame.AtMainMenu();
            User.SelectMode.Execute(GameModes.Single);
            Play();
            // A third of all foods, by integer division.
            var foods = Match.FoodStorage[0].Where(f => f.IsAlive.Value).Take(Match.AllFoods.Count / 3).ToList();
            foods.ForEach(f => f.transform.position = Self.transform.position);
            TestGame.RunUntil(() => foods.All(f => !f.gameObject.activeSelf), 5, "food eaten");
            // The points label shows the share of all food eaten to one decimal: 20 eaten of 60
            // reads "33.3%".
            Assert.Equal($"{Self.FoodEaten.Value * 100f / Match.AllFoods.Count:F1}%", Text("pointsText"));

            WaitForMenu(Menus.MatchEnded, Core.RoundTime + 5);
            // Count of reward marks after the first single match, compared after the next one.
            var marks = Object.FindObjectsOfType<UISingleGMRewardElement>().Length;
            var percent = Match.SelfMatchResults.Value.FoodEatenPercentage;
            Assert.Equal(Self.FoodEaten.Value * 100f / Match.AllFoods.Count, percent, 3);
            // The result text truncates to a whole number, so 33.3 shows "33%".
            Assert.Equal($"{(int)percent}%", Text("singleResultText"));
            var coins = User.SoftCurrency.Value;
            ToRewardScreen();
            Click("collectButton");
            // Pays the count of the last SingleRewards entry whose target is at most the share;
            // with targets 10, 30 and 50, a share of 33.3 pays the 30 entry. Last throws if no
            // target was reached.
            Assert.Equal(coins + Core.SingleRewards.Last(r => r.targetInPercent <= percent).count, User.SoftCurrency.Value);

            // The next single match's results show one set of reward marks, not a second beside the first.
            BackToMenu();
            Play();
            WaitForMenu(Menus.MatchEnded, Core.RoundTime + 5);
            Assert.Equal(marks, Object.FindObjectsOfType<UISingleGMRewardElement>().Length);
        }

        [Fact]
        public void LeavingMatchesFromThePauseMenuRecordsDefeatsAndLoadsTheMenuEachTime()
        {
            using var game = TestGame.AtMainMenu();
            for (var i = 1; i <= 3; i++)
            {
                Play();
                // Each new match has exactly the configured number of bots, with none left over
                // from earlier matches.
                Assert.Equal(Core.Bots.TotalCount, TestGame.Contract<CPlayerManager>().AllBots.Count);
                Click("settingsButton");
                WaitForMenu(Menus.Settings, 5);
                Click("exitGameButton");
                Click("yesButton");
                BackToMenu();
                // Difficulty drops by one per exit and stops at -2, reading -1, -2, -2 over the
                // three rounds.
                Assert.Equal(System.Math.Max(-i, -2), User.DifficultyLevel.Value);
            }
        }
    }
}
