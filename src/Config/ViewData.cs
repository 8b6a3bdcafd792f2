using System;
using System.Collections.Generic;
using UnityEngine;

namespace SyvaNix.SomethingIO
{
    /// <summary>Presentation settings: sounds, skins, names, colors, materials and easing.</summary>
    [Serializable]
    public class ViewData
    {
        public SoundData Sounds;
        public List<SkinData> Skins;
        public BotNamesData BotNames;
        /// <summary>Outline colors handed out to players without repeats.</summary>
        public List<Color> OutlineColors;
        public Color OutlineDefaultColor;
        public Material PlayerRegularMaterial;
        public Material PlayerDeadMaterial;
        public Material TransparentMaterial;
        public AnimationCurve PlayerGrowthEasingCurve;
        public float PlayerGrowthTweenTime;
        public AnimationCurve ApocalypseWritingEasingCurve;
        public float PlayerInfoCanvasLerpSpeed;
    }

    /// <summary>Name parts for bots: each bot's name ends with one of the Second parts.</summary>
    [Serializable]
    public class BotNamesData
    {
        public string[] Second;
    }

    [Serializable]
    public class SkinData
    {
        public SkinTypes Type;
        public GameObject Skin;
        /// <summary>Levels at which the skin switches to its next stage.</summary>
        public List<int> Switches;
    }
}
