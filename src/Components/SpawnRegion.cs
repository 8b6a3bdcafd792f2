/*
 * Marks a spawn area by a center Transform and a Radius, both set in the inspector.
 */
using UnityEngine;

namespace SyvaNix.SomethingIO.Components
{
    public class SpawnRegion : MonoBehaviour
    {
        readonly Color _displayColor = new Color(Color.cyan.r, Color.cyan.g, Color.cyan.b, 0.2f);
        public Transform Center;
        public float Radius;
    }
}
