/*
 * Starts loading the map texture from the given URL as soon as it is built and passes the result
 * to tabletopSetter.SetMapTextureAsync. If Clear or ReplaceMap has run since, the loaded texture
 * is dropped instead.
 */
using System.Collections.Generic;
using UnityEngine;
using ZalraDor;

namespace DraleVik
{
    public class SceneTextureLoaderLoadMap : SceneTextureLoaderLoad
    {
        private bool mapWasChanged;

        public SceneTextureLoaderLoadMap(IAssetCollections<PortraitAsset> miniatures, IAssetCollections<MapAsset> maps, IStorage storage, ITabletopSetter tabletopSetter, IMeshFactory meshFactory, ReplaceMapEventArgs mapArgs, Queue<IMiniature> minisToLoad, Queue<IMiniature> minisToLoadButNotPresent, string loadUrl)
          : base(miniatures, maps, storage, tabletopSetter, meshFactory, mapArgs, minisToLoad, minisToLoadButNotPresent, loadUrl)
        {
            BeginLoading();
        }

        protected override void AssignTexture(Texture2D loadedTexture)
        {
            // A synchronous load runs from the constructor while mapWasChanged is still false, so
            // its texture is always assigned.
            if (!mapWasChanged)
            {
                tabletopSetter.SetMapTextureAsync(loadedTexture);
                mapArgs = null;
            }
        }

        public override void Clear()
        {
            base.Clear();

            mapWasChanged = true;
        }

        public override void ReplaceMap(ReplaceMapEventArgs mapArgs)
        {
            base.ReplaceMap(mapArgs);

            mapWasChanged = true;
        }
    }
}
