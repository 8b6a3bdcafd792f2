/*
 * Performs the map-side work for the CMapManager contract. OnEnable subscribes handlers to the
 * contract's commands, waits for the config and then registers the contract. When the map-init
 * command fires, InitMap stores the map, builds a ring of spawn points and computes the border
 * vectors from config sizes. SpawnPlayer then takes spawn points out of that list, one per call.
 */
using System;
using System.Collections.Generic;
using SyvaNix.SomethingIO.Components;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Managers
{
    public partial class MapManager : MonoBehaviour
    {
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        private CMapManager _contract;
        private CGameMap _mapData;
        private CConfig _settings;
        private List<Vector3> _spawnPoints;

        /// <summary>
        /// Subscriptions are made before the await, so commands fired while the config is still
        /// loading already reach the handlers. InitMap reads _settings, though.
        /// </summary>
        private async void OnEnable()
        {
            _contract = this.Get<CMapManager>();
            _contract.Init(out var mapInitializer);

            mapInitializer
                .Subscribe(InitMap)
                .AddTo(_lifetimeDisposables);

            _contract.SpawnPlayer
                .Subscribe(SpawnPlayer)
                .AddTo(_lifetimeDisposables);

            _contract.InitMapObjects
                .Subscribe(_ => { InitMapObjects(); })
                .AddTo(_lifetimeDisposables);

            _contract.DeinitMapObjects
                .Subscribe(_ => { DeinitMapObjects(); })
                .AddTo(_lifetimeDisposables);

            _settings = await App.Common.ResolveAsync<CConfig>();
            // Registration comes after the config is awaited, so _settings is assigned by the time
            // the contract is registered in App.Common.
            App.Common.Register(_contract);
        }

        private void OnDisable()
        {
            // Clear disposes every subscription but keeps the composite usable, so enabling the
            // component again re-subscribes.
            _lifetimeDisposables.Clear();
        }

        private void InitMap(CGameMap map)
        {
            _mapData = map;
            SpawnFoodAndSpawns();

            var mapCenter = _mapData.GetMapCenter();
            // The borders come from the config sizes, not from the map's GetMapSize, and y is
            // fixed at 0. For example, center (10,_,20), XSizeUnits 40 and ZSizeUnits 30 give Max
            // (30,0,35) and Min (-10,0,5).
            _contract.MapMaxBorder.Value = new Vector3(mapCenter.x + _settings.Core.Map.XSizeUnits/2f, 0,
                mapCenter.z + _settings.Core.Map.ZSizeUnits/2f);
            _contract.MapMinBorder.Value = new Vector3(mapCenter.x - _settings.Core.Map.XSizeUnits/2f, 0,
                mapCenter.z - _settings.Core.Map.ZSizeUnits/2f);
        }

        private void DeinitMapObjects()
        {
            _contract.AllCarts.Clear();
            _contract.AllFridges.Clear();
            _contract.AllTiles.Clear();
            _contract.AllCollidableMeshes.Clear();
        }

        private void SpawnPlayer(GameObject player)
        {
            player.transform.SetParent(_mapData.GetPlayersParent());

            // This removes the point from the list, so two calls never get the same spawn point.
            var spawn = GetFreeSpawnPoint();
            player.transform.position = spawn.GetX0Z();
            player.transform.localRotation = Quaternion.identity;
            // The rotation is reset first so the random yaw is absolute. The int Range excludes
            // its max, so the yaw is from -180 to 179.
            player.transform.Rotate(UnityEngine.Random.Range(-180, 180) * Vector3.up);
            player.SetActive(true);
        }

        private void SpawnFoodAndSpawns()
        {
            // A fresh list is built on each map init, discarding any points left from the previous
            // map.
            _spawnPoints = new List<Vector3>();
            var spawnRegion = _mapData.GetSpawnRegions().RandomElement();
            // Integer division truncates: TotalCount 5 gives 360/6 = 60 degrees, but TotalCount 6
            // gives 360/7 = 51.
            var angleStep = 360 / (_settings.Core.Bots.TotalCount + 1);
            (_settings.Core.Bots.TotalCount + 1).Every(i =>
            {
                // Each point lies along its index's angle at a random distance between 1 and the
                // region radius from the region center.
                var position = spawnRegion.Center.position + (Quaternion.Euler(0, i * angleStep, 0) * Vector3.forward) *
                    UnityEngine.Random.Range(1f, spawnRegion.Radius);
                _spawnPoints.Add(position);
            });
        }

        private Vector3 GetFreeSpawnPoint()
        {
            // This hands out the point at random and then drops it from the list, so each point is
            // handed out once.
            var point = _spawnPoints.RandomElement();
            _spawnPoints.Remove(point);
            return point;
        }
    }
}
