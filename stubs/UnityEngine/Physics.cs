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
        internal Vector3 Center => transform.TransformPoint(LocalCenter);
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 Extents => Vector3.zero;
        internal virtual bool IsSphere => false;
        internal float Radius => Extents.x;
        internal static float MaxAbs(Vector3 v) => Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z)));

        // Spheres are spheres, boxes are boxes aligned with the world axes.
        internal bool Overlaps(Vector3 c, float r) => Overlap(Center, Extents, IsSphere, c, Vector3.one * r, true);
        internal static bool Overlap(Vector3 ca, Vector3 ea, bool sa, Vector3 cb, Vector3 eb, bool sb)
        {
            if (sa && sb) return (ca - cb).sqrMagnitude <= (ea.x + eb.x) * (ea.x + eb.x);
            if (sa || sb)
            {
                Vector3 c = sa ? ca : cb, bc = sa ? cb : ca, be = sa ? eb : ea;
                float r = sa ? ea.x : eb.x;
                Vector3 closest = Vector3.Max(bc - be, Vector3.Min(c, bc + be));
                return (closest - c).sqrMagnitude <= r * r;
            }
            Vector3 d = ca - cb, e = ea + eb;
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

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        internal bool grounded;
    }

    /// <summary>
    /// Carries no data in this stub; Unity's Collision reports the other collider, its contact
    /// points and the relative velocity.
    /// </summary>
    public class Collision { }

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
                foreach (Component c in go.components)
                    if (c is Collider col && col.enabled && !col.destroyed && go.activeInHierarchy) list.Add(col);
            return list;
        }

        internal static void Reset() => touching.Clear();

        // The fixed step: rigidbodies move; the ground (y = 0) stops a falling body with OnCollisionEnter;
        // trigger pairs that start or stop overlapping get OnTriggerEnter / OnTriggerExit.
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            var bodies = new List<Rigidbody>();
            foreach (GameObject go in Host.AllObjects())
                foreach (Component c in go.components)
                    if (c is Rigidbody rb && !rb.isKinematic && !rb.destroyed && go.activeInHierarchy) bodies.Add(rb);
            foreach (Rigidbody body in bodies)
            {
                GameObject go = body.gameObject;
                if (body.destroyed || !go.activeInHierarchy) continue;
                if (body.useGravity && !body.grounded) body.velocity += gravity * dt;
                Vector3 p = go.transform.position + body.velocity * dt;
                // The body's transform position, not its collider, is tested against the plane
                // here. Non-trigger colliders never block each other or get OnCollisionEnter, as
                // they would in Unity.
                if (p.y <= 0 && !body.grounded && body.velocity.y <= 0)
                {
                    p.y = 0;
                    body.velocity = Vector3.zero;
                    body.grounded = true;
                    go.transform.position = p;
                    Host.SendToObject(go, "OnCollisionEnter", new Collision());
                    continue;
                }
                if (p.y > 0) body.grounded = false;
                go.transform.position = p;
            }

            List<Collider> cols = Colliders();
            var centers = cols.Select(c => c.Center).ToArray();
            var extents = cols.Select(c => c.Extents).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    // A pair with a trigger reports here even when neither side has a Rigidbody;
                    // Unity sends trigger messages only when at least one of the two has a
                    // Rigidbody.
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject) continue;
                    if (!Collider.Overlap(centers[i], extents[i], a.IsSphere, centers[j], extents[j], b.IsSphere)) continue;
                    Rigidbody ra = a.attachedRigidbody;
                    if (ra == null || ra != b.attachedRigidbody) now.Add((a, b));
                }
            // No OnTriggerStay is sent for pairs that keep overlapping, unlike Unity, which sends
            // it each fixed step.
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
