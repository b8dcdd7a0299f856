/*
 * Uploads four named texture files for an asset under an app user ID and reports the outcome by
 * callback.
 */
using System;
using DraleVik;

public interface ITextureUploader
{
	void Begin(string appUserID, Guid assetID, string thumbnailSmallFileName, string thumbnailMediumFileName, string textureSmallFileName, string textureMediumFileName, Action onSucceeded, Action<string> onFailed);
}
