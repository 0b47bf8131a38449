// Stand-in for UnityEngine.Physics, RaycastHit, Rigidbody and the colliders (Unity engine): raycasts against Box, Sphere and Capsule colliders, trigger enter/stay/exit each fixed step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct RaycastHit
    {
        internal Vector3 p, n;
        internal float d;
        internal Collider c;

        public Vector3 point { get { return p; } }
        public Vector3 normal { get { return n; } }
        public float distance { get { return d; } }
        public Collider collider { get { return c; } }
        public Transform transform { get { return c == null ? null : c.transform; } }
    }

    // Named by the game only as generic arguments (AOT hints).
    public struct RaycastHit2D { }
    public struct ContactPoint { }
    public struct ContactPoint2D { }
    /// <summary>
    /// No collision messages are ever built or sent with this empty class, unlike Unity, which
    /// passes a filled Collision to OnCollisionEnter, Stay and Exit.
    /// </summary>
    public class Collision { }
    public class Collision2D { }

    // No simulation: a body only makes its colliders take part in trigger contacts, as in Unity.
    public sealed class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public class Collider : Component
    {
        static Collider() { Physics.Hook(); }

        bool on = true;
        public bool enabled { get { return on; } set { on = value; } }
        public bool isTrigger { get; set; }

        internal bool Live { get { return on && !destroyed && go != null && go.activeInHierarchy; } }
        // The body that moves this collider: its Rigidbody (here or on a parent); a CharacterController is its own.
        internal virtual Component Body { get { return GetComponentInParent<Rigidbody>(); } }
        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }
        public Vector3 ClosestPointOnBounds(Vector3 position) { var b = WorldBounds(); Vector3 lo = b.min, hi = b.max; return new Vector3(Mathf.Clamp(position.x, lo.x, hi.x), Mathf.Clamp(position.y, lo.y, hi.y), Mathf.Clamp(position.z, lo.z, hi.z)); }
        // Distance along the ray to the surface; false when missed or when the ray starts inside (as Unity's raycasts do).
        internal virtual bool Cast(Ray ray, out float dist, out Vector3 normal) { dist = 0f; normal = Vector3.zero; return false; }

        internal static float At(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
        static float MaxAbs(float a, float b) { return Mathf.Max(Mathf.Abs(a), Mathf.Abs(b)); }

        internal float SphereRadius(float radius) { var s = transform.lossyScale; return radius * Mathf.Max(MaxAbs(s.x, s.y), Mathf.Abs(s.z)); }

        internal static bool SphereHit(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            var oc = o - c;
            float b = Vector3.Dot(oc, d), h = b * b - (Vector3.Dot(oc, oc) - r * r);
            t = h < 0f ? -1f : -b - Mathf.Sqrt(h);
            return t >= 0f;
        }

        // World segment and radius of a capsule (direction 0 = X, 1 = Y, 2 = Z in local space).
        internal void Capsule(Vector3 center, float radius, float height, int dir, out Vector3 a, out Vector3 b, out float r)
        {
            var t = transform;
            var s = t.lossyScale;
            r = radius * (dir == 0 ? MaxAbs(s.y, s.z) : dir == 1 ? MaxAbs(s.x, s.z) : MaxAbs(s.x, s.y));
            var axis = t.rotation * (dir == 0 ? Vector3.right : dir == 1 ? Vector3.up : Vector3.forward);
            float half = Mathf.Max(height * Mathf.Abs(At(s, dir)) * 0.5f - r, 0f);
            var c = t.TransformPoint(center);
            a = c - axis * half;
            b = c + axis * half;
        }

        internal static Bounds CapsuleBounds(Vector3 a, Vector3 b, float r)
        {
            var e = b - a;
            return new Bounds((a + b) * 0.5f, new Vector3(Mathf.Abs(e.x), Mathf.Abs(e.y), Mathf.Abs(e.z)) + Vector3.one * (2f * r));
        }

        static Vector3 Closest(Vector3 a, Vector3 b, Vector3 p)
        {
            var ab = b - a;
            float l = Vector3.Dot(ab, ab);
            return l < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
        }

        internal static bool CapsuleHit(Ray ray, Vector3 a, Vector3 b, float r, out float dist, out Vector3 normal)
        {
            Vector3 o = ray.origin, d = ray.direction;
            dist = 0f;
            normal = Vector3.zero;
            if ((o - Closest(a, b, o)).sqrMagnitude < r * r) return false;
            float best = float.PositiveInfinity, t;
            var ba = b - a;
            float baba = Vector3.Dot(ba, ba);
            if (baba > 1e-12f)
            {
                var oa = o - a;
                float bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
                float A = baba - bard * bard, B = baba * Vector3.Dot(d, oa) - baoa * bard, C = baba * Vector3.Dot(oa, oa) - baoa * baoa - r * r * baba;
                float h = B * B - A * C;
                if (A > 1e-9f && h >= 0f)
                {
                    t = (-B - Mathf.Sqrt(h)) / A;
                    float y = baoa + t * bard;
                    if (t >= 0f && y > 0f && y < baba) best = t;
                }
            }
            if (SphereHit(o, d, a, r, out t) && t < best) best = t;
            if (SphereHit(o, d, b, r, out t) && t < best) best = t;
            if (float.IsPositiveInfinity(best)) return false;
            dist = best;
            var p = o + d * best;
            normal = (p - Closest(a, b, p)).normalized;
            return true;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds()
        {
            var t = transform;
            var q = t.rotation;
            var h = Vector3.Scale(size * 0.5f, t.lossyScale);
            Vector3 ax = q * new Vector3(h.x, 0f, 0f), ay = q * new Vector3(0f, h.y, 0f), az = q * new Vector3(0f, 0f, h.z);
            var e = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            return new Bounds(t.TransformPoint(center), e * 2f);
        }

        // Slab test in the box's local space; the ray parameter stays the world distance.
        internal override bool Cast(Ray ray, out float dist, out Vector3 normal)
        {
            dist = 0f;
            normal = Vector3.zero;
            var t = transform;
            var s = t.lossyScale;
            if (s.x == 0f || s.y == 0f || s.z == 0f) return false;
            var inv = Quaternion.Inverse(t.rotation);
            var o = Div(inv * (ray.origin - t.position), s) - center;
            var d = Div(inv * ray.direction, s);
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity, sign = 0f;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float oi = At(o, i), di = At(d, i), hi = Mathf.Abs(At(size, i)) * 0.5f;
                if (Mathf.Abs(di) < 1e-12f)
                {
                    if (oi < -hi || oi > hi) return false;
                    continue;
                }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di, sg = -1f;
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; sg = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = sg; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0f) return false;
            dist = tmin;
            var n = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
            normal = (t.rotation * Div(n, s)).normalized;
            return true;
        }

        static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z); }
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Bounds WorldBounds() { return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * SphereRadius(radius))); }

        internal override bool Cast(Ray ray, out float dist, out Vector3 normal)
        {
            var c = transform.TransformPoint(center);
            bool hit = SphereHit(ray.origin, ray.direction, c, SphereRadius(radius), out dist);
            normal = hit ? (ray.GetPoint(dist) - c).normalized : Vector3.zero;
            return hit;
        }
    }

    public sealed class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override Bounds WorldBounds() { Vector3 a, b; float r; Capsule(center, radius, height, direction, out a, out b, out r); return CapsuleBounds(a, b, r); }

        internal override bool Cast(Ray ray, out float dist, out Vector3 normal)
        {
            Vector3 a, b;
            float r;
            Capsule(center, radius, height, direction, out a, out b, out r);
            return CapsuleHit(ray, a, b, r, out dist, out normal);
        }
    }

    // An upright capsule moved only by Move (no gravity, no collision response: the ground is flat).
    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public float stepOffset { get; set; } = 0.3f;

        internal override Component Body { get { return this; } }
        internal override Bounds WorldBounds() { Vector3 a, b; float r; Capsule(center, radius, height, 1, out a, out b, out r); return CapsuleBounds(a, b, r); }

        internal override bool Cast(Ray ray, out float dist, out Vector3 normal)
        {
            Vector3 a, b;
            float r;
            Capsule(center, radius, height, 1, out a, out b, out r);
            return CapsuleHit(ray, a, b, r, out dist, out normal);
        }

        /// <summary>
        /// Always returns None in this stub, where Unity reports Below, Sides or Above for the
        /// surfaces the capsule touched during the move.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            if (!Live)
            {
                Debug.LogError("CharacterController.Move called on inactive controller");
                return CollisionFlags.None;
            }
            transform.position += motion;
            return CollisionFlags.None;
        }
    }

    public class Physics
    {
        static bool hooked;
        static Dictionary<long, Collider[]> contacts = new Dictionary<long, Collider[]>();

        // Called once, when the first collider type is touched.
        internal static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Player.AfterFixedUpdate += Triggers;
            Player.WorldReset += () => contacts.Clear();
        }

        static List<Collider> Enabled()
        {
            var list = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>()) if (c.enabled) list.Add(c);
            return list;
        }

        // All hits of enabled colliders on the masked layers, nearest first.
        static List<RaycastHit> Cast(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            float d;
            Vector3 n;
            foreach (var c in Enabled())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Cast(ray, out d, out n) && d <= maxDistance)
                    hits.Add(new RaycastHit { c = c, d = d, n = n, p = ray.GetPoint(d) });
            hits.Sort((x, y) => x.d.CompareTo(y.d));
            return hits;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = Cast(ray, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        /// <summary>
        /// Results come out nearest first in this stub, while Unity's RaycastNonAlloc fills the
        /// array in no guaranteed order.
        /// </summary>
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask)
        {
            var hits = Cast(ray, maxDistance, layerMask);
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        // Each fixed step: pairs of overlapping enabled colliders (world bounds), at least one a trigger and one moved by a body.
        // A pair that stops overlapping gets OnTriggerExit; one whose collider was disabled, deactivated or destroyed is dropped silently, as in Unity.
        static void Triggers()
        {
            var all = Enabled();
            var box = new Bounds[all.Count];
            var body = new Component[all.Count];
            for (int i = 0; i < all.Count; i++) { box[i] = all[i].WorldBounds(); body[i] = all[i].Body; }
            var now = new Dictionary<long, Collider[]>();
            for (int i = 0; i < all.Count; i++)
            {
                // A pair of two non-trigger colliders is skipped, so no OnCollisionEnter, Stay or
                // Exit ever reaches scripts here, unlike Unity, which sends those to touching
                // solid bodies.
                if (!all[i].isTrigger) continue;
                for (int j = 0; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (j == i || (b.isTrigger && j < i) || a.gameObject == b.gameObject) continue;
                    if (body[i] == null && body[j] == null || ReferenceEquals(body[i], body[j])) continue;
                    if (!Overlap(box[i], box[j])) continue;
                    if (a.GetInstanceID() > b.GetInstanceID()) { var x = a; a = b; b = x; }
                    now[((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID()] = new[] { a, b };
                }
            }
            var before = contacts;
            contacts = now;
            foreach (var kv in now) Notify(kv.Value, before.ContainsKey(kv.Key) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var kv in before)
                if (!now.ContainsKey(kv.Key) && kv.Value[0].Live && kv.Value[1].Live) Notify(kv.Value, "OnTriggerExit");
        }

        /// <summary>
        /// Only axis-aligned bounding boxes are compared in this stub. A sphere, a capsule or a
        /// rotated box can therefore count as touching another collider near a corner of its box,
        /// where Unity tests the real shapes and reports no contact.
        /// </summary>
        static bool Overlap(Bounds a, Bounds b)
        {
            var d = a.center - b.center;
            var e = a.extents + b.extents;
            return Mathf.Abs(d.x) <= e.x && Mathf.Abs(d.y) <= e.y && Mathf.Abs(d.z) <= e.z;
        }

        static void Notify(Collider[] pair, string message)
        {
            Tell(pair[0], pair[1], message);
            Tell(pair[1], pair[0], message);
        }

        // The collider's object and its body's object (if another) hear of the other collider; disabled scripts too, as in Unity.
        static void Tell(Collider self, Collider other, string message)
        {
            if (self.destroyed || other.destroyed) return;
            var body = self.Body;
            SendToScripts(self.gameObject, message, other);
            if (body != null && body.gameObject != self.gameObject) SendToScripts(body.gameObject, message, other);
        }

        // Number of scripts that define the message.
        internal static int SendToScripts(GameObject go, string message, object arg)
        {
            int n = 0;
            foreach (var c in go.comps.ToArray())
                if (c is MonoBehaviour && c.awoken && !c.destroyed && Player.Send(c, message, arg)) n++;
            return n;
        }
    }
}
