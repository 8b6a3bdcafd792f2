namespace SyvaNix.SomethingIO.Components
{
    /// <summary>
    /// Life of a cart or fridge, in order; compared with >.
    /// </summary>
    public enum CrashState
    {
        Solid,
        Crashed,
        Dead,
        Removed
    }
}
