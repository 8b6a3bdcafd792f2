/*
 * Plays a first match on the loaded map and checks its objects and cameras: fire and fog traps,
 * poison and boost food, see-through scenery, bombs, falling tiles, the apocalypse, conveyors,
 * carts, living food, and the game and menu cameras. Loaded starts each match and stops on the
 * gameplay help menu, so tests can place the player by setting its position. SetPoints hides the
 * plain food, so points change only through the object under test. Several tests switch objects
 * off and on, as reuse from a pool would, and check that they start again from a fresh state.
 */
using System;
using System.Linq;
using Example;
using SyvaNix.SomethingIO;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static SomethingIO.Tests.TestGame;
using Object = UnityEngine.Object;

namespace SomethingIO.Tests
{
    /// <summary>Jobs 24-26: traps and boosts, bombs, falling floor, apocalypse, map objects and cameras in a match.</summary>
    public class MapObjectTests
    {
        /// <summary>
        /// The match manager is looked up in the in-game registry, not through TestGame.Contract.
        /// </summary>
        private static CMatchManager Match => App.IngameVisibleOnly.Resolve<CMatchManager>();

        private static CMapManager Map => TestGame.Contract<CMapManager>();

        private static PlayerInfoComponent Self => TestGame.Contract<CPlayerManager>().SelfPlayer.Value;

        private static CoreData Core => TestGame.Contract<CConfig>().Core;

        /// <summary>A first match, loaded and waiting on the gameplay help: the systems run, nobody walks yet.</summary>
        private static TestGame Loaded()
        {
            var game = TestGame.AtMainMenu();
            Assert.True(ConsoleView.Click("playButton"));
            // The gameplay help menu appearing marks the match as loaded; up to 30 s is allowed.
            TestGame.RunUntil(() => TestGame.Contract<CUIManager>().CurrentMenuType.Value == Menus.FAQ, 30, "match loaded");
            return game;
        }

        /// <summary>The player's points, with the plain food taken off the map so only what the test brings changes them.</summary>
        private static void SetPoints(int points)
        {
            // Only plain food is switched off; poison and boost food stay for the tests that move
            // them.
            Match.AllFoods.Where(f => !f.IsPoisoned && !f.IsSpeedBoost).ToList().ForEach(f => f.gameObject.SetActive(false));
            Self.Points.Value = points;
            Engine.Run(0.2f);
        }

        [Fact]
        public void AFiringTrapBurnsANearPlayerWhosePointsDropUntilTheBurnEnds()
        {
            using var game = Loaded();
            var home = Self.transform.position;
            SetPoints(40);
            var points = Self.Points.Value;
            // The player stands on the trap until set on fire and then goes back home, so only the
            // burn, not the trap, changes the points.
            Self.transform.position = Object.FindObjectOfType<FireTrap>().transform.position;
            TestGame.RunUntil(() => Self.IsOnFire.Value, 5, "on fire");
            Self.transform.position = home;
            Engine.Run(1.1f);
            // Over 1.1 s the burn must take 2 to 3 points.
            Assert.InRange(Self.Points.Value, points - 3, points - 2);
            Assert.Equal(1, Match.MatchStats.HitFire);
            TestGame.RunUntil(() => !Self.IsOnFire.Value, Core.FireBurning.EffectTime, "burnt out");
            // Once the burn ends, another second must leave the points unchanged.
            points = Self.Points.Value;
            Engine.Run(1);
            Assert.Equal(points, Self.Points.Value);

            // Switched off while firing, the trap goes out; switched on again, it runs one fresh cycle (3 s fire, 1 s idle).
            var trap = Object.FindObjectOfType<FireTrap>();
            // Waiting up to 4 s for idle covers a whole 3 s of fire, and up to 2 s for firing
            // covers the 1 s idle, so the trap is switched off just after it starts firing.
            TestGame.RunUntil(() => !trap.IsFiring, 4, "idle");
            TestGame.RunUntil(() => trap.IsFiring, 2, "firing");
            trap.enabled = false;
            Engine.Run(0.5f);
            Assert.False(trap.IsFiring);
            trap.enabled = true;
            // 3.25 s after re-enabling falls in the idle second that follows a fresh 3 s of fire.
            Engine.Run(3.25f);
            Assert.False(trap.IsFiring);
        }

