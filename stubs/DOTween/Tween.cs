// Stand-in for DOTween's Tween and Tweener: a timed animation with ease, loops and a completion callback, moved on by the DOTween runner.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public abstract class Tween
    {
        private readonly Object _target;
        private readonly float _duration;
        private readonly Func<Action<float>> _start;
        private Action<float> _apply;
        private float _elapsed;
        private int _loop;

        internal Func<float, float> Easing = OutQuad;
        internal int Loops = 1;
        internal LoopType LoopType;
        internal TweenCallback Completed;

        public object id;

        /// <summary>True from creation until the tween completes or is killed.</summary>
        public bool active { get; internal set; }

        /// <param name="start">Called on the first frame: reads the start value and returns what sets the value for a progress (0 = start, 1 = end).</param>
        internal Tween(Object target, float duration, Func<Action<float>> start)
        {
            _target = target;
            _duration = duration;
            _start = start;
            active = true;
            DOTween.Add(this);
        }

        internal Object Target => _target;

        /// <summary>DOTween's default ease.</summary>
        private static float OutQuad(float f) => 1f - (1f - f) * (1f - f);

        internal void Update(float deltaTime)
        {
            if (!ReferenceEquals(_target, null) && !_target)
            {
                Remove();
                return;
            }
            _apply ??= _start();
            _elapsed += deltaTime;
            while (_elapsed >= _duration)
            {
                if (_duration <= 0f || (Loops >= 0 && _loop >= Loops - 1))
                {
                    Complete();
                    return;
                }
                _elapsed -= _duration;
                _loop++;
            }
            var f = _elapsed / _duration;
            var forward = LoopType != LoopType.Yoyo || _loop % 2 == 0;
            _apply(Easing(forward ? f : 1f - f));
        }

        /// <summary>Lands exactly on the value of the last loop's end, stops and fires OnComplete.</summary>
        internal void Complete()
        {
            _apply ??= _start();
            var endsForward = LoopType != LoopType.Yoyo || (Loops - 1) % 2 == 0;
            _apply(endsForward ? 1f : 0f);
            Remove();
            Completed?.Invoke();
        }

        internal void Remove()
        {
            active = false;
            DOTween.Remove(this);
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(Object target, float duration, Func<Action<float>> start) : base(target, duration, start)
        {
        }
    }
}
