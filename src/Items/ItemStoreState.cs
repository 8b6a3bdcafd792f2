namespace SyvaNix.SomethingIO.Items
{
    /// <summary>
    /// A store item's state for the player. The order matters: states before Soon can be shown
    /// and acted on.
    /// </summary>
    public enum ItemStoreState
    {
        Locked,
        Unlocked,
        Opened,
        Selected,
        Soon,
        LockBuy
    }
}
