/*
 * Shows a shadow image while the toggle on the same object is off and hides it while the toggle is
 * on. The binding is made on enable and dropped on disable.
 */
using UniRx;

using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public class UIToggleEffect : MonoBehaviour
    {
        [SerializeField] private Image _shadowImage;
        private Toggle _toggle;
        private readonly CompositeDisposable _lifeTimeDisposables = new CompositeDisposable();

        private void OnEnable()
        {
            if (_toggle == null)
            {
                _toggle = GetComponent<Toggle>();
            }

            // The UniRx observable emits the current isOn right away, so the shadow matches the
            // toggle as soon as the object is enabled.
            _toggle.OnValueChangedAsObservable().Subscribe(OnToggleClick).AddTo(_lifeTimeDisposables);
        }

        private void OnDisable()
        {
            _lifeTimeDisposables.Clear();
        }

        private void OnToggleClick(bool val)
        {
            _shadowImage.enabled = !val;
        }
    }
}
