namespace SyvaNix.SomethingIO.Components
{
    /// <summary>
    /// Life of a falling floor tile, in order; compared with <.
    /// </summary>
    public enum FloorTileState
    {
        Calm,
        Triggered,
        Fallen
    }
}
