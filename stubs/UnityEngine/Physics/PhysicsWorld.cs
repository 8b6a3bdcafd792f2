// Stand-in for Unity's physics step (not a Unity type): once per frame it moves the bodies, holds
// them on the floor plane and sends the trigger messages; it also answers raycasts.
//
// The floor is the plane y = 0. It exists everywhere except inside the x/z box of a live collider
// that has fallen: one whose own object, or whose attached Rigidbody's object, is on the layer
// "FallingFloor". A non-kinematic body moving down through y = 0 stops there where the floor
// exists, unless it has colliders and none of them is live and solid (a body without colliders
// stands too); while it lands there, sliding friction slows it. A raycast whose layer mask has "Floor" hits the plane where the floor exists; the
// hit's collider is the nearest live collider on layer "Floor" that has not fallen, else a hidden
// floor collider. Colliders on layer "Floor" are only met through the plane; other colliders in
// the mask are hit by their approximate shape.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        internal const float Gravity = -9.81f;

        /// <summary>A body or ray origin this little below the plane still counts as on it.</summary>
        internal const float FloorTolerance = 0.01f;

        /// <summary>Sliding friction on the floor (Unity's default dynamic friction).</summary>
        internal const float FloorFriction = 0.6f;

        private static readonly List<Collider> Colliders = new List<Collider>();
        private static readonly List<Rigidbody> Bodies = new List<Rigidbody>();
        private static readonly HashSet<(int, int)> Ignored = new HashSet<(int, int)>();
        private static Dictionary<(int, int), (Collider a, Collider b)> _touching = new Dictionary<(int, int), (Collider, Collider)>();
        private static int _nextId;
        private static Collider _hiddenFloor;

        // Gathered once per frame by Refresh: fallen shapes, floor colliders, and per body whether it has a live solid collider.
        private static readonly List<Shape> Fallen = new List<Shape>();
        private static readonly List<(Collider c, Shape shape)> Floors = new List<(Collider, Shape)>();
        private static readonly Dictionary<Rigidbody, bool> Solid = new Dictionary<Rigidbody, bool>(ReferenceEqualityComparer.Instance);
        private static int _cacheFrame = -1;

        static PhysicsWorld()
        {
            Engine.FixedUpdating += Step;
            Engine.Resetting += Clear;
        }

        private static int FloorLayer => LayerMask.NameToLayer("Floor");

        private static int FallingFloorLayer => LayerMask.NameToLayer("FallingFloor");

        internal static int Add(Collider collider)
        {
            Colliders.Add(collider);
            return ++_nextId;
        }

        internal static void Add(Rigidbody body) => Bodies.Add(body);

        private static (int, int) Key(Collider a, Collider b) => a.Id < b.Id ? (a.Id, b.Id) : (b.Id, a.Id);

        internal static void Ignore(Collider a, Collider b, bool ignore)
        {
            if (ignore)
            {
                Ignored.Add(Key(a, b));
            }
            else
            {
                Ignored.Remove(Key(a, b));
            }
        }

        private static void Clear()
        {
            Colliders.Clear();
            Bodies.Clear();
            Ignored.Clear();
            _touching.Clear();
            _hiddenFloor = null;
            _cacheFrame = -1;
        }

        private static void Step()
        {
            Colliders.RemoveAll(c => !c);
            Bodies.RemoveAll(b => !b);
            var dt = Time.deltaTime;
            if (dt > 0f)
            {
                foreach (var body in Bodies.ToArray())
                {
                    if (body && body.gameObject.activeInHierarchy)
                    {
                        body.Step(dt);
                    }
                }
            }
            Triggers();
        }

        /// <summary>What the floor needs to know, gathered once per frame.</summary>
        private static void Refresh()
        {
            if (_cacheFrame == Time.frameCount)
            {
                return;
            }
            _cacheFrame = Time.frameCount;
            Fallen.Clear();
            Floors.Clear();
            Solid.Clear();
            var floorLayer = FloorLayer;
            var fallingLayer = FallingFloorLayer;
            foreach (var c in Colliders)
            {
                if (!c)
                {
                    continue;
                }
                var body = c.attachedRigidbody;
                var live = c.IsLive;
                if (body != null)
                {
                    Solid.TryGetValue(body, out var solid);
                    Solid[body] = solid || (live && !c.isTrigger);
                }
                if (!live)
                {
                    continue;
                }
                if (c.gameObject.layer == fallingLayer || (body != null && body.gameObject.layer == fallingLayer))
                {
                    Fallen.Add(c.WorldShape());
                }
                else if (c.gameObject.layer == floorLayer)
                {
                    Floors.Add((c, c.WorldShape()));
                }
            }
        }

        /// <summary>Whether the floor plane exists under this point.</summary>
        internal static bool FloorAt(float x, float z)
        {
            Refresh();
            foreach (var shape in Fallen)
            {
                if (shape.CoversXZ(x, z))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>A body stands on the floor unless it has colliders and none is live and solid.</summary>
        internal static bool HeldByFloor(Rigidbody body)
        {
            Refresh();
            return !Solid.TryGetValue(body, out var solid) || solid;
        }

        internal static List<Collider> Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<(float distance, Collider collider)>();
            var dir = direction.normalized;
            if (dir.sqrMagnitude == 0f)
            {
                return new List<Collider>();
            }
            var floorLayer = FloorLayer;
            if ((layerMask & (1 << floorLayer)) != 0 && Math.Abs(dir.y) > 1e-8f)
            {
                // An origin a hair below the plane (a point standing on it) still hits it.
                var t = -origin.y / dir.y;
                var point = origin + dir * t;
                if (t >= -FloorTolerance && t <= maxDistance && FloorAt(point.x, point.z))
                {
                    hits.Add((Math.Max(t, 0f), FloorColliderAt(point.x, point.z)));
                }
            }
            foreach (var c in Colliders)
            {
                var layer = c.gameObject.layer;
                if (layer == floorLayer || (layerMask & (1 << layer)) == 0 || !c.IsLive)
                {
                    continue;
                }
                if (c.WorldShape().Raycast(origin, dir, maxDistance, out var distance))
                {
                    hits.Add((distance, c));
                }
            }
            return hits.OrderBy(h => h.distance).Select(h => h.collider).ToList();
        }

        private static Collider FloorColliderAt(float x, float z)
        {
            Refresh();
            Collider nearest = null;
            var best = float.MaxValue;
            foreach (var (c, shape) in Floors)
            {
                var distance = shape.DistanceXZ(x, z);
                if (distance < best && c)
                {
                    best = distance;
                    nearest = c;
                }
            }
            return nearest ?? HiddenFloor();
        }

        /// <summary>An inactive floor object kept across scenes, with a parent so callers can look above it.</summary>
        private static Collider HiddenFloor()
        {
            if (!_hiddenFloor)
            {
                var root = new GameObject("Floor plane (stand-in)");
                root.SetActive(false);
                Object.DontDestroyOnLoad(root);
                var floor = new GameObject("Floor") { layer = FloorLayer };
                floor.transform.SetParent(root.transform, false);
                _hiddenFloor = floor.AddComponent<Collider>();
            }
            return _hiddenFloor;
        }

        /// <summary>
        /// Pairs of live colliders where one is a trigger, one has a Rigidbody, they don't share it and
        /// aren't ignored: Enter on the first overlapping frame, Stay after, Exit once apart. A pair
        /// that stops being live or eligible is forgotten without Exit.
        /// </summary>
        private static void Triggers()
        {
            var live = new List<(Collider c, Shape shape, Rigidbody body)>();
            foreach (var c in Colliders)
            {
                if (c.IsLive)
                {
                    live.Add((c, c.WorldShape(), c.attachedRigidbody));
                }
            }
            var touching = new Dictionary<(int, int), (Collider, Collider)>();
            foreach (var t in live)
            {
                if (!t.c.isTrigger)
                {
                    continue;
                }
                foreach (var o in live)
                {
                    if (o.c == t.c || (o.c.isTrigger && o.c.Id < t.c.Id) || !Shape.Overlap(t.shape, o.shape))
                    {
                        continue;
                    }
                    if (Eligible(t.c, t.body, o.c, o.body))
                    {
                        touching[Key(t.c, o.c)] = (t.c, o.c);
                    }
                }
            }
            var entered = touching.Where(p => !_touching.ContainsKey(p.Key)).Select(p => p.Value).ToArray();
            var stayed = touching.Where(p => _touching.ContainsKey(p.Key)).Select(p => p.Value).ToArray();
            var exited = _touching.Where(p => !touching.ContainsKey(p.Key) && StillEligible(p.Value.a, p.Value.b)).Select(p => p.Value).ToArray();
            _touching = touching;
            Dispatch(entered, "OnTriggerEnter");
            Dispatch(stayed, "OnTriggerStay");
            Dispatch(exited, "OnTriggerExit");
        }

        private static bool Eligible(Collider a, Rigidbody bodyA, Collider b, Rigidbody bodyB) =>
            (a.isTrigger || b.isTrigger)
            && (bodyA != null || bodyB != null)
            && !(bodyA != null && bodyA == bodyB)
            && !Ignored.Contains(Key(a, b));

        private static bool StillEligible(Collider a, Collider b) =>
            a.IsLive && b.IsLive && Eligible(a, a.attachedRigidbody, b, b.attachedRigidbody);

        private static void Dispatch(IEnumerable<(Collider a, Collider b)> pairs, string message)
        {
            foreach (var (a, b) in pairs)
            {
                Send(a, b, message);
                Send(b, a, message);
            }
        }

        /// <summary>To the collider's object, and to its Rigidbody's object when that is another one.</summary>
        private static void Send(Collider self, Collider other, string message)
        {
            if (!self)
            {
                return;
            }
            var go = self.gameObject;
            Messages.Send(go, message, other, false);
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != go)
            {
                Messages.Send(body.gameObject, message, other, false);
            }
        }
    }
}
