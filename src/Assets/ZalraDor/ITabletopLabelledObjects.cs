/*
 * Declares a Try-pattern lookup of a labelled object by its Guid.
 */
using System;

namespace ZalraDor
{
    public interface ITabletopLabelledObjects
    {
        bool TryGetLabelledObject(Guid guid, out ILabelledObject labelledObject);
    }
}
