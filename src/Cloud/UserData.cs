using System;
using SyvaNix.SomethingIO.Managers;

namespace SyvaNix.SomethingIO.Cloud
{
    /// <summary>
    /// The player's profile and progress as saved on the device.
    /// </summary>
    [Serializable]
    public class UserData
    {
        public int highscore;
        public int highscoreSingle;
        public int indexColorOfFifthDayBox;
        public int nextRequestAboutRateUs;
        public int difficultyLevel;
        /// <summary>
        /// A Scenes value; a first run starts on the default map's scene.
        /// </summary>
        public int selectedMap = (int)Scenes.GameSimpleCollisions;
        /// <summary>
        /// A GameModes value.
        /// </summary>
        public int selectedMode;
        public int softCurrency;
        public string crestId;
        public string playerName = string.Empty;
        public string skinId;
        public string timestamp;
        public bool firstMatchPlayed;
        public bool informedAboutDailyReward;
        public bool informedAboutGameplay;
        public bool comicsViewed;
        public bool gaveRating;
        public bool showAds = true;
        public bool showButtonsInMainMenu;
    }
}
