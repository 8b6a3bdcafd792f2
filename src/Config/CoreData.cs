using System;

namespace SyvaNix.SomethingIO
{
    /// <summary>
    /// Game rules. Times are in seconds unless the name says otherwise.
    /// </summary>
    [Serializable]
    public class CoreData
    {
        /// <summary>Countdown before a match starts, in ticks (seconds).</summary>
        public int PrepareTime;
        public int RoundTime;
        /// <summary>Remaining ticks from which the end countdown shows.</summary>
        public int EndCountdownTime;
        public int RespawnTime;

        /// <summary>Time allowed for the internet check at each moment named.</summary>
        public float DurationCheckOnLoadMenu;
        public float DurationCheckOnMatchEnded;
        public float CheckOnOpenWindowTimeout;

        /// <summary>Coins by place, first place first; places past the end get the last value.</summary>
        public int[] Rewards;
        /// <summary>How many times the reward grows when the player watches an ad.</summary>
        public float AdRewardMultiplier;
        /// <summary>The place whose reward is paid for an ad after a lower place.</summary>
        public int PlaceForFixedAdsVideoReward;
        /// <summary>Single mode rewards, by share of the food eaten.</summary>
        public SingleReward[] SingleRewards;

        /// <summary>Time each intro comic panel stays before the next one, one entry per panel.</summary>
        public float[] IntervalsBetweenComics;
        public float SkipIntervalBetweenComics;

        public string PrivacyPolicyURL;

        public float CameraBaseDistance;
        public float CameraOffset;
        public float OrbitCamDistance;
        public float OrbitCamOffsetY;
        public float OrbitCamRotSpeedX;

        /// <summary>A player's radius at size coefficient 1.</summary>
        public float PlayerUnitsRadius;
        public float FoodMagneticSpeed;
        public int FallingFloorMaxTier;

        public PlayerConfig PlayersConfig;
        public BotsConfig Bots;
        public MapConfig Map;
        public BombsConfig Bombs;
        public DamageEffectConfig FireBurning;
        public DamageEffectConfig Poisoning;
        public FogConfig Fog;
        public SpeedBoostConfig SpeedBoost;
    }

    [Serializable]
    public class SingleReward
    {
        /// <summary>Coins paid.</summary>
        public int count;
        /// <summary>Share of the map's food (in percent) the player must have eaten.</summary>
        public int targetInPercent;
    }

    [Serializable]
    public class MapConfig
    {
        public float XSizeUnits;
        public float ZSizeUnits;
    }

    [Serializable]
    public class BombsConfig
    {
        public float CameraShakeForce;
        /// <summary>Players above this level are not hurt by bombs.</summary>
        public int MaxAffectingLevel;
        public bool AffectFood;
        /// <summary>The blast force is divided by this for food.</summary>
        public float FoodAffectDivider;
        public float ExplosionUpdardsModifier;
    }

    /// <summary>A damage over time effect (fire, poison).</summary>
    [Serializable]
    public class DamageEffectConfig
    {
        public float EffectTime;
        public float EffectTick;
        /// <summary>Share of the next level's points lost per tick.</summary>
        public float TickDamageRatio;
        /// <summary>Players above this level are not affected.</summary>
        public int MaxAffectingLevel;
    }

    [Serializable]
    public class FogConfig
    {
        public int MaxAffectingLevel;
        public float SpeedCoeff;
    }

    [Serializable]
    public class SpeedBoostConfig
    {
        public float EffectTime;
        public float BoostRatio;
    }
}
