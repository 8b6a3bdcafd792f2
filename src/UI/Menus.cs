namespace SyvaNix.SomethingIO
{
    /// <summary>
    /// The screens UIManager can show; each menu on UIRoot carries its value. Loading comes first
    /// because it is the first screen at boot, so it is also the value before any show.
    /// </summary>
    public enum Menus
    {
        Loading,
        MainMenu,
        GameMain,
        MatchEnded,
        GetReward,
        Settings,
        Store,
        PlayerEditor,
        QualitySettings,
        Leaderboard,
        DailyReward,
        FAQ,
        CrestInfo,
        Popup,
        RateUs,
        Map,
        GameMode
    }
}
