/*
 * Uploads the user's own miniatures, which are stored as PortraitAsset. Prepare copies the ID of
 * every miniature in the user collection. Each StartUploadingAsset looks one ID up and passes the
 * asset with its texture and thumbnail paths to the account manager. After the last miniature, the
 * chain moves on to downloading miniatures.
 */
namespace DraleVik
{
    using System;
    using TorvaTia;
    using ZalraDor;

    public class SyncerUploadAssetsPortraits : SyncerUploadAssets
    {
        public SyncerUploadAssetsPortraits(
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
            SafeDebug.Log("SyncerUploadAssetsPortraits()");
        }

        protected override Syncer NextSyncer()
        {
            SafeDebug.Log("About to start downloading miniatures.");
            // The next stage receives DateTime.Now as its last finish time and keeps the last
            // successful finish time.
            return new SyncerDownloadAssetsPortraits(
                this.accountManager,
                this.miniatures,
                this.maps,
                this.storage,
                DateTime.Now,
                this.lastSuccessfulFinishTime);
        }

        protected override void Prepare()
        {
            this.statusMessage = "Syncing up miniatures...";

            // Only the user collection is queued; included miniatures are left alone.
            var miniatureCollection = this.miniatures.UserCollection;
            for (var i = 0; i < miniatureCollection.Count; ++i)
            {
                // IDs are copied once at construction, so miniatures added during the upload pass
                // are not sent in this run.
                this.assetIDs.Add(miniatureCollection.AssetIDOfItem(i));
            }
        }

        protected override void StartUploadingAsset(int index)
        {
            SafeDebug.Log("Starting to upload miniature " + index);

            PortraitAsset miniatureAsset;
            // If the ID is no longer found, only a log line is written and no upload is started
            // for this index.
            if (this.miniatures.TryGetAsset(this.assetIDs[index], out miniatureAsset))
            {
                // The status shows the friendly name with the Sanitizer's unescaping applied.
                this.statusMessage = "Syncing up " + new Sanitizer().UnescapeUserInput(miniatureAsset.FriendlyName) + "...";
                SafeDebug.Log(this.statusMessage);

                // The true/false flag selects two texture save paths; the thumbnails use the
                // asset's medium (256) and small (128) sizes.
                this.accountManager.UploadMiniature(
                    miniatureAsset,
                    this.miniatures.UserTextureSavePath(miniatureAsset.TextureName, true),
                    this.miniatures.UserTextureSavePath(miniatureAsset.TextureName, false),
                    this.miniatures.UserThumbnailSavePath(miniatureAsset.TextureName, miniatureAsset.ThumbnailMediumSize),
                    this.miniatures.UserThumbnailSavePath(miniatureAsset.TextureName, miniatureAsset.ThumbnailSmallSize));
            }
            else
            {
                SafeDebug.Log("Failed to get miniature asset " + index);
            }
        }
    }
}
