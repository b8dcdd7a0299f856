using System;
using System.Collections.Generic;

using UnityEngine;

using ZalraDor;


namespace DraleVik
{
    /// <summary>
    /// Least recently used cache for textures.
    /// </summary>
    public class TextureCache
    {
        /// <summary>
        /// Only stores the new limit; the cache shrinks at the next Trim, not here.
        /// </summary>
        public int MaxTextures
        {
            set
            {
                this.maxTextures = value;
                SafeDebug.Log("Texture cache size has been set to " + value);
            }
        }

        public TextureCache(int maxTextures, IStorage storage)
        {
            this.currentPath = null;
            this.currentWWW = null;
            this.downloadStage = eDownloadStage.Idle;
            this.maxTextures = maxTextures;
            this.loading = new Dictionary<string, WWW>();
            this.storage = storage;
            this.textures = new Dictionary<string, Texture2D>();
            this.paths = new List<string>();
        }

        /// <summary>
        /// Dictionary.Add throws if path is already cached; the path becomes most recently used but
        /// Trim is not called.
        /// </summary>
        public void Add(string path, Texture2D texture)
        {
            textures.Add(path, texture);
            UpdatePathPositionInCache(path);
        }

        /// <summary>
        /// Clear the cache, removing all objects.
        /// </summary>
        public void Clear()
        {
            paths.Clear();
            textures.Clear();
            loading.Clear();
        }

        /// <summary>
        /// Checks the order list, not the textures, so a path that was only requested and missed
        /// also counts.
        /// </summary>
        public bool Contains(string path)
        {
            return paths.Contains(path);
        }

        public bool TryGetTexture(string path, out Texture2D texture)
        {
            // Runs before the lookup, so even a miss records the path as most recently used and it
            // counts toward the Trim limit.
            UpdatePathPositionInCache(path);
            if (textures.TryGetValue(path, out texture))
            {
                return true;
            }
            else
            {
                SafeDebug.Log("Texture cache request failed for: " + path);                
                switch (this.downloadStage)
                {
                    case eDownloadStage.GettingUrl:
                        break;
                    case eDownloadStage.Downloading:
                        // A download started earlier for another path is finished here too, since
                        // only currentWWW is checked; the result is stored under currentPath.
                        if (this.currentWWW.isDone)
                        {
                            if (string.IsNullOrEmpty(this.currentWWW.error))
                            {
                                SafeDebug.Log("Download to texture cache succeeded.  Current size: " + textures.Count + ", adding " + currentPath);
                                // The texture becomes available only on a later call: this call
                                // still returns false.
                                this.textures.Add(this.currentPath, this.currentWWW.texture);
                                this.downloadStage = eDownloadStage.Idle;
                                this.Trim();
                            }
                            else
                            {
                                SafeDebug.Log("Download to texture cache failed: " + this.currentWWW.error);
                                // Back to Idle so the next miss starts a new request.
                                this.downloadStage = eDownloadStage.Idle;
                            }
                        }
                        break;
                    default:
                        if (Application.isEditor)
                        {
                            this.storage.LoadTextureFromFileAsync(path, TextureWrapMode.Clamp, tex => { this.textures.Add(path, tex); }, (errorDescription) => { });
                        }
                        else
                        {
                            // Only reached from Idle, so at most one WWW request is active at a
                            // time.
                            this.downloadStage = eDownloadStage.Downloading;
                            this.currentPath = path;
                            SafeDebug.Log("Getting texture with path: " + this.currentPath);
                            this.currentWWW = new WWW(this.currentPath);
                        }
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Completion callback for obtaining the url for texture.
        /// </summary>
        /// <param name="url"></param>
        private void OnGetTextureURLSucceeded(string url)
        {
            SafeDebug.Log("OnGetTextureURLSucceeded with: " + url);
            // Keeps currentPath, so the texture from this URL is later stored under the original
            // path rather than the URL.
            this.downloadStage = eDownloadStage.Downloading;
            this.currentWWW = new WWW(url);
        }

        /// <summary>
        /// Failure callback for obtaining the url for texture.
        /// </summary>
        /// <param name="errorDescription"></param>
        private void OnGetTextureURLFailed(string errorDescription)
        {
            SafeDebug.Log("GetTextureURLFailed: " + errorDescription);
            this.currentPath = null;
            this.downloadStage = eDownloadStage.Idle;
        }

        /// <summary>
        /// Make sure that the queried object in the cache is at the end of the path list.
        /// </summary>
        /// <param name="path">Path.</param>
        private void UpdatePathPositionInCache(string path)
        {
            paths.Remove(path);
            paths.Add(path);
        }

        /// <summary>
        /// Remove all items past the max capacity.  Should be called once per main loop.
        /// </summary>
        public void Trim()
        {
            // Example: 7 paths with maxTextures 5 gives numToTrim 2, so the two least recently
            // used paths are dropped from every collection.
            int numToTrim = paths.Count - maxTextures;
            if (numToTrim > 0)
            {
                for (int i = 0; i < numToTrim; i++)
                {
                    string path = paths[0];
                    paths.RemoveAt(0);
                    textures.Remove(path);
                    loading.Remove(path);
                }
            }
        }

        private eDownloadStage downloadStage;
        private int maxTextures;
        private Dictionary<string, WWW> loading;
        private Dictionary<string, Texture2D> textures;
        private List<string> paths;
        /// <summary>
        /// Key under which the active download is stored once currentWWW finishes.
        /// </summary>
        private string currentPath;
        private WWW currentWWW;
        private IStorage storage;

        private enum eDownloadStage { Idle, GettingUrl, Downloading };
    }
}
