// Stand-in for UnityEngine.AI.NavMeshAgent and NavMeshObstacle: the agent walks its transform
// straight at the destination, at `speed`, once per frame; the obstacle is only switched on and off.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        private static readonly List<NavMeshAgent> Agents = new List<NavMeshAgent>();

        [NonSerialized]
        private Vector3 _destination;

        [NonSerialized]
        private bool _hasPath;

        static NavMeshAgent()
        {
            Engine.FixedUpdating += StepAll;
            Engine.Resetting += Agents.Clear;
        }

        public NavMeshAgent()
        {
            Agents.Add(this);
        }

        public float speed { get; set; } = 3.5f;

        /// <summary>Degrees per second the agent turns toward its way when updateRotation is on.</summary>
        public float angularSpeed { get; set; } = 120f;

        public bool updateRotation { get; set; } = true;

        public float radius { get; set; } = 0.5f;

        public bool isStopped { get; set; }

        /// <summary>The whole plane is navmesh: an enabled agent on an active object is on it.</summary>
        public bool isOnNavMesh => isActiveAndEnabled;

        /// <summary>Planar distance to the destination; 0 without one.</summary>
        public float remainingDistance
        {
            get
            {
                if (!_hasPath)
                {
                    return 0f;
                }
                var p = transform.position;
                var dx = _destination.x - p.x;
                var dz = _destination.z - p.z;
                return MathF.Sqrt(dx * dx + dz * dz);
            }
        }

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            _hasPath = true;
            return true;
        }

        private static void StepAll()
        {
            Agents.RemoveAll(a => !a);
            var dt = Time.deltaTime;
            if (dt <= 0f)
            {
                return;
            }
            foreach (var agent in Agents.ToArray())
            {
                if (agent && agent.isActiveAndEnabled && agent._hasPath && !agent.isStopped)
                {
                    agent.Step(dt);
                }
            }
        }

        /// <summary>Moves on the plane (height kept) toward the destination, never past it.</summary>
        private void Step(float dt)
        {
            var p = transform.position;
            var dx = _destination.x - p.x;
            var dz = _destination.z - p.z;
            var distance = MathF.Sqrt(dx * dx + dz * dz);
            if (distance < 1e-5f)
            {
                return;
            }
            var step = Math.Min(speed * dt, distance);
            transform.position = new Vector3(p.x + dx / distance * step, p.y, p.z + dz / distance * step);
            if (updateRotation)
            {
                var yaw = transform.rotation.eulerAngles.y;
                var target = MathF.Atan2(dx, dz) * (180f / MathF.PI);
                var delta = ((target - yaw) % 360f + 540f) % 360f - 180f;
                var turn = angularSpeed * dt;
                yaw += Math.Clamp(delta, -turn, turn);
                transform.rotation = Quaternion.Euler(0f, yaw, 0f);
            }
        }
    }

    public class NavMeshObstacle : Behaviour
    {
    }
}
