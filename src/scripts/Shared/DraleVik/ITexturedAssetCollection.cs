/*
 * Indexed collection of textured assets: each index maps to a Guid, and membership and texture URL
 * lookups take callbacks for their results.
 */
using System;

namespace DraleVik
{
	public interface ITexturedAssetCollection
	{
		string Name { get; }

		int Count { get; }

		bool IsEditable { get; }

		Guid AssetIDOfItem(int item);

		void BeginContains(Guid assetID, Action<bool> onContains);

		void BeginGetTextureLoadUrl(Guid assetID, Action<string> onSucceeded, Action<string> onFailed);

		string FriendlyNameOfItemUriDataStringEscaped(int item);

		void RefreshAccessKeys();

		void Update();
	}
}
