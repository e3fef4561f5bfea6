// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// Colliders, rigidbodies and ray queries. Rays are tested for real against sphere and box colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Finds ray and sphere-cast hits by testing every live, enabled, non-trigger collider on a
    /// masked layer and sorting the hits nearest first; only sphere and box colliders can ever be
    /// hit.
    /// </summary>
    public struct LayerMask
    {
        static readonly string[] s_names = new string[32];

        static LayerMask()
        {
            s_names[0] = "Default"; s_names[1] = "TransparentFX"; s_names[2] = "Ignore Raycast"; s_names[4] = "Water"; s_names[5] = "UI";
        }

        public int value { get; set; }

        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

        /// <summary>Names a user layer (8..31), as a project's tag manager would.</summary>
        internal static void Define(int layer, string name) { s_names[layer] = name; }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++) if (s_names[i] == layerName) return i;
            return -1;
        }

    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>Distance along the ray to this collider's surface, if the ray hits it.</summary>
        internal virtual bool Intersect(Ray ray, float radius, out float distance, out Vector3 normal)
        {
            distance = 0f; normal = Vector3.zero;
            return false;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }

        internal override bool Intersect(Ray ray, float extra, out float distance, out Vector3 normal)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))) + extra;
            Vector3 c = transform.TransformPoint(center);
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
            float disc = b * b - q;
            distance = 0f; normal = Vector3.zero;
            if (disc < 0f) return false;
            float sq = (float)Math.Sqrt(disc);
            float t = -b - sq;
            // A ray that starts inside the sphere hits its far side here, while Unity's raycasts
            // skip a collider the origin is inside.
            if (t < 0f) t = -b + sq;
            if (t < 0f) return false;
            distance = t;
            normal = (ray.GetPoint(t) - c).normalized;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }

        internal override bool Intersect(Ray ray, float extra, out float distance, out Vector3 normal)
        {
            // slab test in the box's local space
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 sc = transform.lossyScale;
            // Sphere casts grow the box by the radius on each axis, so it keeps square corners
            // that Unity's swept sphere would round off.
            Vector3 half = new Vector3(Math.Abs(size.x * sc.x) / 2f + extra, Math.Abs(size.y * sc.y) / 2f + extra, Math.Abs(size.z * sc.z) / 2f + extra);
            Vector3 o = inv * (ray.origin - transform.TransformPoint(center)), d = inv * ray.direction;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1E-9f)
                {
                    if (o[i] < -half[i] || o[i] > half[i]) { distance = 0f; normal = Vector3.zero; return false; }
                    continue;
                }
                float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
                float s = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                tmax = Math.Min(tmax, t2);
            }
            distance = 0f; normal = Vector3.zero;
            if (tmin > tmax || tmax < 0f) return false;
            // A ray that starts inside the box hits at distance 0 here, while Unity skips such a
            // collider.
            distance = tmin >= 0f ? tmin : 0f;
            Vector3 n = Vector3.zero;
            if (axis >= 0) n[axis] = sign;
            normal = transform.rotation * n;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public class Collision
    {
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    /// <summary>Holds a position and a sleep state; no simulation runs headless.</summary>
    public class Rigidbody : Component
    {
        bool m_sleeping;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Vector3 velocity { get; set; }
        public bool IsSleeping() { return m_sleeping; }
        public void Sleep() { m_sleeping = true; }
        public void WakeUp() { m_sleeping = false; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static List<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Object o in Headless.Engine.LiveObjects(typeof(Collider)))
            {
                Collider c = (Collider)o;
                // Triggers are always skipped here, whereas Unity's queries hit triggers by
                // default.
                if (!c.enabled || c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float d; Vector3 n;
                // For sphere casts the point is the sphere's centre at contact, not the touching
                // point Unity gives.
                if (c.Intersect(ray, radius, out d, out n) && d <= maxDistance)
                    hits.Add(new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = c });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = Cast(ray, 0f, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius) { return SphereCastAll(ray, radius, float.PositiveInfinity, DefaultRaycastLayers); }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
        {
            return Cast(ray, radius, maxDistance, layerMask).ToArray();
        }
    }
}
