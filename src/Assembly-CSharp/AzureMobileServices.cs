using System;
using System.Collections.Generic;
using DraleVik;
using TorvaTia;
using ZalraDor;

/// <summary>
/// Defines Azure Mobile Services client access.
/// </summary>
public class AzureMobileServices : IAzureMobileServices
{
    /// <summary>
    /// Stateless worker. Every public method forwards to it along with the shared state object
    /// below.
    /// </summary>
    private AzureMobileServicesInternalBehaviour amsInt;

    /// <summary>
    /// Holds the tables, client, logger and task tracker built in the constructor. The same
    /// instance is passed on every call, so all operations share it.
    /// </summary>
    private AzureMobileServicesState state;

    public AzureMobileServices(
        IAzureMobileServicesBehaviour amsBehaviour,
        IHttp http,
        ILogger logger,
        IMainThreadTasks mainThreadTasks)
    {
        SafeDebug.Log("AzureMobileServices()");

        amsInt = new AzureMobileServicesInternalBehaviour();

        // The user maps and user miniatures tables come from this client. The AppUsers, Users and
        // blob tables are built separately.
        IMobileServiceClient msClient = amsBehaviour.MSClient;

        IMobileServiceAssetTable<UserMapsItem> userMapsTable = msClient.GetAssetTable<UserMapsItem>(logger);

        IMobileServiceAssetTable<UserMiniaturesItem> userMiniaturesTable = msClient.GetAssetTable<UserMiniaturesItem>(logger);

        MobileServiceStringIDTable<AppUsersItem> appUsersTable = new MobileServiceStringIDTable<AppUsersItem>(logger);

        IBlobsTable blobsTable = new BlobsTable(msClient, logger);

        // TableManager must be assigned before state is built, because the state constructor
        // receives it.
        TableManager = new MobileServiceTableManager(msClient, logger);

        TextureTasks textureTasks = new TextureTasks();

        MobileServiceStringIDTable<UsersItem> usersTable = new MobileServiceStringIDTable<UsersItem>(logger);

        // The argument order must match the AzureMobileServicesState constructor. Several
        // arguments share interface-like types, so a swap can still compile.
        state = new AzureMobileServicesState(
            amsBehaviour,
            userMapsTable,
            userMiniaturesTable,
            appUsersTable,
            blobsTable,
            logger,
            msClient,
            TableManager,
            textureTasks,
            usersTable);
    }

    public bool Busy
    {
        get
        {
            // Reflects the task tracker inside the shared state, so it covers every operation
            // started through this object.
            return state.Tasks.Busy;
        }
    }
    /// <summary>
    /// This is the same instance that the state holds, not a copy.
    /// </summary>
    public IMobileServiceTableManager TableManager { get; private set; }

    /// <summary>
    /// Medium and small downloads are separate calls; fetching both sizes takes two requests.
    /// </summary>
    public void DownloadAnyonesTextureMedium(
        Guid assetID, 
        string destinationPath, 
        Action onSucceeded, 
        Action<string> onFailed)
    {
        amsInt.DownloadAnyonesTextureMedium(
            assetID,
            destinationPath,
            onSucceeded,
            onFailed,
            state);
    }

    public void DownloadAnyonesTextureSmall(
        Guid assetID, 
        string destinationPath, 
        Action onSucceeded, 
        Action<string> onFailed)
    {
        amsInt.DownloadAnyonesTextureSmall(
            assetID,
            destinationPath,
            onSucceeded,
            onFailed,
            state);
    }

    /// <summary>
    /// Unlike the two methods above, this one takes an explicit blob container name.
    /// </summary>
    public void DownloadUserTexture(
        Guid assetID, 
        string destinationPath,
        string containerName,
        Action onSucceeded, 
        Action<string> onFailed)
    {
        amsInt.DownloadUserTexture(
            assetID,
            destinationPath,
            containerName,
            onSucceeded,
            onFailed,
            state);
    }

