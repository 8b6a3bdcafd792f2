using System;
using UnityEngine;

namespace SyvaNix.SomethingIO.UI
{
    /// <summary>
    /// Timings of the UI effects, read from the data file Resources/UIEffectsSettings.
    /// </summary>
    public class UIEffectsSettings : ScriptableObject
    {
        public MatchEndedElemFxSettings matchEndedElemFxSettings;
        public GetRewardFxSettings getRewardFxSettings;
    }

    /// <summary>
    /// The shake of each match result row (DOShakeScale arguments), which also paces the rows,
    /// and the wait before the get-reward button.
    /// </summary>
    [Serializable]
    public class MatchEndedElemFxSettings
    {
        public float duration;
        public float strength;
        public int vibrato;
        public float randomness;
        public bool fadeOut;
        public float getRewardButtonDelay;
    }

    /// <summary>
    /// A class, not a struct: the get-reward screen keeps this instance and writes into it.
    /// </summary>
    [Serializable]
    public class GetRewardFxSettings
    {
        public float collectButtonDelay;
        public float collectButtonFadeDuration;
    }
}
