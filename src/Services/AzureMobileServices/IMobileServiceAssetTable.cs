/*
 * Typed asset table that keeps separate active and deleted lists, which are rebuilt by
 * RefreshActiveAndDeleted and read by index.
 */
using System;
using ZalraDor;

namespace TorvaTia
{
    public interface IMobileServiceAssetTable<T> : IMobileServiceTable where T : IAssetTableItem
    {
        int ActiveCount { get; }
        int DeletedCount { get; }
        bool GetActiveAssetIDAndName(int index, out string assetID, out string sanitizedName);
        bool GetDeletedAssetID(int index, out string assetID);
        void RefreshActiveAndDeleted();
        /// <summary>
        /// The active asset can be looked up by Guid or by its position in the active list;
        /// TryGetValue looks up by Guid only.
        /// </summary>
        bool TryGetActiveAsset(Guid assetID, out T asset);
        bool TryGetActiveAsset(int index, out T value);
        bool TryGetValue(Guid assetID, out T value);

    }
}
