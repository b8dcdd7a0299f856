/*
 * Deletes an asset's four stored images in a fixed order: small thumbnail, medium thumbnail, small
 * texture, medium texture. Each success handler starts the next deletion, and the last one calls
 * onSucceeded with the asset ID. Any failure goes straight to onFailed and the remaining deletions
 * are never requested. The asset ID and callbacks are kept in fields between steps, so one
 * instance should run one deletion at a time.
 */
using System;
using TorvaTia;
using ZalraDor;

namespace DraleVik {
	public class TextureDeleter : TextureManipulator, ITextureDeleter {
		private Guid assetID;
		private Action<Guid> onSucceeded;
		private Action<string> onFailed;

		public TextureDeleter (
			IBlobsTable blobsTable,
			IMobileServiceClient client,
			TextureInBlobTable thumbnailsSmall,
			TextureInBlobTable thumbnailsMedium,
			TextureInBlobTable texturesSmall,
			TextureInBlobTable texturesMedium
		) : base(blobsTable, client, thumbnailsSmall, thumbnailsMedium, texturesSmall, texturesMedium)
		{
		}

		public void Begin(Guid assetID, Action<Guid> onSucceeded, Action<string> onFailed)
		{
			this.assetID = assetID;
			this.onSucceeded = onSucceeded;
			this.onFailed = onFailed;
			// Later steps use the stored field, which holds the same delegate as this parameter.
			this.userThumbnailsSmallTable.BeginDelete(assetID, this.OnThumbnailSmallDeletedSuccessfully, onFailed);
		}

		private void OnThumbnailSmallDeletedSuccessfully()
		{
			SafeDebug.Log("OnThumbnailSmallDeletedSuccessfully()");
			this.userThumbnailsMediumTable.BeginDelete(this.assetID, this.OnThumbnailMediumDeletedSuccessfully, this.onFailed);
		}

		private void OnThumbnailMediumDeletedSuccessfully()
		{
			SafeDebug.Log("OnThumbnailMediumDeletedSuccessfully()");
			this.userTexturesSmallTable.BeginDelete(this.assetID, this.OnTextureSmallDeletedSuccessfully, this.onFailed);
		}

		private void OnTextureSmallDeletedSuccessfully()
		{
			SafeDebug.Log("OnTextureSmallDeletedSuccessfully()");
			this.userTexturesMediumTable.BeginDelete(this.assetID, this.OnTextureMediumDeletedSuccessfully, this.onFailed);
		}

		private void OnTextureMediumDeletedSuccessfully()
		{
			SafeDebug.Log("OnTextureMediumDeletedSuccessfully()");
			this.onSucceeded(this.assetID);
		}
	}
}
