using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using UnityEngine;

namespace SyvaNix.SomethingIO.UI
{
    /// <summary>
    /// A burger shown outside the match (main menu, respawn screen): one skin instance under this
    /// object, replaced only when the skin type changes.
    /// </summary>
    public class UIBurger : MonoBehaviour
    {
        private SkinComponent _skin;
        private SkinTypes _skinType;

        /// <summary>
        /// The stage counts from 1, so the last of five stages is 5. The two flags are what the
        /// callers pass (respawn: true, false; main menu: false, true); nothing in the game says
        /// what they switch, so the view does not read them.
        /// </summary>
        public void SetSkin(SkinTypes type, int stage, bool flag1, bool flag2)
        {
            if (_skin == null || _skinType != type)
            {
                if (_skin != null)
                    Destroy(_skin.gameObject);

                var skinData = App.Common.Resolve<CConfig>().View.Skins.Find(x => x.Type == type);
                _skin = Instantiate(skinData.Skin, transform).GetComponent<SkinComponent>();
                // A menu instance shows its stage but never listens to its mouth triggers.
                _skin.MarkAsForUI();
                _skinType = type;
            }

            _skin.SetStage(stage - 1);
        }
    }
}
