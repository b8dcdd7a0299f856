/*
 * Asynchronous client for a remote mobile service: log-in and log-out, app user lookup and
 * creation, generic API calls, texture downloads, promo codes and per-user map and miniature
 * tables. The methods named as operations start work and return nothing, so their outcomes arrive
 * through a success callback or a failure callback that carries a message string. The map and
 * miniature groups share one shape: fetch or refresh a table, then read its active and deleted
 * entries by index through count and getter methods whose bool result tells whether a value was
 * written to the out parameters.
 */
using System;
using System.Collections.Generic;
using ZalraDor;

namespace TorvaTia
{
    public interface IAzureMobileServices
    {
        bool Busy { get; }
        /// <summary>
        /// The three downloads write to destinationPath; only the user-texture variant takes an
        /// explicit container name.
        /// </summary>
        void DownloadAnyonesTextureMedium(Guid assetID, string destinationPath, Action onSucceeded, Action<string> onFailed);
        void DownloadAnyonesTextureSmall(Guid assetID, string destinationPath, Action onSucceeded, Action<string> onFailed);
        void DownloadUserTexture(Guid assetID, string destinationPath, string containerName, Action onSucceeded, Action<string> onFailed);

        /// <summary>
        /// Log-in separates a user cancel (onLogInCancelled) from a failure; restoring a previous
        /// log-in has no cancel callback.
        /// </summary>
        void BeginLogIn(Action onLogInSucceeded, Action onLogInCancelled, Action<string> onLogInFailed);
        void BeginRestoreLogin(Action onLogInSucceeded, Action<string> onLogInFailed);
        void LogOut();
        void GetGoogleAccessToken(Action<string> onSucceeded, Action<string> onFailed);

        void BeginCreateAppUser(Action<AppUsersItem> onSucceeded, Action<string> onFailed);
        /// <summary>
        /// onNotPresent reports a missing app user ID separately from a failed request.
        /// </summary>
        void BeginGetAppUserID(Action<string> onSucceeded, Action onNotPresent, Action<string> onFailed);
        void BeginGetAppUser(string appUserID, Action<AppUsersItem> onSucceeded, Action<string> onFailed);

        /// <summary>
        /// GET hands back the parsed response body as a dictionary; the two POST overloads differ
        /// only in whether the body is a dictionary or a ready-made string, and give no response
        /// data on success.
        /// </summary>
        void BeginGetFromApi(string api, Action<Dictionary<string, object>> onSucceeded, Action<string> onFailed);
        void BeginPostToApi(string api, Dictionary<string, object> dataForBody, Action onSucceeded, Action<string> onFailed);
        void BeginPostToApi(string api, string dataForBody, Action onSucceeded, Action<string> onFailed);

        void FetchUserBlobLists(Action onSucceeded, Action<string> onFailed);

        /// <summary>
        /// Discard takes no callbacks, unlike Fetch and Refresh, which report success or failure.
        /// </summary>
        void DiscardUserMapsTable();
        void FetchUserMapsTable(Action onSucceeded, Action<string> onFailed);
        int GetActiveMapsCount();
        /// <summary>
        /// Index getters return bool and fill out parameters, so callers check the result before
        /// using assetID or the name.
        /// </summary>
        bool GetActiveMapAssetIDAndName(int index, out string assetID, out string sanitizedFriendlyName);
        /// <summary>
        /// Offsets and size of the active map at index come back as floats.
        /// </summary>
        bool GetActiveMapInfo(int index, out float offsetX, out float offsetY, out float size);
        int GetDeletedMapsCount();
        bool GetDeletedMapAssetID(int index, out string assetID);
        void RefreshActiveAndDeletedMaps(Action onSucceeded, Action<string> onFailed);
        /// <summary>
        /// UploadDeletedMap sends only an asset ID; UploadMap takes the map plus four local paths,
        /// for the medium and small texture and the medium and small thumbnail.
        /// </summary>
        void UploadDeletedMap(Guid assetID, Action onSucceeded, Action<string> onFailed);
        void UploadMap(MapAsset map, string textureMediumPath, string textureSmallPath, string thumbnailMediumPath, string thumbnailSmallPath, Action onSucceeded, Action<string> onFailed);

        void DiscardUserMiniaturesTable();
        void FetchUserMiniaturesTable(Action onSucceeded, Action<string> onFailed);
        int GetActiveMiniaturesCount();
        bool GetActiveMiniatureAssetIDAndName(int index, out string assetID, out string sanitizedFriendlyName);
        /// <summary>
        /// model comes back as a string; modelName, preferredFormFactor and sizeCategory come back
        /// as ints.
        /// </summary>
        bool GetActiveMiniatureInfo(int index, out string model, out int modelName, out int preferredFormFactor, out int sizeCategory);
        int GetDeletedMiniaturesCount();
        bool GetDeletedMiniatureAssetID(int index, out string assetID);
        void RefreshActiveAndDeletedMiniatures(Action onSucceeded, Action<string> onFailed);
        void UploadDeletedMiniature(Guid assetID, Action onSucceeded, Action<string> onFailed);
        /// <summary>
        /// Same four-path layout as UploadMap, with a PortraitAsset as the item.
        /// </summary>
        void UploadMiniature(PortraitAsset portrait, string textureMediumPath, string textureSmallPath, string thumbnailMediumPath, string thumbnailSmallPath, Action onSucceeded, Action<string> onFailed);

        /// <summary>
        /// On success the callback receives an int.
        /// </summary>
        void BeginRedeemPromoCode(string promoCode, Action<int> newSubscriptions, Action<string> onRedeemFailed);
        /// <summary>
        /// The filter is passed in unescaped form; rows arrive as a list of untyped objects.
        /// </summary>
        void BeginFetchTable(string tableName, string unescapedFilter, Action<List<object>> onSucceeded, Action<string> onFailed);



    }
}
