/*
 * Plain serializable bundle of map scene references and settings; with [Serializable], Unity
 * stores it inline in whatever serialized field holds it and shows it in the Inspector.
 */
using System;
using System.Collections.Generic;
using SyvaNix.SomethingIO.Managers;
using Common;
using DG.Tweening;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SyvaNix.SomethingIO.Components
{
    [Serializable]
    public class MapSetupData
    {
        public Transform MapCenter;
        public Vector3 MapSize;
        public Transform PlayersParent;
        public Transform EatenFoodAnchor;
        public List<Light> PointLights;
        public List<SpawnRegion> SpawnRegions;
        public ApocalypseSettings ApocalypseSettings;
        public MapSetupViewData ViewData;
    }
}
