/*
 * Combines JSON serialisation with thumbnailed-item behaviour and adds asynchronous file deletion
 * that reports completion only.
 */
using System;

namespace ZalraDor
{
    public interface IThumbnailedItemUser : IJSONable, IThumbnailedItem
    {
        void DeleteFilesAsync(Action onComplete);
    }
}
