// Stand-in for Unity's UnityEngine.Camera: a perspective camera with Unity's projection maths for screen/viewport/world conversions; Render clears its target to the background colour (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The projection here is always perspective, unlike Unity's Camera, whose orthographic
    /// property switches it to an orthographic projection.
    /// </summary>
    public class Camera : Behaviour
    {
        float? m_Aspect;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public RenderTexture targetTexture { get; set; }
        // Normalized viewport rectangle on the target.
        internal Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        internal Color backgroundColor { get; set; } = new Color(0.192157f, 0.3019608f, 0.4745098f, 0.0196078f);

        // The first enabled camera in an active GameObject tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Every enabled camera in an active GameObject.
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> result = new List<Camera>();
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled) result.Add(c);
                return result.ToArray();
            }
        }

        float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public Rect pixelRect
        {
            get
            {
                Rect r = rect;
                float w = TargetWidth, h = TargetHeight;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
        }

        public float aspect
        {
            get
            {
                if (m_Aspect.HasValue) return m_Aspect.Value;
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set { m_Aspect = value; }
        }

        // Half sizes of the view at distance 1.
        void HalfExtents(out float halfWidth, out float halfHeight)
        {
            halfHeight = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            halfWidth = halfHeight * aspect;
        }

        // Camera space as Unity's Transform sees it: +z forward, no scale.
        Vector3 ToCameraSpace(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        Vector3 FromCameraSpace(Vector3 local) { return transform.position + transform.rotation * local; }

        // ---- world <-> viewport <-> screen ----
        internal Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = ToCameraSpace(position);
            float hw, hh;
            HalfExtents(out hw, out hh);
            float div = local.z;
            return new Vector3((local.x / (div * hw) + 1f) * 0.5f, (local.y / (div * hh) + 1f) * 0.5f, local.z);
        }

        internal Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hw, hh;
            HalfExtents(out hw, out hh);
            float scale = position.z;
            Vector3 local = new Vector3((position.x * 2f - 1f) * hw * scale, (position.y * 2f - 1f) * hh * scale, position.z);
            return FromCameraSpace(local);
        }

        internal Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        internal Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        // A ray from the near plane through the point (screen z is ignored).
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 start = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(start, start - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        // Whether a world box lies at least partly inside the view volume.
        internal bool Sees(Bounds b)
        {
            float hw, hh;
            HalfExtents(out hw, out hh);
            Vector3 mn = b.min, mx = b.max;
            Vector3[] corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
                corners[i] = ToCameraSpace(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z));
            for (int plane = 0; plane < 6; plane++)
            {
                bool allOutside = true;
                foreach (Vector3 c in corners)
                {
                    float reachX = c.z * hw, reachY = c.z * hh;
                    bool inside;
                    switch (plane)
                    {
                        case 0: inside = c.x >= -reachX; break;
                        case 1: inside = c.x <= reachX; break;
                        case 2: inside = c.y >= -reachY; break;
                        case 3: inside = c.y <= reachY; break;
                        case 4: inside = c.z >= nearClipPlane; break;
                        default: inside = c.z <= farClipPlane; break;
                    }
                    if (inside) { allOutside = false; break; }
                }
                if (allOutside) return false;
            }
            return true;
        }

        // Nothing is drawn: the target (a RenderTexture) is cleared to the background colour.
        public void Render()
        {
            // With no targetTexture this does nothing at all, where Unity's Render would draw to
            // the screen.
            if (targetTexture != null) targetTexture.Clear(backgroundColor);
        }
    }
}