    /// <summary>
    /// Outcomes come back through the callbacks, not a return value.
    /// </summary>
    public void BeginRestoreLogin(Action onLogInSucceeded, Action<string> onLogInFailed)
    {
        SafeDebug.Log("AzureMobileServices.BeginRestoreLogin()");

        amsInt.BeginRestoreLogin(
            onLogInSucceeded,
            onLogInFailed,
            state);
    }

    /// <summary>
    /// Cancellation has its own callback, separate from failure.
    /// </summary>
    public void BeginLogIn(
        Action onLogInSucceeded, 
        Action onLogInCancelled, 
        Action<string> onLogInFailed)
    {
        SafeDebug.Log("AzureMobileServices.BeginLogin()");

        amsInt.BeginLogIn(
            onLogInSucceeded,
            onLogInCancelled,
            onLogInFailed,
            state);
    }

    public void LogOut()
    {
        amsInt.LogOut(state);
    }

    public void GetGoogleAccessToken(Action<string> onSucceeded, Action<string> onFailed)
    {
        amsInt.GetGoogleAccessToken(onSucceeded, onFailed, state);
    }

    /// <summary>
    /// Creates a new record in the AppUsers table using the token userId.
    /// </summary>
    /// <param name="onSucceeded">
    /// The parameter will be the created AppUsers record.
    /// </param>
    /// <param name="onFailed">
    /// The parameter will be a human-understandable reason (not an exception).
    /// </param>
    public void BeginCreateAppUser(Action<AppUsersItem> onSucceeded, Action<string> onFailed)
    {
        // The outcome arrives through the callbacks; nothing is returned to the caller.
        amsInt.BeginCreateAppUser(onSucceeded, onFailed, state);
    }

    /// <summary>
    /// Gets the GUID from the single record in the AppUsers table.
    /// </summary>
    /// <param name="onSucceeded">
    /// If record could be retrieved, this is the record's GUID.
    /// </param>
    /// <param name="onNotPresent">
    /// If the AppUsers table is empty or unreadable for any reason (offline, bad login).
    /// </param>
    /// <param name="onFailed">
    /// A human-readable error message suitable for display to user.
    /// </param>
    public void BeginGetAppUserID(Action<string> onSucceeded, Action onNotPresent, Action<string> onFailed)
    {
        // Three outcomes: success with the ID, absence (which includes unreadable cases), or a
        // failure message.
        amsInt.BeginGetAppUserID(onSucceeded, onNotPresent, onFailed, state);
    }

    /// <summary>
    /// Returns the requested AppUsers record, or else none (on failure or if not found).
    /// </summary>
    /// <param name="appUserID"></param>
    /// <param name="onSucceeded">
    /// Parameter is the user's AppUser record.
    /// Might be null if not found.
    /// </param>
    /// <param name="onFailed">
    /// A human-readable error message suitable for display to user.
    /// Actually, it might be appropriate for any reason - use of this may be to distinguish
    /// between "app user not found" and "could not reach the app at all."
    /// </param>
    public void BeginGetAppUser(string appUserID, Action<AppUsersItem> onSucceeded, Action<string> onFailed)
    {
        // The callback note says onSucceeded may receive null when the record is not found, so
        // handlers should check for it.
        amsInt.BeginGetAppUser(appUserID, onSucceeded, onFailed, state);
    }

    /// <summary>
    /// The response body is delivered as a dictionary of field names to values.
    /// </summary>
    public void BeginGetFromApi(string api, Action<Dictionary<string,object>> onSucceeded, Action<string> onFailed)
    {
        amsInt.BeginGetFromApi(api, onSucceeded, onFailed, state);
    }

    /// <summary>
    /// This overload takes the body as a dictionary. The next one takes an already-formed string.
    /// </summary>
    public void BeginPostToApi(
        string api,
        Dictionary<string, object> dataForBody,
        Action onSucceeded,
        Action<string> onFailed)
    {
        amsInt.BeginPostToApi(api, dataForBody, onSucceeded, onFailed, state);
    }

    public void BeginPostToApi(string api, string dataForBody, Action onSucceeded, Action<string> onFailed) 
    {
        amsInt.BeginPostToApi(api, dataForBody, onSucceeded, onFailed, state);
    }

