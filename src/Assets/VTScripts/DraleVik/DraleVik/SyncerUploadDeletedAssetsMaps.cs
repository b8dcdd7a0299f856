/*
 * Supplies the map-specific parts of the deleted-asset stage. Prepare queues the map collection's
 * deleted user assets and then starts fetching the user maps table. The hooks pass each ID to the
 * map collection or the account manager. Once done, the stage hands over to
 * SyncerUploadAssetsMaps, which uploads the remaining maps.
 */
namespace DraleVik
{
    using System;
    using TorvaTia;
    using ZalraDor;

    public class SyncerUploadDeletedAssetsMaps : SyncerUploadDeletedAssets
    {
        public SyncerUploadDeletedAssetsMaps(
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
            SafeDebug.Log("SyncerUploadDeletedAssetsMaps()");
        }

        protected override void Prepare()
        {
            this.statusMessage = "Preparing to sync maps...";

            SafeDebug.Log("Fetching user maps table");
            // The deleted IDs are copied before the fetch starts.
            foreach (var guid in this.maps.DeletedUserAssets())
            {
                this.assetIDs.Add(guid);
            }

            // This fetch is the first operation the base Update waits for before it sends any
            // deletion.
            this.accountManager.FetchUserMapsTable();
        }

        protected override Syncer NextSyncer()
        {
            // Deletions are sent before the remaining maps are uploaded.
            return new SyncerUploadAssetsMaps(
                this.accountManager,
                this.miniatures,
                this.maps,
                this.storage,
                DateTime.Now,
                this.lastSuccessfulFinishTime);
        }

        protected override void ClearDeletedUserAsset(Guid assetID)
        {
            // On the first complete Update this receives Guid.Empty.
            this.maps.ClearDeletedUserAsset(assetID);
        }

        protected override void SetOngoingStatusMessage()
        {
            this.statusMessage = "Syncing up deleted maps...";
        }

        protected override void UploadDeletedAsset(Guid assetID)
        {
            SafeDebug.Log("Uploading deleted map: " + assetID.ToString());
            this.accountManager.UploadDeletedMap(assetID);
        }
    }
}
