using System;

namespace SyvaNix.SomethingIO.Components
{
    /// <summary>
    /// A food's place on a conveyor: the segment it travels (previous to next waypoint) and how
    /// many of its colliders are inside the conveyor trigger. ForceRegister puts the food on
    /// Conveyor at Start without a trigger entry.
    /// </summary>
    [Serializable]
    public class FoodConveyorInfo
    {
        public FoodConveyor Conveyor;
        public int EntersCount;
        public int ExitsCount;
        public int WaypointIndex;
        public int PrevWaypointIndex;
        public bool ForceRegister;
    }
}
