/*
 * Loads one texture from the URL and applies it to every miniature still in the batch. Remove and
 * Clear take miniatures out of the batch so they do not receive the texture.
 */
using System.Collections.Generic;
using UnityEngine;
using ZalraDor;

namespace DraleVik
{
    public class SceneTextureLoaderLoadMiniature : SceneTextureLoaderLoad
    {
        private List<IMiniature> currentMinis;

        public SceneTextureLoaderLoadMiniature(IAssetCollections<PortraitAsset> miniatures, IAssetCollections<MapAsset> maps, IStorage storage, ITabletopSetter tabletopSetter, IMeshFactory meshFactory, ReplaceMapEventArgs mapArgs, Queue<IMiniature> minisToLoad, Queue<IMiniature> minisToLoadButNotPresent, string loadUrl, List<IMiniature> currentMinis)
          : base(miniatures, maps, storage, tabletopSetter, meshFactory, mapArgs, minisToLoad, minisToLoadButNotPresent, loadUrl)
        {
            // Must be set before BeginLoading, because a synchronous load calls AssignTexture at
            // once, and AssignTexture reads currentMinis.
            this.currentMinis = currentMinis;

            BeginLoading();
        }

        protected override void AssignTexture(Texture2D loadedTexture)
        {
            foreach (var item in currentMinis)
            {
                Mesh miniMesh = null; // no update to mesh
                item.UpdateTexture(loadedTexture, miniMesh);
            }
        }

        public override void Clear()
        {
            base.Clear();

            currentMinis.Clear();
        }

        public override void Remove(IMiniature mini)
        {
            base.Remove(mini);

            currentMinis.Remove(mini);
        }
    }
}
