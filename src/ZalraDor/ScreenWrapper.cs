using UnityEngine;

namespace ZalraDor
{
    /// <summary>
    /// Reaches UnityEngine.Screen through IScreenWrapper.
    /// </summary>
    public class ScreenWrapper : IScreenWrapper
    {
        public ScreenWrapper() { }

        public int Height
        {
            get { return Screen.height; }
        }

        /// <summary>
        /// How long the screen stays on without input (SleepTimeout.NeverSleep or SleepTimeout.SystemSetting).
        /// </summary>
        public int SleepTimeout
        {
            get { return Screen.sleepTimeout; }
            set { Screen.sleepTimeout = value; }
        }

        public int Width
        {
            get { return Screen.width; }
        }
    }
}
