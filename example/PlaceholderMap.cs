/*
 * Builds a test map under one root object: a centre, a spawn region of radius 8, MapSetupData
 * placed into the MapSetup, and food at seeded random points. Build keeps the root inactive until
 * everything is added, then PlaceMapObjects gets the same map, data and random, so all placement
 * follows the one seed. Empty makes every child; Food adds the collider, view and info parts that
 * make a food item.
 */
using System.Collections.Generic;
using SyvaNix.SomethingIO.Components;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// A blank placeholder for a game scene: a MapSetup with one spawn region and food of a few
    /// levels, placed from a seed.
    /// </summary>
    public static partial class PlaceholderMap
    {
        /// <summary>
        /// Side of the square play area; it is both MapSize and the spread of Point.
        /// </summary>
        private const float Size = 40f;

        public static void Build(int seed)
        {
            // With the same seed, the same sequence is drawn, so the same food layout comes back.
            var random = new System.Random(seed);
            var map = new GameObject("Map");
            // Unity holds back Awake and OnEnable of components added to an inactive object, so
            // the setup and food see their fields filled before they run.
            map.SetActive(false);

            var center = Empty(map, "MapCenter", Vector3.zero);
            var region = Empty(map, "SpawnRegion", Vector3.zero).AddComponent<SpawnRegion>();
            region.Center = region.transform;
            region.Radius = 8f;

            var setup = map.AddComponent<MapSetup>();
            var data = new MapSetupData
            {
                MapCenter = center.transform,
                MapSize = new Vector3(Size, 0, Size),
                PlayersParent = Empty(map, "Players", Vector3.zero).transform,
                EatenFoodAnchor = Empty(map, "EatenFood", new Vector3(0, -50, 0)).transform,
                SpawnRegions = new List<SpawnRegion> { region }
            };
            // The data goes into the setup's private field by name.
            Host.Set(setup, "_mapSetupData", data);

            for (var level = 0; level < 3; level++)
            {
                // Fewer of each higher level: 20, 14 and 8 items, so 42 in all.
                for (var i = 0; i < 20 - level * 6; i++)
                {
                    Food(map, level, Point(random));
                }
            }
            PlaceMapObjects(map, data, random);
            map.SetActive(true);
        }

        /// <summary>
        /// NextDouble minus 0.5 lies in [-0.5, 0.5), so x and z lie in [-20, 20) around the origin.
        /// </summary>
        private static Vector3 Point(System.Random random) =>
            new Vector3((float)(random.NextDouble() - 0.5) * Size, 0, (float)(random.NextDouble() - 0.5) * Size);

        private static GameObject Empty(GameObject parent, string name, Vector3 position)
        {
            var go = new GameObject(name);
            // The false keeps the local transform; the next line then sets the world position.
            go.transform.SetParent(parent.transform, false);
            go.transform.position = position;
            return go;
        }

        private static void Food(GameObject parent, int level, Vector3 position)
        {
            var go = Empty(parent, "Food" + level, position);
            go.AddComponent<Rigidbody>();
            // Higher levels are bigger: radius 0.3, 0.5 or 0.7.
            go.AddComponent<SphereCollider>().radius = 0.3f + 0.2f * level;
            // The mesh child gets the parent's own world position, so it sits at local zero.
            Empty(go, "mesh", position).AddComponent<Renderer>();
            go.AddComponent<FoodViewComponent>();
            var food = go.AddComponent<FoodInfoComponent>();
            food.Level = level;
            // Points 1, 3 or 5 for levels 0 to 2.
            food.Points = 1 + level * 2;
            food.DoesMakeSound = true;
            // Only the object's own colliders are gathered: the sphere collider, not the child's.
            food.Colliders = go.GetComponents<Collider>();
        }
    }
}
