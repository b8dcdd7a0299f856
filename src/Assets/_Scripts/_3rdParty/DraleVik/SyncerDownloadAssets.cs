/*
 * Downloads, one at a time, every active server asset of one kind into the user's collection, as a
 * state machine stepped by Update. For each asset it reads the ID and name and skips assets
 * deleted locally. It then checks four image files in turn (small and medium thumbnail, small and
 * medium texture) and downloads any that are missing. Last, it adds the asset's info to the user
 * collection unless the asset is already listed. Existence checks are asynchronous: a Begin method
 * raises existsCheckInProgress, and OnContains lowers it and stores the answer. Subclasses supply
 * the account manager calls, paths and the following stage.
 */
using System;
using ZalraDor;

namespace DraleVik
{
	public abstract class SyncerDownloadAssets : Syncer
	{
		/// <summary>
		/// For each asset the stages run in declared order; DownloadingCurrentFinished loops back
		/// to DownloadingCurrentStart, and Error or FinishedAll ends this stage on the following
		/// Update.
		/// </summary>
		enum eDownloadStage
		{
			DownloadingPreStart,
			DownloadingCurrentStart,
			
			CheckExistsCurrentThumbnailSmall,
			DownloadingCurrentThumbnailSmall,
			CheckExistsCurrentThumbnailMedium,
			DownloadingCurrentThumbnailMedium,
			CheckExistsCurrentTextureSmall,  
			DownloadingCurrentTextureSmall,
			CheckExistsCurrentTextureMedium,  
			DownloadingCurrentTextureMedium,
			CheckExistsCurrentInfo,
			DownloadingCurrentInfo,
			DownloadingCurrentFinished,
			Error,                             // There was an error
			FinishedAll
		};

		/// <summary>
		/// Filled by GetActiveAssets; the asset loop ends when currentID reaches it.
		/// </summary>
		protected int activeAssets = 0;            // Cached number of assets on the server
		Guid currentAssetID = Guid.NewGuid();  // Cache of the asset id
		string currentFriendlyName = string.Empty; // Cache of the asset friendly name
		/// <summary>
		/// Index into the server list; raised only when an asset is skipped as locally deleted or
		/// after DownloadingCurrentFinished.
		/// </summary>
		protected int currentID = 0;               // Cache of current asset
		eDownloadStage downloadStage;
		/// <summary>
		/// Set true by each Begin check and cleared by OnContains; while it is true, the check
		/// stages leave downloadStage unchanged.
		/// </summary>
		bool existsCheckInProgress;
		bool fileDoesExist;

		public SyncerDownloadAssets(IAccountManager accountManager, AssetCollections<PortraitAsset> miniatures,
		                            AssetCollections<MapAsset> maps, ZalraDor.IStorage storage,
		                            DateTime lastFinishTime, DateTime lastSuccessfulFinishTime)
			: base(accountManager, miniatures, maps, storage, lastFinishTime, lastSuccessfulFinishTime, string.Empty)
		{
			Prepare();
			downloadStage = eDownloadStage.DownloadingPreStart;
		}

		public override bool IsBusy
		{
			get { return true; }
		}

