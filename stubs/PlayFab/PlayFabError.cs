// Stand-in for PlayFab's PlayFabError and PlayFabErrorCode: what an error callback receives.
namespace PlayFab
{
    /// <summary>
    /// Values here run from 0; PlayFab's codes have their own numbers.
    /// </summary>
    public enum PlayFabErrorCode
    {
        ConnectionError,
        InvalidParams,
        NotAuthenticated,
        AccountNotFound,
        ItemNotFound,
        WrongVirtualCurrency,
        WrongPrice,
        InsufficientFunds,
        CloudScriptNotFound,
        InvalidReceipt,
        ReceiptCancelled,
        ReceiptAlreadyUsed
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public string GenerateErrorReport()
        {
            return Error + ": " + ErrorMessage;
        }
    }
}
