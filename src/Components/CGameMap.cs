/*
 * Holds the map's setup data for other code: CGameMap keeps the MapSetupData handed to Init, and
 * its getters read the players parent, eaten-food anchor, map size, center position and spawn
 * regions straight from it, so Init must run before any getter. MapSetupViewData groups floor tile
 * data with a list of fall objects for serialization.
 */
using System.Collections.Generic;
using Common;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components
{
    [System.Serializable]
    public class MapSetupViewData
    {
        public FallingTilesData FloorTiles;
        public List<GameObject> ApocalypseFallObjects;
    }

    public class CGameMap : Contract<CGameMap>
    {
        MapSetupData _mapSetupData;
        public MapSetupData SetupData { get { return _mapSetupData; } }

        public Transform GetPlayersParent()
        {
            return _mapSetupData.PlayersParent;
        }
        public Transform GetEatenFoodAnchor()
        {
            return _mapSetupData.EatenFoodAnchor;
        }
        public Vector3 GetMapSize()
        {
            return _mapSetupData.MapSize;
        }
        public Vector3 GetMapCenter()
        {
            // MapCenter is a Transform, so the position is read at call time and follows the
            // object if it moves.
            return _mapSetupData.MapCenter.position;
        }
        public List<SpawnRegion> GetSpawnRegions()
        {
            return _mapSetupData.SpawnRegions;
        }

        /// <summary>
        /// Replaces the stored data; a later call changes what every getter returns.
        /// </summary>
        public void Init(MapSetupData mapSetupData)
        {
            _mapSetupData = mapSetupData;
        }
    }
}
