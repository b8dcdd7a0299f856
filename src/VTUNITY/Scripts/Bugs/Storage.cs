/*
 * Reports every file as absent and every storage operation as failed. FileExistsAsync passes
 * false, and each other method passes the same fixed message to onFailed, synchronously and
 * without reading its path, texture or text arguments. No onSucceeded callback is ever invoked.
 */
using System;
using UnityEngine;
using ZalraDor;

namespace Bugs
{
    public class Storage : IStorage
    {
        public void FileExistsAsync(string path, Action<bool> onFileExists)
        {
            // The callback runs before this method returns, so a caller that loads a file only
            // when it exists goes straight to its not-found branch.
            onFileExists(false);
        }

        public void GetTextureLoadUrlAsync(string savepath, Action<string> onSucceeded, Action<string> onFailed)
        {
            onFailed("Not implemented.");
        }

        public void LoadTextureFromFileAsync(string path, TextureWrapMode wrapMode, Action<Texture2D> onSucceeded, Action<string> onFailed)
        {
            onFailed("Not implemented.");
        }

        public void ReadTextAsync(string path, Action<string> onSucceeded, Action<string> onFailed)
        {
            onFailed("Not implemented.");
        }

        public void SaveFromBlobUrlAsync(string blobUrl, string destinationName, Action onSucceeded, Action<string> onFailed)
        {
            onFailed("Not implemented.");
        }

        public void SaveTextAsync(string text, string destinationName, Action onSucceeded, Action<string> onFailed)
        {
            onFailed("Not implemented.");
        }

        public void SaveTextureAsync(Texture2D texture, string destinationName, Action onSucceeded, Action<string> onFailed)
        {
            onFailed("Not implemented.");
        }

        public void CreateDirectoryAsync(string directory, Action onSucceeded, Action<string> onFailed)
        {
            onFailed("Not implemented.");
        }

        public void DeleteAsync(string path, Action onSucceeded, Action<string> onFailed)
        {
            onFailed("Not implemented.");
        }
    }
}
