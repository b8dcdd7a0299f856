// Stand-in for Unity's UnityEngine.Application: the phone's paths (from the settings), isEditor false, OpenURL recorded, log callbacks, levels.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Application, with static state that ResetState clears; isEditor is always
    /// false and ExternalEval does nothing, whereas Unity reports true in the editor and runs the
    /// script in the hosting web page.
    /// </summary>
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static LogCallback s_RegisteredCallback;

        // The URLs passed to OpenURL, oldest first.
        public static readonly List<string> OpenedURLs = new List<string>();

        public static event LogCallback logMessageReceived;

        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                string dir = StandInSettings.DataDir;
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static string temporaryCachePath
        {
            get
            {
                string dir = StandInSettings.CacheDir;
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        public static void ExternalEval(string script) { }

        // Unity 4: one handler, replaced by each call.
        public static void RegisterLogCallback(LogCallback handler) { s_RegisteredCallback = handler; }

        internal static void DispatchLog(string condition, string stackTrace, LogType type)
        {
            LogCallback registered = s_RegisteredCallback;
            if (registered != null) registered(condition, stackTrace, type);
            LogCallback ev = logMessageReceived;
            if (ev != null) ev(condition, stackTrace, type);
        }

        public static void LoadLevel(int index) { PlayerLoop.RequestLevel(index.ToString()); }
        public static void LoadLevel(string name) { PlayerLoop.RequestLevel(name); }
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            AsyncOperation op = new AsyncOperation(false);
            PlayerLoop.RequestLevel(levelName, op);
            return op;
        }

        internal static void ResetState()
        {
            s_RegisteredCallback = null;
            logMessageReceived = null;
            OpenedURLs.Clear();
            targetFrameRate = -1;
        }
    }
}
