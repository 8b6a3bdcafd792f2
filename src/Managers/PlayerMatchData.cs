using System;
using SyvaNix.SomethingIO.Managers;

namespace SyvaNix.SomethingIO
{
    /// <summary>The map and mode of a finished match, kept in the saved history of last matches.</summary>
    [Serializable]
    public class PlayerMatchData
    {
        public Scenes Map;
        public GameModes Mode;
    }
}
