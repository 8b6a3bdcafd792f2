namespace SyvaNix.SomethingIO.Cloud
{
    /// <summary>
    /// The server's virtual currency codes; CO is the soft currency (coins).
    /// </summary>
    public enum VirtualCurrencyEnum
    {
        CO
    }
}
