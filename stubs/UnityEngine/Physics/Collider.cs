// Stand-in for UnityEngine.Collider, BoxCollider and SphereCollider: shapes approximated by an
// axis-aligned box or a sphere in world space, for trigger overlaps, raycasts and the floor.
using System;

namespace UnityEngine
{
    /// <summary>A blank collider is a unit box scaled by its transform.</summary>
    public class Collider : Component
    {
        [NonSerialized]
        internal readonly int Id;

        public Collider()
        {
            Id = PhysicsWorld.Add(this);
        }

        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on the collider's object or the nearest one above it.</summary>
        public Rigidbody attachedRigidbody => transform.GetComponentInParent<Rigidbody>();

        /// <summary>Enabled and on an active object: takes part in triggers, raycasts and the floor.</summary>
        internal bool IsLive => this && enabled && gameObject.activeInHierarchy;

        internal virtual Shape WorldShape() => Shape.Box(transform.position, transform.rotation, transform.lossyScale * 0.5f);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        internal override Shape WorldShape() =>
            Shape.Box(transform.TransformPoint(center), transform.rotation, Transform.Mul(transform.lossyScale, size) * 0.5f);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        internal override Shape WorldShape()
        {
            var s = transform.lossyScale;
            var scale = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return Shape.Sphere(transform.TransformPoint(center), radius * scale);
        }
    }

    /// <summary>A world-space sphere or axis-aligned box (a rotated box is taken by the box around it).</summary>
    internal readonly struct Shape
    {
        internal readonly Vector3 Center;
        internal readonly Vector3 Extents;
        internal readonly float Radius;
        internal readonly bool IsSphere;

        private Shape(Vector3 center, Vector3 extents, float radius, bool isSphere)
        {
            Center = center;
            Extents = extents;
            Radius = radius;
            IsSphere = isSphere;
        }

        internal static Shape Sphere(Vector3 center, float radius) =>
            new Shape(center, new Vector3(radius, radius, radius), radius, true);

        internal static Shape Box(Vector3 center, Quaternion rotation, Vector3 halfSize)
        {
            var x = rotation * new Vector3(halfSize.x, 0f, 0f);
            var y = rotation * new Vector3(0f, halfSize.y, 0f);
            var z = rotation * new Vector3(0f, 0f, halfSize.z);
            var extents = new Vector3(
                Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x),
                Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y),
                Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
            return new Shape(center, extents, 0f, false);
        }

        internal Vector3 Min => Center - Extents;

        internal Vector3 Max => Center + Extents;

        /// <summary>Whether the point lies inside the shape's box seen from above.</summary>
        internal bool CoversXZ(float x, float z) =>
            x >= Center.x - Extents.x && x <= Center.x + Extents.x && z >= Center.z - Extents.z && z <= Center.z + Extents.z;

        /// <summary>Planar distance from the point to the shape's box seen from above (0 inside).</summary>
        internal float DistanceXZ(float x, float z)
        {
            var dx = Math.Max(Math.Abs(x - Center.x) - Extents.x, 0f);
            var dz = Math.Max(Math.Abs(z - Center.z) - Extents.z, 0f);
            return MathF.Sqrt(dx * dx + dz * dz);
        }

        /// <summary>Shapes that only touch don't overlap.</summary>
        internal static bool Overlap(Shape a, Shape b)
        {
            if (a.IsSphere && b.IsSphere)
            {
                var r = a.Radius + b.Radius;
                return (a.Center - b.Center).sqrMagnitude < r * r;
            }
            if (a.IsSphere || b.IsSphere)
            {
                var sphere = a.IsSphere ? a : b;
                var box = a.IsSphere ? b : a;
                return (box.ClosestPoint(sphere.Center) - sphere.Center).sqrMagnitude < sphere.Radius * sphere.Radius;
            }
            return Math.Abs(a.Center.x - b.Center.x) < a.Extents.x + b.Extents.x
                && Math.Abs(a.Center.y - b.Center.y) < a.Extents.y + b.Extents.y
                && Math.Abs(a.Center.z - b.Center.z) < a.Extents.z + b.Extents.z;
        }

        private Vector3 ClosestPoint(Vector3 p)
        {
            var min = Min;
            var max = Max;
            return new Vector3(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y), Math.Clamp(p.z, min.z, max.z));
        }

        /// <summary>Distance along a unit ray to where it enters the shape; none when it starts inside, misses or enters beyond maxDistance.</summary>
        internal bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance)
        {
            distance = 0f;
            if (IsSphere)
            {
                var m = origin - Center;
                var c = m.sqrMagnitude - Radius * Radius;
                if (c <= 0f)
                {
                    return false;
                }
                var b = m.x * direction.x + m.y * direction.y + m.z * direction.z;
                var disc = b * b - c;
                if (b > 0f || disc < 0f)
                {
                    return false;
                }
                distance = -b - MathF.Sqrt(disc);
                return distance <= maxDistance;
            }
            var min = Min;
            var max = Max;
            if (origin.x > min.x && origin.x < max.x && origin.y > min.y && origin.y < max.y && origin.z > min.z && origin.z < max.z)
            {
                return false;
            }
            var near = 0f;
            var far = maxDistance;
            return Slab(origin.x, direction.x, min.x, max.x, ref near, ref far)
                && Slab(origin.y, direction.y, min.y, max.y, ref near, ref far)
                && Slab(origin.z, direction.z, min.z, max.z, ref near, ref far)
                && (distance = near) >= 0f;
        }

        private static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
        {
            if (Math.Abs(d) < 1e-8f)
            {
                return o >= min && o <= max;
            }
            var t1 = (min - o) / d;
            var t2 = (max - o) / d;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }
    }
}
