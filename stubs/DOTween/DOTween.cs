// Stand-in for DOTween's static entry point (DG.Tweening.DOTween) and its small types: the runner that advances every tween on the engine's clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public delegate void TweenCallback();

    public enum Ease
    {
        Linear
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        LocalAxisAdd
    }

    public static class DOTween
    {
        private static readonly List<Tween> Running = new List<Tween>();

        static DOTween()
        {
            Engine.Updating += Update;
            Engine.Resetting += Clear;
        }

        /// <summary>Tweens a float from the getter's value (read when the tween starts) to endValue through the setter.</summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new Tweener(null, duration, () =>
            {
                var from = getter();
                return p => setter(from + (endValue - from) * p);
            });
        }

        /// <summary>Kills, without completing, every tween whose id or target is the given object; returns how many.</summary>
        public static int Kill(object targetOrId)
        {
            if (targetOrId == null)
            {
                return 0;
            }
            var killed = 0;
            foreach (var tween in Running.ToArray())
            {
                if (Equals(tween.id, targetOrId) || ReferenceEquals(tween.Target, targetOrId))
                {
                    tween.Remove();
                    killed++;
                }
            }
            return killed;
        }

        internal static void Add(Tween tween) => Running.Add(tween);

        internal static void Remove(Tween tween) => Running.Remove(tween);

        /// <summary>Once per frame: every tween that was running at the frame's start moves on by the frame's time.</summary>
        private static void Update()
        {
            foreach (var tween in Running.ToArray())
            {
                if (!tween.active)
                {
                    continue;
                }
                try
                {
                    tween.Update(Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void Clear()
        {
            foreach (var tween in Running)
            {
                tween.active = false;
            }
            Running.Clear();
        }
    }
}
