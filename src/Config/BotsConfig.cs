using System;
using System.Collections.Generic;
using SyvaNix.SomethingIO.Managers;

namespace SyvaNix.SomethingIO
{
    [Serializable]
    public class BotsConfig
    {
        public bool Enabled;
        /// <summary>When set, the bots follow the player's difficulty level; otherwise each type spawns its BotsCount.</summary>
        public bool SpawnAccordingToUserSkill;
        public bool LogDifficultyLevels;
        public int TotalCount;
        public List<BotTypeData> Types;
        public float MinStartDelay;
        public float MaxStartDelay;
        /// <summary>Bots at or below this level never hunt players.</summary>
        public int PeaceLevel;
        /// <summary>Bots farther than this from the player are drawn back to the player.</summary>
        public float AttractionRadius;
        public float AttractionRadiusCheckInterval;
        public float MaxAttractionTime;
        public float AttractionCooldown;
        public int AttractedBotsCount;
    }

    /// <summary>A kind of bot and how it behaves.</summary>
    [Serializable]
    public class BotTypeData
    {
        public BotDifficulty Difficulty;
        public string NameAdditionTmp;
        public int BotsCount;
        public float MoveSpeedCoeff;
        public float InvisMoveSpeedCoeff;
        public float ViewZoneRadius;
        public float ViewZoneIncreasePeriod;
        public float ViewZoneIncreaseRate;
        public BotFoodRetargetTypes FoodToPlayerRetarget;
        public bool TopLevelFoodFirst;
        public bool CanPursueNonPlayers;
        public float PursuitMaxTime;
        public float PursuitCooldown;
        public bool RetargetToClosestPlayerInPursuit;
        public bool CanStartEscapeInPursiut;
        public bool CanStartEscapeWhenAttracted;
    }

    /// <summary>When a bot heading for food switches to a player it can eat.</summary>
    public enum BotFoodRetargetTypes
    {
        Never,
        Always,
        IfPlayerCloser
    }
}
