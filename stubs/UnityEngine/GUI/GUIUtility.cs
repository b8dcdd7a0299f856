// Stand-in for Unity's UnityEngine.GUIUtility: hot and keyboard controls and control IDs (numbered in call order within each OnGUI pass).
namespace UnityEngine
{
    public static class GUIUtility
    {
        private static int nextControlID = 1;

        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }

        public static int GetControlID(int hint, FocusType focus)
        {
            return nextControlID++;
        }

        internal static void BeginPass()
        {
            nextControlID = 1;
        }

        internal static void Reset()
        {
            hotControl = 0;
            keyboardControl = 0;
            nextControlID = 1;
        }
    }
}
