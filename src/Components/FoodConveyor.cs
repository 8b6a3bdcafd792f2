/*
 * Moves food along a chain of child waypoints at Speed units per second. When a food's rigidbody
 * first enters the trigger, the nearest waypoint is found. The code then decides which segment the
 * food sits on and stores the target and previous waypoint indices in its ConveyorInfo. Update
 * moves each tracked food toward its target and advances the indices on arrival. After the last
 * waypoint, the food either teleports to _cyclePointIndex or travels back to it. Enter and exit
 * counters let a food with several colliders join on its first entry and leave only when every
 * collider has exited.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components
{
    public class FoodConveyor : MonoBehaviour
    {
        /// <summary>
        /// Each waypoint is initialised with its sibling index, and Update treats that Index as the
        /// waypoint's position in this list.
        /// </summary>
        private List<FoodConveyorWaypoint> _waypoints;

        /// <summary>
        /// The waypoint that food returns to after passing the last one.
        /// </summary>
        [SerializeField] private int _cyclePointIndex;
        [SerializeField] private bool _teleport;
        [SerializeField] private bool _debug;
        public float Speed;

        private List<FoodInfoComponent> _foods;

        #region unity

        /// <summary>
        /// Both lists are rebuilt on every enable, so food tracked before a disable is forgotten.
        /// </summary>
        private void OnEnable()
        {
            this._foods = new List<FoodInfoComponent>();
            this._waypoints = GetComponentsInChildren<FoodConveyorWaypoint>().ToList();
            this._waypoints.ForEach(wp =>
            {
                wp.Init(wp.transform.GetSiblingIndex());
            });
        }
        
        /// <summary>
        /// Adds the food without choosing a segment, so it moves by whatever indices its
        /// ConveyorInfo already holds.
        /// </summary>
        public void RegisterFoodExternally(FoodInfoComponent food)
        {
            this._foods.Add(food);
        }

        public void OnTriggerEnter(Collider other)
        {
            if (other.attachedRigidbody == null) return;
            var food = other.attachedRigidbody.GetComponent<FoodInfoComponent>();
            if (food == null || food.IsConveyable == false) return;
            food.ConveyorInfo.Conveyor = this;
            food.ConveyorInfo.EntersCount++;
            // Only the first collider of a food to enter picks a segment; later entries only raise
            // the count.
            if (food.ConveyorInfo.EntersCount != 1) return;
            // Nearest waypoint by squared 3D distance; -1 stays only if the list is empty.
            var closestWpDistance = float.MaxValue;
            var closestWpIndex = -1;
            _waypoints.For(((wp, i) =>
            {
                var dist = (food.transform.position - wp.transform.position).sqrMagnitude;
                if (closestWpDistance > dist)
                {
                    closestWpDistance = dist;
                    closestWpIndex = i;
                }
            }));

            // Near the last waypoint with teleport on, the food finishes the final segment and
            // then jumps back.
            if (closestWpIndex >= _waypoints.Count - 1 && _teleport)
            {
                food.ConveyorInfo.WaypointIndex = closestWpIndex;
                food.ConveyorInfo.PrevWaypointIndex = closestWpIndex - 1;
            }
            else if (closestWpIndex == _cyclePointIndex)
            {
                // At the cycle point the food may be on the closing segment (last to cycle) or the
                // outgoing one (cycle to cycle+1). The segment whose projected point is nearer in
                // XZ wins.
                food.ConveyorInfo.WaypointIndex = 1;
                
                var p1 = _waypoints.GetLast().transform.position.GetXZ();
                var p2 = _waypoints[closestWpIndex].transform.position.GetXZ();
                var p = food.transform.position.GetXZ();
                var prjCur = Utils.GetProjection(p, p1, p2);
                float distCur = (food.transform.position.GetXZ() - prjCur).sqrMagnitude;
                var pc1 = _waypoints[closestWpIndex].transform.position.GetXZ();
                var pc2 = _waypoints[closestWpIndex+1].transform.position.GetXZ();
                var prjNew = Utils.GetProjection(p, pc1, pc2);
                float distNew = (food.transform.position.GetXZ() - prjNew).sqrMagnitude;
                if (distCur < distNew)
                {
                    food.ConveyorInfo.WaypointIndex = _cyclePointIndex;
                    food.ConveyorInfo.PrevWaypointIndex = _waypoints.GetLast().Index;
                }
                else
                {
                    food.ConveyorInfo.WaypointIndex = _cyclePointIndex + 1;
                    // Max keeps the previous index at 0, not -1, when the cycle point is the first
                    // waypoint.
                    food.ConveyorInfo.PrevWaypointIndex = Mathf.Max(_cyclePointIndex - 1, 0);
                }
            }
            else if (closestWpIndex == 0)
            {
                // The first waypoint has only one segment, 0 to 1.
                food.ConveyorInfo.WaypointIndex = 1;
                food.ConveyorInfo.PrevWaypointIndex = 0;
            }
            else
            {
                // The last waypoint has no successor, so the next index wraps to the cycle point.
                // Example: six waypoints with cycle point 2 and closest 5 give next 2.
                var nextWpIndexC = closestWpIndex >= _waypoints.Count - 1 ? _cyclePointIndex : closestWpIndex + 1;
                var p1 = _waypoints[closestWpIndex - 1].transform.position.GetXZ();
                var p2 = _waypoints[closestWpIndex].transform.position.GetXZ();
                var p = food.transform.position.GetXZ();
                var prjP = Utils.GetProjection(p, p1, p2);
                float distP = (food.transform.position.GetXZ() - prjP).sqrMagnitude;
                var pc1 = _waypoints[closestWpIndex].transform.position.GetXZ();
                var pc2 = _waypoints[nextWpIndexC].transform.position.GetXZ();
                var prjC = Utils.GetProjection(p, pc1, pc2);
                float distC = (food.transform.position.GetXZ() - prjC).sqrMagnitude;
                // Chooses between the segment into the closest waypoint and the one out of it.
                // Example: closest 3 and nearer to segment 2 to 3 give target 3 and previous 2;
                // otherwise target 4 and previous 3.
                if (distP < distC)
                {
                    food.ConveyorInfo.WaypointIndex = closestWpIndex;
                    food.ConveyorInfo.PrevWaypointIndex = closestWpIndex - 1;
                }
                else
                {
                    food.ConveyorInfo.WaypointIndex = nextWpIndexC;
                    food.ConveyorInfo.PrevWaypointIndex = closestWpIndex;
                }
            }

            this._foods.Add(food);
        }
        
        
        private void OnTriggerExit(Collider other)
        {
            // Looks the food up through the attached rigidbody, as entry does.
            if (other.attachedRigidbody == null) return;
            var food = other.attachedRigidbody.GetComponent<FoodInfoComponent>();
            if (food == null) return;
            // Example: a food with two colliders reaches enters 2. The first exit makes 1, so it
            // stays; the second makes 2, so it is removed and both counters reset for a fresh
            // segment choice later.
            food.ConveyorInfo.ExitsCount++;
            if (food.ConveyorInfo.ExitsCount != food.ConveyorInfo.EntersCount) return;
            this._foods.Remove(food);
            food.ConveyorInfo.EntersCount = food.ConveyorInfo.ExitsCount = 0;
        }

        #endregion
        
        
        void Update()
        {
            this._foods.ForEach(f =>
            {
                // Dead or inactive food is skipped but stays in the list until its colliders exit.
                if (!f.IsAlive.Value || !f.gameObject.activeInHierarchy) return;
                var nextWP = _waypoints[f.ConveyorInfo.WaypointIndex];
                var prevWP = _waypoints[f.ConveyorInfo.PrevWaypointIndex];
                // MoveTowards caps each step at Speed times deltaTime; for example, Speed 2 at
                // 0.02 s moves at most 0.04 units.
                f.transform.position = Vector3.MoveTowards(f.transform.position, nextWP.transform.position, this.Speed * Time.deltaTime);
                var a = f.transform.position - prevWP.transform.position;
                var b = nextWP.transform.position - prevWP.transform.position;
                // Projection of progress on the XZ plane; when b's XZ squared length minus the dot
                // falls to ReachDistanceCoeff or below, the waypoint counts as reached. Example: b
                // of length 4 gives 16, so a dot of 15.5 passes with a coefficient of 0.5.
                var dot = Vector2.Dot(a.GetXZ(), b.GetXZ());
                if (b.GetXZ().sqrMagnitude - dot <= nextWP.ReachDistanceCoeff)
                {
                    // Arriving at the final waypoint.
                    if (nextWP.Index >= _waypoints.Count - 1)
                    {
                        if (_teleport)
                        {
                            // Jumps to the cycle point and aims at the waypoint after it.
                            f.transform.position = _waypoints[_cyclePointIndex].transform.position;
                            f.ConveyorInfo.WaypointIndex = _cyclePointIndex + 1;
                            f.ConveyorInfo.PrevWaypointIndex = _cyclePointIndex;
                        }
                        else
                        {
                            // Travels the closing segment from the last waypoint back to the cycle
                            // point.
                            f.ConveyorInfo.WaypointIndex = _cyclePointIndex;
                            f.ConveyorInfo.PrevWaypointIndex = nextWP.Index;
                        }
                    }
                    else
                    {
                        f.ConveyorInfo.WaypointIndex += 1;
                        f.ConveyorInfo.PrevWaypointIndex = nextWP.Index;
                    }
                }
            });
        }
    }
}
