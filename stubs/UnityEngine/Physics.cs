// Stand-in for Unity's physics: plain integration, triggers by bounds overlap, no gravity, no collision response.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float drag, angularDrag = 0.05f;
        public bool isKinematic;
        Vector3 accel, kick; // pending: acceleration for the next step, instant velocity change

        public Vector3 position { get { return transform.position; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) accel += force; // no mass: a body weighs 1
            else kick += force;
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 from = explosionPosition - new Vector3(0f, upwardsModifier, 0f);
            Vector3 d = position - from;
            float dist = d.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce((dist > 1e-5f ? d * (1f / dist) : Vector3.up) * (explosionForce * scale), mode);
        }

        internal void Step(float dt)
        {
            if (isKinematic) { accel = kick = Vector3.zero; return; }
            Vector3 torque = Vector3.zero;
            foreach (ConstantForce cf in GetComponents<ConstantForce>())
            {
                if (!cf.enabled) continue;
                accel += cf.force + transform.TransformDirection(cf.relativeForce);
                torque += transform.TransformDirection(cf.relativeTorque);
            }
            velocity = (velocity + accel * dt + kick) * Mathf.Max(0f, 1f - drag * dt);
            accel = kick = Vector3.zero;
            angularVelocity = (angularVelocity + torque * dt) * Mathf.Max(0f, 1f - angularDrag * dt);
            if (angularVelocity.magnitude > 7f) angularVelocity = angularVelocity.normalized * 7f; // Unity's default max angular speed
            transform.position += velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 1e-6f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity * (1f / w)) * transform.rotation;
        }
    }

    public class ConstantForce : Behaviour
    {
        public Vector3 force, relativeForce, relativeTorque;
    }

    /// <summary>
    /// An empty class, so a SpringJoint here applies no force, unlike Unity, where it pulls its
    /// connected bodies towards each other like a spring.
    /// </summary>
    public class SpringJoint : Component { }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Abs(transform.lossyScale)); } }
        internal bool Live { get { return this != null && enabled && gameObject.activeInHierarchy; } }
        internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = new Vector3(1f, 1f, 1f);
        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 s = t.lossyScale;
                Vector3 ext = Abs(t.right * (size.x * s.x * 0.5f)) + Abs(t.up * (size.y * s.y * 0.5f)) + Abs(t.forward * (size.z * s.z * 0.5f));
                return new Bounds(t.TransformPoint(center), ext * 2f);
            }
        }
    }

    /// <summary>
    /// Only the collider is recorded here, while Unity's hit also carries the point, normal and
    /// distance of the hit.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider;
        internal Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { Rigidbody rb = rigidbody; return rb != null ? rb.transform : collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2), AllLayers = ~0;
        static Dictionary<(int, int), (Collider, Collider)> touching = new Dictionary<(int, int), (Collider, Collider)>();

        static Physics() { EngineHost.Resetting += () => touching.Clear(); }

        static List<Collider> Live(int layerMask)
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.Live && (layerMask & (1 << c.gameObject.layer)) != 0) list.Add(c);
            return list;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            float best = maxDistance, t;
            // Every collider is tested by its world axis-aligned bounds, so a rotated box or any
            // other shape can be hit where Unity, which casts against the collider's real shape,
            // would miss it.
            foreach (Collider c in Live(layerMask))
                // A ray starting inside a collider does not hit it, as in Unity.
                if (c.bounds.IntersectRay(ray, out t) && t >= 0f && t <= best)
                {
                    best = t;
                    hitInfo = new RaycastHit { collider = c };
                }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Live(layerMask))
                if (c.bounds.SqrDistance(position) <= radius * radius) found.Add(c);
            return found.ToArray();
        }

        public static void Simulate(float step)
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) if (rb) rb.Step(step);

            List<Collider> cols = Live(AllLayers);
            Bounds[] bs = new Bounds[cols.Count];
            for (int i = 0; i < cols.Count; i++) bs[i] = cols[i].bounds;
            Dictionary<(int, int), (Collider, Collider)> now = new Dictionary<(int, int), (Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    // Pairs where neither collider is a trigger are skipped, so OnCollisionEnter
                    // and the other collision messages are never sent here, unlike Unity.
                    if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject || !bs[i].Intersects(bs[j])) continue;
                    if (a.attachedRigidbody == b.attachedRigidbody) continue; // one of the two needs a Rigidbody, and parts of one body do not touch each other, as in Unity
                    int ia = a.GetInstanceID(), ib = b.GetInstanceID();
                    now[ia < ib ? (ia, ib) : (ib, ia)] = (a, b);
                }
            Dictionary<(int, int), (Collider, Collider)> old = touching;
            touching = now;
            // Only enter and exit messages are sent; Unity also sends OnTriggerStay on every
            // physics step while a pair keeps overlapping.
            foreach (var kv in old) if (!now.ContainsKey(kv.Key)) Notify("OnTriggerExit", kv.Value.Item1, kv.Value.Item2);
            foreach (var kv in now) if (!old.ContainsKey(kv.Key)) Notify("OnTriggerEnter", kv.Value.Item1, kv.Value.Item2);
        }

        static void Notify(string message, Collider a, Collider b) { Send(message, a, b); Send(message, b, a); }

        static void Send(string message, Collider self, Collider other)
        {
            if (self == null || !self.gameObject.activeInHierarchy) return;
            GameObject go = self.gameObject;
            go.SendMessage(message, other);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != go && rb.gameObject.activeInHierarchy)
                rb.gameObject.SendMessage(message, other);
        }
    }
}
