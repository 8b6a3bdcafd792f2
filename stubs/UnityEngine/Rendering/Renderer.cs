// Stand-in for UnityEngine.Renderer, SkinnedMeshRenderer and TrailRenderer: materials per renderer
// (instanced on first access, as Unity does) and visibility while enabled on an active object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Replaced, never changed in place, so a shallow copy of the renderer never shares changes.
        private Material[] _sharedMaterials = new Material[0];

        /// <summary>The materials this renderer made for itself or was given through `material`.</summary>
        [NonSerialized]
        private readonly HashSet<Material> _owned = new HashSet<Material>(ReferenceEqualityComparer.Instance);

        public bool enabled { get; set; } = true;

        /// <summary>No cameras are simulated: seen while enabled on an active object.</summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;

        /// <summary>The host gives a renderer its materials here, as the scene would.</summary>
        public Material[] sharedMaterials
        {
            get => (Material[])_sharedMaterials.Clone();
            set => _sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        public Material sharedMaterial => _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null;

        /// <summary>The first material as this renderer's own copy: made on first access, then kept.</summary>
        public Material material
        {
            get
            {
                if (_sharedMaterials.Length == 0)
                {
                    _sharedMaterials = new Material[1];
                }
                Own(0);
                return _sharedMaterials[0];
            }
            set
            {
                Replace(0, value);
                _owned.Add(value);
            }
        }

        /// <summary>Every material as this renderer's own copy; the array is a copy, its materials are not.</summary>
        public Material[] materials
        {
            get
            {
                for (var i = 0; i < _sharedMaterials.Length; i++)
                {
                    Own(i);
                }
                return (Material[])_sharedMaterials.Clone();
            }
        }

        private void Own(int index)
        {
            var current = _sharedMaterials[index];
            if (current == null || !_owned.Contains(current))
            {
                var copy = current == null ? new Material() : new Material(current);
                Replace(index, copy);
                _owned.Add(copy);
            }
        }

        private void Replace(int index, Material value)
        {
            var array = new Material[Math.Max(_sharedMaterials.Length, index + 1)];
            _sharedMaterials.CopyTo(array, 0);
            array[index] = value;
            _sharedMaterials = array;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public float widthMultiplier { get; set; } = 1f;
    }
}
