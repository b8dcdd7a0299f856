// Settings of the Unity engine stand-in (not a Unity type): the environment variables, read here and nowhere else.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class StandInSettings
    {
        // VTT_DATA_DIR: Application.persistentDataPath (default ./data under the working directory).
        public static string DataDir { get { return Path.GetFullPath(Get("VTT_DATA_DIR", Path.Combine(Directory.GetCurrentDirectory(), "data"))); } }
        // Application.temporaryCachePath: a folder inside the data folder.
        public static string CacheDir { get { return Path.Combine(DataDir, "cache"); } }
        // VTT_SCREEN_WIDTH / VTT_SCREEN_HEIGHT / VTT_SCREEN_DPI (default 1280 x 800 at 160 dpi).
        public static int ScreenWidth { get { return GetInt("VTT_SCREEN_WIDTH", 1280); } }
        public static int ScreenHeight { get { return GetInt("VTT_SCREEN_HEIGHT", 800); } }
        public static float ScreenDpi { get { return GetFloat("VTT_SCREEN_DPI", 160f); } }
        // VTT_RESOURCES_DIR: the folder Resources.Load reads (default ./Resources under the working directory).
        public static string ResourcesDir { get { return Path.GetFullPath(Get("VTT_RESOURCES_DIR", Path.Combine(Directory.GetCurrentDirectory(), "Resources"))); } }
        // VTT_SIGNIN_URL: the sign-in stand-in the device's Google sign-in bridge asks (default http://127.0.0.1:8080).
        public static string SignInUrl { get { return Get("VTT_SIGNIN_URL", "http://127.0.0.1:8080").TrimEnd('/'); } }

        static string Get(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }
        static int GetInt(string name, int fallback)
        {
            int v;
            return int.TryParse(Environment.GetEnvironmentVariable(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : fallback;
        }
        static float GetFloat(string name, float fallback)
        {
            float v;
            return float.TryParse(Environment.GetEnvironmentVariable(name), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : fallback;
        }
    }
}
