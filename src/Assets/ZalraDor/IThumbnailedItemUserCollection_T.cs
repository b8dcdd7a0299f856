/*
 * Declares a typed collection of user items that are loaded, saved and removed asynchronously;
 * loading and saving the whole set both need an IJSONHelper.
 */
using System;

namespace ZalraDor
{
    public interface IThumbnailedItemUserCollection<T> : IThumbnailedItemCollection<T> where T : IThumbnailedItemUser
    {
        void AddFolder(IThumbnailedItemUserCollection<T> collection);

        void LoadUserItemsAsync(IJSONHelper jsonHelper, Action onComplete, Action<string> onFailed);
        /// <summary>
        /// Removal reports only completion and has no failure callback.
        /// </summary>
        void RemoveUserItemAsync(Guid assetID, Action onComplete);
        /// <summary>
        /// Saving one item also takes its thumbnail texture and a separate big-data object.
        /// </summary>
        void SaveUserItemAsync(T item, UnityEngine.Texture2D thumbnail, object jsonableBigData, IJSONHelper jsonHelper, Action onSucceeded, Action<string> onFailed);
        void SaveUserItemsAsync(IJSONHelper jsonHelper, Action onComplete, Action<string> onFailed);

        bool TryGetFolder(int index, out IThumbnailedItemUserCollection<T> collection);
    }
}
