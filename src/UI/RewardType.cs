namespace SyvaNix.SomethingIO.UI
{
    /// <summary>
    /// What the get-reward screen is showing the reward for.
    /// </summary>
    public enum RewardType
    {
        None,
        Daily,
        Match,
        PurchaseItem
    }
}
