/*
 * Removes locally each miniature that the account manager lists as deleted, then hands over to
 * SyncerUploadDeletedAssetsMaps. The base class drives the loop, and this class supplies the
 * count, the IDs and the removal call.
 */
using System;
using ZalraDor;

namespace DraleVik
{
	public class SyncerDownloadDeletedAssetsPortraits : SyncerDownloadDeletedAssets
	{
		public SyncerDownloadDeletedAssetsPortraits(IAccountManager accountManager, AssetCollections<PortraitAsset> miniatures,
		                                            AssetCollections<MapAsset> maps, ZalraDor.IStorage storage,
		                                            DateTime lastFinishTime, DateTime lastSuccessfulFinishTime)
			: base(accountManager, miniatures, maps, storage, lastFinishTime, lastSuccessfulFinishTime)
		{
            SafeDebug.Log("SyncerDownloadDeletedAssetsPortraits()");
		}

		protected override bool GetDeletedAssetID(int index, out Guid currentAssetID)
		{
			return accountManager.GetDeletedMiniatureAssetID(index, out currentAssetID);
		}

		protected override Syncer NextSyncer()
		{
			// Sets the last finish time to now and carries the success time over unchanged.
			return new SyncerUploadDeletedAssetsMaps(accountManager, miniatures, maps, storage, DateTime.Now, lastSuccessfulFinishTime);
		}

		protected override void Prepare()
		{
			statusMessage = "Syncing down deleted miniatures...";
            SafeDebug.Log(statusMessage);
			// Runs from the base constructor, so the count is fixed before the first Update.
			deletedAssets = accountManager.GetDeletedMiniaturesCount();
		}

		protected override void BeginRemoveAsset(Guid assetID)
		{
            SafeDebug.Log("BeginRemoveAsset(" + assetID + ")");
			base.BeginRemoveAsset(assetID);
			// The removal reports back through OnRemoveCompleted, which moves to the next index.
			miniatures.BeginRemove(assetID, true, OnRemoveCompleted);
		}
	}
}
