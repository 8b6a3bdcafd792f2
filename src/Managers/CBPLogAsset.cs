using Common;

namespace SyvaNix.SomethingIO.Managers
{
    /// <summary>
    /// Store switches of the build: while ads_iap is off, skins priced 10000 to 16666 coins show as LockBuy.
    /// </summary>
    public class CBPLogAsset : Contract<CBPLogAsset>
    {
        [Output] public bool ads_iap;
    }
}
