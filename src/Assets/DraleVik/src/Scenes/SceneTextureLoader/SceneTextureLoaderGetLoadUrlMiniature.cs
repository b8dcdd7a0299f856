/*
 * Fetches one texture load URL for a batch of miniatures, using the first miniature's AssetID,
 * then hands the batch to SceneTextureLoaderLoadMiniature. If Clear or Remove empties the batch
 * before the request ends, control returns to a plain SceneTextureLoader. When no URL comes back,
 * every miniature in the batch goes back onto minisToLoad so that a later pass can try again.
 */
using System.Collections.Generic;
using ZalraDor;

namespace DraleVik
{
    public class SceneTextureLoaderGetLoadUrlMiniature : SceneTextureLoaderGetLoadUrl
    {
        private List<IMiniature> currentMinis;

        public SceneTextureLoaderGetLoadUrlMiniature(IAssetCollections<PortraitAsset> miniatures, IAssetCollections<MapAsset> maps, ReplaceMapEventArgs mapArgs, IStorage storage, ITabletopSetter tabletopSetter, IMeshFactory meshFactory, Queue<IMiniature> minisToLoad, Queue<IMiniature> minisToLoadButNotPresent, List<IMiniature> currentMinis, int collectionIndex)
          : base(miniatures, maps, storage, tabletopSetter, meshFactory, mapArgs, minisToLoad, minisToLoadButNotPresent)
        {
            this.currentMinis = currentMinis;

            // currentMinis must hold at least one item here, or indexing [0] throws
            // ArgumentOutOfRangeException.
            miniatures.BeginGetTextureLoadUrlOfAsset(
                currentMinis[0].AssetID,
                collectionIndex,
                OnGetLoadUrlSucceeded,
                OnGetLoadUrlFailed
                );
        }

        public override void Clear()
        {
            base.Clear();

            currentMinis.Clear();
        }

        public override ISceneTextureLoader Update()
        {
            // An empty batch means every miniature was removed or the loader was cleared, so there
            // is nothing left to texture.
            if (currentMinis.Count > 0)
            {
                if (!gettingLoadUrl)
                {
                    if (loadUrl.Length > 0)
                    {
                        nextLoader = new SceneTextureLoaderLoadMiniature(miniatures, maps, storage, tabletopSetter, meshFactory, mapArgs, minisToLoad, minisToLoadButNotPresent, loadUrl, currentMinis);
                    }
                    else
                    {
                        // Couldn't get the load URL for one of these, re-enqueue this set to have another go
                        foreach (var mini in currentMinis)
                        {
                            // For example, a batch of three whose request gave no URL puts all
                            // three at the back of minisToLoad, behind miniatures queued earlier.
                            minisToLoad.Enqueue(mini);
                        }

                        nextLoader = new SceneTextureLoader(miniatures, maps, storage, tabletopSetter, meshFactory, mapArgs, minisToLoad, minisToLoadButNotPresent);
                    }
                }
            }
            else
            {
                nextLoader = new SceneTextureLoader(miniatures, maps, storage, tabletopSetter, meshFactory, mapArgs, minisToLoad, minisToLoadButNotPresent);
            }

            return nextLoader;
        }

        protected override void OnGetLoadUrlFailed(string errorDescription)
        {
            base.OnGetLoadUrlFailed(errorDescription);

            SafeDebug.LogError("Failed to get load URL for miniatures. " + errorDescription);
        }

        public override void Remove(IMiniature mini)
        {
            base.Remove(mini);

            // Keeps a removed miniature from receiving the texture; removing the last one ends
            // this step at the next Update.
            currentMinis.Remove(mini);
        }
    }
}
