/*
 * Named asset identified by a Guid, giving load paths for its texture and sized thumbnails.
 */
using System;

namespace DraleVik
{
	public interface ITexturedAsset
	{
		string FriendlyName { get; }

		Guid AssetID { get; }

		string TextureLoadPath();

		string ThumbnailLoadPath(int size);
	}
}
