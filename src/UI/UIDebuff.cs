using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using SyvaNix.SomethingIO.Managers;

namespace SyvaNix.SomethingIO.UI
{
    /// <summary>
    /// Status-effect icon. Each debuff sets the sprite and colours once, except Energy, which
    /// cycles through _energyColors until StopEffects is called.
    /// </summary>
    public class UIDebuff : MonoBehaviour
    {
        [SerializeField]
        private UIGlowFromAlpha _glowEffect;
        [SerializeField]
        private Image _glowEffectImage;
        [SerializeField]
        private Image _debuffImage;
        [SerializeField]
        private Image _frameImage;

        [SerializeField]
        private Sprite _poisonSprite;
        [SerializeField]
        private Sprite _energySprite;
        [SerializeField]
        private Sprite _fireSprite;
        [SerializeField]
        private Sprite _snowSprite;
        [SerializeField]
        private Sprite _soupSprite;

        [SerializeField]
        private Color _poisonColor;
        [SerializeField]
        private Color _fireColor;
        [SerializeField]
        private Color _snowColor;
        [SerializeField]
        private Color _snowFrameColor;

        [SerializeField]
        private Color[] _energyColors;
        [SerializeField]
        private float _energyGlowDuration = 0.5f;

        public DebuffEnum DebuffType { get; private set; }

        /// <summary>
        /// Counts Energy loops started and stops; a loop runs only while it is the latest.
        /// </summary>
        private int _energyLoop;
        private Tween _glowColorTween;
        private Tween _debuffColorTween;
        private Tween _frameColorTween;

        private CUserDataManager _userData;

        private void OnEnable() 
        {
            // Resolved once and cached, because BindingDebuff reads it for the Snow case.
            if (_userData == null)
            {
                _userData = App.Common.Resolve<CUserDataManager>();
            }
        }

        /// <summary>
        /// The Energy loop is not stopped here. Switching from Energy to another debuff needs
        /// StopEffects first, or the running tweens keep overwriting the new colours.
        /// </summary>
        public void BindingDebuff(DebuffEnum debuff)
        {
            DebuffType = debuff;

            _glowEffect.RestartGlow();

            switch (debuff)
            {
                case DebuffEnum.Poison:
                    _debuffImage.sprite = _poisonSprite;

                    _debuffImage.color = _glowEffectImage.color = _frameImage.color = _poisonColor;
                    break;

                case DebuffEnum.Energy:
                    _debuffImage.sprite = _energySprite;

                    EnergyColor();
                    break;

                case DebuffEnum.Fire:
                    _debuffImage.sprite = _fireSprite;

                    _debuffImage.color = _glowEffectImage.color = _frameImage.color = _fireColor;
                    break;

                case DebuffEnum.Snow:
                    // On the Party map the snow debuff shows the soup sprite instead.
                    var isParty = _userData.SelectedMap.Value == Scenes.Party;
                    _debuffImage.sprite = isParty ? _soupSprite : _snowSprite;

                    _debuffImage.color = _glowEffectImage.color = _snowColor;
                    _frameImage.color = _snowFrameColor;
                    break;
            }
        }

        /// <summary>
        /// Ends the Energy loop after its current wait, before it starts another colour step.
        /// </summary>
        public void StopEffects()
        {
            _glowColorTween.Kill();
            _debuffColorTween.Kill();
            _frameColorTween.Kill();
            _energyLoop++;
        }

        /// <summary>
        /// Fire-and-forget loop. Each colour tweens over _energyGlowDuration and the loop waits
        /// that same time, so consecutive tweens meet end to end. A later StopEffects or Energy
        /// binding ends it. With an empty _energyColors array the while loop never awaits and
        /// spins forever.
        /// </summary>
        private async void EnergyColor()
        {
            var loop = ++_energyLoop;

            while (loop == _energyLoop)
            {
                foreach (var color in _energyColors)
                {
                    _debuffColorTween = _debuffImage.DOColor(color, _energyGlowDuration);
                    _glowColorTween = _glowEffectImage.DOColor(color, _energyGlowDuration);
                    _frameColorTween = _frameImage.DOColor(color, _energyGlowDuration);

                    await Observable.Timer(System.TimeSpan.FromSeconds(_energyGlowDuration));
                    if (loop != _energyLoop) break;
                }
            }
        }
    }
}
