/*
 * Deletes textures for an asset ID and passes that ID back on success.
 */
using System;

public interface ITextureDeleter
{
	void Begin(Guid assetID, Action<Guid> onSucceeded, Action<string> onFailed);
}