    /// <summary>
    /// Gets a list of all Texture blobs uploaded by a user, and a separate list
    /// of all Thumbnail blobs uploaded by a user.
    /// </summary>
    /// <param name="onSucceeded"></param>
    /// <param name="onFailed">Human-readable error message suitable for display to user.</param>
    public void FetchUserBlobLists(Action onSucceeded, Action<string> onFailed)
    {
        amsInt.FetchUserBlobLists(onSucceeded, onFailed, state);
    }

    /// <summary>
    /// Deletes all internal copy of the user's map list.
    /// </summary>
    public void DiscardUserMapsTable()
    {
        amsInt.DiscardUserMapsTable(state);
    }

    /// <summary>
    /// Fetches the user maps table from the server.
    /// </summary>
    /// <param name="onSucceeded"></param>
    /// <param name="onFailed">Human-readable error message suitable for display to user.</param>
    public void FetchUserMapsTable(Action onSucceeded, Action<string> onFailed)
    {
        amsInt.FetchUserMapsTable(onSucceeded, onFailed, state);
    }

    /// <summary>
    /// Returns the number of active maps within the user maps table.
    /// </summary>
    /// <returns></returns>
    public int GetActiveMapsCount()
    {
        // This count is the valid upper bound (exclusive) for the index in the active-map getters
        // below.
        return amsInt.GetActiveMapsCount(state);
    }

    /// <summary>
    /// Retrieves the asset ID and friendly name of the map.
    /// </summary>
    /// <param name="index">
    /// Zero-offset index into the active maps list in the user maps table.
    /// </param>
    /// <param name="assetID">asset ID as a string</param>
    /// <param name="sanitizedFriendlyName">name intended to be shown on the UI</param>
    /// <returns></returns>
    public bool GetActiveMapAssetIDAndName(int index, out string assetID, out string sanitizedFriendlyName)
    {
        // The return value reports whether the out values were filled. Callers should check it
        // before using assetID or the name.
        return amsInt.GetActiveMapAssetIDAndName(index, out assetID, out sanitizedFriendlyName, state);
    }

    /// <summary>
    /// Retrieves offsets and size.
    /// </summary>
    /// <param name="index">
    /// Zero-offset index into the active maps list in the user maps table.
    /// </param>
    /// <param name="offsetX">snap to grid offset in X</param>
    /// <param name="offsetY">snap to grid offset in Y</param>
    /// <param name="size">map full width in inches</param>
    /// <returns></returns>
    public bool GetActiveMapInfo(int index, out float offsetX, out float offsetY, out float size)
    {
        // The same index space as GetActiveMapAssetIDAndName, so one index addresses both name and
        // layout data.
        return amsInt.GetActiveMapInfo(index, out offsetX, out offsetY, out size, state);
    }

    /// <summary>
    /// Returns the number of deleted maps within the user's maps table.
    /// </summary>
    /// <returns></returns>
    public int GetDeletedMapsCount()
    {
        // This count bounds the index in GetDeletedMapAssetID.
        return amsInt.GetDeletedMapsCount(state);
    }

    /// <summary>
    /// Retrieves the asset ID of the deleted map.
    /// </summary>
    /// <param name="index">
    /// Zero-offset index into the deleted maps list in the user maps table.
    /// </param>
    /// <param name="assetID">asset ID as a string</param>
    public bool GetDeletedMapAssetID(int index, out string assetID)
    {
        return amsInt.GetDeletedMapAssetID(index, out assetID, state);
    }

    /// <summary>
    /// Again retrieves all active and deleted maps, replacing the internal copies.
    /// </summary>
    /// <param name="onSucceeded"></param>
    /// <param name="onFailed">
    /// Human-readable error message suitable for display to user.
    /// </param>
    public void RefreshActiveAndDeletedMaps(Action onSucceeded, Action< string> onFailed)
    {
        // Only onSucceeded is forwarded to the worker.
        amsInt.RefreshActiveAndDeletedMaps(onSucceeded, state);
    }

