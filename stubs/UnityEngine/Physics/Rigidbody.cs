// Stand-in for UnityEngine.Rigidbody, ForceMode, RigidbodyConstraints and RigidbodyInterpolation:
// a body whose velocity (and gravity) the physics stand-in integrates into its transform each frame.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's ForceMode, this stub defines only Impulse and Acceleration, so there is no
    /// Force (0) or VelocityChange (2) member.
    /// </summary>
    public enum ForceMode
    {
        Impulse = 1,
        Acceleration = 5
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionY = 4,
        FreezeRotationX = 16,
        FreezeRotationZ = 64
    }

    public enum RigidbodyInterpolation
    {
        None,
        Interpolate
    }

    public class Rigidbody : Component
    {
        private const float MaxAngularVelocity = 7f;

        /// <summary>Accelerations added since the last step, applied over the next one.</summary>
        [NonSerialized]
        private Vector3 _pendingAcceleration;

        [NonSerialized]
        private Vector3 _pendingAngularAcceleration;

        [NonSerialized]
        private Vector3 _angularVelocity;

        [field: NonSerialized]
        public Vector3 velocity { get; set; }

        public float mass { get; set; } = 1f;

        public float drag { get; set; }

        public float angularDrag { get; set; } = 0.05f;

        public bool isKinematic { get; set; }

        public bool useGravity { get; set; } = true;

        public RigidbodyConstraints constraints { get; set; }

        /// <summary>Stored only: the stand-in draws nothing between steps.</summary>
        public RigidbodyInterpolation interpolation { get; set; }

        public Rigidbody()
        {
            PhysicsWorld.Add(this);
        }

        /// <summary>
        /// Read-only in this stub, whereas Unity's Rigidbody.rotation can also be set.
        /// </summary>
        public Quaternion rotation => transform.rotation;

        /// <summary>
        /// Sets the transform's rotation at once, while Unity's MoveRotation applies the rotation
        /// during the next physics step.
        /// </summary>
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (mode == ForceMode.Impulse)
            {
                velocity += force / mass;
            }
            else
            {
                _pendingAcceleration += force;
            }
        }

        /// <summary>The mass stands in for the inertia tensor.</summary>
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (mode == ForceMode.Impulse)
            {
                _angularVelocity += torque / mass;
            }
            else
            {
                _pendingAngularAcceleration += torque;
            }
        }

        /// <summary>Pushes away from the point (lowered by upwardsModifier), fading linearly to nothing at the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            var center = transform.position;
            var distance = (center - explosionPosition).magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
            {
                return;
            }
            var falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            var direction = (center - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            AddForce(direction * (explosionForce * falloff), mode);
        }

        /// <summary>One step: accelerations, gravity, drag and constraints, then the move and the floor.</summary>
        internal void Step(float dt)
        {
            if (isKinematic)
            {
                _pendingAcceleration = _pendingAngularAcceleration = Vector3.zero;
                return;
            }
            var v = velocity + _pendingAcceleration * dt;
            _pendingAcceleration = Vector3.zero;
            if (useGravity)
            {
                v += new Vector3(0f, PhysicsWorld.Gravity * dt, 0f);
            }
            v *= Math.Max(0f, 1f - drag * dt);
            var frozenY = (constraints & RigidbodyConstraints.FreezePositionY) != 0;
            if (frozenY)
            {
                v = new Vector3(v.x, 0f, v.z);
            }
            var from = transform.position;
            var to = from + v * dt;
            if (!frozenY && from.y >= -PhysicsWorld.FloorTolerance && to.y < 0f && PhysicsWorld.HeldByFloor(this) && PhysicsWorld.FloorAt(to.x, to.z))
            {
                to = new Vector3(to.x, 0f, to.z);
                var planar = MathF.Sqrt(v.x * v.x + v.z * v.z);
                var slowed = planar > 0f ? Math.Max(0f, planar + PhysicsWorld.FloorFriction * PhysicsWorld.Gravity * dt) / planar : 0f;
                v = new Vector3(v.x * slowed, Math.Max(v.y, 0f), v.z * slowed);
            }
            velocity = v;
            if (to.x != from.x || to.y != from.y || to.z != from.z)
            {
                transform.position = to;
            }
            StepRotation(dt);
        }

        private void StepRotation(float dt)
        {
            var w = (_angularVelocity + _pendingAngularAcceleration * dt) * Math.Max(0f, 1f - angularDrag * dt);
            _pendingAngularAcceleration = Vector3.zero;
            w = new Vector3(
                (constraints & RigidbodyConstraints.FreezeRotationX) != 0 ? 0f : w.x,
                w.y,
                (constraints & RigidbodyConstraints.FreezeRotationZ) != 0 ? 0f : w.z);
            var speed = w.magnitude;
            if (speed > MaxAngularVelocity)
            {
                w = w * (MaxAngularVelocity / speed);
                speed = MaxAngularVelocity;
            }
            _angularVelocity = w;
            if (speed > 1e-6f)
            {
                transform.rotation = Quaternion.AngleAxis(speed * dt * (180f / MathF.PI), w / speed) * transform.rotation;
            }
        }
    }
}
