/*
 * Implements IStorage by forwarding each call to an IStorageBehaviour, passing the caller's
 * callbacks through unchanged for the asynchronous operations. Texture saving is turned into a
 * data URL first so it reuses the blob-URL save path, and loading textures from file is not
 * offered at all.
 */
using System;

using UnityEngine;

using ZalraDor;

namespace TorvaTia
{
    /// <summary>
    /// Implements IStorage on top of a storage behaviour.
    /// </summary>
    public class Storage : IStorage
    {
        private IHttp http;
        private IStorageBehaviour storageBehaviour;

        public Storage(IStorageBehaviour storageBehaviour, IHttp http)
        {
            this.http = http;
            this.storageBehaviour = storageBehaviour;
        }

        public void FileExistsAsync(string path, System.Action<bool> onFileExists)
        {
            this.storageBehaviour.BeginFileExists(path, onFileExists);
        }

        public void GetTextureLoadUrlAsync(string savepath, Action<string> onSucceeded, Action<string> onFailed)
        {
            this.storageBehaviour.BeginGetTextureLoadUrl(savepath, onSucceeded, onFailed);
        }

        /// <summary>
        /// Always reports failure through onFailed when it is given and never calls onSucceeded, so
        /// callers learn that the load will not happen only through the failure path.
        /// </summary>
        public void LoadTextureFromFileAsync(string path, TextureWrapMode wrapMode, Action<Texture2D> onSucceeded, Action<string> onFailed)
        {
            if (onFailed != null)
            {
                onFailed("Loading textures from file is not supported.");
            }
        }

        public void ReadTextAsync(string path, Action<string> onSucceeded, Action<string> onFailed)
        {
            this.storageBehaviour.BeginGetText(path, onSucceeded, onFailed);
        }

        public void SaveFromBlobUrlAsync(string blobUrl, string destinationName, Action onSucceeded, Action<string> onFailed)
        {
            SafeDebug.Log("Storage.SaveFromBlobUrlAsync()");
            this.storageBehaviour.BeginSaveFromBlobUrlOrDataUrl(blobUrl, destinationName, onSucceeded, onFailed);
        }

        public void SaveTextAsync(string text, string destinationName, Action onSucceeded, Action<string> onFailed)
        {
            SafeDebug.Log("Storage.SaveTextAsync()");
            this.storageBehaviour.BeginSaveText(text, destinationName, onSucceeded, onFailed);
        }

        public void SaveTextureAsync(Texture2D texture, string destinationName, Action onSucceeded, Action<string> onFailed)
        {
            SafeDebug.Log("Storage.BeginSaveTexture()");

            // Example: a texture becomes PNG bytes, then base64 text, then a data:image/png;base64
            // URL, which the behaviour's blob-or-data-URL save takes in place of a blob URL.
            byte[] saveBytes = texture.EncodeToPNG();
            string b64Texture = System.Convert.ToBase64String(saveBytes);
            string dataUrl = "data:image/png;base64," + b64Texture;
            this.storageBehaviour.BeginSaveFromBlobUrlOrDataUrl(dataUrl, destinationName, onSucceeded, onFailed);
        }

        /// <summary>
        /// Runs the behaviour call synchronously and then calls onSucceeded right away, never
        /// onFailed; onSucceeded must be non-null or invoking it throws.
        /// </summary>
        public void CreateDirectoryAsync(string directory, Action onSucceeded, Action<string> onFailed)
        {
            this.storageBehaviour.CreateDirectory(directory);
            onSucceeded();
        }

        /// <summary>
        /// Same shape as CreateDirectoryAsync: the delete is forwarded, success is reported at once
        /// and onSucceeded must not be null.
        /// </summary>
        public void DeleteAsync(string path, Action onSucceeded, Action<string> onFailed) {
            this.storageBehaviour.Delete(path);
            onSucceeded();
        }
    }
}
