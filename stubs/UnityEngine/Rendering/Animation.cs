// Stand-in for UnityEngine.Animation (legacy): records whether its clip was played or stopped.
using System;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        [field: NonSerialized]
        public bool isPlaying { get; private set; }

        public bool Play()
        {
            isPlaying = true;
            return true;
        }

        public void Stop() => isPlaying = false;
    }
}
