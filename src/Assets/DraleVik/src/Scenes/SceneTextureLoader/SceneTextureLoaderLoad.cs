/*
 * Base step for loading a texture from an already obtained URL and handing it to the AssignTexture
 * hook that subclasses override. BeginLoading chooses one of three paths: Resources.Load for paths
 * without a protocol, a direct file read in the editor, or an asynchronous WWW request elsewhere.
 * Update polls the WWW request and returns this loader until the request is done. It then assigns
 * the texture or logs the error, and defers to the base Update.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ZalraDor;

namespace DraleVik
{
    public class SceneTextureLoaderLoad : SceneTextureLoader
    {
        protected bool loading;

        protected string loadUrl;

        protected WWW www;

        public SceneTextureLoaderLoad(IAssetCollections<PortraitAsset> miniatures, IAssetCollections<MapAsset> maps, IStorage storage, ITabletopSetter tabletopSetter, IMeshFactory meshFactory, ReplaceMapEventArgs mapArgs, Queue<IMiniature> minisToLoad, Queue<IMiniature> minisToLoadButNotPresent, string loadUrl)
          : base(miniatures, maps, storage, tabletopSetter, meshFactory, mapArgs, minisToLoad, minisToLoadButNotPresent)
        {
            this.loadUrl = loadUrl;
        }

        /// <summary>
        /// Empty hook that subclasses use to apply the texture. It may run inside BeginLoading,
        /// before the constructor that called it returns.
        /// </summary>
        protected virtual void AssignTexture(Texture2D loadedTexture)
        {
        }

        protected virtual void BeginLoading()
        {
            loading = true;

            // Only protocol URLs go through WWW or file reads; anything else is treated as a
            // Resources path.
            if (FileUtil.PathBeginsWithAnyProtocol(loadUrl))
            {
                if (Application.isEditor)
                {
                    // In this weird instance only, load the texture in a synchronous way (WWW does not seem to load in editor).
                    // Should never happen in production.
                    string resourcePath = FileUtil.PathWithoutFileProtocolPrefix(loadUrl);
                    // The file protocol prefix is stripped first so File.ReadAllBytes gets a plain
                    // path.
                    byte[] fileData = File.ReadAllBytes(resourcePath);
                    // The 4x4 size is only a placeholder; LoadImage resizes the texture to the
                    // image's own dimensions.
                    Texture2D tex = new Texture2D(4, 4);
                    tex.LoadImage(fileData);
                    // Clamp stops the texture from repeating at its edges; every load path sets
                    // it.
                    tex.wrapMode = TextureWrapMode.Clamp;
                    AssignTexture(tex);
                    loading = false;
                }
                else
                {
                    www = new WWW(loadUrl);
                }
            }
            else
            {
                Texture2D loadedTexture = Resources.Load(loadUrl) as Texture2D;
                loadedTexture.wrapMode = TextureWrapMode.Clamp;
                AssignTexture(loadedTexture);
                loading = false;
            }
        }

        public override ISceneTextureLoader Update()
        {
            if (www != null)
            {
                if (www.isDone)
                {
                    if (string.IsNullOrEmpty(www.error))
                    {
                        Texture2D loadedTexture = www.texture;
                        loadedTexture.wrapMode = TextureWrapMode.Clamp;
                        AssignTexture(loadedTexture);
                    }
                    else
                    {
                        SafeDebug.LogError("Load of texture from url: '" + loadUrl + "' failed: " + www.error);
                    }

                    // Clearing www sends any later Update down the null branch, straight to the
                    // base Update.
                    www = null;
                    return base.Update();
                }
                else
                {
                    return this;
                }
            }
            else
            {
                // Reached after a synchronous load, when no WWW request was made.
                SafeDebug.Log("www was null.");
                return base.Update();
            }
        }
    }
}
