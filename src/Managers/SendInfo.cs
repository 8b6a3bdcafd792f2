namespace SyvaNix.SomethingIO.Managers
{
    /// <summary>
    /// The result of an ad, passed by AdsManager to the method named by the caller.
    /// </summary>
    public class SendInfo
    {
        /// <summary>
        /// True when the ad was watched to the end.
        /// </summary>
        public bool isScucc;

        public SendInfo()
        {
        }

        public SendInfo(int adsType, int asdid, bool isfinish)
        {
            isScucc = isfinish;
        }
    }
}
