// Stand-in for Unity IAP's receipt validator (UnityEngine.Purchasing.Security.CrossPlatformValidator): the game only declares a field of it.
namespace UnityEngine.Purchasing.Security
{
    public class CrossPlatformValidator
    {
    }
}
