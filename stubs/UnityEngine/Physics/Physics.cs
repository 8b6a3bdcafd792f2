// Stand-in for UnityEngine.Physics and RaycastHit: raycasts against the floor plane and the
// colliders' approximate shapes, and pairs of colliders kept apart.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>Fills results with the nearest hits first; returns how many were written.</summary>
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask)
        {
            var hits = PhysicsWorld.Raycast(origin, direction, maxDistance, layerMask);
            var count = System.Math.Min(hits.Count, results.Length);
            for (var i = 0; i < count; i++)
            {
                results[i] = new RaycastHit { collider = hits[i] };
            }
            return count;
        }

        /// <summary>Ignored pairs raise no trigger messages.</summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore) =>
            PhysicsWorld.Ignore(collider1, collider2, ignore);
    }
}
