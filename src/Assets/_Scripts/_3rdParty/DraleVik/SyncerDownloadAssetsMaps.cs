/*
 * Provides the map hooks for the per-asset download stage. IDs, names, counts and info come from
 * the account manager's map calls. Local files live under paths from the maps collection, and
 * finished assets are added to it as MapAsset entries. Each download and its matching check build
 * the path the same way, so a file saved by a download is found by later checks. When all maps are
 * processed, the stage hands over to SyncerDownloadDeletedAssetsMaps.
 */
using System;
using UnityEngine;
using ZalraDor;

namespace DraleVik
{
	public class SyncerDownloadAssetsMaps : SyncerDownloadAssets
	{
		public SyncerDownloadAssetsMaps(IAccountManager accountManager, AssetCollections<PortraitAsset> miniatures,
		                                AssetCollections<MapAsset> maps, ZalraDor.IStorage storage,
		                                DateTime lastFinishTime, DateTime lastSuccessfulFinishTime)
			: base(accountManager, miniatures, maps, storage, lastFinishTime, lastSuccessfulFinishTime)
		{
            SafeDebug.Log("SyncerDownloadAssetsMaps()");
		}

		protected override bool GetActiveAssetIDAndName(int index, out Guid assetID, out string sanitizedFriendlyName)
		{
			return accountManager.GetActiveMapAssetIDAndName(index, out assetID, out sanitizedFriendlyName);
		}

		protected override bool GetActiveAssetInfoAndAddItToUserCollection(int index, Guid assetID, string sanitizedFriendlyName)
		{
			Vector2 flatSize;
			float createdVersion;
			// Reads by currentID rather than index; the base stage passes currentID, so the two
			// are equal.
			if (accountManager.GetActiveMapInfo(currentID, out flatSize, out createdVersion))
			{
				// The asset ID string fills both the first and the last constructor argument.
				MapAsset asset = new MapAsset(assetID.ToString(), sanitizedFriendlyName, createdVersion, flatSize, assetID.ToString());
				maps.AddUserAsset(asset);
				// Sorts after each add and then starts an async save without waiting for it.
				maps.Sort();
				maps.SaveUserCollectionAsync();
				return true;
			}
			return false;
		}

		protected override void GetActiveAssets()
		{
            activeAssets = accountManager.GetActiveMapsCount();
			SafeDebug.Log("Active maps: " + activeAssets );
		}

		protected override void Prepare()
		{
			statusMessage = "Syncing down maps...";
			SafeDebug.Log(statusMessage);
			// Requested in the constructor, before the first Update, which waits for
			// accountManager.IsComplete before reading the map count.
			accountManager.RefreshActiveAndDeletedMaps();
		}

		protected override bool HasBeenDeletedLocally(Guid assetID)
		{
			// Maps the user deleted locally are not fetched again.
			return maps.DeletedUserAssets().Contains(assetID);
		}

		protected override Syncer NextSyncer()
		{
			// Marks the download as finished now and carries the success time over unchanged.
			return new SyncerDownloadDeletedAssetsMaps(accountManager, miniatures, maps, storage, DateTime.Now, lastSuccessfulFinishTime);
		}

		protected override void StartDownloadingThumbnailSmall(Guid assetID)
		{
			// A default MapAsset is created only to supply the thumbnail size; the check below
			// rebuilds the same path.
			accountManager.DownloadThumbnailSmall(assetID, maps.UserThumbnailSavePath(assetID.ToString(), new MapAsset().ThumbnailSmallSize));
		}

		protected override void StartDownloadingThumbnailMedium(Guid assetID)
		{
			accountManager.DownloadThumbnailMedium(assetID, maps.UserThumbnailSavePath(assetID.ToString(), new MapAsset().ThumbnailMediumSize));
		}

		protected override void StartDownloadingTextureSmall(Guid assetID)
		{
			// false selects the small texture path and true the medium one, matching the texture
			// checks below.
			accountManager.DownloadTextureSmall(assetID, maps.UserTextureSavePath(assetID.ToString(), false));
		}

		protected override void StartDownloadingTextureMedium(Guid assetID)
		{
			accountManager.DownloadTextureMedium(assetID, maps.UserTextureSavePath(assetID.ToString(), true));
		}

		protected override void BeginUserCollectionContainsThumbnailSmall(Guid assetID)
		{
			base.BeginUserCollectionContainsThumbnailSmall(assetID);
			MapAsset asset = new MapAsset();
			string path = maps.UserThumbnailSavePath(assetID.ToString(), asset.ThumbnailSmallSize);
            SafeDebug.Log("Got file location");
            // The base call raised existsCheckInProgress; OnContains lowers it when storage
            // answers.
            storage.FileExistsAsync(path, OnContains);
		}

		protected override void BeginUserCollectionContainsThumbnailMedium(Guid assetID)
		{
			base.BeginUserCollectionContainsThumbnailMedium(assetID);
			MapAsset asset = new MapAsset();
			string path = maps.UserThumbnailSavePath(assetID.ToString(), asset.ThumbnailMediumSize);
			SafeDebug.Log("Got file location");
			storage.FileExistsAsync(path, OnContains);
		}

		protected override void BeginUserCollectionContainsTextureSmall(Guid assetID)
		{
			base.BeginUserCollectionContainsTextureSmall(assetID);
			string path = maps.UserTextureSavePath(assetID.ToString(), false);
			storage.FileExistsAsync(path, OnContains);
		}

		protected override void BeginUserCollectionContainsTextureMedium(Guid assetID)
		{
			base.BeginUserCollectionContainsTextureMedium(assetID);
			string path = maps.UserTextureSavePath(assetID.ToString(), true);
			storage.FileExistsAsync(path, OnContains);
		}

		protected override void BeginUserCollectionContains(Guid assetID)
		{
			base.BeginUserCollectionContains(assetID);
			// This check asks the user collection, not storage, whether the asset is already
			// listed.
			maps.UserCollection.BeginContains(assetID, OnContains);  
		}
	}
}
