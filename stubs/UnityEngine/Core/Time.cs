// Stand-in for Unity's UnityEngine.Time: simulated time advancing a fixed step per frame.
namespace UnityEngine
{
    public static class Time
    {
        static float s_Time;
        static int s_FrameCount;

        public static float time { get { return s_Time; } }
        /// <summary>
        /// The same fixed step every frame. Unity measures each frame's real duration.
        /// </summary>
        public static float deltaTime { get { return PlayerLoop.FrameSeconds; } }
        public static int frameCount { get { return s_FrameCount; } }

        internal static void BeginFrame() { s_FrameCount++; }
        internal static void Advance(float seconds)
        {
            s_Time += seconds;
        }
        internal static void ResetState()
        {
            s_Time = 0f;
            s_FrameCount = 0;
        }
    }
}
