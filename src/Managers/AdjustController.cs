using UnityEngine;

namespace SyvaNix.SomethingIO.Managers
{
    /// <summary>
    /// Holds the Adjust event tokens; StoreController reads the in-app purchase token from the
    /// component beside it.
    /// </summary>
    public class AdjustController : MonoBehaviour
    {
        public string InAppTokenAndroid;
    }
}
