namespace SyvaNix.SomethingIO.Managers
{
    /// <summary>The values are Unity's quality level indices.</summary>
    public enum QualityPresets
    {
        Low = 0,
        Med = 1,
        High = 2
    }
}
