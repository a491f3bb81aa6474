// Stand-in for the Unity engine: 2D physics-lite. Every collider is an axis-aligned box (a circle or capsule
// uses its bounding box, rotation is ignored). One step per frame: dynamic bodies get gravity and forces,
// move by velocity and are pushed out of solid colliders (bouncing by their collider's sharedMaterial) or push
// a dynamic body they run into; then overlap changes send the trigger/collision messages. Casts sweep a box
// along a direction against the enabled colliders in a layer mask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum CapsuleDirection2D { Vertical, Horizontal }
    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

    public class PhysicsMaterial2D : Object
    {
        public float bounciness;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
        public PhysicsMaterial2D sharedMaterial;
        internal virtual Vector2 Size(Vector3 scale) => new Vector2(Math.Abs(scale.x), Math.Abs(scale.y));
        public Bounds bounds
        {
            get
            {
                Vector3 c = transform.TransformPoint(offset);
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), Size(transform.lossyScale));
            }
        }
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t._parent) { Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>(); if (rb != null) return rb; }
                return null;
            }
        }
        internal bool Active => _enabled && !destroyed && gameObject.IsLive;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size(Vector3 s) => new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y));
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 Size(Vector3 s) { float d = 2f * radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); return new Vector2(d, d); }
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1f);
        public CapsuleDirection2D direction;
        internal override Vector2 Size(Vector3 s) => new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y));
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        public float gravityScale = 1f;
        public RigidbodyType2D bodyType;
        public RigidbodyConstraints2D constraints;
        internal Vector2 force;

        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public Vector2 position
        {
            get => transform.position;
            set { Vector3 p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); }
        }
        public void AddForce(Vector2 f) { force += f; }
        internal bool Active => !destroyed && gameObject.IsLive;
        internal override void AfterClone() { force = Vector2.zero; }
    }

    public class Collision2D
    {
        /// <summary>
        /// Holds only the other collider. Unity's Collision2D also gives contact points, the
        /// relative velocity and the other body, none of which exist here.
        /// </summary>
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        /// <summary>
        /// Holds only the collider, point and distance. Unity's hit also has a normal, a fraction
        /// and a centroid, and it converts to bool, so a check like if (hit) does not compile
        /// against this stub.
        /// </summary>
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~4;
        internal const float Skin = 0.01f;
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        internal static List<Collider2D> colliders = new List<Collider2D>();
        internal static List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        static Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        internal static void ResetState()
        {
            colliders = new List<Collider2D>(); bodies = new List<Rigidbody2D>();
            contacts = new Dictionary<(Collider2D, Collider2D), bool>();
            gravity = new Vector2(0f, -9.81f);
        }

        // a collider's 2D box: min and max corners
        internal struct Box
        {
            public float x0, y0, x1, y1;
            public Box(Bounds b) { x0 = b.center.x - b.extents.x; x1 = b.center.x + b.extents.x; y0 = b.center.y - b.extents.y; y1 = b.center.y + b.extents.y; }
        }
        // penetration depths on x and y (negative: gap)
        static void Overlap(Box a, Box b, out float ox, out float oy)
        {
            ox = Math.Min(a.x1, b.x1) - Math.Max(a.x0, b.x0);
            oy = Math.Min(a.y1, b.y1) - Math.Max(a.y0, b.y0);
        }

        // solid (non-trigger) active colliders of this step, their bodies and (for colliders without a body) bounds
        static Collider2D[] solid = new Collider2D[0];
        static Rigidbody2D[] solidRb = new Rigidbody2D[0];
        static Box[] solidBounds = new Box[0];

        internal static void Step(float dt)
        {
            if (dt <= 0f) return;
            solid = colliders.FindAll(c => c.Active && !c.isTrigger).ToArray();
            solidRb = new Rigidbody2D[solid.Length];
            solidBounds = new Box[solid.Length];
            for (int i = 0; i < solid.Length; i++)
            {
                Rigidbody2D rb = solid[i].attachedRigidbody;
                solidRb[i] = rb != null && rb.Active ? rb : null;
                solidBounds[i] = new Box(solid[i].bounds);
            }
            foreach (Rigidbody2D rb in bodies.ToArray())
            {
                if (!rb.Active || rb.bodyType == RigidbodyType2D.Static) continue;
                if (rb.bodyType == RigidbodyType2D.Dynamic)
                {
                    float m = rb.mass > 0f ? rb.mass : 1f;
                    rb.velocity += (gravity * rb.gravityScale + rb.force / m) * dt;
                }
                rb.force = Vector2.zero;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) rb.velocity.x = 0f;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) rb.velocity.y = 0f;
                Vector2 move = rb.velocity * dt;
                // Unity steps physics at a fixed rate; here each frame's move is split into
                // substeps of at most 0.1 units, capped at 20, with PushOut after each. A move of
                // 0.35 gives 4 substeps of 0.0875, and a move over 2 units takes substeps longer
                // than 0.1.
                int n = Math.Min(20, Math.Max(1, (int)Math.Ceiling(move.magnitude / 0.1f)));
                for (int i = 0; i < n; i++)
                {
                    rb.position += move / n;
                    if (rb.bodyType == RigidbodyType2D.Dynamic) PushOut(rb);
                }
            }
            SendContactMessages();
        }

        // pushes a dynamic body out of the solid colliders it overlaps, deepest overlap first, along the axis of least
        // penetration that is not frozen; it leaves with its velocity part into the other reversed times its collider's
        // bounciness (0: stopped). Against a dynamic body it moves half the way (the other does the rest), unless it runs
        // into it: then it pushes that body out of the way (if nothing else is there), which keeps its own velocity.
        static void PushOut(Rigidbody2D rb)
        {
            bool freeX = (rb.constraints & RigidbodyConstraints2D.FreezePositionX) == 0, freeY = (rb.constraints & RigidbodyConstraints2D.FreezePositionY) == 0;
            var own = new List<int>();
            for (int i = 0; i < solid.Length; i++) if (ReferenceEquals(solidRb[i], rb)) own.Add(i);
            if (own.Count == 0 || !freeX && !freeY) return;
            for (int iter = 0; iter < 8; iter++)
            {
                Collider2D bestA = null;
                int best = -1;
                float bestArea = 0f, bx = 0f, by = 0f;
                foreach (int i in own)
                {
                    Box ab = new Box(solid[i].bounds);
                    for (int j = 0; j < solid.Length; j++)
                    {
                        if (ReferenceEquals(solidRb[j], rb)) continue;
                        Overlap(ab, BoxOf(j), out float ox, out float oy);
                        if (ox > 1e-5f && oy > 1e-5f && ox * oy > bestArea) { bestArea = ox * oy; bestA = solid[i]; best = j; bx = ox; by = oy; }
                    }
                }
                if (best < 0) return;
                Vector3 ca = bestA.bounds.center, cb = solid[best].bounds.center;
                int k = freeX && (bx < by || !freeY) ? 0 : 1;
                Vector2 n = Vector2.zero;
                n[k] = ca[k] != cb[k] ? Math.Sign(ca[k] - cb[k]) : -Math.Sign(rb.velocity[k] == 0 ? 1 : rb.velocity[k]);
                Vector2 depth = n * (k == 0 ? bx : by);
                float into = Vector2.Dot(rb.velocity, n);
                Rigidbody2D ob = solidRb[best];
                bool movable = ob != null && ob.bodyType == RigidbodyType2D.Dynamic && ob.constraints != RigidbodyConstraints2D.FreezeAll && Clear(ob, rb, -depth);
                if (movable && into < 0f) ob.position -= depth;
                else
                {
                    rb.position += depth * (movable ? 0.5f : 1f);
                    if (into < 0f) rb.velocity -= n * into * (1f + (bestA.sharedMaterial != null ? bestA.sharedMaterial.bounciness : 0f));
                }
            }
        }

        // a solid collider's box: kept for the step unless it has a body
        static Box BoxOf(int j) => ReferenceEquals(solidRb[j], null) ? solidBounds[j] : new Box(solid[j].bounds);

        // whether a body's solid colliders, moved by shift, overlap no solid collider but its own and the pusher's
        static bool Clear(Rigidbody2D body, Rigidbody2D pusher, Vector2 shift)
        {
            for (int i = 0; i < solid.Length; i++)
            {
                if (!ReferenceEquals(solidRb[i], body)) continue;
                Bounds b = solid[i].bounds;
                b.center += (Vector3)shift;
                for (int j = 0; j < solid.Length; j++)
                {
                    if (ReferenceEquals(solidRb[j], body) || ReferenceEquals(solidRb[j], pusher)) continue;
                    Overlap(new Box(b), BoxOf(j), out float ox, out float oy);
                    if (ox > 1e-5f && oy > 1e-5f) return false;
                }
            }
            return true;
        }

        static void SendContactMessages()
        {
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            var active = colliders.FindAll(c => c.Active);
            var rbs = new Rigidbody2D[active.Count];
            var bs = new Box[active.Count];
            for (int i = 0; i < active.Count; i++)
            {
                Rigidbody2D rb = active[i].attachedRigidbody;
                rbs[i] = rb != null && rb.Active ? rb : null;
                bs[i] = new Box(active[i].bounds);
            }
            for (int i = 0; i < active.Count; i++)
            {
                if (ReferenceEquals(rbs[i], null)) continue;
                for (int j = 0; j < active.Count; j++)
                {
                    if (j == i || !ReferenceEquals(rbs[j], null) && j < i || ReferenceEquals(rbs[i], rbs[j])) continue;
                    Collider2D a = active[i], b = active[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && rbs[i].bodyType != RigidbodyType2D.Dynamic && (rbs[j] == null || rbs[j].bodyType != RigidbodyType2D.Dynamic)) continue;
                    Overlap(bs[i], bs[j], out float ox, out float oy);
                    // A solid pair counts as touching when any gap on either axis is under Skin
                    // (0.01) and at least one axis overlaps by more than Skin. Boxes resting edge
                    // to edge therefore stay in contact, while triggers need a real overlap on
                    // both axes.
                    bool hit = trigger ? ox > 0f && oy > 0f : ox > -Skin && oy > -Skin && Math.Max(ox, oy) > Skin;
                    if (hit) now[a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a)] = trigger;
                }
            }
            var old = contacts;
            contacts = now;
            foreach (var kv in now) Notify(kv.Key.Item1, kv.Key.Item2, kv.Value, old.ContainsKey(kv.Key) ? "Stay2D" : "Enter2D");
            foreach (var kv in old) if (!now.ContainsKey(kv.Key)) Notify(kv.Key.Item1, kv.Key.Item2, kv.Value, "Exit2D");
        }

        static void Notify(Collider2D a, Collider2D b, bool trigger, string phase)
        {
            string msg = (trigger ? "OnTrigger" : "OnCollision") + phase;
            Deliver(a, b, trigger, msg);
            Deliver(b, a, trigger, msg);
        }

        static void Deliver(Collider2D self, Collider2D other, bool trigger, string msg)
        {
            if (self.destroyed || !self.gameObject.IsLive) return;
            object arg = trigger ? other : new Collision2D { collider = other };
            GameObject go = self.gameObject;
            Engine.SendMessage(go, msg, arg);
            Rigidbody2D body = self.attachedRigidbody;
            if (body != null && body.gameObject != go && body.gameObject.IsLive) Engine.SendMessage(body.gameObject, msg, arg);
        }

        // == queries ==
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            float r = angle * Mathf.Deg2Rad, c = Math.Abs((float)Math.Cos(r)), s = Math.Abs((float)Math.Sin(r));
            // The angle turns the box, and the sweep then uses the axis-aligned bounds of the
            // turned box. A 1 by 1 box at 45 degrees sweeps half-extents of about 0.707 each,
            // wider than Unity's rotated cast.
            return Sweep(origin, new Vector2(c * size.x + s * size.y, s * size.x + c * size.y) * 0.5f, direction, distance, layerMask);
        }
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Sweep(origin, new Vector2(radius, radius), direction, distance, layerMask);
        public static RaycastHit2D[] CapsuleCastAll(Vector2 origin, Vector2 size, CapsuleDirection2D capsuleDirection, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => BoxCastAll(origin, size, angle, direction, distance, layerMask);

        static RaycastHit2D[] Sweep(Vector2 o, Vector2 ext, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D col in colliders)
            {
                if (!col.Active || (layerMask & (1 << col.gameObject.layer)) == 0) continue;
                Bounds b = col.bounds;
                Vector2 lo = (Vector2)b.min - ext, hi = (Vector2)b.max + ext;
                float tIn = 0f, tOut = distance;
                bool miss = false;
                for (int k = 0; k < 2 && !miss; k++)
                {
                    if (Math.Abs(d[k]) < 1e-9f) { miss = o[k] < lo[k] || o[k] > hi[k]; continue; }
                    float t1 = (lo[k] - o[k]) / d[k], t2 = (hi[k] - o[k]) / d[k];
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    tIn = Math.Max(tIn, t1);
                    tOut = Math.Min(tOut, t2);
                    miss = tIn > tOut;
                }
                if (miss) continue;
                // No hit normal is set. The point is the spot on the collider's bounds nearest the
                // cast centre at entry, not the contact point on the cast shape that Unity
                // reports.
                hits.Add(new RaycastHit2D { collider = col, distance = tIn, point = b.ClosestPoint(o + d * tIn) });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }
    }
}
