// Stand-in for I2 Localization's component (I2.Loc.Localize): SetTerm puts the translated term into the Text on the same GameObject.
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public void SetTerm(string primary)
        {
            var text = GetComponent<Text>();
            if (text != null)
                text.text = LocalizationManager.GetTranslation(primary);
        }
    }
}
