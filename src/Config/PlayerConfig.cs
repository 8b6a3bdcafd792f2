using System;

namespace SyvaNix.SomethingIO
{
    /// <summary>Player stats shared by the player and bots; per-level values are in Levels.</summary>
    [Serializable]
    public class PlayerConfig
    {
        public float BaseSize;
        public float BaseMass;
        /// <summary>Mass added per level.</summary>
        public float MassStep;
        public float BaseMoveSpeed;
        public float BaseBotMoveSpeed;
        public float BaseRotationSpeed;
        public float PlayerDrag;
        public float BotDrag;
        public float DashForce;
        /// <summary>Lowest level from which a player can eat others.</summary>
        public int EatStartLevel;
        public float EatingOverlapCoeff;
        /// <summary>Levels in order, from level 0; Points rise from one level to the next.</summary>
        public PlayerLevelData[] Levels;
    }

    [Serializable]
    public class PlayerLevelData
    {
        /// <summary>Points at which the level is reached.</summary>
        public int Points;
        public float SizeCoeff;
        public float MoveSpeedCoeff;
        public float RotationSpeedCoeff;
        public float CameraAngle;
        public float CameraDistanceCoeff;
        /// <summary>Share of poison and fire damage that is ignored.</summary>
        public float PoisonResistanceCoeff;
        /// <summary>Points another player gets for eating a player of this level.</summary>
        public int PlayerEatenPoints;
    }
}