    /// <summary>
    /// Uploads the passed already-active, client-deleted map to the AMS user maps table,
    /// so it can go through deletion processing by AMS backend.
    /// </summary>
    /// <param name="assetID">The map's asset ID</param>
    /// <param name="onSucceeded"></param>
    /// <param name="onFailed">Human-readable error message suitable for display to user.</param>
    public void UploadDeletedMap(
        Guid assetID, 
        Action onSucceeded, 
        Action<string> onFailed )
    {
        amsInt.UploadDeletedMap(assetID, onSucceeded, onFailed, state);
    }

    /// <summary>
    /// Uploads the passed newly-activated inactive map and paired textures to AMS.
    /// </summary>
    /// <param name="map">The user's map asset including its user set parameters</param>
    /// <param name="textureMediumPath">The path for the medium sized texture paired with the map</param>
    /// <param name="textureSmallPath">The path for the small sized texture paired with the map</param>
    /// <param name="onSucceeded"></param>
    /// <param name="onFailed">Human-readable error message suitable for display to user.</param>
    public void UploadMap(
        MapAsset map,
        string textureMediumPath,
        string textureSmallPath,
        string thumbnailMediumPath,
        string thumbnailSmallPath,
        Action onSucceeded, 
        Action<string> onFailed)
    {
        // All four image paths are passed through unchanged, with the map and both callbacks.
        amsInt.UploadMap(
            map,
            textureMediumPath,
            textureSmallPath,
            thumbnailMediumPath,
            thumbnailSmallPath,
            onSucceeded,
            onFailed,
            state);
    }

    /// <summary>
    /// Deletes all record of the user miniatures table.
    /// </summary>
    public void DiscardUserMiniaturesTable()
    {
        amsInt.DiscardUserMiniaturesTable(state);
    }

    /// <summary>
    /// Fetches the user miniatures table from the server.
    /// </summary>
    /// <param name="onSucceeded"></param>
    /// <param name="onFailed">
    /// Human-readable error message suitable for display to user.
    /// </param>
    public void FetchUserMiniaturesTable(Action onSucceeded, Action<string> onFailed)
    {
        amsInt.FetchUserMiniaturesTable(onSucceeded, onFailed, state);
    }

    /// <summary>
    /// Returns the number of active miniatures within the user miniatures table.
    /// </summary>
    /// <returns></returns>
    public int GetActiveMiniaturesCount()
    {
        // This count bounds the index in the active-miniature getters below.
        return amsInt.GetActiveMiniaturesCount(state);
    }

    /// <summary>
    /// Retrieves the asset ID and friendly name of the miniature.
    /// </summary>
    /// <param name="index">
    /// Zero-offset index into the active miniatures list in the user miniatures table.
    /// </param>
    /// <param name="assetID">asset ID as a string</param>
    /// <param name="sanitizedFriendlyName">name intended to be shown on the UI</param>
    public bool GetActiveMiniatureAssetIDAndName(int index, out string assetID, out string sanitizedFriendlyName)
    {
        return amsInt.GetActiveMiniatureAssetIDAndName(index, out assetID, out sanitizedFriendlyName, state);
    }

    /// <summary>
    /// Retrieves the model string and preferred form factor encoding those model flags.
    /// </summary>
    /// <param name="index">
    /// Zero-offset index into the active miniatures list in the user miniatures table.
    /// </param>
    /// <param name="model">miniature model flags encoded per "MiniaturesTableInstructions.txt"</param>
    /// <param name="modelType">
    /// built-in miniature type: 0 for no built-in type, 1 for standard solo, 2 for standard trio
    /// </param>
    /// <param name="preferredFormFactor">
    /// 0 for random, 1 for stretchers, 2 for standup images
    /// </param>
    /// <param name="sizeCategory">miniature physical size category: 1=small, 2=medium, 3=large</param>
    /// <returns></returns>
    public bool GetActiveMiniatureInfo(
        int index, 
        out string model, 
        out int modelType, 
        out int preferredFormFactor, 
        out int sizeCategory)
    {
        // The documented encodings are 0, 1 or 2 for modelType and preferredFormFactor, and 1, 2
        // or 3 for sizeCategory.
        return amsInt.GetActiveMiniatureInfo(
            index, 
            out model, 
            out modelType, 
            out preferredFormFactor, 
            out sizeCategory, 
            state);
    }

