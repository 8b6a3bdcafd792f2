// Stand-in network switch for WWW (not a Unity type): the host's offline/online commands set it.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public static class Reachability
    {
        /// <summary>Virtual seconds a request takes to answer.</summary>
        public const float Delay = 0.2f;

        /// <summary>While true, every request answers "Cannot resolve destination host".</summary>
        public static bool Offline;

        /// <summary>URLs asked for, in order.</summary>
        public static readonly List<string> Requests = new List<string>();

        static Reachability()
        {
            Engine.Resetting += () =>
            {
                Offline = false;
                Requests.Clear();
            };
        }
    }
}
