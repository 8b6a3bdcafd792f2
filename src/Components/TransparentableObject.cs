/*
 * Swaps an object's look between see-through and normal: OnEnable caches the renderer's material
 * and resolves the config, MakeTransparent assigns the config's transparent material, and
 * MakeNormal puts the cached one back.
 */
using System;
using SyvaNix.SomethingIO.Managers;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components
{
    public class TransparentableObject : MonoBehaviour
    {
        Renderer _renderer;
        /// <summary>
        /// Read from the config on each use, so OnEnable must have resolved the config first.
        /// </summary>
        Material _transparentMaterial { get { return _config.View.TransparentMaterial; } }

        Material _materialCache;
        CConfig _config;

        [NonSerialized]
        public float CheckTime;

        void OnEnable()
        {
            _renderer = GetComponent<Renderer>();
            // Renderer.material gives this renderer's own material instance; caching it before any
            // swap lets MakeNormal restore the original.
            _materialCache = _renderer.material;
            _config = App.Common.Resolve<CConfig>();
        }

        public void MakeTransparent()
        {
            _renderer.material = _transparentMaterial;
        }

        public void MakeNormal()
        {
            _renderer.material = _materialCache;
        }
    }
}
