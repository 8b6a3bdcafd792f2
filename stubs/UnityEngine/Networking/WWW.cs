// Stand-in for Unity's WWW request (UnityEngine.WWW), used as a reachability probe: no real network; it
// answers after a short virtual delay, failing while Reachability.Offline is set.
using System;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly float _answerAt;
        private bool _isDone;
        private string _error;

        public WWW(string url)
        {
            Reachability.Requests.Add(url);
            _answerAt = Time.time + Reachability.Delay;
        }

        public bool isDone
        {
            get
            {
                if (!_isDone && Time.time >= _answerAt)
                {
                    _isDone = true;
                    _error = Reachability.Offline ? "Cannot resolve destination host" : null;
                }
                return _isDone;
            }
        }

        public string error => isDone ? _error : null;

        public override bool keepWaiting => !isDone;

        public void Dispose()
        {
        }
    }
}
