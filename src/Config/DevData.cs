using System;
using SyvaNix.SomethingIO.Managers;

namespace SyvaNix.SomethingIO
{
    /// <summary>Developer overrides: when set, the given scene or mode is used instead of the player's choice.</summary>
    [Serializable]
    public class DevData
    {
        public bool OverrideGameScene;
        public Scenes GameScene;
        public bool OverrideGameMode;
        public GameModes GameMode;
    }
}
