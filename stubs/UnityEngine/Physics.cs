// Stand-in for Unity's physics, kept plain: rigidbodies integrated each fixed step with gravity,
// forces, drag and torque; moving bodies are spheres; static colliders are spheres or boxes (a
// MeshCollider is a unit box); overlaps are pushed apart and lose their closing speed; a newly
// touching pair gets OnCollisionEnter on both sides.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    /// <summary>
    /// Has no friction or bounciness, so a collider's sharedMaterial never changes contacts in this
    /// stub; in Unity a PhysicMaterial sets both.
    /// </summary>
    public class PhysicMaterial : Object { }

    public class Mesh : Object { }

    public struct ContactPoint
    {
        public Vector3 point, normal;
    }

    public class Collision
    {
        readonly ContactPoint contact;
        internal Collision(Collider other, ContactPoint contact)
        {
            collider = other;
            this.contact = contact;
        }
        public Collider collider { get; }
        public GameObject gameObject => collider.Holder;
        /// <summary>
        /// The index is ignored and the one contact comes back, whereas Unity's Collision indexes a
        /// list of contacts.
        /// </summary>
        public ContactPoint GetContact(int index) => contact;
    }

    public class Rigidbody : Component
    {
        public float mass = 1, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic;
        public RigidbodyConstraints constraints;
        public Vector3 velocity, angularVelocity;
        [NonSerialized] Vector3 acceleration, velocityChange, angularAcceleration;
        /// <summary>
        /// Fixed at 7 here; Unity exposes maxAngularVelocity as a settable Rigidbody property whose
        /// default is 7.
        /// </summary>
        const float maxAngularVelocity = 7;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: acceleration += force / mass; break;
                case ForceMode.Acceleration: acceleration += force; break;
                case ForceMode.Impulse: velocityChange += force / mass; break;
                default: velocityChange += force; break;
            }
        }

        /// <summary>Inertia is taken as the mass.</summary>
        public void AddTorque(float x, float y, float z) => angularAcceleration += new Vector3(x, y, z) / mass;

        /// <summary>
        /// Moves the transform at once, unlike Unity, which moves the body during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;

        bool Frozen(RigidbodyConstraints c) => (constraints & c) == c;

        internal void Integrate(float dt)
        {
            if (isKinematic)
            {
                acceleration = velocityChange = angularAcceleration = Vector3.zero;
                return;
            }
            velocity += (acceleration + (useGravity ? Physics.gravity : Vector3.zero)) * dt + velocityChange;
            velocity *= Mathf.Clamp01(1 - drag * dt);
            angularVelocity = (angularVelocity + angularAcceleration * dt) * Mathf.Clamp01(1 - angularDrag * dt);
            acceleration = velocityChange = angularAcceleration = Vector3.zero;
            if (Frozen(RigidbodyConstraints.FreezePositionX)) velocity.x = 0;
            if (Frozen(RigidbodyConstraints.FreezePositionY)) velocity.y = 0;
            if (Frozen(RigidbodyConstraints.FreezePositionZ)) velocity.z = 0;
            if (Frozen(RigidbodyConstraints.FreezeRotationX)) angularVelocity.x = 0;
            if (Frozen(RigidbodyConstraints.FreezeRotationY)) angularVelocity.y = 0;
            if (Frozen(RigidbodyConstraints.FreezeRotationZ)) angularVelocity.z = 0;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            transform.position += velocity * dt;
            var turn = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (turn > 0) transform.rotation = (Quaternion.AngleAxis(turn, angularVelocity) * transform.rotation).Normalized();
        }
    }

    public class Collider : Component
    {
        public PhysicMaterial sharedMaterial;
        public bool enabled = true;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// <summary>The object that takes this collider's messages: its rigidbody's, else its own.</summary>
        internal GameObject Holder => attachedRigidbody ? attachedRigidbody.gameObject : gameObject;

        internal virtual float Radius => 0.5f * MaxAxis(transform.lossyScale);
        internal virtual Vector3 Center => transform.position;
        internal static float MaxAxis(Vector3 v) => Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z)));

        /// <summary>Closest point of this (static) collider to p, and the way out of it.</summary>
        internal virtual (Vector3 point, Vector3 normal) Closest(Vector3 p)
        {
            var d = p - Center;
            var n = d.sqrMagnitude > 1e-10f ? d.normalized : Vector3.up;
            return (Center + n * Radius, n);
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;
        internal override float Radius => radius * MaxAxis(transform.lossyScale);
        internal override Vector3 Center => transform.position + transform.rotation * Vector3.Scale(transform.lossyScale, center);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one, center;
        internal virtual Vector3 Size => size;

        internal override (Vector3 point, Vector3 normal) Closest(Vector3 p)
        {
            var inverse = Quaternion.Inverse(transform.rotation);
            var half = Vector3.Scale(transform.lossyScale, Size) / 2;
            var centre = transform.position + transform.rotation * Vector3.Scale(transform.lossyScale, center);
            var local = inverse * (p - centre);
            var inside = Mathf.Abs(local.x) <= half.x && Mathf.Abs(local.y) <= half.y && Mathf.Abs(local.z) <= half.z;
            Vector3 closest, normal;
            if (inside)
            {
                var gaps = new[] { half.x - Mathf.Abs(local.x), half.y - Mathf.Abs(local.y), half.z - Mathf.Abs(local.z) };
                var axis = Array.IndexOf(gaps, gaps.Min());
                normal = new Vector3(axis == 0 ? Mathf.Sign(local.x) : 0, axis == 1 ? Mathf.Sign(local.y) : 0, axis == 2 ? Mathf.Sign(local.z) : 0);
                closest = local + Vector3.Scale(normal, new Vector3(gaps[0], gaps[1], gaps[2]));
            }
            else
            {
                closest = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
                normal = (local - closest).normalized;
            }
            return (centre + transform.rotation * closest, transform.rotation * normal);
        }
    }

    public class MeshCollider : BoxCollider
    {
        public Mesh sharedMesh;
        public bool convex;
        /// <summary>
        /// sharedMesh and convex are ignored here, whereas Unity collides with the mesh's shape, or
        /// with its convex hull when convex is set.
        /// </summary>
        internal override Vector3 Size => Vector3.one;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        /// <summary>
        /// Only new contacts are tracked: this stub never sends OnCollisionStay or OnCollisionExit,
        /// which Unity sends while a pair keeps touching and when it parts.
        /// </summary>
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        const float contactSlop = 0.01f;

        internal static void Step(float dt)
        {
            var live = Engine.objects.Where(o => o.activeInHierarchy).ToList();
            foreach (var body in live.SelectMany(o => o.components.OfType<Rigidbody>()).ToList()) body.Integrate(dt);

            var colliders = live.SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled)
                .Select(c => (collider: c, body: c.attachedRigidbody)).ToList();
            var now = new HashSet<(Collider, Collider)>();
            var enters = new List<(Collider a, Collider b, ContactPoint contact)>();
            for (var i = 0; i < colliders.Count; i++)
            {
                var (a, bodyA) = colliders[i];
                if (!bodyA || bodyA.isKinematic) continue;
                for (var j = 0; j < colliders.Count; j++)
                {
                    var (b, bodyB) = colliders[j];
                    var movingB = bodyB && !bodyB.isKinematic;
                    if ((movingB && j <= i) || bodyA == bodyB) continue;
                    if (!Resolve(a, bodyA, b, movingB ? bodyB : null, out var contact)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b)) && !touching.Contains((b, a))) enters.Add((a, b, contact));
                }
            }
            touching = now;
            foreach (var (a, b, contact) in enters)
            {
                Notify(a, b, contact);
                Notify(b, a, new ContactPoint { point = contact.point, normal = -contact.normal });
            }
        }

        static void Notify(Collider self, Collider other, ContactPoint contact)
        {
            if (!self || !other) return;
            var collision = new Collision(other, contact);
            foreach (var mb in self.Holder.components.OfType<MonoBehaviour>().ToList())
                if (mb.isActiveAndEnabled && mb.started) Engine.Send(mb, "OnCollisionEnter", collision);
        }

        /// <summary>a moves; b moves too when bodyB is given. The contact normal points away from b.</summary>
        static bool Resolve(Collider a, Rigidbody bodyA, Collider b, Rigidbody bodyB, out ContactPoint contact)
        {
            var ca = a.Center;
            var ra = a.Radius;
            Vector3 point, normal;
            float depth;
            if (bodyB)
            {
                var d = ca - b.Center;
                var dist = d.magnitude;
                depth = ra + b.Radius - dist;
                normal = dist > 1e-5f ? d / dist : Vector3.up;
                point = b.Center + normal * b.Radius;
            }
            else
            {
                (point, normal) = b.Closest(ca);
                depth = ra - Vector3.Distance(ca, point) * (Vector3.Dot(ca - point, normal) >= 0 ? 1 : -1);
            }
            contact = new ContactPoint { point = point, normal = normal };
            if (depth < -contactSlop) return false;
            if (depth <= 0) return true;

            float shareA = bodyB ? bodyB.mass / (bodyA.mass + bodyB.mass) : 1;
            bodyA.transform.position += normal * depth * shareA;
            if (bodyB) bodyB.transform.position -= normal * depth * (1 - shareA);
            var closing = Vector3.Dot((bodyB ? bodyB.velocity : Vector3.zero) - bodyA.velocity, normal);
            if (closing > 0)
            {
                bodyA.velocity += normal * closing * shareA;
                if (bodyB) bodyB.velocity -= normal * closing * (1 - shareA);
            }
            return true;
        }
    }
}
