// Stand-in for Unity's UnityEngine.Physics and RaycastHit: rays and spheres against the enabled colliders of active GameObjects (box, sphere, mesh bounds) in world space, filtered by layer mask, nearest first.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        /// <summary>
        /// This is always the collider's own Transform; Unity gives the Transform of the attached
        /// Rigidbody when there is one, and this stub does not look for one.
        /// </summary>
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int AllLayers = -1;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in LiveColliders(layerMask))
            {
                float d;
                Vector3 n;
                if (c.Intersect(ray, out d, out n) && d <= maxDistance)
                    hits.Add(new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = c });
            }
            // Unity leaves the order of RaycastAll results undefined, but here they are sorted
            // nearest first, so code that depends on this order works only with this stub.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in LiveColliders(layerMask))
                if (c.Overlaps(position, radius)) result.Add(c);
            // Unity's OverlapSphere returns colliders in no defined order, but here they are
            // sorted by how close each collider's world bounds come to the centre.
            result.Sort((a, b) => (a.bounds.ClosestPoint(position) - position).sqrMagnitude.CompareTo((b.bounds.ClosestPoint(position) - position).sqrMagnitude));
            return result.ToArray();
        }

        static IEnumerable<Collider> LiveColliders(int layerMask)
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
        }

        // ---- shared geometry ----
        internal static Bounds TransformBounds(Bounds local, Matrix4x4 m)
        {
            Vector3 mn = local.min, mx = local.max;
            Bounds result = new Bounds(m.MultiplyPoint3x4(mn), Vector3.zero);
            for (int i = 1; i < 8; i++)
                result.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
            return result;
        }

        // The ray is taken into the box's local space; the distance and normal are given back in world space.
        internal static bool IntersectBox(Bounds local, Matrix4x4 localToWorld, Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Matrix4x4 toLocal = localToWorld.inverse;
            Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
            Vector3 d = toLocal.MultiplyVector(ray.direction);
            if (local.Contains(o) || d.sqrMagnitude == 0f) return false;
            Vector3 mn = local.min, mx = local.max;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = 0;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < mn[i] || o[i] > mx[i]) return false;
                    continue;
                }
                float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
                float s = -1f;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmin < 0f) return false;
            Vector3 localHit = o + d * tmin;
            distance = (localToWorld.MultiplyPoint3x4(localHit) - ray.origin).magnitude;
            Vector3 localNormal = Vector3.zero;
            localNormal[axis] = sign;
            normal = localToWorld.inverse.transpose.MultiplyVector(localNormal).normalized;
            return true;
        }

        internal static bool BoxOverlapsSphere(Bounds local, Matrix4x4 localToWorld, Vector3 centre, float radius)
        {
            Vector3 localCentre = localToWorld.inverse.MultiplyPoint3x4(centre);
            Vector3 closest = localToWorld.MultiplyPoint3x4(local.ClosestPoint(localCentre));
            return (closest - centre).sqrMagnitude <= radius * radius;
        }
    }
}
