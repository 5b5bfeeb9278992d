// Stand-in for the Unity engine: plainest physics. Boxes in x and y, gravity, resting on what lies below, contact messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        public float mass = 1;
        internal bool grounded;
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            var f = rotation * force;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) f = f / mass;
            velocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? f : f * Time.fixedDeltaTime;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public Rigidbody attachedRigidbody
        {
            get { for (var t = transform; t != null; t = t.parent) { var b = t.GetComponent<Rigidbody>(); if (b != null) return b; } return null; }
        }
        public Bounds bounds
        {
            get
            {
                var s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.position + Vector3.Scale(center, transform.lossyScale), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
        internal bool live => enabled && !destroyed && !pendingDestroy && !gameObject.pendingDestroy && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider { }
    public class CapsuleCollider : Collider { }
    public class WheelCollider : Collider
    {
        public bool isGrounded { get { var b = attachedRigidbody; return b != null && b.grounded; } }
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Vector3 point;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        /// <summary>Downward only: the nearest collider top below the origin (colliders holding the origin are passed over).</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit)
        {
            hit = default;
            foreach (var c in Engine.colliders.Where(c => c.live && !(c is WheelCollider)))
            {
                var b = c.bounds;
                if (origin.x < b.min.x || origin.x > b.max.x || b.max.y > origin.y) continue;
                if (hit.collider == null || b.max.y > hit.point.y)
                    hit = new RaycastHit { collider = c, point = new Vector3(origin.x, b.max.y, origin.z), distance = origin.y - b.max.y };
            }
            return hit.collider != null;
        }

        static bool Overlap(Bounds a, Bounds b) =>
            a.min.x <= b.max.x + 0.01f && a.max.x >= b.min.x - 0.01f && a.min.y <= b.max.y + 0.01f && a.max.y >= b.min.y - 0.01f;

        internal static void Step(float dt)
        {
            var cols = Engine.colliders.Where(c => c.live).ToList();
            contacts.RemoveWhere(p => !p.Item1.live || !p.Item2.live);
            foreach (var body in Engine.bodies.ToArray())
            {
                if (body.destroyed || !body.gameObject.activeInHierarchy) continue;
                var own = cols.Where(c => c.attachedRigidbody == body).ToList();
                var others = cols.Where(c => c.attachedRigidbody != body).ToList();
                if (!body.isKinematic) Move(body, own.Where(c => c is WheelCollider || !c.isTrigger).ToList(), others, dt);
                else body.grounded = false;
                foreach (var a in own)
                    foreach (var b in others)
                    {
                        if (!a.live || !b.live) continue;
                        if (!Overlap(a.bounds, b.bounds)) { contacts.Remove((a, b)); continue; }
                        if (!contacts.Add((a, b))) continue;
                        bool trigger = a.isTrigger || b.isTrigger;
                        Tell(a, b, trigger);
                        Tell(b, a, trigger);
                    }
            }
        }

        static void Tell(Collider to, Collider other, bool trigger)
        {
            if (!to.gameObject.activeInHierarchy) return;
            if (trigger) Engine.SendMessage(to.gameObject, "OnTriggerEnter", other);
            else Engine.SendMessage(to.gameObject, "OnCollisionEnter", new Collision { collider = other });
        }

        static void Move(Rigidbody body, List<Collider> support, List<Collider> others, float dt)
        {
            var v = body.velocity + gravity * dt;
            var t = body.transform;
            var pos = t.position;
            var np = pos + v * dt;
            if ((body.constraints & RigidbodyConstraints.FreezePositionX) != 0) { np.x = pos.x; v.x = 0; }
            if ((body.constraints & RigidbodyConstraints.FreezePositionY) != 0) { np.y = pos.y; v.y = 0; }
            if ((body.constraints & RigidbodyConstraints.FreezePositionZ) != 0) { np.z = pos.z; v.z = 0; }
            body.grounded = false;
            if (support.Count > 0 && v.y <= 0)
            {
                float offset = support.Min(c => c.bounds.min.y) - pos.y;
                float minX = support.Min(c => c.bounds.min.x) + np.x - pos.x, maxX = support.Max(c => c.bounds.max.x) + np.x - pos.x;
                float oldBottom = pos.y + offset, newBottom = np.y + offset, top = float.NegativeInfinity;
                foreach (var c in others.Where(c => !c.isTrigger && c.attachedRigidbody == null))
                {
                    var b = c.bounds;
                    if (b.max.x > minX && b.min.x < maxX && b.max.y <= oldBottom + 0.05f && b.max.y >= newBottom - 0.001f) top = Mathf.Max(top, b.max.y);
                }
                if (top > float.NegativeInfinity) { np.y = top - offset; v.y = 0; body.grounded = true; }
            }
            body.velocity = v;
            t.position = np;
        }
    }
}
