namespace SyvaNix.SomethingIO.UI
{
    /// <summary>
    /// State of one day's box in the daily reward window.
    /// </summary>
    public enum DailyRewardState
    {
        ReadyToCollect,
        Blocked,
        Collected
    }
}
