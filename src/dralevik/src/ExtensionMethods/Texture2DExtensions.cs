/*
 * Writes a texture as PNG to a path; FileMode.Create replaces any file already there.
 */
using System.IO;
using UnityEngine;

namespace DraleVik.ExtensionMethods
{
    public static class Texture2DExtensions
    {
        public static void SaveToPath(this Texture2D texture, string path)
        {
            var bytes = texture.EncodeToPNG();
            var file = File.Open(path, FileMode.Create);
            var writer = new BinaryWriter(file);
            writer.Write(bytes);
            file.Close();
        }
    }
}
