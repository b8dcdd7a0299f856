/*
 * Uploads four image files for one asset in a fixed order: small thumbnail, medium thumbnail,
 * small texture, medium texture. Each step skips its upload when the matching table already lists
 * the blob name. Otherwise it asks the blobs table for a SAS URL and, once that arrives, starts a
 * new thread that uploads the file. Each upload's success callback begins the next step.
 * onGotSasUrl is reassigned before every request so the shared request helper routes the reply to
 * the right step. A failure at any point goes to onFailed and ends the chain, and the final step
 * calls onSucceeded.
 */
using System;
using System.Threading;
using TorvaTia;
using ZalraDor;

namespace DraleVik {
	public class TextureUploader : TextureManipulator, ITextureUploader {

		/// <summary>
		/// User ID and asset ID combined. The same name is checked in all four tables and sent with
		/// every SAS request.
		/// </summary>
		private string fullBlobName;
		private string thumbnailSmallFileName;
		private string thumbnailMediumFileName;
		private string textureSmallFileName;
		private string textureMediumFileName;
		private Action onSucceeded;
		private Action<string> onFailed;
		/// <summary>
		/// Must be set before each BeginGetSasUrlForUpload call, or the reply would reach the
		/// previous step's handler.
		/// </summary>
		private Action<string> onGotSasUrl;
		/// <summary>
		/// Only the most recently started upload thread is kept.
		/// </summary>
		private Thread networkThread;

		public TextureUploader(
			IBlobsTable blobsTable,
			IMobileServiceClient client,
			TextureInBlobTable thumbnailsSmall,
			TextureInBlobTable thumbnailsMedium,
			TextureInBlobTable texturesSmall,
			TextureInBlobTable texturesMedium
		) : base(blobsTable, client, thumbnailsSmall, thumbnailsMedium, texturesSmall, texturesMedium)
		{
		}

		public void Begin(
			string appUserID,
			Guid assetID,
			string thumbnailSmallFileName,
			string thumbnailMediumFileName,
			string textureSmallFileName,
			string textureMediumFileName,
			Action onSucceeded,
			Action<string> onFailed
		)
		{
			// The four tables' Contains checks need their lists imported before Begin is called.
			this.fullBlobName = MobileServiceUrlBuilder.CombinePaths(appUserID, assetID.ToString());
			this.thumbnailSmallFileName = thumbnailSmallFileName;
			this.thumbnailMediumFileName = thumbnailMediumFileName;
			this.textureSmallFileName = textureSmallFileName;
			this.textureMediumFileName = textureMediumFileName;
			this.onSucceeded = onSucceeded;
			this.onFailed = onFailed;

			SafeDebug.Log("Starting to upload blob with full name: " + this.fullBlobName);

			// Starts the chain; each later step is triggered only by the previous step's success.
			this.BeginUploadThumbnailSmall();
		}

		private void BeginGetSasUrlForUpload(string fileName, string container)
		{
			// The SAS URL is requested for the shared blob name within the given container.
			this.blobsTable.BeginGetSasUrl(this.fullBlobName, container, this.onGotSasUrl, this.onFailed);
		}

		private void BeginUploadThumbnailSmall()
		{
			SafeDebug.Log("UploadThumbnailSmall()");
			// When the blob is already listed, the success handler is called directly on this
			// thread with an empty string, and the next step begins without any network request.
			if (this.userThumbnailsSmallTable.Contains(this.fullBlobName))
			{
				SafeDebug.Log("Thumbnail small not uploaded because it is already present.");
				this.OnUploadThumbnailSmallSucceeded(string.Empty);
			}
			else
			{
				this.onGotSasUrl = this.OnGotThumbnailSmallSasUrl;
				this.BeginGetSasUrlForUpload(this.thumbnailSmallFileName, "thumbnailsmall");
			}
		}
		
		private void OnGotThumbnailSmallSasUrl(string url)
		{
			SafeDebug.Log("OnGotThumbnailSmallSasUrl()");
			// The upload is begun on a new thread rather than the one that delivered the SAS URL.
			this.networkThread = new Thread(() =>
			{
				this.msClient.HttpClient.BeginUploadBlob(this.thumbnailSmallFileName, url, this.OnUploadThumbnailSmallSucceeded, this.onFailed);
			});
			this.networkThread.Start();
		}
		
