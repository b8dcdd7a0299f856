// Stand-in for Unity's UnityEngine.RenderTexture: a render target of a given size whose pixels hold what the last Camera.Render cleared them to (nothing is drawn).
using System;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        int m_Width, m_Height;
        Color32[] m_Pixels;

        public static RenderTexture active { get; set; }

        public override int width { get { return m_Width; } }
        public override int height { get { return m_Height; } }

        void EnsureCreated()
        {
            if (m_Pixels == null) m_Pixels = new Color32[Math.Max(1, m_Width) * Math.Max(1, m_Height)];
        }

        internal void Clear(Color32 colour)
        {
            EnsureCreated();
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = colour;
        }

        internal Color32 PixelAt(int x, int y)
        {
            if (m_Pixels == null || x < 0 || y < 0 || x >= m_Width || y >= m_Height) return new Color32(0, 0, 0, 0);
            return m_Pixels[y * m_Width + x];
        }
    }
}
