/*
 * Wraps application calls: the persistent data path, loading a level by name either directly or as
 * an AsyncOperation, and opening a URL.
 */
using UnityEngine;

namespace ZalraDor
{
    public interface IApplicationWrapper
    {
        string PersistentDataPath { get; }
        void LoadLevel(string levelName);
        UnityEngine.AsyncOperation LoadLevelAsync(string levelName);
        void OpenURL(string url);
    }
}
