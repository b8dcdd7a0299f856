// Stand-in for Unity's UnityEngine.Texture / Texture2D (and TextureFormat, TextureWrapMode): real RGBA pixels with a box-filtered mipmap chain, row 0 at the bottom; PNG/JPG through StbImageSharp / StbImageWriteSharp.
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    /// <summary>
    /// Only Repeat and Clamp exist here; Unity also has Mirror and MirrorOnce.
    /// </summary>
    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public class Texture : Object
    {
        public virtual int width { get { return 0; } }
        public virtual int height { get { return 0; } }
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        // Unity fills a new texture with this grey.
        static readonly Color32 InitialFill = new Color32(205, 205, 205, 205);

        int m_Width, m_Height;
        bool m_MipChain;
        TextureFormat m_Format;
        Color32[][] m_Mips;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Format = format;
            m_MipChain = mipmap;
            Allocate(width, height);
            for (int level = 0; level < m_Mips.Length; level++)
                for (int i = 0; i < m_Mips[level].Length; i++) m_Mips[level][i] = Stored(InitialFill);
        }

        public override int width { get { return m_Width; } }
        public override int height { get { return m_Height; } }
        public int mipmapCount { get { return m_Mips.Length; } }

        void Allocate(int w, int h)
        {
            if (w < 1 || h < 1) throw new ArgumentException("Texture has out of range width / height");
            m_Width = w;
            m_Height = h;
            int count = 1;
            if (m_MipChain)
            {
                int largest = Math.Max(w, h);
                while (largest > 1) { largest >>= 1; count++; }
            }
            m_Mips = new Color32[count][];
            for (int level = 0; level < count; level++)
                m_Mips[level] = new Color32[MipWidth(level) * MipHeight(level)];
        }

        int MipWidth(int level) { return Math.Max(1, m_Width >> level); }
        int MipHeight(int level) { return Math.Max(1, m_Height >> level); }

        Color32 Stored(Color32 c)
        {
            if (m_Format == TextureFormat.RGB24) c.a = 255;
            return c;
        }

        Color32[] Level(int miplevel)
        {
            if (miplevel < 0 || miplevel >= m_Mips.Length) throw new ArgumentException("Invalid mip level " + miplevel + " for texture " + name);
            return m_Mips[miplevel];
        }

        // ---- pixels ----
        public Color[] GetPixels(int miplevel)
        {
            Color32[] src = Level(miplevel);
            Color[] result = new Color[src.Length];
            for (int i = 0; i < src.Length; i++) result[i] = src[i];
            return result;
        }

        public Color32[] GetPixels32() { return GetPixels32(0); }
        public Color32[] GetPixels32(int miplevel) { return (Color32[])Level(miplevel).Clone(); }

        public void SetPixels(Color[] colors) { SetPixels(colors, 0); }
        public void SetPixels(Color[] colors, int miplevel)
        {
            Color32[] dst = Level(miplevel);
            if (colors == null || colors.Length < dst.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < dst.Length; i++) dst[i] = Stored(colors[i]);
        }

        public void SetPixels32(Color32[] colors) { SetPixels32(colors, 0); }
        public void SetPixels32(Color32[] colors, int miplevel)
        {
            Color32[] dst = Level(miplevel);
            if (colors == null || colors.Length < dst.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < dst.Length; i++) dst[i] = Stored(colors[i]);
        }

        int Wrap(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Clamp) return Math.Min(Math.Max(v, 0), size - 1);
            v %= size;
            return v < 0 ? v + size : v;
        }

        public Color GetPixel(int x, int y) { return m_Mips[0][Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)]; }

        // Bilinear sample of mip 0 at normalized coordinates; pixel centres at (i + 0.5) / size.
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color c00 = GetPixel(x0, y0), c10 = GetPixel(x0 + 1, y0), c01 = GetPixel(x0, y0 + 1), c11 = GetPixel(x0 + 1, y0 + 1);
            return Color.LerpUnclamped(Color.LerpUnclamped(c00, c10, tx), Color.LerpUnclamped(c01, c11, tx), ty);
        }

        // ---- size and upload ----

        public void Apply() { Apply(true, false); }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
            // makeNoLongerReadable is ignored here, so the pixels stay readable, unlike Unity,
            // where reading them after such an Apply fails.
            if (updateMipmaps) RebuildMips();
        }

        // Each level is a 2x2 box filter of the level above.
        void RebuildMips()
        {
            for (int level = 1; level < m_Mips.Length; level++)
            {
                Color32[] src = m_Mips[level - 1], dst = m_Mips[level];
                int sw = MipWidth(level - 1), sh = MipHeight(level - 1), dw = MipWidth(level), dh = MipHeight(level);
                for (int y = 0; y < dh; y++)
                {
                    int y0 = Math.Min(y * 2, sh - 1), y1 = Math.Min(y * 2 + 1, sh - 1);
                    for (int x = 0; x < dw; x++)
                    {
                        int x0 = Math.Min(x * 2, sw - 1), x1 = Math.Min(x * 2 + 1, sw - 1);
                        Color32 a = src[y0 * sw + x0], b = src[y0 * sw + x1], c = src[y1 * sw + x0], d = src[y1 * sw + x1];
                        dst[y * dw + x] = new Color32(
                            (byte)((a.r + b.r + c.r + d.r + 2) / 4), (byte)((a.g + b.g + c.g + d.g + 2) / 4),
                            (byte)((a.b + b.b + c.b + d.b + 2) / 4), (byte)((a.a + b.a + c.a + d.a + 2) / 4));
                    }
                }
            }
        }

        // Copies a rectangle of the active render target (RenderTexture.active, or the screen) to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture target = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, sw = (int)source.width, sh = (int)source.height;
            for (int y = 0; y < sh; y++)
            {
                int dy = destY + y;
                if (dy < 0 || dy >= m_Height) continue;
                for (int x = 0; x < sw; x++)
                {
                    int dx = destX + x;
                    if (dx < 0 || dx >= m_Width) continue;
                    // With no active RenderTexture this stub gives opaque black, unlike Unity,
                    // which reads the screen's pixels.
                    Color32 c = target != null ? target.PixelAt(sx + x, sy + y) : new Color32(0, 0, 0, 255);
                    m_Mips[0][dy * m_Width + dx] = Stored(c);
                }
            }
            if (recalculateMipMaps) RebuildMips();
        }

        // ---- codecs ----
        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image == null || image.Width < 1 || image.Height < 1) return false;
            bool jpeg = data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8;
            m_Format = jpeg ? TextureFormat.RGB24 : TextureFormat.ARGB32;
            Allocate(image.Width, image.Height);
            Color32[] dst = m_Mips[0];
            byte[] bytes = image.Data;
            for (int y = 0; y < m_Height; y++)
            {
                int srcRow = (m_Height - 1 - y) * m_Width * 4;   // stb gives the top row first
                for (int x = 0; x < m_Width; x++)
                {
                    int s = srcRow + x * 4;
                    dst[y * m_Width + x] = Stored(new Color32(bytes[s], bytes[s + 1], bytes[s + 2], bytes[s + 3]));
                }
            }
            RebuildMips();
            return true;
        }

        byte[] TopDownBytes(bool alpha)
        {
            int comps = alpha ? 4 : 3;
            byte[] data = new byte[m_Width * m_Height * comps];
            Color32[] src = m_Mips[0];
            for (int y = 0; y < m_Height; y++)
            {
                int row = (m_Height - 1 - y) * m_Width * comps;
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = src[y * m_Width + x];
                    int d = row + x * comps;
                    data[d] = c.r; data[d + 1] = c.g; data[d + 2] = c.b;
                    if (alpha) data[d + 3] = c.a;
                }
            }
            return data;
        }

        public byte[] EncodeToPNG()
        {
            bool alpha = m_Format != TextureFormat.RGB24;
            using (MemoryStream stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(TopDownBytes(alpha), m_Width, m_Height,
                    alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, stream);
                return stream.ToArray();
            }
        }

        public byte[] EncodeToJPG() { return EncodeToJPG(75); }
        public byte[] EncodeToJPG(int quality)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(TopDownBytes(false), m_Width, m_Height,
                    StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, Math.Min(100, Math.Max(1, quality)));
                return stream.ToArray();
            }
        }

        // Instantiate(texture) copies the pixels.
        internal override Object CloneAsset()
        {
            Texture2D copy = (Texture2D)base.CloneAsset();
            copy.m_Mips = new Color32[m_Mips.Length][];
            for (int i = 0; i < m_Mips.Length; i++) copy.m_Mips[i] = (Color32[])m_Mips[i].Clone();
            return copy;
        }
    }
}
