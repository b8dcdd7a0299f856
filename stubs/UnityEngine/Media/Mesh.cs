// Stand-in for Unity's UnityEngine.Mesh, CombineInstance and MeshFilter: a mesh holds its vertex data and sub-mesh triangle lists (copies in and out, as Unity does), bounds are computed, CombineMeshes really concatenates; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
        Vector4[] m_Tangents = new Vector4[0];
        List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        Bounds m_Bounds;

        public Mesh() { }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        public Vector3[] vertices
        {
            get { return Copy(m_Vertices); }
            set { m_Vertices = Copy(value); RecalculateBounds(); }
        }
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_UV); } set { m_UV = Copy(value); } }
        public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }

        // All sub-meshes' triangles, one after another; setting makes a single sub-mesh.
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] sub in m_SubMeshes) all.AddRange(sub);
                return all.ToArray();
            }
            set
            {
                CheckIndices(value);
                // Bounds are not recalculated here, unlike Unity, which recalculates them when
                // triangles are assigned; mesh.bounds keeps whatever the last vertices assignment,
                // RecalculateBounds or CombineMeshes produced.
                m_SubMeshes = new List<int[]> { Copy(value) };
            }
        }

        public int subMeshCount
        {
            get { return m_SubMeshes.Count; }
            set
            {
                if (value < 1) value = 1;
                while (m_SubMeshes.Count > value) m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
                while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]);
            }
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count) throw new IndexOutOfRangeException("Failed setting triangles. Submesh index is out of bounds.");
            CheckIndices(triangles);
            // As with the triangles setter, bounds are left as they are, whereas Unity's
            // SetTriangles recalculates them by default.
            m_SubMeshes[submesh] = Copy(triangles);
        }

        void CheckIndices(int[] indices)
        {
            if (indices == null) return;
            if (indices.Length % 3 != 0) throw new ArgumentException("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
            foreach (int i in indices)
                if (i < 0 || i >= m_Vertices.Length) throw new ArgumentException("Failed setting triangles. Some indices are referencing out of bounds vertices.");
        }

        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }

        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<Vector4> tans = new List<Vector4>();
            List<int[]> subs = new List<int[]>();
            List<int> merged = new List<int>();
            bool allNormals = true, allUV = true, allTangents = true;
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int baseIndex = verts.Count;
                Matrix4x4 t = useMatrices ? ci.transform : Matrix4x4.identity;
                foreach (Vector3 v in m.m_Vertices) verts.Add(t.MultiplyPoint3x4(v));
                allNormals &= m.m_Normals.Length == m.m_Vertices.Length;
                allUV &= m.m_UV.Length == m.m_Vertices.Length;
                allTangents &= m.m_Tangents.Length == m.m_Vertices.Length;
                foreach (Vector3 n in m.m_Normals) norms.Add(t.MultiplyVector(n).normalized);
                uvs.AddRange(m.m_UV);
                foreach (Vector4 tg in m.m_Tangents)
                {
                    Vector3 d = t.MultiplyVector(new Vector3(tg.x, tg.y, tg.z)).normalized;
                    tans.Add(new Vector4(d.x, d.y, d.z, tg.w));
                }
                int subIndex = Math.Min(Math.Max(ci.subMeshIndex, 0), m.m_SubMeshes.Count - 1);
                int[] src = m.m_SubMeshes[subIndex];
                int[] shifted = new int[src.Length];
                for (int i = 0; i < src.Length; i++) shifted[i] = src[i] + baseIndex;
                if (mergeSubMeshes) merged.AddRange(shifted); else subs.Add(shifted);
            }
            m_Vertices = verts.ToArray();
            m_Normals = allNormals ? norms.ToArray() : new Vector3[0];
            m_UV = allUV ? uvs.ToArray() : new Vector2[0];
            m_Tangents = allTangents ? tans.ToArray() : new Vector4[0];
            if (mergeSubMeshes) subs = new List<int[]> { merged.ToArray() };
            if (subs.Count == 0) subs.Add(new int[0]);
            m_SubMeshes = subs;
            RecalculateBounds();
        }

        // Instantiate(mesh) and MeshFilter.mesh copy the data.
        internal override Object CloneAsset()
        {
            Mesh copy = (Mesh)base.CloneAsset();
            copy.m_Vertices = Copy(m_Vertices);
            copy.m_Normals = Copy(m_Normals);
            copy.m_UV = Copy(m_UV);
            copy.m_Tangents = Copy(m_Tangents);
            copy.m_SubMeshes = new List<int[]>();
            foreach (int[] sub in m_SubMeshes) copy.m_SubMeshes.Add(Copy(sub));
            return copy;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_Owned;   // m_Mesh is this filter's own instance (assigned through .mesh or copied on first .mesh read)

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; m_Owned = false; }
        }

        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) { m_Mesh = new Mesh(); m_Owned = true; }
                else if (!m_Owned)
                {
                    Mesh copy = (Mesh)m_Mesh.CloneAsset();
                    copy.name = m_Mesh.name + " Instance";
                    m_Mesh = copy;
                    m_Owned = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Owned = true; }
        }

        // A clone shares the template's mesh until its own .mesh is read.
        internal override void OnCloned(Component source, Func<object, object> remap) { m_Owned = false; }
    }
}
