// Stand-in for Unity's coroutines and yield instructions: stepped once per frame after Update,
// on the virtual clock.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate) => _predicate = predicate;

        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate) => _predicate = predicate;

        public override bool keepWaiting => _predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour _owner;
        private float _waitUntil;
        private object _waitingOn;

        internal readonly IEnumerator Routine;
        internal readonly string MethodName;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            _owner = owner;
            Routine = routine;
            MethodName = methodName;
        }

        internal void Stop()
        {
            Done = true;
            _owner.Coroutines.Remove(this);
        }

        /// <summary>Resumes the routine once its current wait is over.</summary>
        internal void Tick()
        {
            if (Done || Waiting())
            {
                return;
            }
            Step();
        }

        private bool Waiting()
        {
            switch (_waitingOn)
            {
                case WaitForSeconds _:
                    return Time.time < _waitUntil;
                case Coroutine c:
                    return !c.Done;
                case AsyncOperation op:
                    return !op.isDone;
                case IEnumerator nested:
                    return nested.MoveNext();
                // WaitForEndOfFrame also falls through to here, so in this stub it resumes on the
                // next frame's tick, unlike Unity, which resumes it at the end of the same frame
                // after rendering.
                default:
                    return false;
            }
        }

        /// <summary>Runs the routine up to its next yield.</summary>
        internal void Step()
        {
            bool more;
            try
            {
                more = Routine != null && Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                Stop();
                return;
            }
            _waitingOn = Routine.Current;
            switch (_waitingOn)
            {
                case WaitForSeconds w:
                    _waitUntil = Time.time + w.Seconds;
                    break;
                case IEnumerator nested when !(nested is CustomYieldInstruction):
                    _waitingOn = _owner.StartCoroutine(nested);
                    break;
            }
        }
    }
}
