/*
 * Puts every storage request onto one named SerialTaskQueue instead of calling the backend
 * directly, so ordering between requests is whatever that queue enforces. Each public method hands
 * a backend method and its arguments to the queue; the backend itself is always a Storage_Android
 * built from the given behaviour.
 */
using System;
using UnityEngine;

namespace ZalraDor
{
    /// <summary>
    /// Runs a queue assuring that each task begins only after the previous task has (succeeded or failed) and triggered it's callbacks before the next task can be popped from the queue.
    /// </summary>
    public class StorageQueue : IStorage
    {
        /// <summary>
        /// Set once in the constructor; every queued task calls into this one backend.
        /// </summary>
        IStorage storage;
        SerialTaskQueue tasks = new SerialTaskQueue("StorageQueue");

        public StorageQueue( StorageBehaviour_Unity storageBehaviour )
        {
            // The backend type is fixed here, with no platform switch.
            this.storage = new Storage_Android( storageBehaviour );
        }

        /// <summary>
        /// Only checks the file exists, doesn't check if it's a file or directory.
        /// </summary>
        public void FileExistsAsync( string path, Action<bool> onFileExists )
        {
            // The backend method is passed as a delegate, not called, so the work starts only when
            // the queue runs this task; results arrive solely through the callbacks.
            this.tasks.Enqueue( this.storage.FileExistsAsync, path, onFileExists );
        }

        public void GetTextureLoadUrlAsync( string savepath, Action<string> onSucceeded, Action<string> onFailed )
        {
            this.tasks.Enqueue( this.storage.GetTextureLoadUrlAsync, savepath, onSucceeded, onFailed );
        }

        public void LoadTextureFromFileAsync(string path, TextureWrapMode wrapMode, Action<Texture2D> onSucceeded, Action<string> onFailed )
        {
            this.tasks.Enqueue( this.storage.LoadTextureFromFileAsync, path, wrapMode, onSucceeded, onFailed );
        }

        public void ReadTextAsync(string path, Action<string> onSucceeded, Action<string> onFailed)
        {
            this.tasks.Enqueue( this.storage.ReadTextAsync, path, onSucceeded, onFailed );
        }

        public void SaveFromBlobUrlAsync(
            string blobUrl,
            string destinationName,
            Action onSucceeded,
            Action<string> onFailed)
        {
            // Callbacks are passed through unchanged, so they fire on whatever thread the backend
            // invokes them from.
            this.tasks.Enqueue( this.storage.SaveFromBlobUrlAsync, blobUrl, destinationName, onSucceeded, onFailed);
        }

        public void SaveTextAsync(
            string text,
            string destinationName,
            Action onSucceeded,
            Action<string> onFailed) 
        {
            this.tasks.Enqueue( this.storage.SaveTextAsync, text, destinationName,
			    onSucceeded,
			    onFailed);
        }

        public void SaveTextureAsync(
            Texture2D texture, 
            string destinationName, 
            Action onSucceeded, 
            Action<string> onFailed)
        {
            this.tasks.Enqueue( this.storage.SaveTextureAsync, texture, destinationName,
			    onSucceeded,
			    onFailed);
        }        

        public void CreateDirectoryAsync( string directory, Action onSucceeded, Action<string> onFailed)
        {
            this.tasks.Enqueue( this.storage.CreateDirectoryAsync, directory,
			    onSucceeded,
			    onFailed);
        }
        

        public void DeleteAsync( string path, Action onSucceeded, Action<string> onFailed)
        {
            // Requests are appended in call order, so a DeleteAsync made after a save of the same
            // path is handed to the queue after that save.
            this.tasks.Enqueue( this.storage.DeleteAsync, path,
			    onSucceeded,
			    onFailed);
        }

    }
    
}
