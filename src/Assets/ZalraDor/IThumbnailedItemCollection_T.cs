/*
 * Adds typed operations: folders are nested collections of the same item type, and items can be
 * looked up by asset ID as well as by index.
 */
using System;

namespace ZalraDor
{
    public interface IThumbnailedItemCollection<T> : IThumbnailedItemCollection where T : IThumbnailedItem
    {
        void AddFolder(IThumbnailedItemCollection<T> collection);
        void AddItem(T item);

        bool TryGetFolder(int index, out IThumbnailedItemCollection<T> collection);
        bool TryGetItem(Guid assetID, out T item);
    }
}
