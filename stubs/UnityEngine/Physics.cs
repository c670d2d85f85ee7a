// A plain stand-in for the Unity engine: rigidbodies, colliders, ray/sphere queries, collision messages and layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        float m_Mass = 1f;
        internal float drag;
        float m_AngularDrag = 0.05f;
        bool m_UseGravity = true;
        bool m_IsKinematic;
        Vector3 m_Velocity;
        Vector3 m_AngularVelocity;

        // Velocity changes from AddForce/AddTorque, applied at the next fixed step like Unity does.
        [NonSerialized] internal Vector3 pendingVelocity;
        [NonSerialized] internal Vector3 pendingAngular;
        [NonSerialized] internal bool registered;

        public float mass { get { return m_Mass; } set { m_Mass = Math.Max(value, 1e-7f); } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = Math.Max(value, 0f); } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }

        // Inertia of a solid unit sphere of this mass.
        internal float inertia { get { return 0.4f * m_Mass; } }

        public Quaternion rotation { get { return transform.rotation; } internal set { transform.rotation = value; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!m_IsKinematic) pendingVelocity += Change(force, mode, m_Mass);
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.rotation * force, mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (!m_IsKinematic) pendingAngular += Change(torque, mode, inertia);
        }

        /// <summary>
        /// This stub sets the rotation at once, whereas Unity applies MoveRotation during the next
        /// physics step.
        /// </summary>
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        static Vector3 Change(Vector3 v, ForceMode mode, float inertia)
        {
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: return v * (dt / inertia);
                case ForceMode.Acceleration: return v * dt;
                case ForceMode.Impulse: return v / inertia;
                default: return v;
            }
        }

        internal void Integrate(float dt)
        {
            velocity += pendingVelocity;
            angularVelocity += pendingAngular;
            pendingVelocity = Vector3.zero;
            pendingAngular = Vector3.zero;
            if (m_UseGravity) velocity += Physics.gravity * dt;
            velocity *= 1f / (1f + drag * dt);
            angularVelocity *= 1f / (1f + m_AngularDrag * dt);

            var t = transform;
            t.position = t.position + velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 1e-9f)
                t.rotation = Quaternion.Normalize(Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * t.rotation);
        }

        internal override void OnCreatedInternal()
        {
            base.OnCreatedInternal();
            if (!registered) { Physics.bodies.Add(this); registered = true; }
        }

        internal override void OnDestroyedInternal()
        {
            base.OnDestroyedInternal();
            Physics.bodies.Remove(this);
            registered = false;
        }
    }

    public class Collider : Component
    {
        bool m_Enabled = true;
        internal bool isTrigger;
        [NonSerialized] internal bool registered;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Bounds bounds { get { return WorldBounds(); } }

        // The Rigidbody on this object or on the nearest parent.
        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal bool Live { get { return this != null && m_Enabled && gameObject.activeInHierarchy; } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        internal virtual void BoundingSphere(out Vector3 center, out float radius)
        {
            var b = WorldBounds();
            center = b.center;
            radius = b.extents.magnitude;
        }

        internal virtual Vector3 ClosestPoint(Vector3 p)
        {
            var b = WorldBounds();
            return Physics.ClampToBox(p, b.center, Quaternion.identity, b.extents);
        }

        // Casts the ray against this shape grown by `radius`; a start inside counts as a hit at distance 0 only for sphere casts.
        internal virtual bool Cast(Ray ray, float radius, float maxDistance, out float distance, out Vector3 point, out Vector3 normal)
        {
            var b = WorldBounds();
            return Physics.CastBox(ray, radius, maxDistance, b.center, Quaternion.identity, b.extents, out distance, out point, out normal);
        }

        internal override void OnCreatedInternal()
        {
            base.OnCreatedInternal();
            if (!registered) { Physics.colliders.Add(this); registered = true; }
        }

        internal override void OnDestroyedInternal()
        {
            base.OnDestroyedInternal();
            Physics.colliders.Remove(this);
            registered = false;
        }
    }

    public class SphereCollider : Collider
    {
        float m_Radius = 0.5f;
        internal Vector3 center;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal Vector3 worldCenter { get { return transform.TransformPoint(center); } }

        internal float worldRadius
        {
            get
            {
                var s = transform.lossyScale;
                return m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override Bounds WorldBounds() { return new Bounds(worldCenter, Vector3.one * (2f * worldRadius)); }

        internal override void BoundingSphere(out Vector3 c, out float r) { c = worldCenter; r = worldRadius; }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c = worldCenter, d = p - c;
            float r = worldRadius;
            return d.magnitude <= r ? p : c + d.normalized * r;
        }

        internal override bool Cast(Ray ray, float radius, float maxDistance, out float distance, out Vector3 point, out Vector3 normal)
        {
            return Physics.CastSphere(ray, radius, maxDistance, worldCenter, worldRadius, out distance, out point, out normal);
        }
    }

    public class MeshCollider : Collider
    {
        Mesh m_SharedMesh;
        bool m_Convex;

        public Mesh sharedMesh { get { return m_SharedMesh; } set { m_SharedMesh = value; } }
        public bool convex { get { return m_Convex; } set { m_Convex = value; } }

        // World AABB of the mesh bounds (all eight corners transformed).
        internal override Bounds WorldBounds()
        {
            if (m_SharedMesh == null) return new Bounds(transform.position, Vector3.zero);
            Bounds local = m_SharedMesh.bounds;
            Vector3 c = local.center, e = local.extents;
            var b = new Bounds(transform.TransformPoint(c - e), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
            return b;
        }

        internal override bool Cast(Ray ray, float radius, float maxDistance, out float distance, out Vector3 point, out Vector3 normal)
        {
            if (m_SharedMesh == null) { distance = 0f; point = normal = Vector3.zero; return false; }
            return base.Cast(ray, radius, maxDistance, out distance, out point, out normal);
        }
    }

    internal struct ContactPoint
    {
        internal Vector3 point;
        internal Vector3 normal;
        internal Collider thisCollider;
        internal Collider otherCollider;
    }

    // Describes the other side of a contact, seen from the object that receives it.
    public class Collision
    {
        internal Collider collider;
        internal Rigidbody rigidbody;
        internal ContactPoint[] contacts;
        internal Vector3 relativeVelocity;

        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null; } }
    }

    public struct RaycastHit
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal float m_Distance;
        internal Collider m_Collider;

        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public float distance { get { return m_Distance; } }
        public Collider collider { get { return m_Collider; } }
        public Transform transform
        {
            get
            {
                if (m_Collider == null) return null;
                var rb = m_Collider.attachedRigidbody;
                return rb != null ? rb.transform : m_Collider.transform;
            }
        }
    }

    public struct LayerMask
    {
        static readonly string[] names = new string[32];

        /// <summary>
        /// Layer names come from this fixed table rather than from the project's layer settings as
        /// in Unity; NameToLayer gives -1 for any other name, as Unity does.
        /// </summary>
        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
            names[8] = "Unhittable"; names[9] = "LocalPlayer"; names[10] = "Ship"; names[11] = "Shield"; names[12] = "Clickable"; names[13] = "ShipInfoUI";
        }

        int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
                if (names[i] != null && names[i] == layerName) return i;
            return -1;
        }
    }

    public static class Physics
    {
        internal const int DefaultRaycastLayers = ~(1 << 2);
        internal static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        // Collider pairs touching after the last step (so OnCollisionEnter fires once per contact).
        static HashSet<long> touching = new HashSet<long>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = Query(ray, 0f, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        /// <summary>
        /// Query sorts these hits nearest first, whereas Unity's RaycastAll and SphereCastAll
        /// return hits in no guaranteed order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Query(ray, 0f, maxDistance, layerMask).ToArray();
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Query(ray, Math.Max(radius, 0f), maxDistance, layerMask).ToArray();
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCastAll(new Ray(origin, direction), radius, maxDistance, layerMask);
        }

        // Hits of every live collider in the mask, nearest first.
        static List<RaycastHit> Query(Ray ray, float radius, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            if (ray.direction.sqrMagnitude < 0.5f || maxDistance < 0f) return hits;
            foreach (var c in colliders.ToArray())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float d; Vector3 p, n;
                if (c.Cast(ray, radius, maxDistance, out d, out p, out n))
                    hits.Add(new RaycastHit { m_Point = p, m_Normal = n, m_Distance = d, m_Collider = c });
            }
            hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
            return hits;
        }

        internal static void Clear()
        {
            colliders.Clear();
            bodies.Clear();
            touching.Clear();
        }

        /// <summary>
        /// Unlike Unity, this step never pushes bodies apart or bounces them, and it sends no
        /// OnCollisionStay, OnCollisionExit or trigger messages, only OnCollisionEnter. Contacts
        /// are found only by sweeping colliders on non-kinematic bodies that were integrated this
        /// step, so a kinematic or static collider never starts a contact by itself.
        /// </summary>
        internal static void Simulate(float dt)
        {
            var moved = new List<Rigidbody>();
            var from = new List<Vector3>();
            var fromRot = new List<Quaternion>();
            foreach (var rb in bodies.ToArray())
            {
                if (rb == null || !rb.gameObject.activeInHierarchy) continue;
                if (rb.isKinematic) { rb.pendingVelocity = rb.pendingAngular = Vector3.zero; continue; }
                from.Add(rb.transform.position);
                fromRot.Add(rb.transform.rotation);
                rb.Integrate(dt);
                moved.Add(rb);
            }

            var live = new List<Collider>();
            foreach (var c in colliders)
                if (c.Live && !c.isTrigger) live.Add(c);

            var now = new HashSet<long>();
            var messages = new List<KeyValuePair<GameObject, Collision>>();
            for (int i = 0; i < moved.Count; i++)
            {
                var rb = moved[i];
                Vector3 pos = rb.transform.position;
                Quaternion back = fromRot[i] * Quaternion.Inverse(rb.transform.rotation);
                foreach (var mine in live)
                {
                    if (mine.attachedRigidbody != rb) continue;
                    Vector3 c1; float r;
                    mine.BoundingSphere(out c1, out r);
                    Vector3 c0 = from[i] + back * (c1 - pos);
                    Vector3 path = c1 - c0;
                    float len = path.magnitude;
                    var ray = new Ray(c0, len > 1e-6f ? path : Vector3.forward);
                    foreach (var other in live)
                    {
                        if (other == mine || SameBody(mine, other)) continue;
                        float d; Vector3 p, n;
                        // The moving collider is swept as its bounding sphere, not its own shape,
                        // so a box or mesh can touch things that Unity would miss by its real
                        // outline.
                        if (!other.Cast(ray, Math.Max(r, 1e-6f), len > 1e-6f ? len : 0f, out d, out p, out n)) continue;
                        long key = Key(mine, other);
                        if (!now.Add(key) || touching.Contains(key)) continue;
                        if (d <= 0f)
                        {
                            p = other.ClosestPoint(c0);
                            n = c0 - p;
                            if (n.sqrMagnitude < 1e-12f) n = c0 - other.bounds.center;
                            n = n.sqrMagnitude < 1e-12f ? -ray.direction : n.normalized;
                        }
                        var otherRb = other.attachedRigidbody;
                        Vector3 otherVel = otherRb != null ? otherRb.velocity : Vector3.zero;
                        var toMine = new Collision
                        {
                            collider = other, rigidbody = otherRb, relativeVelocity = otherVel - rb.velocity,
                            contacts = new[] { new ContactPoint { point = p, normal = n, thisCollider = mine, otherCollider = other } }
                        };
                        var toOther = new Collision
                        {
                            collider = mine, rigidbody = rb, relativeVelocity = rb.velocity - otherVel,
                            contacts = new[] { new ContactPoint { point = p, normal = -n, thisCollider = other, otherCollider = mine } }
                        };
                        messages.Add(new KeyValuePair<GameObject, Collision>(rb.gameObject, toMine));
                        messages.Add(new KeyValuePair<GameObject, Collision>(otherRb != null ? otherRb.gameObject : other.gameObject, toOther));
                    }
                }
            }
            touching = now;

            foreach (var m in messages)
                if (m.Key != null)
                    m.Key.SendMessage("OnCollisionEnter", m.Value, SendMessageOptions.DontRequireReceiver);
        }

        static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y) { int t = x; x = y; y = t; }
            return ((long)x << 32) | (uint)y;
        }

        // Colliders of one rigidbody, or where one sits in the other's hierarchy, do not collide.
        static bool SameBody(Collider a, Collider b)
        {
            var ra = a.attachedRigidbody;
            if (ra != null && ra == b.attachedRigidbody) return true;
            return IsUnder(a.transform, b.transform) || IsUnder(b.transform, a.transform);
        }

        static bool IsUnder(Transform t, Transform ancestor)
        {
            for (; t != null; t = t.parent)
                if (t == ancestor) return true;
            return false;
        }

        internal static bool CastSphere(Ray ray, float radius, float maxDistance, Vector3 center, float sphereRadius,
            out float distance, out Vector3 point, out Vector3 normal)
        {
            distance = 0f; point = normal = Vector3.zero;
            float R = sphereRadius + radius;
            Vector3 oc = ray.origin - center, d = ray.direction;
            float b = Vector3.Dot(oc, d), c = oc.sqrMagnitude - R * R;
            if (c <= 0f) return Overlap(ray, radius, out normal);
            float disc = b * b - c;
            if (disc < 0f) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f || t > maxDistance) return false;
            normal = (ray.GetPoint(t) - center).normalized;
            point = center + normal * sphereRadius;
            distance = t;
            return true;
        }

        // Ray against a box (center, rotation, half extents) grown by radius.
        internal static bool CastBox(Ray ray, float radius, float maxDistance, Vector3 center, Quaternion rotation, Vector3 half,
            out float distance, out Vector3 point, out Vector3 normal)
        {
            distance = 0f; point = normal = Vector3.zero;
            Quaternion inv = Quaternion.Inverse(rotation);
            Vector3 o = inv * (ray.origin - center), d = inv * ray.direction;
            Vector3 h = half + Vector3.one * radius;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1; float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (Math.Abs(o[i]) > h[i]) return false;
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
                if (near > tMin) { tMin = near; axis = i; sign = d[i] > 0f ? -1f : 1f; }
                if (far < tMax) tMax = far;
                if (tMin > tMax) return false;
            }
            if (tMax < 0f) return false;
            if (tMin <= 0f || axis < 0) return Overlap(ray, radius, out normal);
            if (tMin > maxDistance) return false;
            var n = Vector3.zero;
            n[axis] = sign;
            normal = rotation * n;
            distance = tMin;
            point = ray.GetPoint(tMin) - normal * radius;
            return true;
        }

        // A start inside the shape: a plain ray misses, a sphere cast reports an initial overlap like Unity.
        static bool Overlap(Ray ray, float radius, out Vector3 normal)
        {
            normal = radius > 0f ? -ray.direction : Vector3.zero;
            return radius > 0f;
        }

        internal static Vector3 ClampToBox(Vector3 p, Vector3 center, Quaternion rotation, Vector3 half)
        {
            Vector3 l = Quaternion.Inverse(rotation) * (p - center);
            l = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
            return center + rotation * l;
        }
    }
}
