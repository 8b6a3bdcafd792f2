// Stand-in for UnityEngine.LayerMask: a layer bit mask and a fixed table of the project's layer names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // Index = layer number; the game's own layers sit in the user range from 8.
        static readonly string[] LayerNames = BuildLayerNames();

        public int value;

        static string[] BuildLayerNames()
        {
            var names = new string[32];
            names[0] = "Default";
            names[5] = "UI";
            names[8] = "Floor";
            names[9] = "FallingFloor";
            return names;
        }

        /// <summary>Layer number of the name, or -1 if there is no such layer.</summary>
        public static int NameToLayer(string layerName)
        {
            return layerName == null ? -1 : Array.IndexOf(LayerNames, layerName);
        }

        /// <summary>Mask with the bit of each named layer set; unknown names are skipped.</summary>
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { value = intVal };
        }
    }
}
