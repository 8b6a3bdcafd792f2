/*
 * Finds the first active Renderer on this object or its children on each enable when _findRenderer
 * is set; otherwise Renderer stays null.
 */
using SyvaNix.SomethingIO.Managers;
using Common;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components
{
    public class FoodViewComponent : MonoBehaviour
    {
        [SerializeField] private bool _findRenderer = true;
        private Renderer _renderer;
        public Renderer Renderer => _renderer;
        
        #region unity

        private void OnEnable()
        {
            if (this._findRenderer) _renderer = GetComponentInChildren<Renderer>();

        }

        #endregion
    }
}
