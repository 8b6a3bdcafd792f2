/*
 * Holds the shared map state and lets other code reach the loaded map. InitMap resolves a CGameMap
 * asynchronously, stores it in Data and then fires the private InitMapInternal command. Whoever
 * took that command through Init reacts to it, and in MapManager that sets the border properties
 * and the spawn points. GetRandomInMapPoint and MoveFoodToEaten read Data.Value, so they need
 * InitMap to have finished first.
 */
using System;
using System.Threading.Tasks;
using SyvaNix.SomethingIO.Components;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Managers
{
    public class CMapManager : Contract<CMapManager>
    {
        /// <summary>
        /// Kept private so only the caller that receives it through Init can subscribe to it, while
        /// InitMap alone executes it.
        /// </summary>
        private readonly ReactiveCommand<CGameMap> InitMapInternal = new ReactiveCommand<CGameMap>();
        public readonly ReactiveProperty<Vector3> MapMaxBorder = new ReactiveProperty<Vector3>();
        public readonly ReactiveProperty<Vector3> MapMinBorder = new ReactiveProperty<Vector3>();
        public readonly ReactiveProperty<CGameMap> Data = new ReactiveProperty<CGameMap>();

        [Input] public readonly ReactiveCommand<GameObject> SpawnPlayer = new ReactiveCommand<GameObject>();
        [Input] public readonly ReactiveCommand InitMapObjects = new ReactiveCommand();
        [Input] public readonly ReactiveCommand DeinitMapObjects = new ReactiveCommand();

        [Output] public readonly ReactiveCollection<FoodCart> AllCarts = new ReactiveCollection<FoodCart>();
        [Output] public readonly ReactiveCollection<FoodFridge> AllFridges = new ReactiveCollection<FoodFridge>();
        [Output] public readonly ReactiveCollection<FloorTile> AllTiles = new ReactiveCollection<FloorTile>();
        [Output] public readonly ReactiveCollection<CollidableMesh> AllCollidableMeshes = new ReactiveCollection<CollidableMesh>();

        public async Task InitMap()
        {
            Debug.Log("trace3----------------------444+001");
            var map = await App.IngameVisibleOnly.ResolveAsync<CGameMap>();
            Debug.Log("trace3----------------------444+002");
            // Data is assigned before Execute, so subscribers that read Data during the command
            // already see the new map.
            Data.Value = map;
            Debug.Log("trace3----------------------444+003");
            InitMapInternal.Execute(map);
            Debug.Log("trace3----------------------444+004");
        }

        /// <summary>
        /// Picks a point uniformly inside the map's XZ rectangle at the center's height. For
        /// example, center (0,1,0) and size (20,_,10) give x in [-10,10], z in [-5,5] and y 1.
        /// </summary>
        public Vector3 GetRandomInMapPoint()
        {
            var mapCenter = Data.Value.GetMapCenter();
            var mapSize = Data.Value.GetMapSize();

            return new Vector3(
                UnityEngine.Random.Range(mapCenter.x - mapSize.x / 2f, mapCenter.x + mapSize.x / 2f),
                Data.Value.GetMapCenter().y,
                UnityEngine.Random.Range(mapCenter.z - mapSize.z / 2f, mapCenter.z + mapSize.z / 2f)
            );
        }

        public void MoveFoodToEaten(Transform foodTransform)
        {
            foodTransform.SetParent(Data.Value.GetEatenFoodAnchor());
        }

        /// <summary>
        /// MapManager calls this in OnEnable to get the command it subscribes its InitMap handler
        /// to.
        /// </summary>
        public void Init(out ReactiveCommand<CGameMap> mapInitializer)
        {
            mapInitializer = InitMapInternal;
        }
    }
}
