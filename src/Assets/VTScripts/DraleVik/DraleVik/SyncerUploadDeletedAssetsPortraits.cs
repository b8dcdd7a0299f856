/*
 * Supplies the miniature-specific parts of the deleted-asset stage. Prepare queues the miniature
 * collection's deleted user assets and then starts fetching the user miniatures table. The hooks
 * pass each ID to the miniature collection or the account manager. Once done, the stage hands over
 * to SyncerUploadAssetsPortraits, which uploads the remaining miniatures.
 */
namespace DraleVik
{
    using System;
    using TorvaTia;
    using ZalraDor;

    public class SyncerUploadDeletedAssetsPortraits : SyncerUploadDeletedAssets
    {
        public SyncerUploadDeletedAssetsPortraits(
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
            SafeDebug.Log("SyncerUploadDeletedAssetsPortraits()");
        }

        protected override void Prepare()
        {
            this.statusMessage = "Preparing to sync miniatures...";

            // The deleted IDs are copied before the fetch starts.
            foreach (var guid in this.miniatures.DeletedUserAssets())
            {
                SafeDebug.Log("Deleted miniature: " + guid);
                this.assetIDs.Add(guid);
            }

            SafeDebug.Log("Finished getting locally deleted miniatures: " + this.assetIDs.Count);

            SafeDebug.Log("Fetching user miniatures table");
            // This fetch is the first operation the base Update waits for before it sends any
            // deletion.
            this.accountManager.FetchUserMiniaturesTable();
        }

        protected override Syncer NextSyncer()
        {
            // Deletions are sent before the remaining miniatures are uploaded.
            return new SyncerUploadAssetsPortraits(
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
            this.miniatures.ClearDeletedUserAsset(assetID);
        }

        protected override void SetOngoingStatusMessage()
        {
            this.statusMessage = "Syncing up deleted miniatures...";
        }

        protected override void UploadDeletedAsset(Guid assetID)
        {
            SafeDebug.Log("Uploading deleted miniature: " + assetID.ToString());
            this.accountManager.UploadDeletedMiniature(assetID);
        }
    }
}
