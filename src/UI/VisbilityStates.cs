namespace SyvaNix.SomethingIO.UI
{
    /// <summary>
    /// A screen's phase in UIBase.Show and Hide.
    /// </summary>
    public enum VisbilityStates
    {
        Hidden,
        Hiding,
        Showing,
        Shown
    }
}
