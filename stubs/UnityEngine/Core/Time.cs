// Stand-in for Unity's UnityEngine.Time: simulated time advancing a fixed step per frame; realtimeSinceStartup is real time.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch s_Real = Stopwatch.StartNew();
        static float s_Time;
        static float s_UnscaledTime;
        static int s_FrameCount;
        static float s_TimeScale = 1f;

        public static float time { get { return s_Time; } }
        public static float timeSinceLevelLoad { get { return s_Time; } }
        public static float unscaledTime { get { return s_UnscaledTime; } }
        public static float deltaTime { get { return PlayerLoop.FrameSeconds * s_TimeScale; } }
        public static float unscaledDeltaTime { get { return PlayerLoop.FrameSeconds; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value; } }
        public static int frameCount { get { return s_FrameCount; } }
        public static float realtimeSinceStartup { get { return (float)s_Real.Elapsed.TotalSeconds; } }

        internal static void BeginFrame() { s_FrameCount++; }
        internal static void Advance(float seconds)
        {
            s_UnscaledTime += seconds;
            s_Time += seconds * s_TimeScale;
        }
        internal static void ResetState()
        {
            s_Time = 0f;
            s_UnscaledTime = 0f;
            s_FrameCount = 0;
            s_TimeScale = 1f;
        }
    }
}
