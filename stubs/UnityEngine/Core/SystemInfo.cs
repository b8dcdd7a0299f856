// Stand-in for Unity's UnityEngine.SystemInfo: the fixed figures of a mid-range Android phone; a device id kept in the data folder.
using System;
using System.IO;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static string s_DeviceId;

        public static int systemMemorySize { get { return 2048; } }
        public static int graphicsMemorySize { get { return 512; } }

        // One id per data folder (so two game processes with their own folders are two devices), kept across runs.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_DeviceId != null) return s_DeviceId;
                string file = Path.Combine(Application.persistentDataPath, "device-id.txt");
                if (File.Exists(file)) s_DeviceId = File.ReadAllText(file).Trim();
                if (string.IsNullOrEmpty(s_DeviceId))
                {
                    s_DeviceId = Guid.NewGuid().ToString("N");
                    File.WriteAllText(file, s_DeviceId);
                }
                return s_DeviceId;
            }
        }

        internal static void ResetState() { s_DeviceId = null; }
    }
}
