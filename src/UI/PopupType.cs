namespace SyvaNix.SomethingIO.UI
{
    /// <summary>
    /// The popup modules: each value turns on one of them.
    /// </summary>
    public enum PopupType
    {
        Information,
        Choice,
        Warning,
        Error,
        LoadingProcess
    }
}
