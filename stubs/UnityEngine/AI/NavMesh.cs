// Stand-in for UnityEngine.AI.NavMesh and NavMeshHit: the navmesh is the floor plane y = 0, so a
// point within maxDistance of the plane samples to itself on it.
using System;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            if (Math.Abs(sourcePosition.y) > maxDistance)
            {
                return false;
            }
            hit.position = new Vector3(sourcePosition.x, 0f, sourcePosition.z);
            return true;
        }
    }
}