        [Fact]
        public void FogSlowsAPlayerInsideItAndTheSpeedComesBackOutside()
        {
            using var game = Loaded();
            var home = Self.transform.position;
            // Inside the fog the speed multiplier must equal the fog's coefficient, and back home
            // it must return to exactly 1.
            Self.transform.position = Object.FindObjectOfType<FogTrap>().transform.position;
            TestGame.RunUntil(() => Self.IsSlowedByFog.Value, 1, "in fog");
            Assert.Equal(Core.Fog.SpeedCoeff, Self.SpeedMultiplier.Value);
            Self.transform.position = home;
            TestGame.RunUntil(() => !Self.IsSlowedByFog.Value, 1, "out of fog");
            Assert.Equal(1f, Self.SpeedMultiplier.Value);
        }

        [Fact]
        public void PoisonAndBoostFoodLastTheirTimeAndADeadPlayerStaysUnpoisoned()
        {
            using var game = Loaded();
            SetPoints(40);
            var poisons = Match.AllFoods.Where(f => f.IsPoisoned).ToList();
            // The first poison and the first boost food are both moved onto the player, who must
            // take both within 2 s, with the multiplier then equal to the boost ratio.
            poisons[0].transform.position = Match.AllFoods.First(f => f.IsSpeedBoost).transform.position = Self.transform.position;
            TestGame.RunUntil(() => Self.IsPoisoned.Value && Self.IsSpeedBoosted.Value, 2, "poisoned and boosted");
            Assert.Equal(Core.SpeedBoost.BoostRatio, Self.SpeedMultiplier.Value);
            var points = Self.Points.Value;
            Engine.Run(1.1f);
            // Poison must take 2 to 3 points over 1.1 s, and both effects must wear off within the
            // poison's effect time.
            Assert.InRange(Self.Points.Value, points - 3, points - 2);
            TestGame.RunUntil(() => !Self.IsPoisoned.Value && !Self.IsSpeedBoosted.Value, Core.Poisoning.EffectTime, "worn off");
            Assert.Equal(1f, Self.SpeedMultiplier.Value);

            // A second poison is eaten so the player is poisoned when killed.
            poisons[1].transform.position = Self.transform.position;
            TestGame.RunUntil(() => Self.IsPoisoned.Value, 2, "poisoned again");
            // Killing the player must clear the poison. Over the next second the subscription must
            // see exactly two notifications, and the flag must end false.
            Self.IsAlive.Value = false;
            var changes = 0;
            using (Self.IsPoisoned.Subscribe(_ => changes++))
            {
                Engine.Run(1);
            }
            Assert.False(Self.IsPoisoned.Value);
            Assert.Equal(2, changes);
            // Back to life while the poison's time is not yet over, it stays unpoisoned.
            TestGame.RunUntil(() => Self.IsAlive.Value, Core.RespawnTime + 1, "respawned");
            // A further 0.2 s after respawning lets any leftover poison time act before the check.
            Engine.Run(0.2f);
            Assert.False(Self.IsPoisoned.Value);
        }

        [Fact]
        public void SceneryBetweenTheCameraAndThePlayerTurnsSeeThroughAndSceneryBeyondItStaysSolid()
        {
            using var game = Loaded();
            var camera = TestGame.Contract<CCameraManager>().GameCamera.Value.transform.position;
            // The ray runs from the camera to the player. scenery[0] goes at its midpoint and
            // scenery[1] 3 units past the player on the same line, each lowered a unit so its
            // collider lies on the line.
            var ray = Self.transform.position - camera;
            var scenery = Object.FindObjectsOfType<TransparentableObject>();
            // Each one's collider sits a unit above it.
            scenery[0].transform.position = camera + ray * 0.5f - Vector3.up;
            scenery[1].transform.position = Self.transform.position + ray.normalized * 3 - Vector3.up;
            Engine.Run(0.3f);
            // After 0.3 s only the piece between camera and player may carry the transparent
            // material.
            var seeThrough = TestGame.Contract<CConfig>().View.TransparentMaterial;
            Assert.Equal(seeThrough, scenery[0].GetComponent<Renderer>().sharedMaterial);
            Assert.NotEqual(seeThrough, scenery[1].GetComponent<Renderer>().sharedMaterial);
        }

