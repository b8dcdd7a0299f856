/*
 * Applies label add, remove and refresh by Guid against an ITabletopLabelledObjects set;
 * MovedAsync calls onComplete when it finishes.
 */
using System;

namespace ZalraDor
{
    public interface ILabelReactor
    {
        void Add(Guid itemID, ITabletopLabelledObjects tabletopLabelledObjects);
        void MovedAsync(ITabletopLabelledObjects tabletopLabelledObjects, Action onComplete);
        void Refresh(Guid guid);
        void Remove(Guid guid, ITabletopLabelledObjects tabletopLabelledObjects);
    }
}
