/*
 * Sets the I2 Localization current language to "EN" each time this component is enabled.
 */
using UnityEngine;


namespace SyvaNix.SomethingIO.Managers
{
    public class LocalizationManager : MonoBehaviour
    {
        void OnEnable()
        {
            I2.Loc.LocalizationManager.CurrentLanguage = "EN";
        }
    }
}