        [Fact]
        public void APlayerNearABombSetsItOffAndTheBlastTakesPointsDownToTheLevelAndShakesTheCamera()
        {
            using var game = Loaded();
            SetPoints(40);
            // A bomb without a Petard is picked. The player 1 unit away must set it off within 0.5
            // s, and it must explode within its timer plus 0.5 s.
            var bomb = Object.FindObjectsOfType<BombInfoComponent>().First(b => !b.GetComponent<Petard>());
            Self.transform.position = bomb.transform.position + new Vector3(1, 0, 0);
            TestGame.RunUntil(() => bomb.IsTriggeredRx.Value, 0.5f, "triggered");
            TestGame.RunUntil(() => !bomb.IsAliveRx.Value, bomb.TimerRx.Value + 0.5f, "exploded");
            // The blast must leave the player with exactly level 2's points and count one bomb
            // hit.
            Assert.Equal(Core.PlayersConfig.Levels[2].Points, Self.Points.Value);
            Assert.Equal(1, Match.MatchStats.HitBomb);
            // Get takes the camera's _shakeAnchor; a nonzero local offset within 0.5 s shows the
            // shake.
            var shakeAnchor = Get<Transform>(TestGame.Contract<CCameraManager>().GameCamera.Value, "_shakeAnchor");
            TestGame.RunUntil(() => shakeAnchor.localPosition.sqrMagnitude > 0f, 0.5f, "camera shake");

            // The exploded bomb taken again, as from a pool, animates again.
            var view = bomb.GetComponent<BombViewComponent>();
            // Switching the exploded bomb off and on must turn both of its view's animators back
            // on.
            bomb.gameObject.SetActive(false);
            bomb.gameObject.SetActive(true);
            Assert.True(Get<Animator>(view, "_animator1").enabled && Get<Animator>(view, "_animator2").enabled);
        }

        [Fact]
        public void ATileSteppedOnFallsAndThePlayerFallingThroughRespawnsAtTheNearestPoint()
        {
            using var game = Loaded();
            // The first enabled tile is used. A kinematic body with a box collider rests on it for
            // 0.2 s and is destroyed before the player steps on.
            var tile = Object.FindObjectsOfType<FloorTile>().First(t => t.enabled);
            var spot = tile.transform.position;
            // A body that is no player, such as an apocalypse piece landing first, does not step on the tile.
            var piece = new GameObject("piece");
            piece.transform.position = spot;
            piece.AddComponent<Rigidbody>().isKinematic = true;
            piece.AddComponent<BoxCollider>();
            Engine.Run(0.2f);
            Object.Destroy(piece);
            Self.transform.position = spot;
            // The tile must fall within 2 s of the player standing on it. The player must then
            // drop under the floor and die from the fall.
            TestGame.RunUntil(() => tile.State == FloorTileState.Fallen, 2, "tile fallen");
            TestGame.RunUntil(() => Self.IsUnderfloor.Value, 3, "under the floor");
            TestGame.RunUntil(() => !Self.IsAlive.Value, 5, "fallen out");
            // The dead player must be placed at the fall respawn point nearest the tile, by
            // squared distance, with one hole fall counted. After respawn and another second it
            // must stand at height 0.
            var point = Object.FindObjectsOfType<FallRespawnPoint>().OrderBy(p => (p.transform.position - spot).sqrMagnitude).First();
            Assert.Equal(point.transform.position, Self.transform.position);
            Assert.Equal(1, Match.MatchStats.FellHole);
            TestGame.RunUntil(() => Self.IsAlive.Value, Core.RespawnTime + 1, "respawned");
            Engine.Run(1);
            Assert.Equal(0f, Self.transform.position.y);
        }