		public override Syncer Update()
		{
			// No stage advances while accountManager is incomplete. An error it reports discards
			// the user tables and returns an idle Syncer with that description, keeping the old
			// success time.
			if (accountManager.IsComplete)
			{
				if (accountManager.IsError)
				{
					CleanUp();
					return new Syncer(accountManager, miniatures, maps, storage, DateTime.Now, lastSuccessfulFinishTime, accountManager.ErrorDescription);
				}

				switch (downloadStage)
				{
					case eDownloadStage.DownloadingPreStart: 
						// With zero assets, this Update moves to DownloadingCurrentStart. The next
						// Update sets FinishedAll, and the third returns NextSyncer.
						downloadStage = eDownloadStage.DownloadingCurrentStart;
						GetActiveAssets();
						break;

					case eDownloadStage.DownloadingCurrentStart:
						if (currentID < activeAssets)
						{
							if (GetActiveAssetIDAndName(currentID, out currentAssetID, out currentFriendlyName))
							{
								SafeDebug.Log("Starting to download: " + currentFriendlyName + " " + currentAssetID.ToString());
								statusMessage = "Downloading " + new TorvaTia.Sanitizer().UnescapeUserInput(currentFriendlyName) + "...";

								// A skipped asset stays in this stage with currentID raised, so
								// the next Update looks at the following index.
								if (HasBeenDeletedLocally(currentAssetID))
								{
									++currentID; // Goto next asset
									SafeDebug.Log("Not downloaded because has been deleted locally.");
								}
								else
								{
									downloadStage = eDownloadStage.CheckExistsCurrentThumbnailSmall;
									BeginUserCollectionContainsThumbnailSmall(currentAssetID);
								}
							}
							else
							{
								// The base GetActiveAssetIDAndName always returns false, so
								// without an override any sync with assets ends here.
								errorDescription = "Failed to download ID and Name.";
								downloadStage = eDownloadStage.Error;
							}
						}
						else
						{
							downloadStage = eDownloadStage.FinishedAll;
						}
						break;

					case eDownloadStage.CheckExistsCurrentThumbnailSmall:
                        SafeDebug.Log("CheckExistsCurrentThumbnailSmall");
						// Until OnContains fires, each Update leaves this stage and returns this.
						if (!existsCheckInProgress)
						{
							if (fileDoesExist)
							{
                                SafeDebug.Log("ThumbnailSmall does exist.");
								downloadStage = eDownloadStage.CheckExistsCurrentThumbnailMedium;
								BeginUserCollectionContainsThumbnailMedium(currentAssetID);
							}
							else
							{
								downloadStage = eDownloadStage.DownloadingCurrentThumbnailSmall;
								StartDownloadingThumbnailSmall(currentAssetID);
							}
						}
						break;

					case eDownloadStage.DownloadingCurrentThumbnailSmall:
                        SafeDebug.Log("DownloadingCurrentThumbnailSmall");
						// Moves on without starting a new check. The next check stage therefore
						// reads the flags left by the last check (not in progress, not present)
						// and goes straight to its download. This repeats after each later
						// download up to the medium texture.
						downloadStage = eDownloadStage.CheckExistsCurrentThumbnailMedium;
						break;

					case eDownloadStage.CheckExistsCurrentThumbnailMedium:
                        SafeDebug.Log("CheckExistsCurrentThumbnailMedium");
						if (!existsCheckInProgress)
						{
							if (fileDoesExist)
							{
								downloadStage = eDownloadStage.CheckExistsCurrentTextureSmall;
								BeginUserCollectionContainsTextureSmall(currentAssetID);
							}
							else
							{
								downloadStage = eDownloadStage.DownloadingCurrentThumbnailMedium;
								StartDownloadingThumbnailMedium(currentAssetID);
							}
						}
						break;

					case eDownloadStage.DownloadingCurrentThumbnailMedium:
                        SafeDebug.Log("DownloadedCurrentThumbnailMedium");
						downloadStage = eDownloadStage.CheckExistsCurrentTextureSmall;
						break;

					case eDownloadStage.CheckExistsCurrentTextureSmall:
						SafeDebug.Log("CheckExistsCurrentTextureSmall");
						if (!existsCheckInProgress)
						{
							if (fileDoesExist)
							{
								SafeDebug.Log("TextureSmall does exist.");
								downloadStage = eDownloadStage.CheckExistsCurrentTextureMedium;
								BeginUserCollectionContainsTextureMedium(currentAssetID);
							}
							else
							{
								downloadStage = eDownloadStage.DownloadingCurrentTextureSmall;
								StartDownloadingTextureSmall(currentAssetID);
							}
						}
						break;

					case eDownloadStage.DownloadingCurrentTextureSmall:
						SafeDebug.Log("DownloadedCurrentTextureSmall");
						downloadStage = eDownloadStage.CheckExistsCurrentTextureMedium;
						break;
						
					case eDownloadStage.CheckExistsCurrentTextureMedium:
						SafeDebug.Log("CheckExistsCurrentTextureMedium");
						if (!existsCheckInProgress)
						{
							if (fileDoesExist)
							{
								SafeDebug.Log("TextureMedium does exist.");
								downloadStage = eDownloadStage.CheckExistsCurrentInfo;
								BeginUserCollectionContains(currentAssetID);
							}
							else
							{
								SafeDebug.Log("TextureMedium missing.");
								downloadStage = eDownloadStage.DownloadingCurrentTextureMedium;
								StartDownloadingTextureMedium(currentAssetID);
							}
						}
						break;

					case eDownloadStage.DownloadingCurrentTextureMedium:
						SafeDebug.Log("DownloadedCurrentTextureMedium");
						downloadStage = eDownloadStage.CheckExistsCurrentInfo;
						// This download stage, unlike the others, starts the check that the info
						// stage waits on.
						BeginUserCollectionContains(currentAssetID);
						break;

					case eDownloadStage.CheckExistsCurrentInfo:
						SafeDebug.Log("CheckExistsCurrentInfo");
						if (!existsCheckInProgress)
						{
							if (fileDoesExist)
							{
								// An asset already in the user collection is not added again.
								downloadStage = eDownloadStage.DownloadingCurrentFinished;
							}
							else
							{
								downloadStage = eDownloadStage.DownloadingCurrentInfo;
							}
						}
						break;

					case eDownloadStage.DownloadingCurrentInfo:
						SafeDebug.Log("DownloadingCurrentInfo");
						// Passes the list index plus the ID and name read in
						// DownloadingCurrentStart.
						if (GetActiveAssetInfoAndAddItToUserCollection(currentID, currentAssetID, currentFriendlyName))
						{
							downloadStage = eDownloadStage.DownloadingCurrentFinished;
						}
						else
						{
							errorDescription = "Failed to download asset info.";
							downloadStage = eDownloadStage.Error;
						}
						break;
					case eDownloadStage.DownloadingCurrentFinished:
						SafeDebug.Log("Finished downloading asset");
						++currentID; // Goto next asset
						downloadStage = eDownloadStage.DownloadingCurrentStart;
						break;
					case eDownloadStage.Error:
						// Reached after a failed ID/name or info read; the idle Syncer carries the
						// text set there and keeps the old success time.
						return new Syncer(accountManager, miniatures, maps, storage, DateTime.Now, lastSuccessfulFinishTime, errorDescription);
					default:
						// FinishedAll ends up here.
						return NextSyncer();
				}
			}

			return this;
		}

