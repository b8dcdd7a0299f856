// Stand-in for Unity's UnityEngine.Collider, BoxCollider, SphereCollider and MeshCollider: shapes in the GameObject's local space that Physics intersects (a mesh collider uses its mesh's bounds).
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        // World-space box around the shape.
        public Bounds bounds { get { return Physics.TransformBounds(LocalBox(), transform.localToWorldMatrix); } }

        internal virtual Bounds LocalBox() { return new Bounds(Vector3.zero, Vector3.zero); }

        // Nearest entry of the ray into the shape (rays starting inside do not hit, as in Unity).
        internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            return Physics.IntersectBox(LocalBox(), transform.localToWorldMatrix, ray, out distance, out normal);
        }

        internal virtual bool Overlaps(Vector3 centre, float radius)
        {
            return Physics.BoxOverlapsSphere(LocalBox(), transform.localToWorldMatrix, centre, radius);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds LocalBox() { return new Bounds(center, size); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Bounds LocalBox() { return new Bounds(center, Vector3.one * (radius * 2f)); }

        Vector3 WorldCentre() { return transform.TransformPoint(center); }
        float WorldRadius()
        {
            Vector3 s = transform.lossyScale;
            return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }

        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 c = WorldCentre();
            float r = WorldRadius();
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
            if (q <= 0f) return false;   // origin inside
            float disc = b * b - q;
            if (disc < 0f) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f) return false;
            distance = t;
            normal = (ray.GetPoint(t) - c).normalized;
            return true;
        }

        internal override bool Overlaps(Vector3 centre, float r)
        {
            float sum = WorldRadius() + r;
            return (WorldCentre() - centre).sqrMagnitude <= sum * sum;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override Bounds LocalBox() { return sharedMesh != null ? sharedMesh.bounds : base.LocalBox(); }

        /// <summary>
        /// Unity tests a ray or sphere against the mesh's triangles, but here the box of
        /// sharedMesh.bounds is tested, so hits and overlaps can appear in empty parts of that box
        /// where Unity would find none.
        /// </summary>
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return sharedMesh != null && base.Intersect(ray, out distance, out normal);
        }

        internal override bool Overlaps(Vector3 centre, float radius) { return sharedMesh != null && base.Overlaps(centre, radius); }
    }
}
