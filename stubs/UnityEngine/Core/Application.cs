// Stand-in for Unity's UnityEngine.Application: the phone's paths (from the settings), isEditor false, OpenURL recorded, log callbacks, levels, Quit.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static LogCallback s_RegisteredCallback;
        static int s_LoadedLevel;
        static string s_LoadedLevelName = "";

        // The URLs passed to OpenURL, oldest first.
        public static readonly List<string> OpenedURLs = new List<string>();

        public static event LogCallback logMessageReceived;

        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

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
        public static void RegisterLogCallbackThreaded(LogCallback handler) { s_RegisteredCallback = handler; }

        internal static void DispatchLog(string condition, string stackTrace, LogType type)
        {
            LogCallback registered = s_RegisteredCallback;
            if (registered != null) registered(condition, stackTrace, type);
            LogCallback ev = logMessageReceived;
            if (ev != null) ev(condition, stackTrace, type);
        }

        public static int loadedLevel { get { return s_LoadedLevel; } }
        public static string loadedLevelName { get { return s_LoadedLevelName; } }
        public static void LoadLevel(int index) { PlayerLoop.RequestLevel(index.ToString()); }
        public static void LoadLevel(string name) { PlayerLoop.RequestLevel(name); }
        // The level is loaded at the end of the frame; the operation is done then.
        public static AsyncOperation LoadLevelAsync(int index) { return LoadLevelAsync(index.ToString()); }
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            AsyncOperation op = new AsyncOperation(false);
            PlayerLoop.RequestLevel(levelName, op);
            return op;
        }

        internal static void SetLoadedLevel(string level)
        {
            int index;
            if (int.TryParse(level, out index)) { s_LoadedLevel = index; s_LoadedLevelName = level; }
            else s_LoadedLevelName = level;
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            PlayerLoop.QuitRequested = true;
        }

        internal static void ResetState()
        {
            s_RegisteredCallback = null;
            logMessageReceived = null;
            OpenedURLs.Clear();
            targetFrameRate = -1;
            s_LoadedLevel = 0;
            s_LoadedLevelName = "";
        }
    }
}
