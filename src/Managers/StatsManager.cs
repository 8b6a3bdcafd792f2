/*
 * Builds DevToDev custom events from match results, mission progress, saved income totals and
 * daily reward streaks, and sends each through Analytics.CustomEvent. The mission and income
 * checks keep static state for the app's lifetime, so repeated calls send only what changed; the
 * other senders send on every call.
 */
using System.Collections.Generic;
using DevToDev;
using SyvaNix.SomethingIO.Systems;

namespace SyvaNix.SomethingIO.Managers
{
    /// <summary>
    /// Sends the game's statistics to DevToDev as custom events.
    /// </summary>
    public static class StatsManager
    {
        /// <summary>The daily reward last offered; it is counted as income when claimed.</summary>
        public static int DailyReward { get; set; }

        /// <summary>
        /// Ids of missions whose completion event was already sent; HashSet.Add returns false on a
        /// repeat, so each id is sent at most once per app run.
        /// </summary>
        private static readonly HashSet<string> _sentCompletedMissions = new HashSet<string>();
        /// <summary>
        /// Totals from the last income event; both start at 0, so a first check with both saved
        /// totals still at 0 sends nothing.
        /// </summary>
        private static int _sentIncome;
        private static int _sentExpenses;

        public static void SendGoldPerMatch(int income, int matchCount)
        {
            var parameters = new CustomEventParams();
            parameters.AddParam("gold", income);
            parameters.AddParam("matches", matchCount);
            // Integer average, rounded down: 250 gold over 3 matches gives 83; with zero matches
            // the whole income is sent instead of dividing by zero.
            parameters.AddParam("goldPerMatch", matchCount > 0 ? income / matchCount : income);
            Analytics.CustomEvent(DevToDevEvents.GOLD_PER_MATCH, parameters);
        }

        /// <summary>
        /// Sends one event per mission completed since the app started, once each.
        /// </summary>
        public static void CheckMissions()
        {
            var missions = App.Common.Resolve<CPlayFabManager>().Missions.MissionsProgress.Value;
            // No mission data yet: nothing is sent and nothing is marked, so a later call can
            // still send.
            if (missions == null)
                return;

            foreach (var mission in missions)
            {
                // Add runs only for completed missions, so an unfinished one is not marked and is
                // sent once it completes.
                if (mission.IsCompleted && _sentCompletedMissions.Add(mission.Id))
                {
                    var parameters = new CustomEventParams();
                    parameters.AddParam("mission", mission.Id);
                    Analytics.CustomEvent(DevToDevEvents.MISSION_COMPLETED, parameters);
                }
            }
        }

        /// <summary>
        /// Sends the saved income and expense totals when either changed since the last send.
        /// </summary>
        public static void CheckSendIncomeAndExpenseStats()
        {
            var income = SaveSystem.LoadIncome();
            var expenses = SaveSystem.LoadExpenses();
            // A change in either total resends both.
            if (income == _sentIncome && expenses == _sentExpenses)
                return;

            // Stored before the send, so the next check compares against these values.
            _sentIncome = income;
            _sentExpenses = expenses;

            var parameters = new CustomEventParams();
            parameters.AddParam("income", income);
            parameters.AddParam("expenses", expenses);
            Analytics.CustomEvent(DevToDevEvents.INCOME_AND_EXPENSE, parameters);
        }

        /// <summary>
        /// One event per match, joining the player's result line with the match's event counters.
        /// </summary>
        public static void SendMatchStats(CMatchManager.CMatchStats stats, PlayerMatchResult result)
        {
            var parameters = new CustomEventParams();
            parameters.AddParam("place", result.Place);
            parameters.AddParam("points", result.Points);
            parameters.AddParam("reward", result.Reward);
            parameters.AddParam("eatenEnemies", stats.EatenEnemies);
            parameters.AddParam("eatenByEnemy", stats.EatenByEnemy);
            parameters.AddParam("hitFire", stats.HitFire);
            parameters.AddParam("hitFreeze", stats.HitFreeze);
            parameters.AddParam("hitBomb", stats.HitBomb);
            parameters.AddParam("hitPoison", stats.HitPoison);
            parameters.AddParam("fellHole", stats.FellHole);
            parameters.AddParam("eatEnergy", stats.EatEnergy);
            Analytics.CustomEvent(DevToDevEvents.MATCH_STATS, parameters);
        }

        public static void SendGetDailyReward(int streak)
        {
            var parameters = new CustomEventParams();
            parameters.AddParam("streak", streak);
            Analytics.CustomEvent(DevToDevEvents.GET_DAILY_REWARD, parameters);
        }
    }
}
