// Stand-in for Unity's UnityEngine.Screen (and ScreenOrientation): a fixed-size screen from the settings.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3
    }

    public static class Screen
    {
        static int s_Width = -1, s_Height = -1;
        static float s_Dpi = -1f;

        /// <summary>
        /// Each value is read once from the settings and kept until ResetState. Unity's value
        /// follows the actual display and changes with orientation.
        /// </summary>
        public static int width { get { if (s_Width < 0) s_Width = StandInSettings.ScreenWidth; return s_Width; } }
        public static int height { get { if (s_Height < 0) s_Height = StandInSettings.ScreenHeight; return s_Height; } }
        public static float dpi { get { if (s_Dpi < 0f) s_Dpi = StandInSettings.ScreenDpi; return s_Dpi; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        internal static void ResetState()
        {
            s_Width = -1; s_Height = -1; s_Dpi = -1f;
            sleepTimeout = SleepTimeout.SystemSetting;
            orientation = ScreenOrientation.LandscapeLeft;
        }
    }
}
