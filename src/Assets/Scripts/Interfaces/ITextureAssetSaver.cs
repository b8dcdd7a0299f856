/*
 * Saves medium and small textures and thumbnails to their four matching paths, given a full
 * texture path. It reports success or a failure message by callback.
 */
using System;
using UnityEngine;

public interface ITextureAssetSaver
{
	void BeginSave(Texture2D mediumTexture, Texture2D smallTexture, Texture2D mediumThumbnail, Texture2D smallThumbnail, string fullTextureFilePath, string savePathForMediumTexture, string savePathForSmallTexture, string savePathForMediumThumbnail, string savePathForSmallThumbnail, Action onSaveSucceeded, Action<string> onSaveFailed);
}
