/*
 * File storage whose Begin methods answer through callbacks: checking that a file exists, reading
 * text, getting a texture load URL, and saving text or blob or data URL content under a
 * destination name. CreateDirectory and Delete have no callbacks and return nothing.
 */
using System;
using ZalraDor;

namespace TorvaTia
{
    public interface IStorageBehaviour
    {
        void BeginFileExists(string path, Action<bool> onFileExists);
        void BeginGetText(string path, Action<string> onSucceeded, Action<string> onFailed);
        void BeginGetTextureLoadUrl(string savepath, Action<string> onSucceeded, Action<string> onFailed);
        void BeginSaveFromBlobUrlOrDataUrl(string blobUrlOrDataUrl, string destinationName, Action onSucceeded, Action<string> onFailed);
        void BeginSaveText(string text, string destinationName, Action onSucceeded, Action<string> onFailed);
        void CreateDirectory(string directory);
        void Delete(string path);
    }
}
