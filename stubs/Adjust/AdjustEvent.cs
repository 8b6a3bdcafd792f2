// Stand-in for the Adjust SDK event (com.adjust.sdk.AdjustEvent): nothing reads it, so it keeps nothing.
namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public AdjustEvent(string eventToken)
        {
        }

        public void setRevenue(double amount, string currency)
        {
        }

        public void setTransactionId(string transactionId)
        {
        }
    }
}
