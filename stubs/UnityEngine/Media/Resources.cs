// Stand-in for Unity's UnityEngine.Resources and TextAsset: assets are files in the resources folder (StandInSettings.ResourcesDir) named by path without extension; images become Texture2D, text files TextAsset; a missing texture is a blank grey placeholder named as asked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
    }

    public static class Resources
    {
        static readonly string[] TextureExtensions = { ".png", ".jpg", ".jpeg" };
        static readonly string[] TextExtensions = { ".txt", ".json", ".xml", ".bytes", ".html", ".htm", ".csv", ".js" };
        const int PlaceholderSize = 64;

        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Object asset;
            if (!s_Loaded.TryGetValue(path, out asset) || asset == null)
            {
                asset = LoadFile(path);
                // A texture that is not found gives a 64-pixel grey placeholder here, unlike
                // Unity, where Resources.Load returns null for a path it cannot find.
                if (asset == null && systemTypeInstance.IsAssignableFrom(typeof(Texture2D))) asset = Placeholder(path);
                if (asset == null) return null;
                s_Loaded[path] = asset;
            }
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        // Forgets the loaded assets; later loads read the files again.
        public static AsyncOperation UnloadUnusedAssets()
        {
            // Clearing the cache makes later loads return new objects even for assets that are
            // still referenced, unlike Unity, which keeps referenced assets loaded.
            s_Loaded.Clear();
            return new AsyncOperation(true);
        }

        static Object LoadFile(string path)
        {
            string basePath = Path.Combine(StandInSettings.ResourcesDir, path);
            string name = Path.GetFileName(path);
            foreach (string ext in TextureExtensions)
                if (File.Exists(basePath + ext))
                {
                    Texture2D t = new Texture2D(2, 2);
                    if (!t.LoadImage(File.ReadAllBytes(basePath + ext))) continue;
                    t.name = name;
                    return t;
                }
            foreach (string ext in TextExtensions)
                if (File.Exists(basePath + ext))
                {
                    TextAsset a = new TextAsset(File.ReadAllBytes(basePath + ext));
                    a.name = name;
                    return a;
                }
            return null;
        }

        static Texture2D Placeholder(string path)
        {
            Texture2D t = new Texture2D(PlaceholderSize, PlaceholderSize);
            Color[] grey = new Color[PlaceholderSize * PlaceholderSize];
            for (int i = 0; i < grey.Length; i++) grey[i] = Color.grey;
            t.SetPixels(grey);
            t.Apply();
            t.name = Path.GetFileName(path);
            return t;
        }

        internal static void ResetState() { s_Loaded.Clear(); }
    }
}
