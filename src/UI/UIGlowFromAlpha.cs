using System;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    /// <summary>
    /// Pulses the attached Image alpha from its current value down to 0 and back, with no end.
    /// </summary>
    public class UIGlowFromAlpha : MonoBehaviour
    {
        [SerializeField] private float _duration = 1f;
        private Image _image;
        private Tween _glowTween;
        private float _alpha;

        private void OnEnable()
        {
            if (_image == null)
            {
                _image = GetComponent<Image>();
            }

            // Int32.MaxValue loops with Yoyo run effectively forever; the tween is rebuilt on
            // every enable and killed on disable, which puts back the alpha the image had on enable.
            _alpha = _image.color.a;
            _glowTween = _image.DOFade(0, _duration).SetLoops(Int32.MaxValue, LoopType.Yoyo);
            _glowTween.Play();
        }

        private void OnDisable()
        {
            _glowTween.Kill();
            _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, _alpha);
        }

        public void RestartGlow()
        {
            _glowTween.Play();
        }
    }
}
