/*
 * Declares a named, coloured item identified by an asset ID. Its path is a settable list of
 * strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalraDor
{
    // Supports loading / saving files
    public interface IThumbnailedItem
    {
        Guid AssetID { get; }
        Color Colour { get; }
        string KindName { get; }
        string Name { get; set; }
        List<string> Path { get; set; }

        /// <summary>
        /// Thumbnails are selected by eThumbnailSize; the load URL arrives asynchronously, while
        /// the save path is returned directly.
        /// </summary>
        void GetThumbnailLoadUrlAsync(eThumbnailSize size, Action<string> onSucceeded, Action<string> onFailed);
        string GetThumbnailSavePath(eThumbnailSize size);
        void SaveAsync(Action onSucceeded, Action<string> onFailed);
        void SaveBigJsonDataAsync(object jsonable, Action onSucceeded, Action<string> onFailed);
    }
}
