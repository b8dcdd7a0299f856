/*
 * Uploads the user's own maps. Prepare copies the ID of every map in the user collection. Each
 * StartUploadingAsset looks one ID up and passes the map to the account manager with two texture
 * paths and two thumbnail paths. After the last map, the chain moves on to downloading maps.
 */
namespace DraleVik
{
    using System;
    using TorvaTia;
    using ZalraDor;

    public class SyncerUploadAssetsMaps : SyncerUploadAssets
    {
        public SyncerUploadAssetsMaps(
            IAccountManager accountManager,
            AssetCollections<PortraitAsset> miniatures,
            AssetCollections<MapAsset> maps,
            IStorage storage,
            DateTime lastFinishTime,
            DateTime lastSuccessfulFinishTime)
            : base(
            accountManager,
            miniatures,
            maps,
            storage,
            lastFinishTime,
            lastSuccessfulFinishTime)
        {
            SafeDebug.Log("SyncerUploadAssetsMaps()");
        }

        protected override Syncer NextSyncer()
        {
            SafeDebug.Log("About to start downloading maps.");
            // The next stage receives DateTime.Now as its last finish time and keeps the last
            // successful finish time.
            return new SyncerDownloadAssetsMaps(
                  this.accountManager,
                  this.miniatures,
                  this.maps,
                  this.storage,
                  DateTime.Now,
                  this.lastSuccessfulFinishTime);
        }

        protected override void Prepare()
        {
            this.statusMessage = "Syncing up maps...";

            // Only the user collection is queued, so maps included with the game are not uploaded.
            var mapCollection = this.maps.UserCollection;
            SafeDebug.Log("Maps in user collection: " + mapCollection.Count);

            for (var i = 0; i < mapCollection.Count; ++i)
            {
                SafeDebug.Log("Added map " + i + " to list of maps to upload.");
                // IDs are copied once at construction, so a map added later is not in this pass,
                // and one removed meanwhile fails its lookup.
                this.assetIDs.Add(mapCollection.AssetIDOfItem(i));
            }
        }

        protected override void StartUploadingAsset(int index)
        {
            SafeDebug.Log("Starting to upload map " + index);

            MapAsset mapAsset;
            // If the ID is no longer found, only a log line is written and no upload is started
            // for this index.
            if (this.maps.TryGetAsset(this.assetIDs[index], out mapAsset))
            {
                // The status shows the friendly name with the Sanitizer's unescaping applied.
                this.statusMessage = "Syncing up " + new Sanitizer().UnescapeUserInput(mapAsset.FriendlyName) + "...";
                SafeDebug.Log(this.statusMessage);

                // The true/false flag selects two texture save paths; the thumbnails use the
                // asset's medium (256) and small (128) sizes.
                this.accountManager.UploadMap(
                    mapAsset,
                    this.maps.UserTextureSavePath(mapAsset.TextureName, true),
                    this.maps.UserTextureSavePath(mapAsset.TextureName, false),
                    this.maps.UserThumbnailSavePath(mapAsset.TextureName, mapAsset.ThumbnailMediumSize),
                    this.maps.UserThumbnailSavePath(mapAsset.TextureName, mapAsset.ThumbnailSmallSize));
            }
            else
            {
                SafeDebug.Log("Failed to get map asset " + index);
            }
        }
    }
}
