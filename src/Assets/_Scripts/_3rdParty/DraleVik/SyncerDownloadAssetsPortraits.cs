/*
 * Provides the miniature hooks for the per-asset download stage, mirroring the map version.
 * Counts, IDs, names and sizes come from the account manager's miniature calls. Files are placed
 * under paths from the miniatures collection, and each new asset is added to that collection as a
 * PortraitAsset. Each download and its matching existence check compute the path the same way, so
 * a file saved by a download is found by later checks. After the last miniature, the stage hands
 * over to SyncerDownloadDeletedAssetsPortraits.
 */
using System;
using UnityEngine;
using ZalraDor;

namespace DraleVik
{
	public class SyncerDownloadAssetsPortraits :  SyncerDownloadAssets
	{
		public SyncerDownloadAssetsPortraits(IAccountManager accountManager, AssetCollections<PortraitAsset> miniatures,
		                                     AssetCollections<MapAsset> maps,
		                                     ZalraDor.IStorage storage,
		                                     DateTime lastFinishTime, DateTime lastSuccessfulFinishTime)
			: base(accountManager, miniatures, maps, storage, lastFinishTime, lastSuccessfulFinishTime)
		{
            SafeDebug.Log("SyncerDownloadAssetsPortraits()");
		}

		protected override bool GetActiveAssetIDAndName(int index, out Guid assetID, out string sanitizedFriendlyName)
		{
			return accountManager.GetActiveMiniatureAssetIDAndName(index, out assetID, out sanitizedFriendlyName);
		}

		protected override bool GetActiveAssetInfoAndAddItToUserCollection(int index, Guid assetID, string sanitizedFriendlyName)
		{
			string dataURL;
			eMiniatureModelType modelType;
			eBoardPieceFormFactor formFactor;
			int size;
			// Reads by currentID, which the base stage also passes as index.
			bool success = accountManager.GetActiveMiniatureInfo(currentID, out dataURL, out modelType, out formFactor, out size);

			// Logs the collection size before the add, so a count of n means n entries were
			// already present.
			SafeDebug.Log("When adding active asset to user collection, it was already size " + miniatures.UserCollection.Count);
			if (success)
			{
				// Of the values read, only size reaches the new asset; the asset ID string fills
				// both the first and the last argument.
				PortraitAsset asset = new PortraitAsset(assetID.ToString(), sanitizedFriendlyName, size, assetID.ToString());
				miniatures.AddUserAsset(asset);
				// Sorts after each add and then starts an async save without waiting for it.
				miniatures.Sort();
				miniatures.SaveUserCollectionAsync();
				return true;
			}
			else
			{
				return false;
			}
		}

		protected override void GetActiveAssets()
		{
            // Read once by the first stage, after the refresh started in Prepare.
            activeAssets = accountManager.GetActiveMiniaturesCount();
			SafeDebug.Log("Active miniatures: " + activeAssets );
		}

		protected override bool HasBeenDeletedLocally(Guid assetID)
		{
			// Miniatures the user deleted locally are not fetched again.
			return miniatures.DeletedUserAssets().Contains(assetID);
		}

		protected override void Prepare()
		{
			statusMessage = "Syncing down miniatures...";
			SafeDebug.Log(statusMessage);
			// Requested in the constructor; the first Update waits for accountManager.IsComplete
			// before the count is read.
			accountManager.RefreshActiveAndDeletedMiniatures();
		}

		protected override Syncer NextSyncer()
		{
			// Marks the download as finished now and carries the success time over unchanged.
			return new SyncerDownloadDeletedAssetsPortraits(accountManager, miniatures, maps, storage, DateTime.Now, lastSuccessfulFinishTime);
		}

        protected override void StartDownloadingThumbnailSmall(Guid assetID)
		{
			// A default PortraitAsset is created only to supply the size; the matching check
			// rebuilds this exact path.
			accountManager.DownloadThumbnailSmall(assetID, miniatures.UserThumbnailSavePath(assetID.ToString(), new PortraitAsset().ThumbnailSmallSize));
		}

        protected override void StartDownloadingThumbnailMedium(Guid assetID)
		{
			accountManager.DownloadThumbnailMedium(assetID, miniatures.UserThumbnailSavePath(assetID.ToString(), new PortraitAsset().ThumbnailMediumSize));
		}

        protected override void StartDownloadingTextureSmall(Guid assetID)
		{
			// false selects the small texture path and true the medium one, as in the checks
			// below.
			accountManager.DownloadTextureSmall(assetID,miniatures.UserTextureSavePath(assetID.ToString(), false));
		}

        protected override void StartDownloadingTextureMedium(Guid assetID)
		{
			accountManager.DownloadTextureMedium(assetID, miniatures.UserTextureSavePath(assetID.ToString(), true));
		}

        protected override void BeginUserCollectionContainsThumbnailSmall(Guid assetID)
		{
			base.BeginUserCollectionContainsThumbnailSmall(assetID);
			PortraitAsset portraitAsset = new PortraitAsset();
			string path = miniatures.UserThumbnailSavePath(assetID.ToString(), portraitAsset.ThumbnailSmallSize);
			SafeDebug.Log("Got file location for BeginUserCollectionContainsThumbnailSmall()");
			// The base call raised existsCheckInProgress; OnContains lowers it and records whether
			// the file exists.
			storage.FileExistsAsync(path, OnContains);  
		}

        protected override void BeginUserCollectionContainsThumbnailMedium(Guid assetID)
		{
			base.BeginUserCollectionContainsThumbnailMedium(assetID);
			PortraitAsset portrait = new PortraitAsset();
			string path = miniatures.UserThumbnailSavePath(assetID.ToString(), portrait.ThumbnailMediumSize);
			SafeDebug.Log("Got file location for BeginUserCollectionContainsThumbnailMedium()");
			storage.FileExistsAsync(path, OnContains);  
		}

		protected override void BeginUserCollectionContainsTextureSmall(Guid assetID)
		{
			SafeDebug.Log("BeginUserCollectionContainsTextureSmall()");
			base.BeginUserCollectionContainsTextureSmall(assetID);
			string path = miniatures.UserTextureSavePath(assetID.ToString(), false);
			storage.FileExistsAsync(path, OnContains);  
		}

		protected override void BeginUserCollectionContainsTextureMedium(Guid assetID)
		{
			SafeDebug.Log("BeginUserCollectionContainsTextureMedium()");
			base.BeginUserCollectionContainsTextureMedium(assetID);
			string path = miniatures.UserTextureSavePath(assetID.ToString(), true);
			storage.FileExistsAsync(path, OnContains); 
		}

		protected override void BeginUserCollectionContains(Guid assetID)
		{
			base.BeginUserCollectionContains(assetID);
			// Asks the user collection, not storage, whether the asset is already listed.
			miniatures.UserCollection.BeginContains(assetID, OnContains);  
		}
	}
}
