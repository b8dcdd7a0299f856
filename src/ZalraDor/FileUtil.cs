using System;
using System.IO;

namespace ZalraDor
{
    /// <summary>
    /// Paths and file URLs as Unity uses them: '/' separators (which Resources.Load also needs) and "file://" URLs for WWW.
    /// </summary>
    public static class FileUtil
    {
        public const string FileProtocolPrefix = "file://";
        private const string ProtocolSeparator = "://";

        public static string AddFileProtocolPrefix(string path)
        {
            if (PathBeginsWithFileProtocol(path))
            {
                return path;
            }
            return FileProtocolPrefix + path;
        }

        /// <summary>
        /// Joins two parts of a path with a single '/'. An empty part leaves the other as it is.
        /// </summary>
        public static string Combine(string path1, string path2)
        {
            if (string.IsNullOrEmpty(path1))
            {
                return path2;
            }
            if (string.IsNullOrEmpty(path2))
            {
                return path1;
            }
            return path1.TrimEnd('/', '\\') + "/" + path2.TrimStart('/', '\\');
        }

        public static bool PathBeginsWithAnyProtocol(string path)
        {
            if (path == null)
            {
                return false;
            }
            int separator = path.IndexOf(ProtocolSeparator, StringComparison.Ordinal);
            if (separator <= 0)
            {
                return false;
            }
            for (int i = 0; i < separator; i++)
            {
                if (!char.IsLetterOrDigit(path[i]) && path[i] != '+' && path[i] != '-' && path[i] != '.')
                {
                    return false;
                }
            }
            return true;
        }

        public static bool PathBeginsWithFileProtocol(string path)
        {
            return path != null && path.StartsWith(FileProtocolPrefix, StringComparison.OrdinalIgnoreCase);
        }

        public static bool PathExtensionIsJPG(string path)
        {
            string extension = Path.GetExtension(path);
            return string.Equals(extension, ".jpg", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(extension, ".jpeg", StringComparison.OrdinalIgnoreCase);
        }

        public static string PathWithoutFileProtocolPrefix(string path)
        {
            if (PathBeginsWithFileProtocol(path))
            {
                return path.Substring(FileProtocolPrefix.Length);
            }
            return path;
        }

        /// <summary>
        /// Makes a file URL of a path handed over by the device (which may or may not be a URL already):
        /// surrounding white space and quotes removed, '\' separators made '/', and the "file://" prefix added when no protocol is present.
        /// </summary>
        public static string SanitisedURL(string path)
        {
            if (path == null)
            {
                return null;
            }
            string url = path.Trim().Trim('"').Replace('\\', '/');
            if (!PathBeginsWithAnyProtocol(url))
            {
                url = AddFileProtocolPrefix(url);
            }
            return url;
        }
    }
}
