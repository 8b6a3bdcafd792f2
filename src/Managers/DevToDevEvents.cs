/*
 * Names of the custom DevToDev analytics events, kept as constants so every send uses the same
 * string.
 */
namespace SyvaNix.SomethingIO.Managers
{
    /// <summary>Names of the custom analytics events sent to DevToDev.</summary>
    public static class DevToDevEvents
    {
        /// <summary>
        /// Events named after player actions; each value is the event name as it shows in DevToDev.
        /// </summary>
        public const string PLAYER_GET_SKIN = "player_get_skin";
        public const string PLAYER_START_GAME = "player_start_game";
        public const string PLAYER_BUY_SKIN = "player_buy_skin";
        public const string PLAYER_BUY_MAP = "player_buy_map";
        public const string PLAYER_PRESS_COLLECT = "player_press_collect";
        public const string PLAYER_WATCH_ADS_X3 = "player_watch_ads_x3";
        public const string PLAYER_PRESS_FAQ = "player_press_faq";
        public const string PLAYER_LEAVE_GAME = "player_leave_game";

        /// <summary>
        /// Events sent by StatsManager, each with its own parameters, e.g. match_stats carries
        /// place, points, reward and hit counts.
        /// </summary>
        public const string GOLD_PER_MATCH = "gold_per_match";
        public const string MISSION_COMPLETED = "mission_completed";
        public const string INCOME_AND_EXPENSE = "income_and_expense";
        public const string MATCH_STATS = "match_stats";
        public const string GET_DAILY_REWARD = "get_daily_reward";
    }
}
