/*
 * Declares a collection with separate folder and item counts, index-based item lookup, sorting and
 * a change event.
 */
using System;

namespace ZalraDor
{
    public interface IThumbnailedItemCollection
    {
        event Action ChangedEvent;

        int FolderCount { get; }
        int ItemCount { get; }

        void Changed();
        void Sort();

        bool TryGetItem(int index, out IThumbnailedItem item);
    }
}
