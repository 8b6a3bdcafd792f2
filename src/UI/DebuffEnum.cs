namespace SyvaNix.SomethingIO.UI
{
    /// <summary>
    /// The status effects shown as icons in the match HUD; Energy is the speed boost and Snow the
    /// fog slowdown.
    /// </summary>
    public enum DebuffEnum
    {
        Poison,
        Energy,
        Fire,
        Snow
    }
}
