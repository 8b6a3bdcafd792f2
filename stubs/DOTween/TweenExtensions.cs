// Stand-in for DOTween's tween settings and control extensions (SetEase, SetLoops, OnComplete, Play, Kill); Kill works on a null tween.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        /// <summary>Linear is the only named ease the game uses.</summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.Easing = f => f;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.Easing = animCurve.Evaluate;
            return t;
        }

        /// <summary>-1 loops forever; each loop restarts from the start value, or plays back for Yoyo.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.Loops = loops == 0 ? 1 : loops;
            t.LoopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.Completed = action;
            return t;
        }

        /// <summary>Tweens start playing when created and nothing pauses them, so there is nothing to resume.</summary>
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }

        /// <summary>Stops the tween where it is, or with complete first lands it on its end value and fires OnComplete (not for endless loops).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active)
            {
                return;
            }
            if (complete && t.Loops >= 0)
            {
                t.Complete();
            }
            else
            {
                t.Remove();
            }
        }
    }
}
