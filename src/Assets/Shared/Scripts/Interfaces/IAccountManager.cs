/*
 * Declares the account service: log in and out, account info, tub and promo calls with callbacks,
 * and cloud sync of maps and miniatures. Both asset kinds follow the same pattern. A user table is
 * fetched or discarded, its active and deleted lists are refreshed, and entries are read by index
 * through count and Get methods. Uploads take an asset plus four local image paths, and downloads
 * write one image of an asset to a path.
 */
using System;
using UnityEngine;

/// <summary>
/// The user's account: log in and out, subscriptions, and the cloud sync of the user's maps and miniatures.
/// Log in, account info and sync calls are fire-and-poll: poll IsComplete, then IsError / IsCancelled / ErrorDescription.
/// </summary>
public interface IAccountManager : IAccountInfo
{
    string ErrorDescription { get; }
    bool IsCancelled { get; }
    bool IsComplete { get; }
    bool IsError { get; }
    bool IsLoggedInToAzure { get; }
    bool LastTubRefreshSucceeded { get; }
    bool LoggingInAutomatically { get; }

    GoogleUser GoogleUser();
    void GetAccountInfo();
    void LogIn();
    void LogOut();

    /// <summary>
    /// Unlike the polled calls, these Begin methods report through their own callbacks.
    /// </summary>
    void BeginGetTubMoonBryce(Action<string> onGetBryceSucceeded, Action<string> onGetBryceFailed);
    void BeginRaceTubMoon(Action onRaceSucceeded, Action onRaceCancelled, Action<string> onRaceFailed);
    void BeginRedeemPromoCode(string promoCode, Action<int> onRedeemSucceeded, Action<string> onRedeemFailed);
    void BeginRefreshingTubInfo(bool refresh, Action onFinished);

    void FetchBlobLists();

    void DiscardUserMapsTable();
    void FetchUserMapsTable();
    void RefreshActiveAndDeletedMaps();
    int GetActiveMapsCount();
    bool GetActiveMapAssetIDAndName(int index, out Guid assetID, out string sanitizedFriendlyName);
    bool GetActiveMapInfo(int index, out Vector2 offsetInSquares, out float sizeInSquares);
    int GetDeletedMapsCount();
    bool GetDeletedMapAssetID(int index, out Guid assetID);
    void UploadDeletedMap(Guid assetID);
    /// <summary>
    /// The four paths are the medium and small texture and the medium and small thumbnail, the same
    /// four images the Download methods fetch.
    /// </summary>
    void UploadMap(MapAsset map, string textureMediumPath, string textureSmallPath, string thumbnailMediumPath, string thumbnailSmallPath);

    void DiscardUserMiniaturesTable();
    void FetchUserMiniaturesTable();
    void RefreshActiveAndDeletedMiniatures();
    int GetActiveMiniaturesCount();
    bool GetActiveMiniatureAssetIDAndName(int index, out Guid assetID, out string sanitizedFriendlyName);
    bool GetActiveMiniatureInfo(int index, out string model, out eMiniatureModelType modelType, out eBoardPieceFormFactor preferredFormFactor, out int sizeCategory);
    int GetDeletedMiniaturesCount();
    bool GetDeletedMiniatureAssetID(int index, out Guid assetID);
    void UploadDeletedMiniature(Guid assetID);
    void UploadMiniature(PortraitAsset portrait, string textureMediumPath, string textureSmallPath, string thumbnailMediumPath, string thumbnailSmallPath);

    void DownloadTextureMedium(Guid assetID, string destinationPath);
    void DownloadTextureSmall(Guid assetID, string destinationPath);
    void DownloadThumbnailMedium(Guid assetID, string destinationPath);
    void DownloadThumbnailSmall(Guid assetID, string destinationPath);
}