        [Fact]
        public void TheApocalypseStartsAtItsTimeDroppingPiecesAndCallingBots()
        {
            using var game = Loaded();
            // Skipping the gameplay help lets the match run. The test waits up to 60 s for the
            // remaining ticks to reach the map's apocalypse time.
            Assert.True(ConsoleView.Click("skipButton"));
            var time = Map.Data.Value.SetupData.ApocalypseSettings.Time;
            TestGame.RunUntil(() => Match.RemainingTicks.Value == time, 60, "apocalypse time");
            // No piece exists at that moment; within 3 s one must be below height 1.
            Assert.Empty(Object.FindObjectsOfType<AppocalypseFallingPiece>());
            TestGame.RunUntil(() => Object.FindObjectsOfType<AppocalypseFallingPiece>().Any(p => p.transform.position.y < 1), 3, "a piece down");
            var bots = TestGame.Contract<CPlayerManager>().AllBots;
            // The number of attracted bots must be AttractedBotsCount, or all bots when there are
            // fewer. For example, a count of 3 with 5 bots means exactly 3 have
            // _isAttractedByPlayer set.
            Assert.Equal(Math.Min(Core.Bots.AttractedBotsCount, bots.Count), bots.Count(b => Get<bool>(b, "_isAttractedByPlayer")));
        }

        [Fact]
        public void AConveyorCarriesFoodAlongItsWaypointsAndBackToTheStart()
        {
            using var game = Loaded();
            var conveyor = Object.FindObjectOfType<FoodConveyor>();
            var food = Match.AllFoods.First(f => f.IsConveyable);
            var x = food.transform.position.x;
            // The predicate records x on each check and is true when x has decreased. The food
            // moves forward in +x, so a decrease means it was carried back to the start.
            TestGame.RunUntil(() =>
            {
                var back = food.transform.position.x < x;
                x = food.transform.position.x;
                return back;
            }, 6, "back at the start");
            Assert.Same(conveyor, food.ConveyorInfo.Conveyor);
            var start = food.transform.position;
            // Back at the start, the food must sit exactly on the first waypoint. One second later
            // it must have moved Speed units in x, within 10%, with z unchanged.
            Assert.Equal(conveyor.transform.GetChild(0).position, start);
            Engine.Run(1);
            Assert.InRange(food.transform.position.x - start.x, conveyor.Speed * 0.9f, conveyor.Speed * 1.1f);
            Assert.Equal(start.z, food.transform.position.z);

            // A belt climbing to its last waypoint still carries the food up there and back.
            conveyor.transform.GetChild(2).position += new Vector3(0, 0.5f, 0);
            // With the third waypoint raised half a unit, the food must still come back to the
            // start within 8 s; x carries over from the first loop.
            TestGame.RunUntil(() =>
            {
                var back = food.transform.position.x < x;
                x = food.transform.position.x;
                return back;
            }, 8, "back again past the raised waypoint");
        }

