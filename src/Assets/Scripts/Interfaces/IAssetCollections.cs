/*
 * Declares an asset store over type T. Assets are found by Guid or by item-and-collection index,
 * user assets are added and announced through UserCollectionChanged, and containment, texture URLs
 * and texture saving are requested with callbacks.
 */
using System;
using UnityEngine;

public interface IAssetCollections<T> : TorvaTia.ITexturedAssetCollections
{
	#region Events
	event Action<object, EventArgs> UserCollectionChanged;
	#endregion

	#region Properties
	bool Downloading { get; }
	#endregion

	#region Methods
	void AddUserAsset(T asset);
	void BeginContains(Guid assetID, Action<int> onContains);
	void BeginGetTextureLoadUrlOfAsset(Guid assetID, int collectionIndex, Action<string> onSucceeded, Action<string> onFailed);
	void BeginSaveUserTexturesAndThumbnails(string textureName, Texture2D mediumOrSmallTexture, string mediumOrSmallImageFilePath, Action onSaveFinished, Action<string> onSaveError);
	T ItemInCollection(int item, int collection);
	void TrimTextureCache();
	bool TryGetAsset(Guid assetID, out T asset);
	#endregion
}
