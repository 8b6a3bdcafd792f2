using System;
using SyvaNix.SomethingIO.Serializables;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components
{
    /// <summary>
    /// The late-match disaster of a map: it starts when fewer than Time ticks remain, shakes the
    /// camera every ShakeInterval seconds and drops pieces every FallInterval (min, max) seconds.
    /// </summary>
    [Serializable]
    public class ApocalypseSettings
    {
        public int Time;
        public float ShakeInterval;
        public float ShakeDuration;
        public SerializableVector3 ShakeForce;
        public int ShakeVibrato;
        public int ShakeAdditionalSpawnCount;
        public float AdditionalSpawnRadius;
        public float FallRadius;
        public Vector2 FallInterval;
        public float FallenPiecesLifetime;
    }
}
