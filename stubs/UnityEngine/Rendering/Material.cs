// Stand-in for UnityEngine.Material: shader properties kept by name, the texture offset, and copies.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        // Replaced, never changed in place, so a shallow copy of the material (Instantiate) never
        // shares changes with its original.
        private Dictionary<string, object> _properties = new Dictionary<string, object>();

        internal Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            _properties = source._properties;
            mainTextureOffset = source.mainTextureOffset;
        }

        public Vector2 mainTextureOffset { get; set; }

        /// <summary>0 for a property never set.</summary>
        public float GetFloat(string name) => _properties.TryGetValue(name, out var value) && value is float f ? f : 0f;

        public void SetFloat(string name, float value) => Set(name, value);

        public void SetTexture(string name, Texture value) => Set(name, value);

        private void Set(string name, object value)
        {
            _properties = new Dictionary<string, object>(_properties) { [name] = value };
        }
    }
}
