namespace SyvaNix.SomethingIO.Components
{
    /// <summary>
    /// The sound a SimpleButtonSound plays on press.
    /// </summary>
    public enum SimpeSoundButtonTypes
    {
        Click,
        Reward,
        Close,
        Switch
    }
}
