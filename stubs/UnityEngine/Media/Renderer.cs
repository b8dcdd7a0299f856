// Stand-in for Unity's UnityEngine.Renderer and MeshRenderer: holds its materials (with Unity's per-renderer instancing on .material / .materials reads), shadow flags and enabled; bounds and isVisible come from the mesh and the enabled cameras; nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        bool[] m_Instanced = new bool[0];   // slot holds this renderer's own copy

        public bool enabled { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetSlot0(value, false); }
        }

        // Reading gives this renderer's own copy of the material (made on first read), as Unity does.
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) return null;
                Instance(0);
                return m_Materials[0];
            }
            set { SetSlot0(value, false); }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Instance(i);
                return (Material[])m_Materials.Clone();
            }
            set { SetAll(value); }
        }

        void SetSlot0(Material value, bool instanced)
        {
            if (m_Materials.Length == 0) { m_Materials = new Material[1]; m_Instanced = new bool[1]; }
            m_Materials[0] = value;
            m_Instanced[0] = instanced;
        }

        void SetAll(Material[] value)
        {
            m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
            m_Instanced = new bool[m_Materials.Length];
        }

        void Instance(int i)
        {
            if (m_Instanced[i] || m_Materials[i] == null) return;
            Material copy = new Material(m_Materials[i]);
            copy.name = m_Materials[i].name + " (Instance)";
            m_Materials[i] = copy;
            m_Instanced[i] = true;
        }

        // World-space box around the mesh of this GameObject's MeshFilter.
        public Bounds bounds
        {
            get
            {
                MeshFilter mf = gameObject.GetComponent<MeshFilter>();
                Mesh mesh = mf != null ? mf.sharedMesh : null;
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                return Physics.TransformBounds(mesh.bounds, transform.localToWorldMatrix);
            }
        }

        // Rendered by some enabled camera: enabled, active, with a mesh inside a camera's view.
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                MeshFilter mf = gameObject.GetComponent<MeshFilter>();
                if (mf == null || mf.sharedMesh == null) return false;
                Bounds b = bounds;
                foreach (Camera camera in Camera.allCameras)
                    if (camera.Sees(b)) return true;
                return false;
            }
        }

        internal override void OnCloned(Component source, Func<object, object> remap)
        {
            m_Instanced = new bool[m_Materials.Length];
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
