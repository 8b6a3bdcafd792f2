/*
 * Builds a placeholder map's hazards, props, bombs and living food from one seeded random source.
 * PlaceMapObjects picks every position through its local Spot function, which shares a list of
 * occupied circles seeded with the existing food. It then passes each spot to a builder that
 * assembles the object from empty game objects and fills its private fields through Host.Set.
 * Because every Spot call draws from the same random, the order of the calls fixes the layout for
 * a given seed. NpcAnimatorController holds an NPC in its stop or fall state for a second and then
 * sends it back to walking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Serializables;
using SyvaNix.SomethingIO.Systems;
using UniRx;
using UnityEngine;
using UnityEngine.AI;

namespace Example
{
    public static partial class PlaceholderMap
    {
        /// <summary>
        /// A few of each map object, placed from the seed in the ring around the spawn region (the
        /// falling floor on the rim, where bots seldom go), each clear of the food and of the others:
        /// a cart's or a tile's trigger is there for players.
        /// </summary>
        private static void PlaceMapObjects(GameObject map, MapSetupData data, System.Random random)
        {
            // Every food under the map, inactive ones included, starts as an occupied circle of
            // radius 0.7 that later spots must keep clear of.
            var taken = map.GetComponentsInChildren<FoodInfoComponent>(true).Select(f => (f.transform.position, 0.7f)).ToList();
            // A spot in the ring around the spawn region, or on the rim outside the food's square.
            Vector3 Spot(float clearance, bool rim = false)
            {
                // The loop has no bound of its own and leaves only through the return below. After
                // 500 attempts the placement test is skipped, so a crowded map still gets a spot,
                // possibly an overlapping one.
                for (var attempt = 0; ; attempt++)
                {
                    var angle = random.NextDouble() * 2 * Math.PI;
                    // Rim spots lie 22 to 25 units from the centre, inner spots 10 to 19. A draw
                    // of 0.5, for example, gives 23.5 on the rim and 14.5 inside.
                    var distance = rim ? 22 + random.NextDouble() * 3 : 10 + random.NextDouble() * 9;
                    var p = new Vector3((float)(Math.Cos(angle) * distance), 0, (float)(Math.Sin(angle) * distance));
                    // A rim spot must also fall outside the square whose half-side is Size/2 +
                    // 1.5, measured by the larger of |x| and |z|. Every spot must lie at least the
                    // occupied circle's radius plus its own clearance from each centre. Food at
                    // the origin and a clearance of 2, for example, require 2.7 units.
                    if (attempt > 500 || (!rim || Math.Max(Math.Abs(p.x), Math.Abs(p.z)) > Size / 2 + 1.5f) && taken.All(t => (t.Item1 - p).magnitude >= t.Item2 + clearance))
                    {
                        // The spot is recorded with its own clearance, so later objects also keep
                        // their distance from it.
                        taken.Add((p, clearance));
                        return p;
                    }
                }
            }

            // The conveyor takes the widest clearance because its belt reaches 3.5 units along x
            // on each side.
            Conveyor(map, Spot(3.5f));
            Cart<FoodCart>(map, Spot(2));
            Cart<FoodFridge>(map, Spot(2));
            // Tiles of the three falling-floor tiers on the rim, the last in every tier; a respawn point inside from each.
            for (var i = 0; i < 4; i++)
            {
                var tile = Spot(2.5f, true);
                // The tiers run i = 0 → [1], 1 → [2], 2 → [3], and the fourth tile takes [1, 2,
                // 3].
                FloorTile(map, tile, i < 3 ? new List<int> { i + 1 } : new List<int> { 1, 2, 3 });
                // The respawn point sits 6 units closer to the centre than its tile. A tile 23
                // units out, for example, gets its point at 17. This holds because spots have y =
                // 0, so normalized points along the floor.
                Empty(map, "FallRespawnPoint", tile - tile.normalized * 6).AddComponent<FallRespawnPoint>();
            }

            for (var i = 0; i < 2; i++)
            {
                // Each of the two passes places one fire trap (radius 1.5, alternation list 3, 1)
                // and one fog trap (radius 2.5), each at its own spot.
                var fire = Empty(map, "FireTrap", Spot(1)).AddComponent<FireTrap>();
                Host.Set(fire, "_coverageRadius", 1.5f);
                Host.Set(fire, "_alternationFigure", new List<float> { 3f, 1f });
                Host.Set(Empty(map, "FogTrap", Spot(1)).AddComponent<FogTrap>(), "_coverageRadius", 2.5f);
            }
            for (var i = 0; i < 3; i++)
            {
                // Each pass makes two foods, one poisoned and one speed boost, so the map gets
                // three of each.
                LastFood(map, Spot(0.5f)).IsPoisoned = true;
                LastFood(map, Spot(0.5f)).IsSpeedBoost = true;
            }

            Bomb(map, "Bomb", Spot(1));
            Bomb(map, "Bomb", Spot(1));
            // The petard arms itself 20 s after the map loads and blows when its fuse has burnt.
            var info = Bomb(map, "Petard", Spot(1));
            // The petard reuses the bomb's info and view components, which are set up in Bomb.
            var petard = info.gameObject.AddComponent<Petard>();
            Host.Set(petard, "_bombInfo", info);
            Host.Set(petard, "_bombView", info.GetComponent<BombViewComponent>());
            Host.Set(petard, "_triggerTimer", 20f);
            // With the timer of 2 set in Bomb, the explode time comes to 20 + 2 = 22 seconds.
            Host.Set(petard, "_explodeTimer", 20f + info.TimerRx.Value);
            Host.Set(petard, "_rigidbody", info.gameObject.AddComponent<Rigidbody>());
            Host.Set(petard, "_collider", info.gameObject.AddComponent<SphereCollider>());
            // The view anchor is the bomb's first child, the "view" object that Bomb creates
            // first.
            Host.Set(petard, "_viewAnchor", info.transform.GetChild(0).gameObject);

            var pieces = Empty(map, "ApocalypsePieces", Vector3.zero);
            // The pieces' parent is switched off, so the piece objects under it stay inactive.
            pieces.SetActive(false);
            // This replaces any view data the map data already held.
            data.ViewData = new MapSetupViewData
            {
                FloorTiles = new FallingTilesData { ShakeRotation = true, RotationAmplitude = 5, RotationVibrato = 10, ShakePosition = true, PositionApmlitude = 0.1f, PositionVibrato = 10 },
                ApocalypseFallObjects = new List<GameObject> { Piece(pieces, 0.8f), Piece(pieces, 1.2f) }
            };
            // The apocalypse settings are likewise replaced as a whole.
            data.ApocalypseSettings = new ApocalypseSettings
            {
                Time = 40, ShakeInterval = 4, ShakeDuration = 0.5f, ShakeForce = new SerializableVector3 { x = 0.3f, y = 0.3f, z = 0.3f },
                ShakeVibrato = 10, ShakeAdditionalSpawnCount = 2, AdditionalSpawnRadius = 6, FallRadius = 4,
                FallInterval = new Vector2(0.5f, 1.5f), FallenPiecesLifetime = 3
            };

            var way = Empty(map, "WorkerWay", Spot(0.5f));
            // The worker starts on its way's position, the first of the three waypoints.
            var worker = Npc<Worker>(map, way.transform.position);
            // The waypoints run along +x from the way, at offsets of 0, 5 and 10.
            Host.Set(way.AddComponent<WorkerWay>(), "_waypoints", Enumerable.Range(0, 3).Select(i => Empty(way, "point" + i, way.transform.position + Vector3.right * 5 * i).transform).ToList());
            // The WorkerWay is read back with GetComponent because its AddComponent result went
            // straight into Set.
            Host.Set(worker, "_way", way.GetComponent<WorkerWay>());
            Host.Set(worker, "_moveSpeed", 1.5f);
            // Npc marks this food as not human, because its type is Kurman.
            var kurman = Npc<Kurman>(map, Spot(0.5f));
            Host.Set(kurman, "_walkSpeed", 1.5f);
            Host.Set(kurman, "_escapeSpeed", 3.5f);
            Host.Set(kurman, "_viewRadius", 4f);
            Host.Set(kurman, "_timeToFall", 2f);
            var person = Npc<Person>(map, Spot(0.5f));
            Host.Set(person, "_walkSpeed", 1.2f);
            Host.Set(person, "_runSpeed", 3f);
            Host.Set(person, "_viewRadius", 4f);

            for (var i = 0; i < 2; i++)
            {
                // Each pass adds one collidable mesh, with a box collider and a renderer on a
                // child, and one see-through scenery object.
                var mesh = Empty(map, "CollidableMesh", Spot(1)).AddComponent<CollidableMesh>();
                Host.Set(mesh, "_colliders", new Collider[] { mesh.gameObject.AddComponent<BoxCollider>() });
                Host.Set(mesh, "_filterRenderer", Empty(mesh.gameObject, "mesh", mesh.transform.position).AddComponent<Renderer>());
                var scenery = Empty(map, "TransparentableObject", Spot(1.5f));
                scenery.AddComponent<Renderer>();
                scenery.AddComponent<TransparentableObject>();
                // The scenery's collider is a 2-unit cube on a child raised 1 unit above the
                // scenery.
                Empty(scenery, "collider", scenery.transform.position + Vector3.up).AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
            }
            // The see-through system's inspector mask: the layer the scenery's colliders are on.
            foreach (TranparencySystem system in Resources.FindObjectsOfTypeAll(typeof(TranparencySystem)))
            {
                // Resources.FindObjectsOfTypeAll also returns loaded objects that are not in the
                // scene, so every loaded see-through system gets this mask.
                Host.Set(system, "_layermask", (LayerMask)LayerMask.GetMask("Default"));
            }
        }

        /// <summary>Level-0 food from the map's food maker, for the caller to give its kind.</summary>
        private static FoodInfoComponent LastFood(GameObject map, Vector3 position)
        {
            // Food is called for its side effect only.
            Food(map, 0, position);
            // This reads the map's last child, so it depends on Food having just added the new
            // food as that child.
            return map.transform.GetChild(map.transform.childCount - 1).GetComponent<FoodInfoComponent>();
        }

        private static BombInfoComponent Bomb(GameObject map, string name, Vector3 position)
        {
            var go = Empty(map, name, position);
            var info = go.AddComponent<BombInfoComponent>();
            // Each reactive property is a fresh instance, so no two bombs share state.
            info.IsAliveRx = new BoolReactiveProperty(true);
            info.TriggerRadiusRx = new FloatReactiveProperty(1f);
            info.TimerRx = new FloatReactiveProperty(2f);
            info.IsTriggeredRx = new BoolReactiveProperty(false);
            info.BlastRadius = 4f;
            info.BlastForce = 20f;
            info.BlastPoints = 20f;
            // The damage factor falls linearly from 1 at the curve's start to 0.2 at its end.
            info.DamageSpread = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0.2f));
            var view = go.AddComponent<BombViewComponent>();
            var anchor = Empty(go, "view", position);
            var renderer = Empty(anchor, "mesh", position).AddComponent<Renderer>();
            // The body's material and the scrolling bubbles'.
            renderer.sharedMaterials = new[] { renderer.material, new Material(renderer.material) };
            // The field name is written as the component declares it.
            Host.Set(view, "_viewAnchror", anchor);
            Host.Set(view, "_renderer", renderer);
            Host.Set(view, "_bubblesSpeed", 0.5f);
            return info;
        }

        /// <summary>A kinematic tile on the floor, its top at y = 0, with a crash trigger reaching above it.</summary>
        private static void FloorTile(GameObject map, Vector3 position, List<int> tiers)
        {
            var go = Empty(map, "FloorTile", position);
            go.layer = LayerMask.NameToLayer("Floor");
            go.AddComponent<Rigidbody>().isKinematic = true;
            var solid = go.AddComponent<BoxCollider>();
            // The solid box is 0.5 tall and centred at -0.25, so it spans y -0.5 to 0 relative to
            // the tile.
            solid.size = new Vector3(3, 0.5f, 3);
            solid.center = new Vector3(0, -0.25f, 0);
            var trigger = Empty(go, "crashTrigger", position).AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            // The trigger spans -0.1 to 1.1 in y and is 0.05 narrower than the tile on each side.
            trigger.size = new Vector3(2.9f, 1.2f, 2.9f);
            trigger.center = new Vector3(0, 0.5f, 0);
            var view = Empty(go, "view", position);
            view.AddComponent<Renderer>();
            var tile = go.AddComponent<FloorTile>();
            // The tier list comes from PlaceMapObjects, where it holds a single tier or all three.
            Host.Set(tile, "_tiers", tiers);
            Host.Set(tile, "_waitTime", 1f);
            Host.Set(tile, "_crashTrigger", trigger);
            Host.Set(tile, "_viewTransform", view.transform);
        }

        /// <summary>A falling piece's prefab, waiting switched off.</summary>
        private static GameObject Piece(GameObject parent, float size)
        {
            var go = Empty(parent, "Piece", Vector3.zero);
            // PlaceMapObjects makes two pieces, cubes of 0.8 and 1.2.
            go.AddComponent<BoxCollider>().size = Vector3.one * size;
            go.AddComponent<Rigidbody>();
            Empty(go, "mesh", Vector3.zero).AddComponent<Renderer>();
            return go;
        }

        /// <summary>A belt of three waypoints (the conveyor's only children) under its trigger, carrying three conveyable foods.</summary>
        private static void Conveyor(GameObject map, Vector3 position)
        {
            var go = Empty(map, "FoodConveyor", position);
            var trigger = go.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            // The trigger is 7 long along x, covering the waypoints at x -3, 0 and 3 relative to
            // the conveyor.
            trigger.size = new Vector3(7, 1, 1.5f);
            trigger.center = new Vector3(0, 0.5f, 0);
            for (var i = 0; i < 3; i++)
            {
                // The waypoints are parented to the conveyor, and the foods to the map.
                Empty(go, "waypoint" + i, position + Vector3.right * (3 * i - 3)).AddComponent<FoodConveyorWaypoint>();
                // The foods sit at x -2.5, -0.5 and 1.5 along the belt.
                LastFood(map, position + Vector3.right * (2 * i - 2.5f)).IsConveyable = true;
            }
            Host.Set(go.AddComponent<FoodConveyor>(), "_teleport", true);
            // The speed is set after the teleport field, on the same component fetched again.
            go.GetComponent<FoodConveyor>().Speed = 1.5f;
        }

        /// <summary>A cart or fridge: its body, a solid model with the filter renderer, a broken model waiting switched off, and the crash trigger.</summary>
        private static void Cart<T>(GameObject map, Vector3 position) where T : FoodCart
        {
            var go = Empty(map, typeof(T).Name, position);
            var body = go.AddComponent<Rigidbody>();
            var solid = Empty(go, "solid", position);
            // The cart's solid body is a 1.5 × 1 × 1.5 box on its "solid" child.
            solid.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1, 1.5f);
            var broken = Empty(go, "broken", position);
            Empty(broken, "piece", position).AddComponent<BoxCollider>();
            broken.SetActive(false);
            var trigger = Empty(go, "crashTrigger", position).AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            // The crash trigger is wider than the 1.5 solid box, so it is entered before the body
            // is touched.
            trigger.size = new Vector3(2.4f, 1.2f, 2.4f);
            var cart = go.AddComponent<T>();
            Host.Set(cart, "_cartRigidbody", body);
            Host.Set(cart, "_crashTrigger", trigger);
            Host.Set(cart, "_solidAnchor", solid);
            Host.Set(cart, "_breakableAnchor", broken);
            Host.Set(cart, "_filterRenderer", solid.AddComponent<Renderer>());
            // The cart gets a crash timeout of 0.5 and keeps its broken state for a lifespan of 2.
            Host.Set(cart, "_crashTimeout", 0.5f);
            Host.Set(cart, "_crashedLifespan", 2f);
        }

        /// <summary>Living food: a walker on the navmesh with an animator, a kinematic body and no colliders.</summary>
        private static T Npc<T>(GameObject map, Vector3 position) where T : MonoBehaviour
        {
            var go = Empty(map, typeof(T).Name, position);
            go.AddComponent<Rigidbody>().isKinematic = true;
            // The navmesh agent is left enabled, unlike the player prefab's.
            go.AddComponent<NavMeshAgent>();
            go.AddComponent<Animator>();
            go.AddComponent<NpcAnimatorController>();
            Empty(go, "mesh", position).AddComponent<Renderer>();
            go.AddComponent<FoodViewComponent>();
            var food = go.AddComponent<FoodInfoComponent>();
            // Every NPC is worth 3 points and counts as moving, sound-making food.
            food.Points = 3;
            food.IsMoving = true;
            food.IsHuman = typeof(T) != typeof(Kurman);
            food.DoesMakeSound = true;
            // The NPC's own behaviour is added last, after its body, agent, animator, view and
            // food components.
            return go.AddComponent<T>();
        }
    }

    /// <summary>
    /// Stands in for the NPCs' animator controllers, which Unity would run: a "HasStopped" or "Fall"
    /// clip plays for a second (the worker's idle sets IsPlayingIdle meanwhile), then the walk resumes.
    /// </summary>
    internal class NpcAnimatorController : MonoBehaviour
    {
        private Animator _animator;
        private string _clip;
        private float _end;

        private void Awake() => _animator = GetComponent<Animator>();

        private void Update()
        {
            foreach (var clip in new[] { "HasStopped", "Fall" })
            {
                // Only animator layer 0 is checked. The null guard means a clip is caught once and
                // not re-armed until its second has run out.
                if (_clip == null && _animator.GetCurrentAnimatorStateInfo(0).IsName(clip))
                {
                    _clip = clip;
                    _end = Time.time + 1f;
                    // IsPlayingIdle turns true only for HasStopped; a fall leaves it false.
                    _animator.SetBool("IsPlayingIdle", clip == "HasStopped");
                }
            }
            // Once a second has passed, the flag is cleared and the animator is sent straight to
            // the "Walk" state.
            if (_clip != null && Time.time >= _end)
            {
                _clip = null;
                _animator.SetBool("IsPlayingIdle", false);
                _animator.Play("Walk");
            }
        }
    }
}
