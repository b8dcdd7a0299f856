/*
 * Removes, one at a time, each asset listed as deleted from the local collection, then moves to
 * NextSyncer. Prepare sets deletedAssets in the constructor. Each removal raises isRemovingAsset
 * until OnRemoveCompleted lowers it and advances the index.
 */
using System;

namespace DraleVik
{
	public  abstract class SyncerDownloadDeletedAssets : Syncer
	{		
		int currentID;              // Cached value of current asset being downloaded
		protected int deletedAssets;
		bool isRemovingAsset;

		public SyncerDownloadDeletedAssets(IAccountManager accountManager, AssetCollections<PortraitAsset> miniatures,
		                                   AssetCollections<MapAsset> maps, ZalraDor.IStorage storage,
		                                   DateTime lastFinishTime, DateTime lastSuccessfulFinishTime)
			: base(accountManager, miniatures, maps, storage, lastFinishTime, lastSuccessfulFinishTime, string.Empty)
		{
			Prepare();
		}

		public override bool IsBusy
		{
			get { return true; }
		}

		public override Syncer Update()
		{
			// With zero deleted assets, the first Update returns NextSyncer.
			if (currentID < deletedAssets)
			{
				if (!isRemovingAsset)
				{
					Guid currentAssetID;
					if (GetDeletedAssetID(currentID, out currentAssetID))
					{
						BeginRemoveAsset(currentAssetID);
					}
					else
					{
						// An index whose ID cannot be read is skipped at once.
						OnRemoveCompleted();
					}
				}
				// Unlike the download stage, this loop does not wait on accountManager.IsComplete.
				return this;
			}
			else
				return NextSyncer();
		}

		protected virtual bool GetDeletedAssetID(int index, out Guid currentAssetID)
		{
			currentAssetID = Guid.Empty;
			return false;
		}

		protected virtual void BeginRemoveAsset(Guid assetID)
		{
			// Overrides call this first and then start a removal that calls OnRemoveCompleted;
			// until then, Update only returns this.
			isRemovingAsset = true;
		}

		protected void OnRemoveCompleted()
		{
			isRemovingAsset = false;
			++currentID;
		}
	}
}
