using UnityEngine;

namespace SyvaNix.SomethingIO.Components
{
    /// <summary>
    /// A point of a conveyor's path; its conveyor gives it its index. A food heading here counts
    /// it as reached once the remaining progress falls to ReachDistanceCoeff.
    /// </summary>
    public class FoodConveyorWaypoint : MonoBehaviour
    {
        public float ReachDistanceCoeff = 0.1f;

        public int Index { get; private set; }

        public void Init(int index)
        {
            Index = index;
        }
    }
}
