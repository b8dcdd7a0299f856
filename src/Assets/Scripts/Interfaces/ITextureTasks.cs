/*
 * Factory for texture deleters and uploaders. Both take the same blobs table, mobile service
 * client and four TextureInBlobTable entries: small and medium thumbnails, and small and medium
 * textures.
 */
using DraleVik;
using TorvaTia;

public interface ITextureTasks
{
	ITextureDeleter NewTextureDeleter(IBlobsTable blobsTable, IMobileServiceClient client, TextureInBlobTable thumbnailsSmall, TextureInBlobTable thumbnailsMedium, TextureInBlobTable texturesSmall, TextureInBlobTable texturesMedium);
	ITextureUploader NewTextureUploader(IBlobsTable blobsTable, IMobileServiceClient client, TextureInBlobTable thumbnailsSmall, TextureInBlobTable thumbnailsMedium, TextureInBlobTable texturesSmall, TextureInBlobTable texturesMedium);
}
