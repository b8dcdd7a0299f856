using UnityEngine;

namespace ZalraDor
{
    /// <summary>
    /// Reaches UnityEngine.Application through IApplicationWrapper.
    /// </summary>
    public class ApplicationWrapper : IApplicationWrapper
    {
        public ApplicationWrapper() { }

        /// <summary>
        /// True only when the game is being played inside the Unity editor, where the online services are not reached.
        /// </summary>
        public static bool IsLiveInEditor
        {
            get { return Application.isEditor; }
        }

        public string PersistentDataPath
        {
            get { return Application.persistentDataPath; }
        }

        public void LoadLevel(string levelName)
        {
            Application.LoadLevel(levelName);
        }

        public AsyncOperation LoadLevelAsync(string levelName)
        {
            return Application.LoadLevelAsync(levelName);
        }

        public void OpenURL(string url)
        {
            Application.OpenURL(url);
        }
    }
}
