using System;

namespace SyvaNix.SomethingIO.Managers
{
    /// <summary>
    /// One player's line in the results of a finished match.
    /// </summary>
    [Serializable]
    public class PlayerMatchResult
    {
        public string Name;
        public int Place;
        public int Points;
        public int Reward;
        public string CrestId;
        public bool IsSelf;
        public int Level;
        public float FoodEatenPercentage;
    }
}
