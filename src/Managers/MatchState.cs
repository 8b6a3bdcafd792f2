namespace SyvaNix.SomethingIO.Managers
{
    /// <summary>
    /// Phases of a match in the order they run; code compares them with >=, so the order matters.
    /// </summary>
    public enum MatchState
    {
        None,
        StartCountdown,
        Game,
        EndCountdown
    }
}
