using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using System.Linq;

namespace SyvaNix.SomethingIO.Cloud
{
    /// <summary>
    /// Contains some methods and helpers, which can help working with statistics.
    /// </summary>
    public class CStatisticController : Common.Contract<CStatisticController>
    {
        /// <summary>
        /// Queues a stat change. Names containing "Total" add to the already queued amount; any
        /// other name replaces it, e.g. two calls with 3 give 6 for a Total stat and 3 otherwise.
        /// </summary>
        public void UpdateStatValue(StatisticNameEnum statName, int amount = 1)
        {
            var statForUpdate = StatisticsForUpdate.Find(s => s.StatisticName == statName.ToString());

            if (statForUpdate == null)
            {
                var statUpdate = new StatisticUpdate
                {
                    StatisticName = statName.ToString(),
                    Value = amount,
                };

                StatisticsForUpdate.Add(statUpdate);
            }
            else
            {
                if (statForUpdate.StatisticName.Contains("Total"))
                {
                    statForUpdate.Value += amount;
                }
                else
                {
                    statForUpdate.Value = amount;
                }
            }
        }

        /// <summary>
        /// Method, which gets the latest version of every stat.
        /// Usually statistics in list are sorted by version, from lowest to highest, but it's not guaranteed.
        /// We are need to get sorted statistic manually.
        /// 1. Sort stats by version from lowest to highest.
        /// 2. Second sorting by same versions from lowest to highest.
        /// 3. Sort by same versions by value from highest to lowest.
        /// 4. Elements with duplicates names always will be positioned one-by-one. Group them by name and get the last in each group.
        /// </summary>
        /// <param name="stats">PlayerProfileModel.Statistics from payload. -> Payload.PlayerProfile.Statistics.</param>
        /// <returns>Sorted list of stats with the last version of each stat.</returns>
        public List<StatisticModel> GetOnlyLastVersionsOfStats(List<StatisticModel> stats)
        {
            // The second sort key repeats the first, so ties in version fall through to value
            // descending. Last in each group is therefore the highest version and, within it, the
            // smallest value.
            return (stats ?? new List<StatisticModel>())
                .OrderBy(s => s.Version)
                .ThenBy(s => s.Version)
                .ThenByDescending(s => s.Value)
                .GroupBy(s => s.Name)
                .Select(g => g.Last())
                .ToList();
        }

        [Output]
        public readonly List<StatisticUpdate> StatisticsForUpdate = new List<StatisticUpdate>();

        [Input]
        public readonly ReactiveCommand<int> UpdateStatistics = new ReactiveCommand<int>();
    }
}
