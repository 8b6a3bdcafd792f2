// Stand-in for DOTween's shortcut extensions (DOScale, DORotate, DOShake*, DOPunch*, DOFade, DOColor, DOValue) on Transform, RectTransform, Image and Slider.
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace DG.Tweening
{
    /// <summary>
    /// DORotate ignores its RotateMode argument and always adds the turn about the local axes,
    /// unlike DOTween, which applies whichever mode is passed.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.localScale;
                return p => target.localScale = from + (endValue - from) * p;
            });
        }

        /// <summary>LocalAxisAdd: turns by endValue (Euler degrees) about the local axes.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.localRotation;
                return p => target.localRotation = from * Quaternion.Euler(endValue * p);
            });
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            return target.DOShakePosition(duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.localPosition;
                var shake = Shake(duration, strength, vibrato, randomness, fadeOut);
                return p =>
                {
                    var v = from + shake(p);
                    target.localPosition = snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
                };
            });
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            return target.DOShakeRotation(duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.localRotation;
                var shake = Shake(duration, strength, vibrato, randomness, fadeOut);
                return p => target.localRotation = from * Quaternion.Euler(shake(p));
            });
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness, bool fadeOut = true)
        {
            return target.DOShakeScale(duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);
        }

        public static Tweener DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut = true)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.localScale;
                var shake = Shake(duration, strength, vibrato, randomness, fadeOut);
                return p => target.localScale = from + shake(p);
            });
        }

        public static Tweener DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato, float elasticity, bool snapping)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.anchoredPosition;
                var swing = Punch(duration, vibrato, elasticity);
                return p =>
                {
                    var v = from + punch * swing(p);
                    target.anchoredPosition = snapping ? new Vector2(MathF.Round(v.x), MathF.Round(v.y)) : v;
                };
            });
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.localRotation;
                var swing = Punch(duration, vibrato, elasticity);
                return p => target.localRotation = from * Quaternion.Euler(punch * swing(p));
            });
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.color.a;
                return p =>
                {
                    var c = target.color;
                    c.a = from + (endValue - from) * p;
                    target.color = c;
                };
            });
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.color;
                return p => target.color = new Color(
                    from.r + (endValue.r - from.r) * p,
                    from.g + (endValue.g - from.g) * p,
                    from.b + (endValue.b - from.b) * p,
                    from.a + (endValue.a - from.a) * p);
            });
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.value;
                return p =>
                {
                    var v = from + (endValue - from) * p;
                    target.value = snapping ? MathF.Round(v) : v;
                };
            });
        }

        /// <summary>
        /// Offset for a progress: one swing out and back per vibration (vibrato per second), each roughly opposite the
        /// last within randomness degrees, scaled by strength per axis, shrinking to nothing with fadeOut; zero at the end.
        /// </summary>
        private static Func<float, Vector3> Shake(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            var count = Math.Max(1, (int)MathF.Round(vibrato * duration));
            var swings = new Vector3[count];
            var direction = Random.insideUnitSphere.normalized;
            for (var i = 0; i < count; i++)
            {
                swings[i] = new Vector3(direction.x * strength.x, direction.y * strength.y, direction.z * strength.z);
                direction = Quaternion.AngleAxis(Random.Range(-randomness, randomness), Random.insideUnitSphere) * (direction * -1f);
            }
            return p =>
            {
                if (p <= 0f || p >= 1f)
                {
                    return Vector3.zero;
                }
                var x = p * count;
                var i = (int)x;
                var fade = fadeOut ? 1f - p : 1f;
                return swings[i] * (MathF.Sin(MathF.PI * (x - i)) * fade);
            };
        }

        /// <summary>Factor of the punch vector for a progress: swings towards it and back, the back swings scaled by elasticity, dying out to 0 at the end.</summary>
        private static Func<float, float> Punch(float duration, int vibrato, float elasticity)
        {
            var swings = Math.Max(1, (int)MathF.Round(vibrato * duration));
            return p =>
            {
                if (p <= 0f || p >= 1f)
                {
                    return 0f;
                }
                var s = MathF.Sin(MathF.PI * swings * p);
                return (s < 0f ? s * elasticity : s) * (1f - p);
            };
        }
    }
}
