/*
 * Asset collection that can also remove items by id and cap its texture cache size.
 */
using System;

namespace DraleVik
{
	public interface IEditableTexturedAssetCollection : ITexturedAssetCollection
	{
		int MaxTexturesInCache { set; }

		void Remove(Guid assetID);
	}
}
