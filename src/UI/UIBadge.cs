using SyvaNix.SomethingIO.Managers;
using UnityEngine;

namespace SyvaNix.SomethingIO.UI
{
    /// <summary>
    /// A new-item marker; BadgeController shows or hides the badges of one target type.
    /// </summary>
    public class UIBadge : MonoBehaviour
    {
        [SerializeField] private BadgeTargetType _badgeTargetType;

        public BadgeTargetType BadgeTargetType => _badgeTargetType;

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
