// Stand-in for the title's cloud scripts (CheckIn, getDailyReward, getMatchReward, updateCrest, grantUserItems), run on the in-memory server's data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static partial class PlayFabServer
    {
        // Coins for days 1..5 of a check-in streak; an ad-watched claim gets three times as much.
        private static readonly int[] DailyRewards = { 50, 100, 150, 200, 300 };
        private const int DailyAdMultiplier = 3;

        // Classic mode: coins by place (1st, 2nd, ...; the last value for any place after). An
        // ad-watched claim gets AdRewardMultiplier times as much on places 1 and 2, and the
        // reward of place PlaceForFixedReward (1-based, as the game shows it) on the others.
        private static readonly int[] MatchRewards = { 100, 70, 50, 30, 20, 10 };
        private const int AdRewardMultiplier = 3;

        // Single mode: coins by the reward index the game sends as Place.
        private static readonly int[] SingleRewards = { 10, 30, 60, 100 };

        private static readonly TimeSpan DailyWindow = TimeSpan.FromHours(24);

        /// <summary>
        /// Runs the named script for the player. The parameter is the JSON text the game sends
        /// (or an object, read as JSON); the answer is JSON text, or null for none.
        /// </summary>
        internal static string RunCloudScript(Player player, string functionName, object parameter)
        {
            JToken argument = parameter == null ? null
                : parameter is string text ? JToken.Parse(text)
                : JToken.FromObject(parameter);

            switch (functionName)
            {
                case "CheckIn":
                    return JsonConvert.SerializeObject(CheckIn(player));
                case "getDailyReward":
                    return JsonConvert.SerializeObject(new { Reward = GetDailyReward(player, (bool)argument["Rewarded"]) });
                case "getMatchReward":
                    return JsonConvert.SerializeObject(new { Reward = GetMatchReward(player, argument) });
                case "updateCrest":
                    UpdateCrest(player, (string)argument);
                    return null;
                case "grantUserItems":
                    return JsonConvert.SerializeObject(GrantUserItems(player, argument));
                default:
                    throw new Refusal(PlayFabErrorCode.CloudScriptNotFound, $"No cloud script named {functionName}.");
            }
        }

        /// <summary>
        /// Eligible once 24 hours have passed since the last claim (or before the first). The day
        /// to claim follows the last one (after day 5 comes day 1 again), unless 48 hours have
        /// passed, which starts over at day 1. While not eligible, Streak is the last day claimed.
        /// </summary>
        private static object CheckIn(Player player)
        {
            DateTime now = Clock();
            int day;

            if (IsEligible(player, now, out day))
            {
                return new
                {
                    Streak = day,
                    Eligible = true,
                    NextGrant = UnixSeconds(now),
                    Reward = DailyRewards[day - 1]
                };
            }

            return new
            {
                Streak = player.Streak,
                Eligible = false,
                NextGrant = UnixSeconds(player.LastDailyClaim.Value + DailyWindow),
                Reward = DailyRewards[player.Streak % DailyRewards.Length]
            };
        }

        /// <summary>
        /// Grants the reward of the day due (the server's own count, not the Streak sent) and
        /// marks it claimed.
        /// </summary>
        private static int GetDailyReward(Player player, bool rewarded)
        {
            DateTime now = Clock();
            int day;

            if (!IsEligible(player, now, out day))
                throw new Refusal(PlayFabErrorCode.InvalidParams, "The daily reward was already claimed.");

            int reward = DailyRewards[day - 1] * (rewarded ? DailyAdMultiplier : 1);

            player.Streak = day;
            player.LastDailyClaim = now;
            AddCurrency(player, SoftCurrency, reward);

            return reward;
        }

        private static bool IsEligible(Player player, DateTime now, out int day)
        {
            day = 1;

            if (player.LastDailyClaim == null)
                return true;

            TimeSpan sinceClaim = now - player.LastDailyClaim.Value;

            if (sinceClaim < DailyWindow)
                return false;

            if (sinceClaim < DailyWindow + DailyWindow)
                day = player.Streak % DailyRewards.Length + 1;

            return true;
        }

        /// <summary>
        /// Argument {Place, Rewarded, GameMode, PlaceForFixedReward}: grants the match reward in
        /// coins.
        /// </summary>
        private static int GetMatchReward(Player player, JToken argument)
        {
            int place = (int)argument["Place"];
            bool rewarded = (bool)argument["Rewarded"];
            string gameMode = (string)argument["GameMode"];
            int reward;

            if (string.Equals(gameMode, "Single", StringComparison.OrdinalIgnoreCase))
            {
                reward = SingleRewards[Math.Clamp(place, 0, SingleRewards.Length - 1)];
            }
            else
            {
                reward = MatchRewards[Math.Clamp(place - 1, 0, MatchRewards.Length - 1)];

                if (rewarded)
                {
                    int fixedIndex = (int)argument["PlaceForFixedReward"];
                    reward = place > 2
                        ? MatchRewards[Math.Clamp(fixedIndex - 1, 0, MatchRewards.Length - 1)]
                        : reward * AdRewardMultiplier;
                }
            }

            AddCurrency(player, SoftCurrency, reward);

            return reward;
        }

        /// <summary>
        /// Argument: the crest id as a JSON string. It becomes the player's first tag.
        /// </summary>
        private static void UpdateCrest(Player player, string crestId)
        {
            if (player.Tags.Count == 0)
                player.Tags.Add(TagPrefix + crestId);
            else
                player.Tags[0] = TagPrefix + crestId;
        }

        /// <summary>
        /// Argument: a JSON array of item ids, or an object whose first array property holds them.
        /// Grants each and returns the new item instances.
        /// </summary>
        private static List<ItemInstance> GrantUserItems(Player player, JToken argument)
        {
            JToken ids = argument is JArray
                ? argument
                : ((JObject)argument).Properties().Select(p => p.Value).First(v => v is JArray);
            var granted = new List<ItemInstance>();

            foreach (JToken id in ids)
                granted.AddRange(Grant(player, FindItem((string)id)));

            return granted;
        }

        private static string UnixSeconds(DateTime utc)
        {
            return ((long)(utc - DateTime.UnixEpoch).TotalSeconds).ToString(CultureInfo.InvariantCulture);
        }
    }
}
