using System;

namespace SyvaNix.SomethingIO.Cloud
{
    /// <summary>
    /// The player's device settings: 1 means on for sound, music and vibration; quality -1 means
    /// chosen automatically.
    /// </summary>
    [Serializable]
    public class PlayerSettings
    {
        public int sound = 1;
        public int music = 1;
        public int vibration = 1;
        public int quality = -1;
    }
}
