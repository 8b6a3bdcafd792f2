namespace SyvaNix.SomethingIO.Cloud
{
    /// <summary>
    /// The player statistics kept on the server; each member's name is the statistic's name
    /// there.
    /// </summary>
    public enum StatisticNameEnum
    {
        Daily_Points,
        Weekly_Points,
        Monthly_Points,
        Highscore,
        Highscore_Single,
        PerMatch_Mass,
        PerMatch_EatenEnemies,
        PerMatch_DontToBeEaten,
        Total_MatchesPlayed,
        Total_MatchesWins,
        Total_WinWithoutEatenEnemies,
        Total_Mass,
        Total_EatenEnemies,
        Total_EatenFood,
        Total_EatenEnergy,
        Total_BePoisoned,
        Total_BlowUpOnBomb,
        Total_ReachMaxLevel
    }
}
