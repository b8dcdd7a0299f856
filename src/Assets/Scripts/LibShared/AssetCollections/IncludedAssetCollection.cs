/*
 * Resolves load locations for textures that ship with the app rather than being downloaded.
 * Locations are built purely from strings: the type's resources folder joined with the asset's
 * texture name and included-texture suffix. Nothing checks whether the file exists. The
 * asynchronous-style entry point answers at once by running the synchronous lookup, so callers of
 * either form get the same path.
 */
using System;

using TorvaTia;
using ZalraDor;

namespace DraleVik
{
//***********
public class IncludedAssetCollection
//***********
	<
	T
	>
	: AssetCollection
	<
	T
	>
	where T : AssetBase, new()
{
//*******************
	public				IncludedAssetCollection()
//*******************
	{
	}//end of constructor

	//*******************************************************************************
	public override void BeginGetTextureLoadUrl(Guid assetID, Action<string> onSucceeded,
		Action<string> onFailed)
	//*******************************************************************************
	{
		// The base implementation runs first, before either callback is invoked.
		base.BeginGetTextureLoadUrl(assetID, onSucceeded, onFailed);

		string loadUrl;
		// Both callbacks fire synchronously, before this method returns; an ID missing from the
		// dictionary goes to onFailed with a fixed message.
		if (TryGetTextureLoadUrl(assetID, out loadUrl) == true)
			onSucceeded.Invoke(loadUrl);
		else 
			onFailed.Invoke("Asset not found.");
	}//end of BeginGetTextureLoadUrl

	//**************************************************************************
	public override bool TryGetTextureLoadUrl(Guid  assetID, out string textureLoadUrl)
	//**************************************************************************
	{
		T asset;
		if (assetFromGuid.TryGetValue(assetID, out asset) == true)
		{
			// This has to be a correct path for either the map or avatar textures...
			string assetSubFolder	= asset.TextureName + asset.IncludedTextureSuffix;
			// A fresh T is created only to read its resources folder, so the folder comes from the
			// type rather than from the stored asset.
			T t		= new T();
			// The result is a plain folder-plus-name path with no scheme prefix.
			textureLoadUrl = FileUtil.Combine(t.ResourcesFolder, assetSubFolder);		// Just folder + file-name

			return true;
		}
		else
		{
			textureLoadUrl = null;
			return false;
		}
	}//end of TryGetLoadUrl

	//******************************************************************
	public override bool TryGetThumbnailLoadUrlOfItem(int item, int size, out string thumbnailLoadPath)
	//******************************************************************
	{
		// The argument is a position in Assets, not an asset ID, and the method returns true
		// without checking that the thumbnail exists.
		T	assetInfo	= Assets[item];

		string	thumbnail	= IncludedThumbnailRelativePath(assetInfo.TextureName, size);

        thumbnailLoadPath = FileUtil.Combine(assetInfo.ResourcesFolder, thumbnail);
		
		return true;
	}//end of ThumbnailLoadPathOfItem
}//end of class IncludedAssetCollection
}//end of DraleVik namespace
