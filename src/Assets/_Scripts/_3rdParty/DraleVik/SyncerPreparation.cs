/*
 * First busy stage after StartSync. It asks the account manager for blob lists, waits for that
 * request to finish, then either ends the sync with an error or moves on to
 * SyncerUploadDeletedAssetsPortraits.
 */
using System;
using ZalraDor;

namespace DraleVik
{
	public class SyncerPreparation : Syncer
	{
		public SyncerPreparation(IAccountManager accountManager, AssetCollections<PortraitAsset> miniatures,
		                         AssetCollections<MapAsset> maps, ZalraDor.IStorage storage,
		                         DateTime lastFinishTime, DateTime lastSuccessfulFinishTime)
			: base(accountManager, miniatures, maps, storage, lastFinishTime, lastSuccessfulFinishTime, string.Empty)
		{
            statusMessage = "Preparing sync...";
            SafeDebug.Log(statusMessage);
			// Started in the constructor, so the request is already running when the first Update
			// checks IsComplete.
			accountManager.FetchBlobLists();		
		}

		public override bool IsBusy
		{
			get {
				return true;
			}
		}

		public override Syncer Update()
		{
			if (accountManager.IsComplete)
			{
				if (accountManager.IsError)
				{
					// Sets the last finish time to now, keeps the old success time, and carries
					// the account manager's error text.
					return new Syncer(accountManager, miniatures, maps, storage, DateTime.Now, lastSuccessfulFinishTime, accountManager.ErrorDescription);
				}
				else
				{
					// Both finish times pass through unchanged.
					return new SyncerUploadDeletedAssetsPortraits(accountManager, miniatures, maps, storage, lastFinishTime, lastSuccessfulFinishTime);
				}
			}
			else
			{
				return this;
			}
		}
	}
}
