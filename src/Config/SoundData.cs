/*
 * Audio clips for music, interface feedback and in-match events, grouped under ViewData.Sounds and
 * set on the config asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SyvaNix.SomethingIO
{
    [Serializable]
    public class SoundData
    {
        /// <summary>
        /// The two music tracks: one for the menu, one for matches.
        /// </summary>
        public AudioClip MenuTheme;
        public AudioClip GameTheme;
        public AudioClip RegularButton;
        public AudioClip WindowClose;
        public AudioClip GetGoodie;
        public AudioClip Buy;
        public AudioClip NotEnough;
        public AudioClip WindowSelfOpen;
        public AudioClip TabChange;
        public AudioClip TimerTick;
        /// <summary>One is picked at random for each food eaten.</summary>
        public List<AudioClip> EatFood;
        public AudioClip EatPlayer;
        public AudioClip EatBooster;
        public AudioClip EatPoison;
        /// <summary>
        /// Clips for effects that hit a player during a match.
        /// </summary>
        public AudioClip Explosion;
        public AudioClip OnFire;
        public AudioClip OnFrize;
        public AudioClip ApocalypseStarted;
        public AudioClip ApocalypseTick;
    }
}