		/// <summary>
		/// The response text is ignored; success only advances the chain.
		/// </summary>
		private void OnUploadThumbnailSmallSucceeded(string notUsed)
		{
			SafeDebug.Log("OnUploadThumbnailSmallSucceeded()");
			this.BeginUploadThumbnailMedium();
		}

		private void BeginUploadThumbnailMedium()
		{
			SafeDebug.Log("UploadThumbnailMedium()");
			// Same skip rule, checked against the medium thumbnail table.
			if (this.userThumbnailsMediumTable.Contains(this.fullBlobName))
			{
				SafeDebug.Log("Thumbnail medium not uploaded because it is already present.");
				this.OnUploadThumbnailMediumSucceeded(string.Empty);
			}
			else
			{
				// Reassigned here so the coming SAS reply starts the medium-thumbnail upload.
				this.onGotSasUrl = this.OnGotThumbnailMediumSasUrl;
				this.BeginGetSasUrlForUpload(this.thumbnailMediumFileName, "thumbnailmedium");
			}
		}

		private void OnGotThumbnailMediumSasUrl(string url)
		{
			SafeDebug.Log("OnGotThumbnailMediumSasUrl()");
			this.networkThread = new Thread(() =>
			{
				this.msClient.HttpClient.BeginUploadBlob(this.thumbnailMediumFileName, url, this.OnUploadThumbnailMediumSucceeded, this.onFailed);
			});
			this.networkThread.Start();
		}
		
		private void OnUploadThumbnailMediumSucceeded(string notUsed)
		{
			SafeDebug.Log("OnUploadThumbnailMediumSucceeded()");
			this.BeginUploadTextureSmall();
		}

		private void BeginUploadTextureSmall()
		{
			SafeDebug.Log("UploadTextureSmall()");
			// Same skip rule for the small texture table.
			if (this.userTexturesSmallTable.Contains(this.fullBlobName))
			{
				SafeDebug.Log("Texture small not uploaded because it is already present.");
				this.OnUploadTextureSmallSucceeded(string.Empty);
			}
			else
			{
				// Routes the next SAS reply to the small-texture upload.
				this.onGotSasUrl = this.OnGotTextureSmallSasUrl;
				this.BeginGetSasUrlForUpload(this.textureSmallFileName, "texturesmall");
			}
		}

		private void OnGotTextureSmallSasUrl(string url)
		{
			SafeDebug.Log("OnGotTextureSmallSasUrl()");
			this.networkThread = new Thread(() =>
			{
				this.msClient.HttpClient.BeginUploadBlob(this.textureSmallFileName, url, this.OnUploadTextureSmallSucceeded, this.onFailed);
			});
			this.networkThread.Start();
		}

		private void OnUploadTextureSmallSucceeded(string notUsed)
		{
			SafeDebug.Log("OnUploadTextureSmallSucceeded()");
			this.BeginUploadTextureMedium();
		}

		private void BeginUploadTextureMedium()
		{
			SafeDebug.Log("UploadTextureMedium()");
			// Last skip check, against the medium texture table.
			if (this.userTexturesMediumTable.Contains(this.fullBlobName))
			{
				SafeDebug.Log("Texture medium not uploaded because it is already present.");
				this.OnUploadTextureMediumSucceeded(string.Empty);
			}
			else
			{
				// Routes the final SAS reply to the medium-texture upload.
				this.onGotSasUrl = this.OnGotTextureMediumSasUrl;
				this.BeginGetSasUrlForUpload(this.textureMediumFileName, "texturemedium");
			}
		}

		private void OnGotTextureMediumSasUrl(string url)
		{
			SafeDebug.Log("OnGotTextureMediumSasUrl()");
			this.networkThread = new Thread(() =>
			{
				this.msClient.HttpClient.BeginUploadBlob(this.textureMediumFileName, url, this.OnUploadTextureMediumSucceeded, this.onFailed);
			});
			this.networkThread.Start();
		}
		
		private void OnUploadTextureMediumSucceeded(string notUsed)
		{
			SafeDebug.Log("OnUploadTextureMediumSucceeded()");
			// Reached only after all four steps have either uploaded or been skipped.
			this.onSucceeded();
		}
	}
}
