// Stand-in for UnityEngine.AudioSource and AudioClip: nothing is heard; the source records what it
// was asked to play.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Every clip started here, by Play or PlayOneShot, in order.</summary>
        [NonSerialized]
        public readonly List<AudioClip> Played = new List<AudioClip>();

        public AudioClip clip { get; set; }

        /// <summary>Set by Play until Stop: clips have no length here.</summary>
        [field: NonSerialized]
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Played.Add(clip);
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip) => Played.Add(clip);
    }
}
