// Stand-in of Unity's physics module (colliders as world-space boxes, spheres, capsules and terrain height
// fields; raycasts, overlaps; Rigidbody gravity, forces and resting on colliders below; trigger and collision
// messages when shapes start, stay and stop overlapping and one side has a Rigidbody).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Collisions are resolved by moving each dynamic body's own colliders out of the others, two
    /// passes per step, with the full push applied to that body whatever the masses, and trigger
    /// and collision messages are compared against the previous step. Rotation is never simulated,
    /// restitution is not modelled, and collision-detection and interpolation modes have no effect,
    /// unlike Unity.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112 }

    /// <summary>
    /// Only dynamic friction is kept, so bounciness and static friction, which Unity's
    /// PhysicsMaterial has, play no part here; contacts never bounce.
    /// </summary>
    public class PhysicsMaterial : Object
    {
        public float dynamicFriction = 0.6f;
    }

    /// <summary>A collider's shape in world space: an oriented box, a sphere, or a terrain height field.</summary>
    internal struct Shape
    {
        public int kind; // 0 box, 1 sphere, 2 terrain
        public Vector3 center, half; public float radius; public Terrain terrain;
        Quaternion r; Vector3 ax, ay, az;
        public Quaternion rot { get => r; set { r = value; ax = r * Vector3.right; ay = r * Vector3.up; az = r * Vector3.forward; } }
        public Vector3 Axis(int i) => i == 0 ? ax : i == 1 ? ay : az;
        public Bounds Aabb()
        {
            if (kind == 1) return new Bounds(center, Vector3.one * radius * 2);
            if (kind == 2) { var b = terrain.WorldBounds(); return b; }
            Vector3 e = Vector3.zero;
            for (int i = 0; i < 3; i++) { Vector3 a = Axis(i) * half[i]; e += new Vector3(Math.Abs(a.x), Math.Abs(a.y), Math.Abs(a.z)); }
            return new Bounds(center, e * 2);
        }
        public Vector3 Closest(Vector3 p)
        {
            if (kind == 1) { Vector3 d = p - center; return d.magnitude <= radius ? p : center + d.normalized * radius; }
            if (kind == 2) { float h = terrain.SampleHeight(p) + terrain.transform.position.y; return new Vector3(p.x, Math.Min(p.y, h), p.z); }
            Vector3 l = Quaternion.Inverse(rot) * (p - center);
            l = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
            return center + rot * l;
        }
        public bool Contains(Vector3 p)
        {
            if (kind == 1) return (p - center).sqrMagnitude < radius * radius;
            if (kind == 2) return terrain.WorldBounds().Contains(p) && p.y < terrain.SampleHeight(p) + terrain.transform.position.y;
            Vector3 l = Quaternion.Inverse(rot) * (p - center);
            return Math.Abs(l.x) < half.x && Math.Abs(l.y) < half.y && Math.Abs(l.z) < half.z;
        }
    }

    public class Collider : Component
    {
        [NonSerialized] bool on = true;
        public bool enabled { get => on; set => on = value; }
        public bool isTrigger;
        public PhysicsMaterial sharedMaterial;
        public PhysicsMaterial material { get => sharedMaterial; set => sharedMaterial = value; }
        public Rigidbody attachedRigidbody => transform.AncestorsAndSelf().Select(t => t.gameObject.GetComponent<Rigidbody>()).FirstOrDefault(r => r != null);
        internal virtual Shape WorldShape() => new Shape { kind = 0, center = transform.position, rot = transform.rotation, half = Vector3.zero };
        internal bool Live => on && go != null && !destroyed && go.activeInHierarchy;
        public Bounds bounds => WorldShape().Aabb();
        public Vector3 ClosestPoint(Vector3 p) => WorldShape().Closest(p);
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Physics.RayShape(this, ray, maxDistance, out hit);
        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        internal override Shape WorldShape() =>
            new Shape { kind = 0, center = transform.TransformPoint(center), rot = transform.rotation, half = Vector3.Scale(Abs(transform.lossyScale), size) * 0.5f };
    }
    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero; public float radius = 0.5f;
        internal override Shape WorldShape()
        {
            Vector3 s = Abs(transform.lossyScale);
            return new Shape { kind = 1, center = transform.TransformPoint(center), rot = transform.rotation, radius = radius * Math.Max(s.x, Math.Max(s.y, s.z)) };
        }
    }
    /// <summary>A capsule, taken as the box that holds it.</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero; public float radius = 0.5f, height = 2; public int direction = 1;
        internal override Shape WorldShape()
        {
            Vector3 h = new Vector3(radius, radius, radius); h[direction] = Math.Max(height * 0.5f, radius);
            return new Shape { kind = 0, center = transform.TransformPoint(center), rot = transform.rotation, half = Vector3.Scale(Abs(transform.lossyScale), h) };
        }
    }
    /// <summary>A mesh collider, taken as its mesh's bounding box.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh; public bool convex;
        internal override void OnAdded() { sharedMesh = GetComponent<MeshFilter>()?.sharedMesh; }
        internal override Shape WorldShape()
        {
            Bounds b = sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
            return new Shape { kind = 0, center = transform.TransformPoint(b.center), rot = transform.rotation, half = Vector3.Scale(Abs(transform.lossyScale), b.extents) };
        }
    }
    public class TerrainCollider : Collider
    {
        public TerrainData terrainData;
        internal override Shape WorldShape() => new Shape { kind = 2, terrain = GetComponent<Terrain>() };
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider?.attachedRigidbody;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider?.transform;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
        public float separation { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
        public Vector3 relativeVelocity { get; internal set; }
        /// <summary>
        /// Nothing in this stub ever sets impulse, so it stays zero, unlike Unity, which reports
        /// the total impulse applied to resolve the contact.
        /// </summary>
        public Vector3 impulse { get; internal set; }
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public bool useGravity = true;
        public bool isKinematic;
        public bool detectCollisions = true;
        public float linearDamping;
        public RigidbodyConstraints constraints;
        /// <summary>
        /// collisionDetectionMode and interpolation are stored but never read, so fast bodies can
        /// tunnel and nothing is smoothed, unlike Unity with continuous detection or interpolation.
        /// </summary>
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyInterpolation interpolation;
        public Vector3 linearVelocity { get; set; }
        public Vector3 velocity { get => linearVelocity; set => linearVelocity = value; }
        /// <summary>
        /// Angular velocity is stored but never integrated, so bodies never turn on their own,
        /// unlike Unity, which rotates a dynamic body by its angular velocity each step.
        /// </summary>
        public Vector3 angularVelocity { get; set; }
        public bool freezeRotation { get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; set => constraints = value ? RigidbodyConstraints.FreezeRotation : RigidbodyConstraints.None; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void AddForce(Vector3 f) => AddForce(f, ForceMode.Force);
        public void AddForce(Vector3 f, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: linearVelocity += f / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: linearVelocity += f * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: linearVelocity += f / mass; break;
                default: linearVelocity += f; break;
            }
        }
        /// <summary>
        /// Sleep here only zeroes linear velocity, and nothing ever wakes the body, since this stub
        /// keeps no sleep state.
        /// </summary>
        public void Sleep() { linearVelocity = Vector3.zero; }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;
        public static bool queriesHitTriggers = true;
        const float ContactMargin = 0.02f;
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        /// <summary>The layer collision matrix (a project setting): colliders of the two layers neither push nor touch each other.</summary>
        public static void IgnoreLayerCollision(int a, int b, bool ignore = true)
        {
            if (ignore) { ignoredLayers.Add((a, b)); ignoredLayers.Add((b, a)); }
            else { ignoredLayers.Remove((a, b)); ignoredLayers.Remove((b, a)); }
        }
        static bool Ignored(Collider a, Collider b) => ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer));

        static IEnumerable<Collider> Colliders(int mask) =>
            Engine.colliders.Where(c => c.Live && !c.go.isPrefab && (mask & (1 << c.gameObject.layer)) != 0);
        static bool HitsTrigger(QueryTriggerInteraction q) => q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);

        // ---------- raycasts ----------
        internal static bool RayShape(Collider c, Ray ray, float max, out RaycastHit hit)
        {
            hit = default;
            var s = c.WorldShape();
            if (s.kind == 1)
            {
                Vector3 oc = ray.origin - s.center;
                float b = Vector3.Dot(oc, ray.direction), cc = oc.sqrMagnitude - s.radius * s.radius;
                if (cc < 0) return false; // origin inside
                float disc = b * b - cc;
                if (disc < 0) return false;
                float t = -b - (float)Math.Sqrt(disc);
                if (t < 0 || t > max) return false;
                Vector3 p = ray.GetPoint(t);
                hit = new RaycastHit { point = p, normal = (p - s.center).normalized, distance = t, collider = c };
                return true;
            }
            if (s.kind == 2)
            {
                if (!s.terrain.WorldBounds().IntersectRay(ray, out float t0) || t0 > max) return false;
                if (s.Contains(ray.origin)) return false;
                // Terrain hits are found by stepping 0.25 along the ray and then bisecting 20
                // times, so a ridge thinner than a step can be missed, unlike Unity's exact
                // height-field test.
                float step = 0.25f, prev = t0;
                for (float t = t0; t <= max + step; t += step)
                {
                    float tt = Math.Min(t, max);
                    if (s.Contains(ray.GetPoint(tt)) || (tt > t0 && ray.GetPoint(tt).y < s.terrain.transform.position.y))
                    {
                        float lo = prev, hi = tt;
                        for (int i = 0; i < 20; i++) { float m = (lo + hi) / 2; if (s.Contains(ray.GetPoint(m))) hi = m; else lo = m; }
                        Vector3 p = ray.GetPoint(hi);
                        hit = new RaycastHit { point = p, normal = s.terrain.NormalAt(p), distance = hi, collider = c };
                        return true;
                    }
                    prev = tt;
                    if (tt >= max) break;
                }
                return false;
            }
            // oriented box: slab test in local space
            Quaternion inv = Quaternion.Inverse(s.rot);
            Vector3 o = inv * (ray.origin - s.center), d = inv * ray.direction;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = 0; float sign = 1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < -s.half[i] || o[i] > s.half[i]) return false; continue; }
                float t1 = (-s.half[i] - o[i]) / d[i], t2 = (s.half[i] - o[i]) / d[i];
                float sg = -1;
                if (t1 > t2) { (t1, t2) = (t2, t1); sg = 1; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = sg; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin < 0 || tmin > max) return false; // origin inside or behind
            Vector3 n = Vector3.zero; n[axis] = sign;
            hit = new RaycastHit { point = ray.GetPoint(tmin), normal = s.rot * n, distance = tmin, collider = c };
            return true;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Colliders(layerMask).ToList())
                if ((!c.isTrigger || HitsTrigger(q)) && RayShape(c, ray, maxDistance, out var h)) hits.Add(h);
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 dir, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            RaycastAll(new Ray(origin, dir), maxDistance, layerMask, q);

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var all = RaycastAll(ray, maxDistance, layerMask, q);
            hit = all.Length > 0 ? all[0] : default;
            return all.Length > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 dir, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Raycast(new Ray(origin, dir), out hit, maxDistance, layerMask, q);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Raycast(ray, out _, maxDistance, layerMask, q);
        public static bool Raycast(Vector3 origin, Vector3 dir, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Raycast(new Ray(origin, dir), out _, maxDistance, layerMask, q);

        // ---------- overlaps ----------
        public static Collider[] OverlapSphere(Vector3 p, float r, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var probe = new Shape { kind = 1, center = p, radius = r };
            return Colliders(layerMask).Where(c => (!c.isTrigger || HitsTrigger(q)) && Depth(probe, c.WorldShape(), out _) >= 0).ToArray();
        }
        public static int OverlapSphereNonAlloc(Vector3 p, float r, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var all = OverlapSphere(p, r, layerMask, q);
            int n = Math.Min(all.Length, results.Length);
            Array.Copy(all, results, n);
            return n;
        }

        /// <summary>Penetration depth of b into a (negative: separation), and the normal pointing from b to a.</summary>
        internal static float Depth(Shape a, Shape b, out Vector3 normal)
        {
            normal = Vector3.up;
            if (a.kind == 2 || b.kind == 2)
            {
                bool aTerrain = a.kind == 2; Shape t = aTerrain ? a : b, o = aTerrain ? b : a;
                var ob = o.Aabb();
                if (!t.terrain.WorldBounds().Intersects(new Bounds(ob.center, ob.size + Vector3.one * ContactMargin))) return -1;
                Vector3 bottom = new Vector3(ob.center.x, ob.min.y, ob.center.z);
                float h = t.terrain.SampleHeight(bottom) + t.terrain.transform.position.y;
                normal = aTerrain ? Vector3.down : t.terrain.NormalAt(bottom);
                if (aTerrain) normal = -t.terrain.NormalAt(bottom);
                return h - bottom.y;
            }
            if (a.kind == 1 && b.kind == 1)
            {
                Vector3 d = a.center - b.center; float m = d.magnitude;
                normal = m > 1e-6f ? d / m : Vector3.up;
                return a.radius + b.radius - m;
            }
            if (a.kind == 1 || b.kind == 1)
            {
                bool aSphere = a.kind == 1; Shape s = aSphere ? a : b, box = aSphere ? b : a;
                Vector3 cp = box.Closest(s.center), d = s.center - cp; float m = d.magnitude, depth;
                if (m > 1e-6f) { normal = d / m; depth = s.radius - m; }
                else
                {
                    Vector3 l = Quaternion.Inverse(box.rot) * (s.center - box.center); int ax = 0; float best = float.MaxValue;
                    for (int i = 0; i < 3; i++) { float pen = box.half[i] - Math.Abs(l[i]); if (pen < best) { best = pen; ax = i; } }
                    Vector3 n = Vector3.zero; n[ax] = l[ax] >= 0 ? 1 : -1;
                    normal = box.rot * n; depth = best + s.radius;
                }
                if (!aSphere) normal = -normal;
                return depth;
            }
            // box-box, separating axes
            Span<Vector3> axes = stackalloc Vector3[15];
            int count = 0;
            for (int i = 0; i < 3; i++) { axes[count++] = a.Axis(i); axes[count++] = b.Axis(i); }
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) { var c = Vector3.Cross(a.Axis(i), b.Axis(j)); if (c.sqrMagnitude > 1e-6f) axes[count++] = c.normalized; }
            Vector3 dc = a.center - b.center; float min = float.MaxValue;
            for (int k = 0; k < count; k++)
            {
                Vector3 ax = axes[k];
                float ra = 0, rb = 0;
                for (int i = 0; i < 3; i++) { ra += a.half[i] * Math.Abs(Vector3.Dot(a.Axis(i), ax)); rb += b.half[i] * Math.Abs(Vector3.Dot(b.Axis(i), ax)); }
                float dist = Vector3.Dot(dc, ax), overlap = ra + rb - Math.Abs(dist);
                if (overlap < min) { min = overlap; normal = dist >= 0 ? ax : -ax; }
            }
            return min;
        }

        // ---------- simulation ----------
        static HashSet<(Collider, Collider)> triggerPairs = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> collisionPairs = new HashSet<(Collider, Collider)>();
        internal static void Reset() { triggerPairs.Clear(); collisionPairs.Clear(); ignoredLayers.Clear(); }

        internal static void Simulate(float dt)
        {
            var all = Engine.colliders.Where(c => c.Live && !c.go.isPrefab).ToList();
            var bodyOf = all.ToDictionary(c => c, c => c.attachedRigidbody);
            var bodies = Engine.bodies.Where(r => !r.destroyed && !r.go.isPrefab && r.gameObject.activeInHierarchy).ToList();
            var shapes = all.ToDictionary(c => c, c => c.WorldShape());
            foreach (var rb in bodies)
            {
                if (rb.isKinematic) continue;
                Vector3 v = rb.linearVelocity;
                if (rb.useGravity) v += gravity * dt;
                if (rb.linearDamping > 0) v *= Math.Max(0, 1 - rb.linearDamping * dt);
                rb.linearVelocity = v;
                rb.transform.position += v * dt;
                if (!rb.detectCollisions) continue;
                var own = all.Where(c => !c.isTrigger && bodyOf[c] == rb).ToList();
                var others = all.Where(o => !o.isTrigger && bodyOf[o] != rb && (bodyOf[o] == null || bodyOf[o].detectCollisions)).ToList();
                for (int iter = 0; iter < 2; iter++)
                    foreach (var c in own)
                        foreach (var o in others)
                        {
                            if (Ignored(c, o)) continue;
                            Shape sa = c.WorldShape(), sb = shapes[o];
                            if (!Grow(sa.Aabb()).Intersects(sb.Aabb())) continue;
                            float depth = Depth(sa, sb, out Vector3 n);
                            if (depth <= 0) continue;
                            // The penetration is removed entirely by moving this body. Mass never
                            // shares the correction with a dynamic body it touches, unlike Unity,
                            // where both bodies respond according to their masses.
                            rb.transform.position += n * depth;
                            Vector3 vel = rb.linearVelocity; float into = Vector3.Dot(vel, n);
                            if (into < 0)
                            {
                                vel -= n * into;
                                Vector3 tang = vel - n * Vector3.Dot(vel, n); float tm = tang.magnitude;
                                float fr = (c.sharedMaterial != null ? c.sharedMaterial.dynamicFriction : 0.6f) * -into;
                                if (tm > 1e-6f) vel -= tang * Math.Min(1, fr / tm);
                                rb.linearVelocity = vel;
                            }
                        }
                foreach (var c in own) shapes[c] = c.WorldShape();
            }
            foreach (var c in all) if (bodyOf[c] != null) shapes[c] = c.WorldShape();
            ContactEvents(all, bodyOf, shapes);
        }
        static Bounds Grow(Bounds b) => new Bounds(b.center, b.size + Vector3.one * ContactMargin * 2);

        static void ContactEvents(List<Collider> all, Dictionary<Collider, Rigidbody> bodyOf, Dictionary<Collider, Shape> shapes)
        {
            var boxes = all.ToDictionary(c => c, c => shapes[c].Aabb());
            var nowTrig = new HashSet<(Collider, Collider)>(); var nowCol = new HashSet<(Collider, Collider)>();
            var contacts = new Dictionary<(Collider, Collider), (Vector3 p, Vector3 n)>();
            foreach (var a in all)
            {
                if (bodyOf[a] == null) continue;
                var grown = Grow(boxes[a]);
                foreach (var b in all)
                {
                    if (a == b || bodyOf[a] == bodyOf[b] || !grown.Intersects(boxes[b]) || Ignored(a, b)) continue;
                    var key = a.id < b.id ? (a, b) : (b, a);
                    if (nowTrig.Contains(key) || nowCol.Contains(key)) continue;
                    Shape sa = shapes[a], sb = shapes[b];
                    float d = Depth(sa, sb, out Vector3 n);
                    if (a.isTrigger || b.isTrigger) { if (d > 0) nowTrig.Add(key); }
                    else if (d > -ContactMargin)
                    {
                        var ra = bodyOf[a]; var rb = bodyOf[b];
                        if ((ra != null && !ra.isKinematic && ra.detectCollisions) || (rb != null && !rb.isKinematic && rb.detectCollisions))
                        {
                            nowCol.Add(key);
                            contacts[key] = (sb.Closest(sa.center), key.Item1 == a ? n : -n);
                        }
                    }
                }
            }
            foreach (var k in nowTrig) Send(k, triggerPairs.Contains(k) ? "OnTriggerStay" : "OnTriggerEnter", null);
            foreach (var k in triggerPairs.Where(k => !nowTrig.Contains(k)).ToList()) if (k.Item1.Live && k.Item2.Live) Send(k, "OnTriggerExit", null);
            foreach (var k in nowCol) Send(k, collisionPairs.Contains(k) ? "OnCollisionStay" : "OnCollisionEnter", contacts[k]);
            // OnCollisionExit here gets one placeholder contact at the origin with an upward
            // normal, unlike Unity, where the exit collision has no contact points.
            foreach (var k in collisionPairs.Where(k => !nowCol.Contains(k)).ToList()) if (k.Item1.Live && k.Item2.Live) Send(k, "OnCollisionExit", (Vector3.zero, Vector3.up));
            triggerPairs = nowTrig; collisionPairs = nowCol;
        }

        static void Send((Collider a, Collider b) k, string msg, (Vector3 p, Vector3 n)? contact)
        {
            foreach (var (self, other, sign) in new[] { (k.a, k.b, 1f), (k.b, k.a, -1f) })
            {
                if (!self.Live) continue;
                object arg = other;
                if (contact != null)
                {
                    var (p, n) = contact.Value;
                    var rv = (self.attachedRigidbody?.linearVelocity ?? Vector3.zero) - (other.attachedRigidbody?.linearVelocity ?? Vector3.zero);
                    arg = new Collision
                    {
                        collider = other, relativeVelocity = rv,
                        contacts = new[] { new ContactPoint { point = p, normal = n * sign, thisCollider = self, otherCollider = other } }
                    };
                }
                var targets = new List<GameObject> { self.gameObject };
                var body = self.attachedRigidbody;
                if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
                foreach (var g in targets)
                    foreach (var c in g.components.ToList())
                        if (c is MonoBehaviour mb && !mb.destroyed && mb.gameObject.activeInHierarchy) Engine.Message(mb, msg, arg);
            }
        }
    }
}
