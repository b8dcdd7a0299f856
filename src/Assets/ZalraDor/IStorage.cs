/*
 * Declares an asynchronous storage contract for checking existence, reading and saving text and
 * textures, saving from blob URLs, creating directories and deleting. Every method returns void
 * and reports through callbacks. Most methods take a success callback and a failure callback that
 * receives a string. FileExistsAsync has no failure callback and only reports a bool.
 */
using UnityEngine;

namespace ZalraDor
{
    public interface IStorage
    {
        void FileExistsAsync(string path, System.Action<bool> onFileExists);
        void GetTextureLoadUrlAsync(string savepath, System.Action<string> onSucceeded, System.Action<string> onFailed);
        /// <summary>
        /// The caller supplies the wrap mode, so it is set on the texture when it is loaded.
        /// </summary>
        void LoadTextureFromFileAsync(string path, TextureWrapMode wrapMode, System.Action<Texture2D> onSucceeded, System.Action<string> onFailed);
        void ReadTextAsync(string path, System.Action<string> onSucceeded, System.Action<string> onFailed);
        /// <summary>
        /// Unlike the other save methods, the source here is a blob URL rather than in-memory data.
        /// </summary>
        void SaveFromBlobUrlAsync(string blobUrl, string destinationName, System.Action onSucceeded, System.Action<string> onFailed);
        void SaveTextAsync(string text, string destinationName, System.Action onSucceeded, System.Action<string> onFailed);
        void SaveTextureAsync(Texture2D texture, string destinationName, System.Action onSucceeded, System.Action<string> onFailed);
        void CreateDirectoryAsync(string directory, System.Action onSucceeded, System.Action<string> onFailed);
        void DeleteAsync(string path, System.Action onSucceeded, System.Action<string> onFailed);
    }
}
