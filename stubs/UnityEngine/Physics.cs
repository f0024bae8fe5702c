// Stand-in for UnityEngine (Unity's engine API): plain physics (colliders, rigidbody motion, triggers, ground collision).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public Bounds bounds => new Bounds(Center, Extents * 2);
        internal Vector3 Center => transform.TransformPoint(LocalCenter);
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 Extents => Vector3.zero;
        internal virtual bool IsSphere => false;
        internal float Radius => Extents.x;
        internal static float MaxAbs(Vector3 v) => Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z)));

        // Spheres are spheres, boxes are boxes aligned with the world axes.
        internal bool Overlaps(Vector3 c, float r)
        {
            if (IsSphere) return (Center - c).sqrMagnitude <= (Radius + r) * (Radius + r);
            Vector3 closest = Vector3.Max(Center - Extents, Vector3.Min(c, Center + Extents));
            return (closest - c).sqrMagnitude <= r * r;
        }
        internal bool Overlaps(Collider o)
        {
            if (o.IsSphere) return Overlaps(o.Center, o.Radius);
            if (IsSphere) return o.Overlaps(Center, Radius);
            Vector3 d = Center - o.Center, e = Extents + o.Extents;
            return Mathf.Abs(d.x) <= e.x && Mathf.Abs(d.y) <= e.y && Mathf.Abs(d.z) <= e.z;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        internal override Vector3 LocalCenter => center;
        internal override bool IsSphere => true;
        internal override Vector3 Extents => Vector3.one * (radius * MaxAbs(transform.lossyScale));
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
        internal override Vector3 LocalCenter => center;
        internal override Vector3 Extents
        {
            get { Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f; return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); }
        }
    }

    // A capsule is taken as a sphere of its radius.
    public class CapsuleCollider : SphereCollider
    {
        public float height { get; set; } = 2f;
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        internal bool grounded;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody { get; internal set; }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static Collider[] OverlapSphere(Vector3 position, float radius)
            => Colliders().Where(c => c.Overlaps(position, radius)).ToArray();

        static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (GameObject go in Host.AllObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is Collider col && col.enabled && !col.destroyed) list.Add(col);
            return list;
        }

        internal static void Reset() => touching.Clear();

        // The fixed step: rigidbodies move; the ground (y = 0) stops a falling body with OnCollisionEnter;
        // trigger pairs that start or stop overlapping get OnTriggerEnter / OnTriggerExit.
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (GameObject go in Host.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                Rigidbody body = go.GetComponent<Rigidbody>();
                if (body == null || body.isKinematic) continue;
                if (body.useGravity && !body.grounded) body.velocity += gravity * dt;
                Vector3 p = go.transform.position + body.velocity * dt;
                if (p.y <= 0 && !body.grounded && body.velocity.y <= 0)
                {
                    p.y = 0;
                    body.velocity = Vector3.zero;
                    body.grounded = true;
                    go.transform.position = p;
                    Host.SendToObject(go, "OnCollisionEnter", new Collision { rigidbody = body });
                    continue;
                }
                if (p.y > 0) body.grounded = false;
                go.transform.position = p;
            }

            List<Collider> cols = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject) continue;
                    if (!a.Overlaps(b)) continue;
                    Rigidbody ra = a.attachedRigidbody;
                    if (ra == null || ra != b.attachedRigidbody) now.Add((a, b));
                }
            foreach (var pair in now)
                if (!touching.Contains(pair)) Message(pair, "OnTriggerEnter");
            foreach (var pair in touching)
                if (!now.Contains(pair) && pair.Item1 && pair.Item2 && pair.Item1.enabled && pair.Item2.enabled
                    && pair.Item1.gameObject.activeInHierarchy && pair.Item2.gameObject.activeInHierarchy)
                    Message(pair, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Message((Collider a, Collider b) pair, string name)
        {
            if (pair.a && pair.b)
            {
                Host.SendToObject(pair.a.gameObject, name, pair.b);
                Host.SendToObject(pair.b.gameObject, name, pair.a);
            }
        }
    }
}
