/*
 * Factory that builds a deleter or uploader over the same client and tables. Each call creates a
 * new object, so every delete or upload gets its own per-step state fields.
 */
using DraleVik;
using TorvaTia;

public class TextureTasks : ITextureTasks
{
	public ITextureDeleter NewTextureDeleter(
		IBlobsTable blobsTable,
		IMobileServiceClient client,
		TextureInBlobTable thumbnailsSmall,
		TextureInBlobTable thumbnailsMedium,
		TextureInBlobTable texturesSmall,
		TextureInBlobTable texturesMedium
	)
	{
		return new TextureDeleter(
			blobsTable,
			client,
			thumbnailsSmall,
			thumbnailsMedium,
			texturesSmall,
			texturesMedium
		);
	}

	public ITextureUploader NewTextureUploader(
		IBlobsTable blobsTable,
		IMobileServiceClient client,
		TextureInBlobTable thumbnailsSmall,
		TextureInBlobTable thumbnailsMedium,
		TextureInBlobTable texturesSmall,
		TextureInBlobTable texturesMedium
	)
	{
		return new TextureUploader(
			blobsTable,
			client,
			thumbnailsSmall,
			thumbnailsMedium,
			texturesSmall,
			texturesMedium
		);
	}
}