        [Fact]
        public void APlayerRunningIntoACartCrashesItAndTheWreckIsClearedAway()
        {
            using var game = Loaded();
            // The loaded map must hold one cart, one fridge, four tiles and two collidable meshes.
            Assert.Equal((1, 1, 4, 2), (Map.AllCarts.Count, Map.AllFridges.Count, Map.AllTiles.Count, Map.AllCollidableMeshes.Count));
            // Living food switched off and on again, as when reused, walks on.
            var walkers = new Component[] { Object.FindObjectOfType<Worker>(), Object.FindObjectOfType<Kurman>() };
            // The Worker and Kurman objects, switched off and on, must each move from where they
            // stood within 3 s.
            foreach (var w in walkers)
            {
                w.gameObject.SetActive(false);
                w.gameObject.SetActive(true);
            }
            var spots = walkers.Select(w => w.transform.position).ToArray();
            TestGame.RunUntil(() => walkers.Select((w, i) => (w.transform.position - spots[i]).sqrMagnitude > 0f).All(m => m), 3, "walking again");

            var cart = Map.AllCarts[0];
            // Child 0 is the whole cart and child 1 the wreck. A player 1.5 units away must crash
            // it within 1 s, and the cart object must be switched off within 6 s.
            var (solid, broken) = (cart.transform.GetChild(0).gameObject, cart.transform.GetChild(1).gameObject);
            Self.transform.position = cart.transform.position + new Vector3(1.5f, 0, 0);
            TestGame.RunUntil(() => broken.activeSelf && !solid.activeSelf, 1, "crashed");
            TestGame.RunUntil(() => !cart.gameObject.activeSelf, 6, "cleared away");

            // Switched off and on again, as when reused, the cart stands whole and food switched off
            // out of sight gets its physics back once seen.
            cart.gameObject.SetActive(true);
            // Switched on again, the cart must show its whole model and not the wreck.
            Assert.True(solid.activeSelf && !broken.activeSelf);
            // The chosen food is active, driven by physics and more than 5 units from the player.
            // Hiding its renderer must make its body kinematic, and showing it again after a
            // switch off and on must restore physics.
            var food = Match.AllFoods.First(f => f.gameObject.activeSelf && f.Rigidbody && !f.Rigidbody.isKinematic && (f.transform.position - Self.transform.position).magnitude > 5);
            food.View.Renderer.enabled = false;
            TestGame.RunUntil(() => food.Rigidbody.isKinematic, 1, "out of sight");
            food.gameObject.SetActive(false);
            food.gameObject.SetActive(true);
            food.View.Renderer.enabled = true;
            TestGame.RunUntil(() => !food.Rigidbody.isKinematic, 1, "physics back");
        }

        [Fact]
        public void TheGameCameraFollowsThePlayerAndBacksOffAsItGrows()
        {
            using var game = Loaded();
            var camera = TestGame.Contract<CCameraManager>().GameCamera.Value.transform;
            // After a move of 3 units in x and z, the camera must match the player's x to 2
            // decimals within 0.1 s. It must also stay behind in z by between CameraOffset and
            // CameraOffset plus CameraBaseDistance.
            Self.transform.position += new Vector3(3, 0, 3);
            Engine.Run(0.1f);
            Assert.Equal(Self.transform.position.x, camera.position.x, 2);
            Assert.InRange(Self.transform.position.z - camera.position.z, Core.CameraOffset, Core.CameraOffset + Core.CameraBaseDistance);
            var height = camera.position.y;
            // Growing to level 5's points must lift the camera more than 3 units within 3 s.
            SetPoints(Core.PlayersConfig.Levels[5].Points);
            Engine.Run(3);
            Assert.True(camera.position.y > height + 3, $"{camera.position.y} vs {height}");
        }

        [Fact]
        public void TheMenuCameraOrbitsWhileDraggedAndStopsWithTheDrag()
        {
            using var game = TestGame.AtMainMenu();
            var camera = TestGame.Contract<CCameraManager>().MenuCamera.Value.transform;
            // Two seconds let the menu camera settle before its rotation is taken as the still
            // one.
            Engine.Run(2);
            var still = camera.rotation;
            // A 300-unit drag must turn the camera's yaw within 0.5 s. Two seconds later it must
            // have stopped, and another second must leave the yaw the same to one decimal.
            Assert.True(ConsoleView.Drag(300));
            Engine.Run(0.5f);
            Assert.NotEqual(still.eulerAngles.y, camera.rotation.eulerAngles.y, 1);
            Engine.Run(2);
            var stopped = camera.rotation;
            Engine.Run(1);
            Assert.Equal(stopped.eulerAngles.y, camera.rotation.eulerAngles.y, 1);

            // A finger held still mid-drag sends no drag events, and the camera holds still too.
            var area = TestGame.Contract<CUIManager>().OrbitCamControl.Value;
            // One drag event and then no events: the rotation taken after a second must still hold
            // a second later and after the drag ends.
            area.OnDrag(new PointerEventData { delta = new Vector2(30, 0) });
            Engine.Run(1);
            var held = camera.rotation;
            Engine.Run(1);
            area.OnEndDrag(new PointerEventData());
            Assert.Equal(held.eulerAngles.y, camera.rotation.eulerAngles.y, 1);
        }
    }
}
