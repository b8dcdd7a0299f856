using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using TorvaTia;
using ZalraDor;

namespace DraleVik
{
//***********
public class DownloadedAssetCollection
//***********
	<
	T
	>
	: AssetCollection
	<
	T
	>, IHttpUseStatus
	where T : AssetBase, new()
{
	private	List<Guid>	toDownload			= new List<Guid>();
	private	Guid		downloading			= Guid.Empty;
	private IAccountManager accountManager = null;
	private TorvaTia.IAzureMobileServices azure = null;
	private IDeviceSpec deviceSpec = null;
	private IHttpUseStatus httpUseStatus = null;
	private IStorage storage = null;
	private Guid assetIDForContainsCheck = Guid.Empty;
	private Action<bool> onContains = null;

//*******************
	public				DownloadedAssetCollection()
//*******************
	{
	}//end of constructor

//*************
	public bool	Downloading
//*************
	{
		get
		{
			// Only one asset downloads at a time. downloading holds its ID, and Guid.Empty means
			// nothing is in progress.
			return !downloading.Equals(Guid.Empty);
		}
	}//end of Downloading

    //***************
	public bool HttpInUse
	//***************
	{
	    get
	    {
	        // This collection is itself an HTTP user and reports true exactly when Downloading is
	        // true, so other users of the connection can wait while a texture transfers.
	        return !this.downloading.Equals(Guid.Empty);
	    }
	}

    //*******
	public void Init(
	    IAccountManager accountManager,
	    TorvaTia.IAzureMobileServices azure,
	    IDeviceSpec deviceSpec,
	    IStorage storage,
	    IHttpUseStatus httpUseStatus)
	//*******
	{
	    // Must run before BeginContains or any download, since those paths use these services
	    // without null checks.
	    this.accountManager = accountManager;
		this.azure = azure;
		this.deviceSpec = deviceSpec;
	    this.httpUseStatus = httpUseStatus;
		this.storage = storage;
	}//end of method Init

//**************************************************
	public override void BeginContains(Guid assetID,
		Action<bool> onContains)
//**************************************************
	{
		SafeDebug.Log(SafeDebug.eRichTextColour.lightblue, "DownloadedAssetCollection.BeginContains() for \"" + assetID.ToString() + "\".");

		// Only one check may be in flight at a time. A second call before the storage callback
		// returns overwrites the ID and callback that OnContains reads.
		this.assetIDForContainsCheck = assetID;
		this.onContains = onContains;

		// Are we checking for an asset that's already been loaded and available in assetFromGuid?...
		//
		if (assetFromGuid.ContainsKey(assetID) == true)
		{
			SafeDebug.Log("assetID found.");

			string textureLoadUrl = "";
			if (TryGetTextureLoadUrl(assetID, out textureLoadUrl) == true)
			{
				SafeDebug.Log("load URL for asset that was found: " + textureLoadUrl);

				string chopPath = FileUtil.PathWithoutFileProtocolPrefix(textureLoadUrl);

				storage.FileExistsAsync(chopPath, OnContains);
			}
			else
				OnContains(false);
		}
		else
		{
			// First we check whether the texture is on disk, whether (say) the user downloaded a texture
			// and quit before it would be in the assetFromGuid dictionary.
			//
			string chopPath2 = TextureSavePath(assetID.ToString(), this.deviceSpec.UseMediumSizedTextures);
			storage.FileExistsAsync(chopPath2, OnContains);
		}
	}//end of BeginContains

	//*********************************
	private void OnContains(bool isPresent)
	//*********************************
	{
		if (isPresent == true)
		{
			if (this.assetFromGuid.ContainsKey(this.assetIDForContainsCheck) == true)
				this.onContains(true);
			else
			{
				// In theory this could happen: we checked and found that the asset was available, as a
				// downloaded file.  But, the asset is still in the downloading queue and hasn't been added to
				// that dictionary yet.
				//
				if (this.assetIDForContainsCheck == this.downloading)
					this.onContains(false);
				else
				{
					// Registers a file left on disk so later TryGetTextureLoadUrl calls find it.
					// The texture name is the ID string, which matches the file name the download
					// writes.
					T	newAsset	= new T();
					newAsset.AssetID = this.assetIDForContainsCheck;
                    newAsset.TextureName = this.assetIDForContainsCheck.ToString();	// One big exception: for downloaded
																						//   assets the name of the texture
																						//   we base on the AssetID.
					this.assetFromGuid.Add(this.assetIDForContainsCheck, newAsset);
					SafeDebug.Log("Asset added to DownloadedAssetCollection that was present on disk but not in assetFromGuid.");
					this.onContains.Invoke(true);
				}
			}
		}
		else
		{
			// Not present in the downloaded collection, we will start downloading this asset next
			// if nothing else is in progress.
			//
			AddTextureToDownloadQueue(this.assetIDForContainsCheck);
			// A miss queues the asset (once only) and starts it if nothing is downloading. The
			// caller is told false straight away, not when the download ends.
			StartDownloadingNextAssetIfFree();

			this.onContains.Invoke(false);
		}
	}//end of OnContains

	//*******************************************************************************
	public override void BeginGetTextureLoadUrl(Guid assetID, Action<string> onSucceeded,
		Action<string> onFailed)
	//*******************************************************************************
	{
		base.BeginGetTextureLoadUrl(assetID, onSucceeded, onFailed);

		string savePath = this.TextureSavePath(assetID.ToString(), this.deviceSpec.UseMediumSizedTextures);
		string loadUrl = "file://" + savePath;
		onSucceeded.Invoke(loadUrl);
	}//end of BeginGetTextureLoadUrl

	
	//*******************************************************************
	private void OnGetTextureLoadUrlSucceeded(string loadUrl)
	//*******************************************************************
	{
		this.onGetTextureLoadUrlSucceeded(loadUrl);
	}//end of OnGetTextureLoadUrlSucceeded

	//*******************************************************************
	private void OnGetTextureLoadUrlFailed(string errorDescription)
	//*******************************************************************
	{
		this.OnGetTextureLoadUrlFailed(errorDescription);
	}//end of OnGetTextureLoadUrlFailed

	// Eg. "Application/Cache/Assets/Textures/Maps/helloworld.dxt"
	//***********************************************
	public string TextureSavePath(string textureNameToSave, bool isMediumSized)
	//***********************************************
	{
		T	temp	= new T();

		// new T() only supplies the per-type folder names and extension. Eg. name "abc" with
		// medium textures and FileExtension "dxt" gives
		// temporaryCachePath/StoreFolder/ExtraTextureMediumFolder/abc.dxt.
		string folder = FileUtil.Combine(UnityEngine.Application.temporaryCachePath, temp.StoreFolder);
		string subFolder;

		if (isMediumSized == true)
			subFolder = temp.ExtraTextureMediumFolder;
		else
			subFolder = temp.ExtraTextureSmallFolder;

		folder = FileUtil.Combine(folder, subFolder);

		// Directory creation is started but not waited for. The path is returned at once, and a
		// failure is only logged.
		this.storage.CreateDirectoryAsync(folder, () => { }, (s) =>
		{
			SafeDebug.LogError("Creation of directory \"" + folder + "\" failed: " + s);
		});

		// Now for the path to the actual texture file...
		//
		string name = textureNameToSave;
		name = name + "." + temp.FileExtension;

		string result = FileUtil.Combine(folder, name);

		return result;
	}//end of TextureSavePath

	//**************************************************************************
	public override bool TryGetTextureLoadUrl(Guid  assetID, out string textureLoadUrl)
	//**************************************************************************
	{
		// Check if the the texture is not available: we don't check for whether the file exists here
		// because we may be downloading, or we may be waiting to download, the texture.
		// Clients must check with BeginContains() first.
		T asset;
		// Answers only from the dictionary, so true does not mean the file exists, and an asset
		// that is only queued gives false.
		if (assetFromGuid.TryGetValue(assetID, out asset) == true)
		{
			// This has to be a correct path for either the map or avatar textures...
			textureLoadUrl = "file://" + TextureSavePath(asset.TextureName, DeviceSpec.Current.UseMediumSizedTextures);
			return true;
		}
		else
		{
			textureLoadUrl = null;
			return false;
		}
	}//end of TryGetLoadUrl

	//**********************************************************
	private	void AddTextureToDownloadQueue(Guid assetID)
	//**********************************************************
	{
		// May be already in queue...
		//
		bool	alreadExists	= false;
		foreach(Guid existingGuid in toDownload)
			if (existingGuid.Equals(assetID) == true)
			{
				SafeDebug.Log("Texture to download was already in queue.");
				alreadExists	= true;
				break;
			}
		// Skips IDs already queued and the one currently downloading, so repeated misses on the
		// same asset never queue it twice.
		if (alreadExists == false && !downloading.Equals(assetID))
		{
			SafeDebug.Log("Adding texture to download queue (" + assetID.ToString() + ").");
			toDownload.Add(assetID);
		}
	}//end of AddTextureToDownloadQueue

	//**************************************************************
	private	void StartDownloadingNextAssetIfFree()
	//**************************************************************
	{
		if (this.downloading == Guid.Empty)
			this.StartDownloadingNextAsset();
	}//end of StartDownloadingNextAssetIfFree

	//**************************************************************
	private	void StartDownloadingNextAsset()
	//**************************************************************
	{
		SafeDebug.Log("DownloadedAssetCollection.StartDownloadingNextAsset()");
		// All four conditions must hold. Otherwise nothing retries from here, and the queue waits
		// until a miss in OnContains or a finished download calls this again.
		if (this.toDownload.Count > 0 && this.accountManager.IsLoggedInToAzure &&
			this.azure.Busy == false && this.httpUseStatus.HttpInUse == false)
		{
			// Empty IDs at the head of the queue are dropped until a real ID is taken or the queue
			// runs out.
			do
			{
				this.downloading	= this.toDownload[0];
				this.toDownload.RemoveAt(0);
			}
			while (this.downloading == Guid.Empty && this.toDownload.Count > 0);
			SafeDebug.Log("Starting to download next asset: " + this.downloading.ToString());

			StartDownloadingAsset(this.downloading);
		}
		else
			SafeDebug.Log("Not downloading. toDownload.Count: " + toDownload.Count + ", accountManager.IsLoggedInToAzure: "
				+ this.accountManager.IsLoggedInToAzure + ", azure.Busy: " + azure.Busy + ", httpUseStatus: "
				+ this.httpUseStatus.HttpInUse);
	}//end of StartDownloadingNextAsset

	//*************************************************
	private	void StartDownloadingAsset(Guid assetID)
	//*************************************************
	{
		this.downloading	= assetID;

		// We use the assetID with capitals as the save file name for downloaded textures so we can tell them
		// apart later from the included textures...
		//
		string	savePath	= this.TextureSavePath(assetID.ToString(), this.deviceSpec.UseMediumSizedTextures);

		// The save path and file name are the same for both calls. Only the texture size requested
		// from the service differs.
		if (this.deviceSpec.UseMediumSizedTextures)
			this.azure.DownloadAnyonesTextureMedium(assetID,
				savePath,
				this.OnDownloadSucceeded, this.OnDownloadFailed
			);
		else
			this.azure.DownloadAnyonesTextureSmall(assetID,
				savePath,
				this.OnDownloadSucceeded, this.OnDownloadFailed
			);
	}//end of StartDownloadingAsset

	//**************************************************************
	private	void OnDownloadSucceeded()
	//**************************************************************
	{
		SafeDebug.Log("Download of texture succeeded");

		// Add entry for this downloaded asset to our base-class dictionary...
		//
		T	asset	= new T();
		asset.AssetID = this.downloading;
		asset.TextureName = this.downloading.ToString();	// We use the AssetID as the name of the resource.
		SafeDebug.Log("AssetID retrieved for saving: " + downloading.ToString());
		// An ArgumentException from Add is only logged, so downloading is still cleared and the
		// queue still advances.
		try
		{
			this.Add(asset);
		}
		catch (ArgumentException argExc)
		{
			SafeDebug.Log("Error adding downloaded asset: " + argExc.Message);
		}

		// Cleared before the next start so that Downloading and HttpInUse read false, and
		// OnContains no longer treats this ID as in progress.
		this.downloading	= Guid.Empty;

		// Start the next one...
		//
		this.StartDownloadingNextAsset();
	}//end of OnDownloadSucceeded

	//****************************************
	private	void OnDownloadFailed(string error)
	//****************************************
	{
		SafeDebug.Log("Download of texture failed: " + error);

        // Add the failed download back in to the list.  Later when httpUseStatus.HttpInUse == false, we will start the
        // download again...
        this.toDownload.Add(this.downloading);
		// The failed ID goes to the back of the queue, so other waiting assets are tried first. If
		// it is the only one and the conditions still hold, it is retried at once.
		this.downloading	= Guid.Empty;

        // Start the next one...
		this.StartDownloadingNextAsset();
	}//end of OnDownloadFailed
}//end of class DownloadedAssetCollection
}//end of DraleVik namespace
