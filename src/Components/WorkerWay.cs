/*
 * Holds the ordered transforms a worker walks between; Points returns the serialized list itself,
 * not a copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components
{
    public class WorkerWay : MonoBehaviour
    {
        [SerializeField] private List<Transform> _waypoints;

        public List<Transform> Points => _waypoints;

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }
    }

}
