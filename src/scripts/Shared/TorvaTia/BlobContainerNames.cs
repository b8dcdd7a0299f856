/*
 * Constant names of the blob storage containers for small and medium textures and thumbnails.
 */
namespace TorvaTia
{
	public static class BlobContainerNames
	{
		public const string TextureSmall = "texturesmall";
		public const string TextureMedium = "texturemedium";
		public const string ThumbnailSmall = "thumbnailsmall";
		public const string ThumbnailMedium = "thumbnailmedium";
	}
}
