// Stand-in for UnityEngine.ParticleSystem: no particles, only whether it plays and the settings
// the game writes (start lifetime, shape radius).
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [field: NonSerialized]
        public bool isPlaying { get; private set; }

        public float startLifetime { get; set; } = 5f;

        /// <summary>Like Unity's module: a handle whose setters write through to the system.</summary>
        public ShapeModule shape => new ShapeModule(this);

        internal float ShapeRadius = 1f;

        public void Play(bool withChildren = true) => SetPlaying(true, withChildren);

        public void Stop(bool withChildren = true) => SetPlaying(false, withChildren);

        private void SetPlaying(bool playing, bool withChildren)
        {
            if (!withChildren)
            {
                isPlaying = playing;
                return;
            }
            foreach (var system in GetComponentsInChildren<ParticleSystem>(true))
            {
                system.isPlaying = playing;
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _system;

            internal ShapeModule(ParticleSystem system) => _system = system;

            public float radius
            {
                get => _system.ShapeRadius;
                set => _system.ShapeRadius = value;
            }
        }
    }
}
