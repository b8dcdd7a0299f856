/*
 * Removes locally each map that the account manager lists as deleted. It is the last stage of this
 * chain: afterwards the user tables are discarded and the sync ends as a success.
 */
using System;
using ZalraDor;

namespace DraleVik
{
	public class SyncerDownloadDeletedAssetsMaps: SyncerDownloadDeletedAssets
	{
		public SyncerDownloadDeletedAssetsMaps(IAccountManager accountManager, AssetCollections<PortraitAsset> miniatures,
		                                       AssetCollections<MapAsset> maps, ZalraDor.IStorage storage,
		                                       DateTime lastFinishTime, DateTime lastSuccessfulFinishTime)
			: base(accountManager, miniatures, maps, storage, lastFinishTime, lastSuccessfulFinishTime)
		{
            SafeDebug.Log("SyncerDownloadDeletedAssetsMaps()");
		}

		protected override bool GetDeletedAssetID(int index, out Guid currentAssetID)
		{
			return accountManager.GetDeletedMapAssetID(index, out currentAssetID);
		}

		protected override Syncer NextSyncer()
		{
			// Discards the user tables, then returns an idle Syncer with both finish times set to
			// now and no error.
			CleanUp();
			return new Syncer(accountManager, miniatures, maps, storage, DateTime.Now, DateTime.Now, string.Empty);
		}

		protected override void Prepare()
		{
			statusMessage = "Syncing down deleted maps...";
			SafeDebug.Log(statusMessage);
			// Runs from the base constructor, so the count is fixed before the first Update.
			deletedAssets = accountManager.GetDeletedMapsCount();
		}

		protected override void BeginRemoveAsset(Guid assetID)
		{
			base.BeginRemoveAsset(assetID);
			// The removal reports back through OnRemoveCompleted, which moves to the next index.
			maps.BeginRemove(assetID, true, OnRemoveCompleted);
		}
	}
}
