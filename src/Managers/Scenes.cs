namespace SyvaNix.SomethingIO.Managers
{
    /// <summary>
    /// The scenes the game loads, by name: each member must match a scene name in the build. The
    /// game scenes come first, so a map saved as 0 is a playable scene.
    /// </summary>
    public enum Scenes
    {
        GameSimpleCollisions,
        Party,
        Menu
    }

    /// <summary>What led to the menu being loaded.</summary>
    public enum LoadMenuReferrer
    {
        BootScreen,
        MatchFinish,
        MatchExit
    }
}
