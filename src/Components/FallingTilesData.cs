using System;

namespace SyvaNix.SomethingIO.Components
{
    /// <summary>
    /// How a floor tile shakes between being stepped on and falling.
    /// </summary>
    [Serializable]
    public class FallingTilesData
    {
        public bool ShakeRotation;
        public float RotationAmplitude;
        public int RotationVibrato;
        public bool ShakePosition;
        public float PositionApmlitude;
        public int PositionVibrato;
    }
}