		protected virtual void GetActiveAssets()
		{
		}

		protected virtual bool GetActiveAssetIDAndName(int index, out Guid assetID, out string friendlyName)
		{
			assetID = Guid.Empty;
			friendlyName = string.Empty;
			return false;
		}

		protected virtual bool GetActiveAssetInfoAndAddItToUserCollection(int index, Guid assetID, string friendlyName)
		{
			return false;
		}

		protected virtual bool HasBeenDeletedLocally(Guid assetID)
		{
			return false;
		}

		protected virtual void StartDownloadingThumbnailSmall(Guid assetID)
		{
		}

		protected virtual void StartDownloadingThumbnailMedium(Guid assetID)
		{
		}

		protected virtual void StartDownloadingTextureSmall(Guid assetID)
		{
		}

		protected virtual void StartDownloadingTextureMedium(Guid assetID)
		{
		}

		protected virtual string ThumbnailSmallPath(Guid assetID)
		{
			return string.Empty;
		}

		protected virtual string ThumbnailMediumPath(Guid assetID)
		{
			return string.Empty;
		}

		protected virtual string TextureSmallPath(Guid assetID)
		{
			return string.Empty;
		}

		protected virtual string TextureMediumPath(Guid assetID)
		{
			return string.Empty;
		}

		/// <summary>
		/// Each Begin method resets the pair to "in progress, absent". Overrides call the base
		/// first and then start an async check that answers through OnContains. Without such an
		/// override nothing would call OnContains, and the check stage would wait forever.
		/// </summary>
		protected virtual void BeginUserCollectionContainsThumbnailSmall(Guid assetID)
		{
			existsCheckInProgress = true;
			fileDoesExist = false;
		}

		protected virtual void BeginUserCollectionContainsThumbnailMedium(Guid assetID)
		{
			existsCheckInProgress = true;
			fileDoesExist = false;
		}

		protected virtual void BeginUserCollectionContainsTextureSmall(Guid assetID)
		{
			existsCheckInProgress = true;
			fileDoesExist = false;
		}

		protected virtual void BeginUserCollectionContainsTextureMedium(Guid assetID)
		{
			existsCheckInProgress = true;
			fileDoesExist = false;
		}

		protected virtual void BeginUserCollectionContains(Guid assetID)
		{
			existsCheckInProgress = true;
			fileDoesExist = false;
		}

		/// <summary>
		/// Callback handed to every async check; the waiting check stage only moves once this is
		/// called.
		/// </summary>
		protected void OnContains(bool isPresent)
		{
			existsCheckInProgress = false;
			fileDoesExist = isPresent;
		}
	}
}
