using System.Collections.Generic;
using UnityEngine;

namespace SyvaNix.SomethingIO.Managers
{
    /// <summary>
    /// Picks the bots of a match from the player's difficulty level (-2 .. 2, raised by victories and
    /// lowered by defeats).
    /// </summary>
    public static class BotsHelper
    {
        /// <summary>Shares of medium and hard bots, by difficulty level from -2 to 2; the rest are easy.</summary>
        private static readonly float[] MediumShares = { 0f, 0.3f, 0.4f, 0.5f, 0.5f };
        private static readonly float[] HardShares = { 0f, 0f, 0.2f, 0.3f, 0.5f };

        /// <summary>One difficulty per bot (Core.Bots.TotalCount of them), hardest first.</summary>
        public static BotDifficulty[] GetSchemeByLevel(int level)
        {
            var totalCount = App.Common.Resolve<CConfig>().Core.Bots.TotalCount;
            var index = Mathf.Clamp(level, -2, 2) + 2;
            var hardCount = (int)(totalCount * HardShares[index] + 0.5f);
            var mediumCount = Mathf.Min((int)(totalCount * MediumShares[index] + 0.5f), totalCount - hardCount);

            var scheme = new BotDifficulty[totalCount];
            for (var i = 0; i < totalCount; i++)
            {
                scheme[i] = i < hardCount ? BotDifficulty.Hard
                    : i < hardCount + mediumCount ? BotDifficulty.Medium
                    : BotDifficulty.Easy;
            }
            return scheme;
        }

        public static List<BotTypeData> GetTypesByDifficulty(BotDifficulty difficulty)
        {
            return App.Common.Resolve<CConfig>().Core.Bots.Types.FindAll(t => t.Difficulty == difficulty);
        }
    }
}