    /// <summary>
    /// Returns the number of deleted miniatures within the user's miniatures table.
    /// </summary>
    /// <returns></returns>
    public int GetDeletedMiniaturesCount()
    {
        return amsInt.GetDeletedMiniaturesCount(state);
    }

    /// <summary>
    /// Retrieves the asset ID of the deleted miniature.
    /// </summary>
    /// <param name="index">
    /// Zero-offset index into the deleted miniatures list in the user miniatures table.
    /// </param>
    /// <param name="assetID">asset ID as a string</param>
    public bool GetDeletedMiniatureAssetID(int index, out string assetID)
    {
        return amsInt.GetDeletedMiniatureAssetID(index, out assetID, state);
    }

    /// <summary>
    /// Again retrieves all active and deleted miniatures, replacing the internal copies.
    /// </summary>
    /// <param name="onSucceeded"></param>
    /// <param name="onFailed">
    /// Human-readable error message suitable for display to user.
    /// </param>
    public void RefreshActiveAndDeletedMiniatures(Action onSucceeded, Action<string> onFailed)
    {
        // As with maps, only onSucceeded is forwarded here.
        amsInt.RefreshActiveAndDeletedMiniatures(onSucceeded, state);
    }

    /// <summary>
    /// Uploads the passed already-active, client-deleted miniature to the AMS user miniatures table,
    /// so it can go through deletion processing by AMS backend.
    /// </summary>
    /// <param name="assetID">The miniature's asset ID</param>
    /// <param name="onSucceeded"></param>
    /// <param name="onFailed">Human-readable error message suitable for display to user.</param>
    public void UploadDeletedMiniature(Guid assetID, Action onSucceeded, Action<string> onFailed)
    {
        amsInt.UploadDeletedMiniature(assetID, onSucceeded, onFailed, state);
    }

    /// <summary>
    /// Uploads the passed newly-activated inactive miniature and paired textures to AMS.
    /// </summary>
    /// <param name="portrait">
    /// The user's portrait asset including its user set parameters.
    /// </param>
    /// <param name="textureMediumPath">
    /// The path for the medium sized texture paired with the portrait.
    /// </param>
    /// <param name="textureSmallPath">
    /// The path for the small sized texture paired with the portrait.
    /// </param>
    /// <param name="onSucceeded"></param>
    /// <param name="onFailed">
    /// Human-readable error message suitable for display to user.
    /// </param>
    public void UploadMiniature(
        PortraitAsset portrait,
        string textureMediumPath, 
        string textureSmallPath,
        string thumbnailMediumPath,
        string thumbnailSmallPath,
        Action onSucceeded,
        Action<string> onFailed)
    {
        amsInt.UploadMiniature(
            portrait,
            textureMediumPath, 
            textureSmallPath,
            thumbnailMediumPath,
            thumbnailSmallPath,
            onSucceeded, 
            onFailed, 
            state);
    }

    public void BeginRedeemPromoCode(
        string promoCode,
        Action<int> newSubscriptions, 
        Action<string> onRedeemFailed)
    {
        // The first callback receives an int rather than a plain success signal.
        amsInt.BeginRedeemPromoCode(promoCode, newSubscriptions, onRedeemFailed, state);
    }
    
    /// <summary>
    /// <para>For unit testing.</para>
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="unescapedFilter"></param>
    /// <param name="onSucceeded"></param>
    /// <param name="onFailed"></param>
    public void BeginFetchTable(
        string tableName,
        string unescapedFilter,
        Action<List<object>> onSucceeded,
        Action<string> onFailed)
    {
        // Passes the filter unescaped; the name says any escaping is left to the callee.
        amsInt.BeginFetchTable(tableName, unescapedFilter, onSucceeded, onFailed, state);
    }
}
