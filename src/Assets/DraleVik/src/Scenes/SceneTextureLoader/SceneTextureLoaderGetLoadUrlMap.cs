/*
 * One step of the scene texture loading chain: it asks the map asset collection for the map
 * texture's load URL, and its Update picks the loader that runs next. If the map was cleared or
 * replaced in the meantime, it drops the request and returns a plain SceneTextureLoader. Otherwise
 * it waits for the request and moves to SceneTextureLoaderLoadMap once a URL has arrived. The
 * shared queues and collaborators pass unchanged to the next loader.
 */
using System.Collections.Generic;
using ZalraDor;

namespace DraleVik
{
    public class SceneTextureLoaderGetLoadUrlMap : SceneTextureLoaderGetLoadUrl
    {
        private bool mapWasChanged;

        public SceneTextureLoaderGetLoadUrlMap(IAssetCollections<PortraitAsset> miniatures, IAssetCollections<MapAsset> maps, ReplaceMapEventArgs mapArgs, IStorage storage, ITabletopSetter tabletopSetter, IMeshFactory meshFactory, Queue<IMiniature> minisToLoad, Queue<IMiniature> minisToLoadButNotPresent, int collectionIndex)
          : base(miniatures, maps, storage, tabletopSetter, meshFactory, mapArgs, minisToLoad, minisToLoadButNotPresent)
        {
            // The request starts at construction; its result arrives through the inherited
            // OnGetLoadUrlSucceeded or OnGetLoadUrlFailed callbacks.
            maps.BeginGetTextureLoadUrlOfAsset(
                mapArgs.AssetID,
                collectionIndex,
                OnGetLoadUrlSucceeded,
                OnGetLoadUrlFailed
                );
        }

        public override void Clear()
        {
            base.Clear();

            // Marks the pending URL as stale, so the next Update abandons it.
            mapWasChanged = true;
        }

        public override ISceneTextureLoader Update()
        {
            if (!mapWasChanged)
            {
                if (!gettingLoadUrl)
                {
                    // An empty loadUrl after the request has finished leads back to a plain
                    // SceneTextureLoader without loading a map.
                    if (loadUrl.Length > 0)
                    {
                        nextLoader = new SceneTextureLoaderLoadMap(miniatures, maps, storage, tabletopSetter, meshFactory, mapArgs, minisToLoad, minisToLoadButNotPresent, loadUrl);
                    }
                    else
                    {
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

            SafeDebug.LogError("Failed to get load URL for map of asset: " + mapArgs.AssetID + ". " + errorDescription);
        }

        public override void ReplaceMap(ReplaceMapEventArgs mapArgs)
        {
            base.ReplaceMap(mapArgs);

            mapWasChanged = true;
        }
    }
}
