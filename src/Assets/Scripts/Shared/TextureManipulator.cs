/*
 * Base class holding the blob table, mobile service client and four per-size texture tables,
 * shared through protected fields by the deleter and uploader subclasses. Note the constructor
 * takes the thumbnails before the textures.
 */
using TorvaTia;

namespace DraleVik
{
	public class TextureManipulator
	{
		protected IBlobsTable blobsTable;
		protected IMobileServiceClient msClient;
		protected TextureInBlobTable userTexturesSmallTable;
		protected TextureInBlobTable userTexturesMediumTable;
		protected TextureInBlobTable userThumbnailsSmallTable;
		protected TextureInBlobTable userThumbnailsMediumTable;

		public TextureManipulator(
			IBlobsTable blobsTable,
			IMobileServiceClient client,
			TextureInBlobTable thumbnailsSmall,
			TextureInBlobTable thumbnailsMedium,
			TextureInBlobTable texturesSmall,
			TextureInBlobTable texturesMedium
		)
		{
			this.blobsTable = blobsTable;
			this.msClient = client;
			// Parameters are assigned by name, so callers must pass thumbnails small, thumbnails
			// medium, textures small and textures medium in that order.
			this.userTexturesSmallTable = texturesSmall;
			this.userTexturesMediumTable = texturesMedium;
			this.userThumbnailsSmallTable = thumbnailsSmall;
			this.userThumbnailsMediumTable = thumbnailsMedium;
		}
	}
}
