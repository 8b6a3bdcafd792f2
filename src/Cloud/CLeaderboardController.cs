using System.Collections.Generic;
using Common;
using PlayFab.ClientModels;
using UniRx;

namespace SyvaNix.SomethingIO.Cloud
{
    /// <summary>
    /// Leaderboard contract: a request names the statistic; the reply lands in Leaders (top of the
    /// board) or LeadersAroundPlayer (the player's own rows).
    /// </summary>
    public class CLeaderboardController : Contract<CLeaderboardController>
    {
        [Input] public readonly ReactiveCommand<StatisticNameEnum> GetLeaderboard = new ReactiveCommand<StatisticNameEnum>();
        [Input] public readonly ReactiveCommand<StatisticNameEnum> GetLeaderboardAroundPlayer = new ReactiveCommand<StatisticNameEnum>();

        [Output] public readonly ReactiveProperty<List<PlayerLeaderboardEntry>> Leaders = new ReactiveProperty<List<PlayerLeaderboardEntry>>();
        [Output] public readonly ReactiveProperty<List<PlayerLeaderboardEntry>> LeadersAroundPlayer = new ReactiveProperty<List<PlayerLeaderboardEntry>>();
    }
}
