namespace SyvaNix.SomethingIO.Managers
{
    /// <summary>
    /// What a new-item badge points at. The values run from 0 without gaps: the main menu asks for
    /// every value from 1 up to the count.
    /// </summary>
    public enum BadgeTargetType
    {
        None = 0,
        Skin,
        Crest,
        Map,
        GameMode
    }
}
