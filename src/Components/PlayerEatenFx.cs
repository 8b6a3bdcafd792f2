/*
 * Sizes the eaten-player particle effect: Setup scales the root effect's shape radius by the
 * eater's scale and resizes every nested effect from the victim's scale.
 */
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components
{
    public class PlayerEatenFx : MonoBehaviour
    {
        [SerializeField] ParticleSystem _crumsbRootEffect;
        [SerializeField] ParticleSystem[] _nestedEffects;
        [SerializeField] float _nestedEffectsScaleCoeff;

        [SerializeField] float _baseShapeRadius;
        [SerializeField] float _nestedEffectsBaseScale;
        public ParticleSystem Effect { get { return _crumsbRootEffect; } }

        public void Setup(float eaterScale, float victimScale)
        {
            var shape = _crumsbRootEffect.shape;
            shape.radius = _baseShapeRadius * eaterScale;

            // Example: base scale 1, victim scale 2 and coefficient 0.5 give (2 - 1) * 0.5 + 1 =
            // 1.5; a coefficient of 0 always gives 1.
            var scale = (_nestedEffectsBaseScale * victimScale - 1) * _nestedEffectsScaleCoeff + 1;

            _nestedEffects.ForEach(e => e.transform.localScale = Vector3.one * scale);
        }
    }
}
