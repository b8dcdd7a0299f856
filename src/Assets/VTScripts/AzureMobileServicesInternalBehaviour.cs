/*
 * Runs the app's Azure Mobile Services work: log in and its restore, user and app-user lookup and
 * creation, table and API reads, promo code redemption, and upload, download and deletion of
 * texture blobs and their table rows. Each public operation first hands itself to state.Tasks,
 * which may take a repeat of the call for later. When the operation does run, it stores the
 * caller's callbacks in the shared AzureMobileServicesState and starts an asynchronous request.
 * The request's callbacks chain through private steps, and each chain ends in one of the
 * completion helpers at the bottom, which call the stored callback and then state.Tasks.Finished.
 * The synchronous getters read the map and miniature tables that the fetch operations place in
 * state.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Has no fields of its own. Every method takes the AzureMobileServicesState that carries the
/// clients, the tables, the task queue and the one set of pending callbacks, so all progress
/// between asynchronous steps is kept in that object.
/// </summary>
public class AzureMobileServicesInternalBehaviour
{
    /// <summary>
    /// Creates a new app user row, then a user row linking the logged-in account's user ID to it.
    /// onSucceeded gets the app user only after both inserts succeed. It needs
    /// state.MSClient.CurrentUser from a completed log in, because the second step reads its
    /// UserId.
    /// </summary>
    public void BeginCreateAppUser(System.Action<TorvaTia.AppUsersItem> onSucceeded, Action<string> onFailed,
        AzureMobileServicesState state)
    {
        // When the queue is busy the call ends here, and the lambda repeats it later with the same
        // arguments. The callbacks are stored only once the call actually runs, so a waiting call
        // does not overwrite the callbacks of the operation in progress.
        if (state.Tasks.BusySoTaskQueuedToRunLater(() => { this.BeginCreateAppUser(onSucceeded, onFailed, state); }))
            return;

        // The callbacks are kept in shared state fields rather than in closures, because the
        // completion helpers at the end of the class read them from there. Each new operation
        // overwrites them.
        state.OnOperationSucceededActionAppUser = onSucceeded;
        state.OnOperationFailedActionString = onFailed;

        // An empty item is inserted. The next step deserialises and keeps the server's reply, not
        // this object.
        var appUser = new TorvaTia.AppUsersItem();
        state.TableManager.BeginInsert(appUser,
            u => { this.OnInsertAppUserSucceeded(u, state); },
            s => { OnOperationFailedActionString("Failed to create app user.  " + s, state); });
    }

    /// <summary>
    /// Step two of BeginCreateAppUser. It turns the inserted app user reply into an item, caches
    /// it, and then inserts the user row that points to it.
    /// </summary>
    private void OnInsertAppUserSucceeded(Dictionary<string, object> appUser,
        AzureMobileServicesState state)
    {
        var appUserInfo = new TorvaTia.AppUsersItem();
        if (appUserInfo.Deserialize(appUser))
        {
            // This uses indexer assignment, so an ID that is already cached is replaced instead of
            // throwing. OnInsertUserSucceeded later looks the app user up here by ID.
            state.AppUsersTable.items[appUserInfo.ID] = appUserInfo;

            // The account's user ID is paired with the app user ID that the server returned and
            // that was deserialised just above.
            var user = new TorvaTia.UsersItem(state.MSClient.CurrentUser.UserId, appUserInfo.ID);
            state.TableManager.BeginInsert(user,
                u => { this.OnInsertUserSucceeded(u, state); },
                s =>
                {
                    // On failure the partly built cache is cleared, so no app user stays in
                    // AppUsersTable without a matching user row.
                    state.AppUsersTable.Clear();
                    OnOperationFailedActionString("Failed to create user.  " + s, state);
                });
        }
        else
        {
            state.AppUsersTable.Clear();
            OnOperationFailedActionString("Response to app user creation not recognised.", state);
        }
    }

    /// <summary>
    /// Last step of BeginCreateAppUser. The server's reply for the user row must deserialise, and
    /// its AppUserID must match an app user cached in step two, before success is reported.
    /// </summary>
    private void OnInsertUserSucceeded(Dictionary<string, object> userDict,
        AzureMobileServicesState state)
    {
        var user = new TorvaTia.UsersItem();
        if (user.Deserialize(userDict))
        {
            TorvaTia.AppUsersItem appUser;
            // The app user is matched by the AppUserID in the server's reply, not by the ID the
            // row was sent with. A mismatch is treated as a failure, and the cache is cleared.
            if (state.AppUsersTable.items.TryGetValue(user.AppUserID, out appUser))
            {
                // Add throws ArgumentException when the ID is already a key in UsersTable.items,
                // unlike the indexer assignment used for the app user cache.
                state.UsersTable.items.Add(user.ID, user);
                OnOperationSucceededActionAppUser(appUser, state);
            }
            else
            {
                state.AppUsersTable.Clear();
                OnOperationFailedActionString("Created user not recognised.", state);
            }
        }
        else
        {
            state.AppUsersTable.Clear();
            OnOperationFailedActionString("Response to user creation not recognised.", state);
        }
    }

    /// <summary>
    /// Reads rows from any table by name with a caller-supplied filter, and passes the raw rows on.
    /// No local table is updated.
    /// </summary>
    public void BeginFetchTable(string tableName, string unescapedFilter,
        Action<List<object>> onSucceeded, Action<string> onFailed, AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(() =>
        {
            this.BeginFetchTable(tableName, unescapedFilter, onSucceeded, onFailed, state);
        }))
            return;

        state.OnOperationSucceededActionList = onSucceeded;
        state.OnOperationFailedActionString = onFailed;

        var addHeaders = new Dictionary<string, string>();
        // The whole filter is escaped and wrapped in parentheses, so callers pass it unescaped.
        // For example, a eq 1 becomes $filter=(a%20eq%201).
        string query = "$filter=(" + Uri.EscapeDataString(unescapedFilter) + ")";
        // Rows come back as a List<object> and go to the caller's list callback unchanged.
        state.TableManager.BeginRead(tableName, query, addHeaders,
            l => { this.OnOperationSucceededActionList(l, state); },
            e => { OnOperationFailedActionString("Failed to read data from table.  " + e, state); }
        );
    }

    /// <summary>
    /// Reads one app user row by ID and reports it as an AppUsersItem. The ID travels in an id
    /// header, and the query string is left empty.
    /// </summary>
    public void BeginGetAppUser(string appUserID,
        System.Action<TorvaTia.AppUsersItem> onSucceeded, Action<string> onFailed,
        AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(() =>
        {
            this.BeginGetAppUser(appUserID, onSucceeded, onFailed, state);
        }))
            return;

        state.OnOperationSucceededActionAppUser = onSucceeded;
        state.OnOperationFailedActionString = onFailed;

        // The cache is cleared first, so OnReadAppUsersTableSucceeded sees only rows from this
        // read.
        state.AppUsersTable.Clear();

        var addHeaders = new Dictionary<string, string>();
        addHeaders.Add("id", appUserID);
        string query = string.Empty;

        // When running live in the editor, no request is made. An item built from a fixed ID
        // literal is reported as success, appUserID is not used, and the Deserialize result is not
        // checked.
        if (ZalraDor.ApplicationWrapper.IsLiveInEditor)
        {
            var appUser = new TorvaTia.AppUsersItem();
            var appUserDict = new Dictionary<string, object>();
            appUserDict.Add("id", "FBE76BCE-7870-4CE1-A04D-A00DAAEA8FA8");
            appUser.Deserialize(appUserDict);
            this.OnOperationSucceededActionAppUser(appUser, state);
        }
        else
        {
            state.TableManager.BeginRead(state.AppUsersTable.Name, query, addHeaders,
                u => { this.OnReadAppUsersTableSucceeded(u, state); },
                e => { OnOperationFailedActionString("Failed to read app user.  " + e, state); }
            );
        }
    }

    /// <summary>
    /// Deserialises the read into AppUsersTable and reports one of its items. An empty result
    /// counts as a failure here, whereas BeginGetAppUserID has a separate not-present callback.
    /// </summary>
    private void OnReadAppUsersTableSucceeded(List<object> tableList, AzureMobileServicesState state)
    {
        if (state.AppUsersTable.Deserialize(tableList))
        {
            if (state.AppUsersTable.items.Count > 0)
            {
                // The values are copied to an array only to take the first one. With more than one
                // row, which row comes first follows Dictionary enumeration order, and that order
                // is not specified.
                Dictionary<string, TorvaTia.AppUsersItem>.ValueCollection valueCollection = state.AppUsersTable.items.Values;
                var array = new TorvaTia.AppUsersItem[valueCollection.Count];
                valueCollection.CopyTo(array, 0);
                TorvaTia.AppUsersItem appUser = array[0];

                OnOperationSucceededActionAppUser(appUser, state);
            }
            else
            {
                OnOperationFailedActionString("Failed to get app user.  App user not found.", state);
            }
        }
        else
        {
            OnOperationFailedActionString("Failed to get app user.  App user data not recognised.", state);
        }
    }

    /// <summary>
    /// Looks up the app user ID linked to the logged-in account in the users table. There are three
    /// outcomes: onSucceeded with the ID, onNotPresent when no linking row exists (as before
    /// BeginCreateAppUser has added one), or onFailed with a message.
    /// </summary>
    public void BeginGetAppUserID(System.Action<string> onSucceeded,
        System.Action onNotPresent,
        Action<string> onFailed,
        AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(() =>
        {
            this.BeginGetAppUserID(onSucceeded, onNotPresent, onFailed, state);
        }))
            return;

        state.OnOperationSucceededActionString = onSucceeded;
        state.OnOperationNotFoundAction = onNotPresent;
        state.OnOperationFailedActionString = onFailed;

        // Both caches are cleared, so after this call AppUsersTable stays empty until a later read
        // or create fills it.
        state.UsersTable.Clear();
        state.AppUsersTable.Clear();

        Dictionary<string, string> addHeaders = new Dictionary<string, string>();
        // Only the user ID is escaped, by NetUtility.EscapeURL; the operator and spaces are
        // already written encoded. A user ID of abc gives $filter=userId%20eq%20'abc'. The query
        // is built before the editor check, so CurrentUser must be set on both paths.
        string query = "$filter=userId%20eq%20'" + TorvaTia.NetUtility.EscapeURL(state.MSClient.CurrentUser.UserId) + "'";
        if (ZalraDor.ApplicationWrapper.IsLiveInEditor)
        {
            // In the editor, the same fixed ID literal that BeginGetAppUser uses is reported, with
            // no server read.
            OnOperationSucceededActionString("FBE76BCE-7870-4CE1-A04D-A00DAAEA8FA8", state);
        }
        else
        {
            state.TableManager.BeginRead(state.UsersTable.Name, query, addHeaders,
                t => { this.OnReadUsersTableSucceeded(t, state); },
                e => { OnOperationFailedActionString("Failed to get user ID.  " + e, state); }
            );
        }
    }

    /// <summary>
    /// Deserialises the users read into UsersTable and reports the AppUserID of the first item,
    /// under the same enumeration-order caveat as the app user read.
    /// </summary>
    private void OnReadUsersTableSucceeded(List<object> tableList, AzureMobileServicesState state)
    {
        if (state.UsersTable.Deserialize(tableList))
        {
            if (state.UsersTable.items.Count > 0)
            {
                Dictionary<string, TorvaTia.UsersItem>.ValueCollection valueCollection = state.UsersTable.items.Values;
                TorvaTia.UsersItem[] array = new TorvaTia.UsersItem[valueCollection.Count];
                valueCollection.CopyTo(array, 0);
                TorvaTia.UsersItem user = array[0];

                OnOperationSucceededActionString(user.AppUserID, state);
            }
            else
            {
                // No rows is not an error here. It goes to the not-found callback stored by
                // BeginGetAppUserID, which also calls Tasks.Finished.
                OnOperationNotFoundAction(state);
            }
        }
        else
        {
            OnOperationFailedActionString("Failed to get user ID.  User data not recognised.", state);
        }
    }

    /// <summary>
    /// Sends a GET with an empty body to a named custom API and reports the reply as a JSON object.
    /// </summary>
    public void BeginGetFromApi(string api, Action<Dictionary<string, object>> onSucceeded, Action<string> onFailed,
        AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(() => { this.BeginGetFromApi(api, onSucceeded, onFailed, state); }))
            return;

        state.OnOperationSucceededActionJsonDict = onSucceeded;
        state.OnOperationFailedActionString = onFailed;

        // The API name is prefixed with api/, so an api of scores requests api/scores.
        string apiPath = "api/" + api;
        state.MSClient.HttpClient.BeginRequest("GET", apiPath, String.Empty,
            j => { this.OnGetFromApiSucceeded(j, state); },
            s => { OnOperationFailedActionString("Failed to get data from API.  " + s, state); });
    }

    /// <summary>
    /// Accepts only a JSON object. A null result ends in 'Response not recognised', any other
    /// non-dictionary value ends in 'Unexpected format', and text the helper cannot parse ends in
    /// the deserialisation error.
    /// </summary>
    private void OnGetFromApiSucceeded(string json, AzureMobileServicesState state)
    {
        var jsonHelper = new ZalraDor.JSONHelper(state.Logger);
        object result;
        if (jsonHelper.Deserialize(json, out result))
        {
            if (result != null)
            {
                var resultAsDict = result as Dictionary<string, object>;
                if (resultAsDict != null)
                {
                    OnOperationSucceededActionJsonDict(resultAsDict, state);
                }
                else
                {
                    OnOperationFailedActionString("Error reading from API.  Unexpected format.", state);
                }
            }
            else
            {
                OnOperationFailedActionString("Failed to read from API.  Response not recognised.", state);
            }
        }
        else
        {
            OnOperationFailedActionString("Error reading from API.  Deserialisation of response failed.", state);
        }
    }

    /// <summary>
    /// Starts an interactive log in through state.Azure. It can end in success, cancellation or
    /// failure, and each goes to its own stored callback.
    /// </summary>
    public void BeginLogIn(Action onLogInSucceeded, Action onLogInCancelled, Action<string> onLogInFailed,
        AzureMobileServicesState state)
    {
        // This message is logged on every call, including when a queued call is replayed. The
        // message after the queue check appears only when the log in really starts.
        ZalraDor.SafeDebug.Log("AzureMobileServicesInternalBehaviour.BeginLogin()");

        if (state.Tasks.BusySoTaskQueuedToRunLater(() =>
        {
            this.BeginLogIn(onLogInSucceeded, onLogInCancelled, onLogInFailed, state);
        }))
            return;

        ZalraDor.SafeDebug.Log("AzureMobileServicesInternalBehaviour.BeginLogin() executing.");
        state.OnOperationSucceededAction = onLogInSucceeded;
        state.OnOperationCancelledAction = onLogInCancelled;
        state.OnOperationFailedActionString = onLogInFailed;

        // Success goes through OnLogInSucceeded, which still has to read the user ID and token
        // before the caller is told. Cancellation and failure go straight to the completion
        // helpers.
        state.Azure.BeginLogIn(
            () => { this.OnLogInSucceeded(state); },
            () => { OnOperationCancelledAction(state); },
            s => { OnOperationFailedActionString(s, state); }
        );
    }

    /// <summary>
    /// Serialises the dictionary with MiniJSON at once, before the queue check in the string
    /// overload. A queued post therefore sends the data as it was at call time, even if the
    /// dictionary changes later.
    /// </summary>
    public void BeginPostToApi(string api, Dictionary<string, object> dataForBody, Action onSucceeded,
        Action<string> onFailed,
        AzureMobileServicesState state)
    {
        string serialisedData = MiniJSON.Json.Serialize(dataForBody);
        BeginPostToApi(api, serialisedData, onSucceeded, onFailed, state);
    }

    /// <summary>
    /// Posts a ready-made body string to a named custom API under the api/ prefix.
    /// </summary>
    public void BeginPostToApi(string api, string dataForBody, Action onSucceeded, Action<string> onFailed,
        AzureMobileServicesState state)
    {
        if (
            state.Tasks.BusySoTaskQueuedToRunLater(() =>
            {
                this.BeginPostToApi(api, dataForBody, onSucceeded, onFailed, state);
            }))
            return;

        state.OnOperationSucceededAction = onSucceeded;
        state.OnOperationFailedActionString = onFailed;

        string apiPath = "api/" + api;
        // The reply body is ignored. Any reply the HTTP client reports as success calls the
        // parameterless success callback.
        state.MSClient.HttpClient.BeginRequest("POST", apiPath, dataForBody,
            s => { OnOperationSucceededAction(state); },
            s => { OnOperationFailedActionString("Failed to send data to API.  " + s, state); });
    }

    /// <summary>
    /// Redeems a promo code through the v1_redeem API. newSubscriptions receives the subscriptions
    /// number read from the reply.
    /// </summary>
    public void BeginRedeemPromoCode(string promoCode, Action<int> newSubscriptions,
        Action<string> onRedeemFailed, AzureMobileServicesState state)
    {
        if (
            state.Tasks.BusySoTaskQueuedToRunLater(() =>
            {
                this.BeginRedeemPromoCode(promoCode, newSubscriptions, onRedeemFailed, state);
            }))
            return;

        state.OnOperationSucceededActionInt = newSubscriptions;
        state.OnOperationFailedActionString = onRedeemFailed;

        // The code is sent in the URL query, not in the body, which goes empty.
        // MobileServiceUrlBuilder builds the query and joins it to the API fragment.
        var urlQueryStringDict = new Dictionary<string, string>();
        urlQueryStringDict.Add("promo_code", promoCode);
        string query = TorvaTia.MobileServiceUrlBuilder.GetQueryString(urlQueryStringDict);

        string methodUriFragment = TorvaTia.MobileServiceUrlBuilder.GetApiUriFragment("v1_redeem");
        string pathAndQuery = TorvaTia.MobileServiceUrlBuilder.CombinePathAndQuery(methodUriFragment, query);
        state.MSClient.HttpClient.BeginRequest("POST", pathAndQuery, String.Empty,
            s => { OnRedeemPromoCodeSucceeded(s, state); },
            s => { OnOperationFailedActionString("Failed to redeem promo code.  " + s, state); });
    }

    /// <summary>
    /// Has a separate failure message for each stage: text that does not parse, a reply that is not
    /// a JSON object, and an object whose subscriptions key DeserializeInt cannot read as an int.
    /// </summary>
    private void OnRedeemPromoCodeSucceeded(string response, AzureMobileServicesState state)
    {
        var jsonHelper = new ZalraDor.JSONHelper(state.Logger);
        object result;
        bool success = jsonHelper.Deserialize(response, out result);
        if (success)
        {
            if (result is Dictionary<string, object>)
            {
                int subscriptions;
                var resultAsDict = (Dictionary<string, object>) result;
                success = jsonHelper.DeserializeInt(resultAsDict, "Redeem response", "subscriptions",
                    out subscriptions);
                if (success)
                {
                    OnOperationSucceededActionInt(subscriptions, state);
                }
                else
                {
                    OnOperationFailedActionString("Failed to redeem promo code.  Response was missing data.",
                        state);
                }
            }
            else
            {
                OnOperationFailedActionString("Failed to redeem promo code.  Response not in expected format.",
                    state);
            }
        }
        else
        {
            OnOperationFailedActionString("Failed to redeem promo code.  Response not recognised.", state);
        }
    }

    /// <summary>
    /// Works like BeginLogIn but has no cancelled callback. It stores only success and failure, and
    /// on success it shares OnLogInSucceeded.
    /// </summary>
    public void BeginRestoreLogin(Action onLogInSucceeded, Action<string> onLogInFailed,
        AzureMobileServicesState state)
    {
        ZalraDor.SafeDebug.Log("AzureMobileServicesInternalBehaviour.BeginRestoreLogin()");

        if (state.Tasks.BusySoTaskQueuedToRunLater(() =>
        {
            this.BeginRestoreLogin(onLogInSucceeded, onLogInFailed, state);
        }))
            return;

        ZalraDor.SafeDebug.Log("AzureMobileServicesInternalBehaviour.BeginRestoreLogin() executing.");
        state.OnOperationSucceededAction = onLogInSucceeded;
        state.OnOperationFailedActionString = onLogInFailed;

        state.Azure.BeginRestoreLogin(
            () => { this.OnLogInSucceeded(state); },
            s => { OnOperationFailedActionString("Error during restoration of login.  " + s, state); }
        );
    }

    /// <summary>
    /// Builds state.MSClient.CurrentUser from the user ID and token that state.Azure reports.
    /// BeginCreateAppUser and BeginGetAppUserID read CurrentUser.UserId, so they depend on this
    /// step having succeeded.
    /// </summary>
    private void OnLogInSucceeded(AzureMobileServicesState state)
    {
        ZalraDor.SafeDebug.Log("AzureMobileServicesInternalBehaviour.OnLogInSucceeded()");

        string userID;
        if (state.Azure.TryGetUserID(out userID))
        {
            // CurrentUser is set before the token is looked up, and it is reset to null if that
            // lookup fails, so a user without a token is not left in place. If the user ID lookup
            // fails, CurrentUser keeps its earlier value.
            state.MSClient.CurrentUser = new TorvaTia.MobileServiceUser(userID);

            string authToken;
            if (state.Azure.TryGetAuthenticationToken(out authToken))
            {
                state.MSClient.CurrentUser.MobileServiceAuthenticationToken = authToken;
                OnOperationSucceededAction(state);
            }
            else
            {
                state.MSClient.CurrentUser = null;
                OnOperationFailedActionString("Error during log in.  Failed to get authentication token.", state);
            }
        }
        else
        {
            OnOperationFailedActionString("Error during log in.  Failed to get user ID.", state);
        }
    }

    /// <summary>
    /// Synchronous: it nulls the table and calls Tasks.Finished itself, because no completion
    /// helper runs. Afterwards GetActiveMapsCount returns 0, but the other map accessors read the
    /// table directly and need FetchUserMapsTable to run again first.
    /// </summary>
    public void DiscardUserMapsTable(AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(() => { this.DiscardUserMapsTable(state); }))
            return;

        state.UserMapsTable = null;
        state.Tasks.Finished();
    }

    /// <summary>
    /// Same as DiscardUserMapsTable, for the miniatures table and its accessors.
    /// </summary>
    public void DiscardUserMiniaturesTable(AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(() => { this.DiscardUserMiniaturesTable(state); }))
            return;

        state.UserMiniaturesTable = null;
        state.Tasks.Finished();
    }

    /// <summary>
    /// Downloads the medium texture of an asset owned by any app user to destinationPath. The asset
    /// ID, container and path are kept in state because the chain spans several callbacks: the
    /// miniatures read, possibly a maps read, the SAS URL request and the blob download.
    /// </summary>
    public void DownloadAnyonesTextureMedium(Guid assetID, string destinationPath,
        System.Action onSucceeded, Action<string> onFailed, AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(() =>
        {
            this.DownloadAnyonesTextureMedium(assetID, destinationPath, onSucceeded, onFailed, state);
        }))
            return;

        state.OnOperationSucceededAction = onSucceeded;
        state.OnOperationFailedActionString = onFailed;

        state.AnyonesTextureAssetID = assetID;
        // The only difference from DownloadAnyonesTextureSmall is this container name, which the
        // SAS URL request reads later.
        state.AnyonesTextureContainerName = "texturemedium";
        state.DownloadDestinationPath = destinationPath;
        // Both lookup tables are emptied, so rows left from an earlier asset are not taken for
        // this one.
        state.AnyonesMapsTable.Clear();
        state.AnyonesMiniaturesTable.Clear();

        var addHeaders = new Dictionary<string, string>();
        // The filter compares assetId with the GUID's default hyphenated string, giving
        // $filter=assetId%20eq%20' followed by that string and a closing quote.
        string query = "$filter=assetId%20eq%20'" + TorvaTia.NetUtility.EscapeURL(assetID.ToString()) + "'";
        state.AnyonesMiniaturesTable.BeginRead(query, addHeaders,
            () => { this.ReadAnyonesMiniaturesTableSucceeded(state); },
            s => { OnOperationFailedActionString("Failed to get miniatures.  " + s, state); }
        );
    }

    /// <summary>
    /// Same chain as DownloadAnyonesTextureMedium, except that the blob is fetched from the
    /// texturesmall container.
    /// </summary>
    public void DownloadAnyonesTextureSmall(Guid assetID, string destinationPath,
        System.Action onSucceeded, Action<string> onFailed, AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(() =>
        {
            this.DownloadAnyonesTextureSmall(assetID, destinationPath, onSucceeded, onFailed, state);
        }))
            return;

        state.OnOperationSucceededAction = onSucceeded;
        state.OnOperationFailedActionString = onFailed;

        state.AnyonesTextureAssetID = assetID;
        state.AnyonesTextureContainerName = "texturesmall";
        state.DownloadDestinationPath = destinationPath;
        state.AnyonesMapsTable.Clear();
        state.AnyonesMiniaturesTable.Clear();

        var addHeaders = new Dictionary<string, string>();
        string query = "$filter=assetId%20eq%20'" + TorvaTia.NetUtility.EscapeURL(assetID.ToString()) + "'";
        state.AnyonesMiniaturesTable.BeginRead(query, addHeaders,
            () => { this.ReadAnyonesMiniaturesTableSucceeded(state); },
            s => { OnOperationFailedActionString("Failed to get miniatures.  " + s, state); }
        );
    }

    /// <summary>
    /// Looks for the asset among miniatures first, and reads the maps table only when there are no
    /// active miniature rows at all. The first active row with a non-empty AppUserID supplies the
    /// owner part of the blob path.
    /// </summary>
    private void ReadAnyonesMiniaturesTableSucceeded(AzureMobileServicesState state)
    {
        state.AnyonesMiniaturesTable.RefreshActiveAndDeleted();

        TorvaTia.UserMiniaturesItem anyonesMiniature = null;
        bool anyonesMiniatureValid = false;

        ZalraDor.SafeDebug.Log("AnyonesMiniaturesTable active count: " + state.AnyonesMiniaturesTable.ActiveCount);
        if (state.AnyonesMiniaturesTable.ActiveCount > 0)
        {
            for (int i = 0; i < state.AnyonesMiniaturesTable.ActiveCount; i++)
            {
                // Rows for which TryGetActiveAsset fails are skipped, and the loop stops at the
                // first row that has an owner.
                bool assetFound = state.AnyonesMiniaturesTable.TryGetActiveAsset(i, out anyonesMiniature);
                if (assetFound)
                {
                    anyonesMiniatureValid = !String.IsNullOrEmpty(anyonesMiniature.AppUserID);
                    if (anyonesMiniatureValid)
                    {
                        ZalraDor.SafeDebug.Log("Asset " + state.AnyonesTextureAssetID.ToString() +
                                                    " was found in AnyonesMiniaturesTable.");
                        break;
                    }
                }
            }
            // If active rows exist but none has an AppUserID, the operation ends in the 'too old'
            // failure. This case does not fall back to the maps table.
            if (anyonesMiniatureValid)
            {
                // The blob path joins the owner's AppUserID and the asset GUID string. This is the
                // same layout DownloadUserTexture builds from the current user's ID.
                string path = TorvaTia.MobileServiceUrlBuilder.CombinePaths(
                    anyonesMiniature.AppUserID, anyonesMiniature.AssetID.ToString());

                state.BlobsTable.BeginGetSasUrl(path, state.AnyonesTextureContainerName,
                    s => { this.OnGetTextureDownloadSasURLSucceeded(s, state); },
                    s => { OnOperationFailedActionString("Failed to get miniature texture download link.  " + s, state); }
                );
            }
            else
            {
                OnOperationFailedActionString("Failed to download anyones texture.  Version of texture too old.",
                    state);
            }
        }
        else
        {
            // With no active miniature rows, the same assetId filter is tried on the maps table.
            ZalraDor.SafeDebug.Log("Asset " + state.AnyonesTextureAssetID.ToString() +
                                        " was not found in AnyonesMiniaturesTable, loading maps.");

            var addHeaders = new Dictionary<string, string>();
            string query = "$filter=assetId%20eq%20'" + TorvaTia.NetUtility.EscapeURL(state.AnyonesTextureAssetID.ToString()) + "'";
            state.AnyonesMapsTable.BeginRead(query, addHeaders,
                () => { this.ReadAnyonesMapsTableSucceeded(state); },
                s => { OnOperationFailedActionString("Failed to get maps.  " + s, state); }
            );
        }
    }

    /// <summary>
    /// Applies the same selection as the miniature step, over maps: the first active row with a
    /// non-empty AppUserID. The two failures are distinct: active rows exist but none has an owner,
    /// or there are no active rows.
    /// </summary>
    private void ReadAnyonesMapsTableSucceeded(AzureMobileServicesState state)
    {
        state.AnyonesMapsTable.RefreshActiveAndDeleted();

        TorvaTia.UserMapsItem anyonesTextureAsset = null;
        bool anyonesTextureAssetIsValid = false;

        if (state.AnyonesMapsTable.ActiveCount > 0)
        {
            for (int i = 0; i < state.AnyonesMapsTable.ActiveCount; i++)
            {
                bool assetFound = state.AnyonesMapsTable.TryGetActiveAsset(i, out anyonesTextureAsset);
                if (assetFound)
                {
                    anyonesTextureAssetIsValid = !String.IsNullOrEmpty(anyonesTextureAsset.AppUserID);
                    if (anyonesTextureAssetIsValid)
                        break;
                }
            }

            if (anyonesTextureAssetIsValid)
            {
                string path = TorvaTia.MobileServiceUrlBuilder.CombinePaths(
                    anyonesTextureAsset.AppUserID, anyonesTextureAsset.AssetID.ToString());

                state.BlobsTable.BeginGetSasUrl(path, state.AnyonesTextureContainerName,
                    s => { this.OnGetTextureDownloadSasURLSucceeded(s, state); },
                    s => { OnOperationFailedActionString("Failed to get map texture download link.  " + s, state); }
                );
            }
            else
            {
                OnOperationFailedActionString("Failed to download user texture.  Texture not found.", state);
            }
        }
        else
        {
            OnOperationFailedActionString("Anyones texture not found.", state);
        }
    }

    /// <summary>
    /// Last step of both the any-owner and own-texture downloads. It fetches the blob from the SAS
    /// URL to the DownloadDestinationPath saved when the operation started.
    /// </summary>
    private void OnGetTextureDownloadSasURLSucceeded(string sasUrl, AzureMobileServicesState state)
    {
        state.MSClient.HttpClient.BeginDownloadBlob(sasUrl, state.DownloadDestinationPath,
            () => { OnOperationSucceededAction(state); },
            s => { OnOperationFailedActionString("Failed to download texture.  " + s, state); }
        );
    }

    /// <summary>
    /// Downloads one of the current app user's own textures from the given container. Unlike the
    /// any-owner download, no table is read: the blob path comes straight from state.AppUserID and
    /// the asset ID.
    /// </summary>
    public void DownloadUserTexture(Guid assetID, string destinationPath, string containerName,
        System.Action onSucceeded, Action<string> onFailed, AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(() =>
        {
            this.DownloadUserTexture(assetID, destinationPath, containerName, onSucceeded, onFailed, state);
        }))
            return;

        // The destination is kept in state for OnGetTextureDownloadSasURLSucceeded, whose only
        // argument is the URL.
        state.DownloadDestinationPath = destinationPath;
        state.OnOperationSucceededAction = onSucceeded;
        state.OnOperationFailedActionString = onFailed;

        var path = TorvaTia.MobileServiceUrlBuilder.CombinePaths(state.AppUserID, assetID.ToString());
        state.BlobsTable.BeginGetSasUrl(path, containerName,
            s => { OnGetTextureDownloadSasURLSucceeded(s, state); },
            s => { OnOperationFailedActionString("Failed to get texture download link.  " + s, state); });
    }
    
    /// <summary>
    /// Fetches the list of blobs in the current app user's directory of one container and imports
    /// it into destinationTable. It does not go through the queue; it runs only as a step inside
    /// FetchUserBlobLists.
    /// </summary>
    private void FetchUserBlobList(DraleVik.TextureInBlobTable destinationTable, string container, AzureMobileServicesState state)
    {
        var userID = state.AppUserID;
        if (userID != null)
        {
            // Only the user ID is escaped; the container is one of the fixed names used in this
            // class. For container texturesmall and user u1 this gives
            // tables/blobblobs?container=texturesmall&directory=u1.
            string apiPath = "tables/blobblobs?container=" + container + "&directory=" + TorvaTia.NetUtility.EscapeURL(userID);
            state.MSClient.HttpClient.BeginRequest("GET", apiPath, String.Empty,
                s => { OnFetchUserBlobListSucceeded(s, destinationTable, state); },
                e => { OnOperationFailedActionString("Failed to download user blob list.  " + e, state); }
            );
        }
        else
        {
            // A null AppUserID fails at once, before any request is made.
            OnOperationFailedActionString("Failed to download user blob list.  App user ID not set.", state);
        }
    }

    /// <summary>
    /// Imports one container's blob list and then either starts the next container's fetch or
    /// reports that the whole chain has finished.
    /// </summary>
    private void OnFetchUserBlobListSucceeded(string response,
        DraleVik.TextureInBlobTable destinationTable, AzureMobileServicesState state)
    {
        var jsonHelper = new ZalraDor.JSONHelper(state.Logger);
        object result;
        if (jsonHelper.Deserialize(response, out result))
        {
            var resultAsList = result as List<object>;
            if (resultAsList != null)
            {
                ZalraDor.SafeDebug.Log("Rows in fetched user blob list: " + resultAsList.Count);
                if (destinationTable.Import(resultAsList))
                {
                    // Chains the containers in order: texturemedium, texturesmall,
                    // thumbnailmedium, thumbnailsmall. Each case creates the next state table and
                    // fetches it, and the thumbnailsmall reply falls to default, so success is
                    // reported once for all four. A failure at any step ends the operation, and
                    // tables already filled stay in state.
                    switch (destinationTable.ContainerName)
                    {
                        case "texturemedium":
                            state.UserTexturesSmallTable = new DraleVik.TextureInBlobTable(
                                "texturesmall", state.MSClient);
                            FetchUserBlobList(state.UserTexturesSmallTable, state.UserTexturesSmallTable.ContainerName, state);
                            break;
                        case "texturesmall":
                            state.UserThumbnailsMediumTable = new DraleVik.TextureInBlobTable(
                                "thumbnailmedium", state.MSClient);
                            FetchUserBlobList(state.UserThumbnailsMediumTable, state.UserThumbnailsMediumTable.ContainerName, state);
                            break;
                        case "thumbnailmedium":
                            state.UserThumbnailsSmallTable = new DraleVik.TextureInBlobTable(
                                "thumbnailsmall", state.MSClient);
                            FetchUserBlobList(state.UserThumbnailsSmallTable, state.UserThumbnailsSmallTable.ContainerName, state);
                            break;
                        default:
                            OnOperationSucceededAction(state);
                            break;
                    }
                }
                else
                {
                    OnOperationFailedActionString("Failed to download user blob list.  Bad data in response.", state);
                }
            }
            else
            {
                OnOperationFailedActionString("Failed to download user blob list.  Response not recognised.", state);
            }
        }
        else
        {
            OnOperationFailedActionString("Error downloading user blob list.  Failed to deserialize the response.", state);
        }
    }

    /// <summary>
    /// Fills the four blob list tables that the texture uploader and deleter receive. It starts the
    /// chain in OnFetchUserBlobListSucceeded with the medium textures.
    /// </summary>
    public void FetchUserBlobLists(System.Action onSucceeded, Action<string> onFailed, AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(() =>
        {
            this.FetchUserBlobLists(onSucceeded, onFailed, state);
        }))
            return;

        state.OnOperationSucceededAction = onSucceeded;
        state.OnOperationFailedActionString = onFailed;

        // A new table replaces any earlier one, so its rows come only from this fetch.
        state.UserTexturesMediumTable = new DraleVik.TextureInBlobTable(
            "texturemedium", state.MSClient);
        FetchUserBlobList(state.UserTexturesMediumTable, "texturemedium", state);
    }

    /// <summary>
    /// Replaces UserMapsTable with a fresh table read from the server, holding the current app
    /// user's maps sorted by friendly name.
    /// </summary>
    public void FetchUserMapsTable(System.Action onSucceeded, Action<string> onFailed, AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(() => { this.FetchUserMapsTable(onSucceeded, onFailed, state); }))
            return;

        state.OnOperationSucceededAction = onSucceeded;
        state.OnOperationFailedActionString = onFailed;

        state.UserMapsTable = state.MSClient.GetAssetTable<TorvaTia.UserMapsItem>(state.Logger);

        var addHeaders = new Dictionary<string, string>();
        // For AppUserID u1 the query is $filter=appuserid%20eq%20'u1'&$orderby=friendlyName. Only
        // the ID is escaped.
        string query = "$filter=appuserid%20eq%20'" + TorvaTia.NetUtility.EscapeURL(state.AppUserID) + "'&$orderby=friendlyName";
        // The success lambda reads state.UserMapsTable when the read completes, rather than
        // keeping a reference to the object created above.
        state.UserMapsTable.BeginRead(query, addHeaders,
            () => { this.OnFetchAssetTableSucceeded(state.UserMapsTable, state); },
            e => { OnOperationFailedActionString("Failed to read user maps.  " + e, state); }
        );
    }

    /// <summary>
    /// Same as FetchUserMapsTable, for the current app user's miniatures.
    /// </summary>
    public void FetchUserMiniaturesTable(System.Action onSucceeded, Action<string> onFailed, AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(() =>
        {
            this.FetchUserMiniaturesTable(onSucceeded, onFailed, state);
        }))
            return;

        state.OnOperationSucceededAction = onSucceeded;
        state.OnOperationFailedActionString = onFailed;

        state.UserMiniaturesTable = state.MSClient.GetAssetTable<TorvaTia.UserMiniaturesItem>(state.Logger);

        var addHeaders = new Dictionary<string, string>();
        string query = "$filter=appuserid%20eq%20'" + TorvaTia.NetUtility.EscapeURL(state.AppUserID) + "'&$orderby=friendlyName";
        state.UserMiniaturesTable.BeginRead(query, addHeaders,
            () => { this.OnFetchAssetTableSucceeded(state.UserMiniaturesTable, state); },
            e => { OnOperationFailedActionString("Failed to read user miniatures.  " + e, state); }
        );
    }

    /// <summary>
    /// Refreshes the table's active and deleted views before success is reported, so counts and
    /// index lookups made from the success callback see the fetched rows.
    /// </summary>
    private void OnFetchAssetTableSucceeded<T>(TorvaTia.IMobileServiceAssetTable<T> table,
        AzureMobileServicesState state) where T : TorvaTia.IAssetTableItem
    {
        table.RefreshActiveAndDeleted();
        OnOperationSucceededAction(state);
    }

    /// <summary>
    /// Synchronous and not queued. It reads UserMapsTable directly, so FetchUserMapsTable must have
    /// completed first.
    /// </summary>
    public bool GetActiveMapAssetIDAndName(int index, out string assetID, out string sanitizedFriendlyName,
        AzureMobileServicesState state)
    {
        return state.UserMapsTable.GetActiveAssetIDAndName(index, out assetID, out sanitizedFriendlyName);
    }

    /// <summary>
    /// Reads the offset and size of the map at an active index. It first gets the map's ID string
    /// for that index, then looks the row up by that ID parsed as a Guid.
    /// </summary>
    public bool GetActiveMapInfo(int index, out float offsetX, out float offsetY, out float size,
        AzureMobileServicesState state)
    {
        string id, name;
        TorvaTia.UserMapsItem map;
        if (state.UserMapsTable.GetActiveAssetIDAndName(index, out id, out name))
        {
            if (state.UserMapsTable.TryGetValue(new Guid(id), out map))
            {
                try
                {
                    offsetX = map.OffsetX;
                    offsetY = map.OffsetY;
                    size = map.Size;
                    return true;
                }
                catch (OverflowException)
                {
                }
            }
        }
        // Any miss, or an OverflowException while reading the values, returns false with offset
        // 0,0 and size 20. Out values set before the exception are overwritten by these.
        offsetX = 0f;
        offsetY = 0f;
        size = 20f;
        return false;
    }

    /// <summary>
    /// The only map accessor that accepts a null table: before a fetch, or after
    /// DiscardUserMapsTable, it returns 0.
    /// </summary>
    public int GetActiveMapsCount(AzureMobileServicesState state)
    {
        return state.UserMapsTable != null ? state.UserMapsTable.ActiveCount : 0;
    }

    public bool GetActiveMiniatureAssetIDAndName(int index, out string assetID, out string sanitizedFriendlyName,
        AzureMobileServicesState state)
    {
        return state.UserMiniaturesTable.GetActiveAssetIDAndName(index, out assetID, out sanitizedFriendlyName);
    }

    /// <summary>
    /// Reads the model details of the miniature at an active index, using the same ID-then-Guid
    /// lookup as GetActiveMapInfo.
    /// </summary>
    public bool GetActiveMiniatureInfo(int index, out string model, out int modelType,
        out int preferredFormFactor, out int sizeCategory,
        AzureMobileServicesState state)
    {
        string id, name;
        TorvaTia.UserMiniaturesItem avatar;
        if (state.UserMiniaturesTable.GetActiveAssetIDAndName(index, out id, out name))
        {
            if (state.UserMiniaturesTable.TryGetValue(new Guid(id), out avatar))
            {
                try
                {
                    model = avatar.Model;
                    modelType = avatar.ModelType;
                    // Convert.ToInt32 throws OverflowException when the stored value is outside
                    // the int range, and the catch below turns that into the defaults.
                    preferredFormFactor = Convert.ToInt32(avatar.PreferredFormFactor);
                    sizeCategory = Convert.ToInt32(avatar.SizeCategory);
                    return true;
                }
                catch (OverflowException)
                {
                }
            }
        }
        // On any miss or overflow the defaults are: empty model, model type 0, form factor 0 and
        // size category 1.
        model = String.Empty;
        modelType = 0;
        preferredFormFactor = 0;
        sizeCategory = 1;
        return false;
    }

    public int GetActiveMiniaturesCount(AzureMobileServicesState state)
    {
        // Like GetActiveMapsCount, it returns 0 for a null table.
        return state.UserMiniaturesTable != null ? state.UserMiniaturesTable.ActiveCount : 0;
    }

    /// <summary>
    /// Reads UserMapsTable directly, so it needs a fetched table.
    /// </summary>
    public bool GetDeletedMapAssetID(int index, out string assetID, AzureMobileServicesState state)
    {
        return state.UserMapsTable.GetDeletedAssetID(index, out assetID);
    }

    public int GetDeletedMapsCount(AzureMobileServicesState state)
    {
        // Unlike GetActiveMapsCount, this reads DeletedCount without a null check, so it needs a
        // fetched table.
        return state.UserMapsTable.DeletedCount;
    }

    public bool GetDeletedMiniatureAssetID(int index, out string assetID, AzureMobileServicesState state)
    {
        // Reads UserMiniaturesTable directly, so it needs a fetched table.
        return state.UserMiniaturesTable.GetDeletedAssetID(index, out assetID);
    }

    public int GetDeletedMiniaturesCount(AzureMobileServicesState state)
    {
        // Reads DeletedCount without a null check, so it needs a fetched table.
        return state.UserMiniaturesTable.DeletedCount;
    }

    /// <summary>
    /// Passes the token string from state.Azure straight to onSucceeded. Only the failure message
    /// gets a prefix.
    /// </summary>
    public void GetGoogleAccessToken(System.Action<string> onSucceeded,
        Action<string> onFailed, AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(() => { this.GetGoogleAccessToken(onSucceeded, onFailed, state); }))
            return;

        state.OnOperationSucceededActionString = onSucceeded;
        state.OnOperationFailedActionString = onFailed;

        state.Azure.GetGoogleAccessToken(
            s => { OnOperationSucceededActionString(s, state); },
            s => { OnOperationFailedActionString("Failed to get Google access token.  " + s, state); });
    }

    /// <summary>
    /// Clears the cached user rows, logs out through state.Azure and drops the four blob list
    /// tables. UserMapsTable, UserMiniaturesTable and MSClient.CurrentUser are not changed here. No
    /// request is awaited, so Finished is called directly.
    /// </summary>
    public void LogOut(AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(() => { this.LogOut(state); })) return;

        state.AppUsersTable.Clear();
        state.UsersTable.Clear();
        state.Azure.LogOut();

        state.UserTexturesMediumTable = null;
        state.UserTexturesSmallTable = null;
        state.UserThumbnailsMediumTable = null;
        state.UserThumbnailsSmallTable = null;

        state.Tasks.Finished();
    }

    /// <summary>
    /// Goes through the task queue like the other operations. onSucceeded is called directly rather
    /// than stored in state, and then Tasks.Finished ends the task.
    /// </summary>
    public void RefreshActiveAndDeletedMaps(System.Action onSucceeded, AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(() =>
        {
            this.RefreshActiveAndDeletedMaps(onSucceeded, state);
        }))
            return;

        state.UserMapsTable.RefreshActiveAndDeleted();
        onSucceeded();
        state.Tasks.Finished();
    }

    /// <summary>
    /// Same as RefreshActiveAndDeletedMaps, for the miniatures table.
    /// </summary>
    public void RefreshActiveAndDeletedMiniatures(System.Action onSucceeded, AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(() =>
        {
            this.RefreshActiveAndDeletedMiniatures(onSucceeded, state);
        }))
            return;

        state.UserMiniaturesTable.RefreshActiveAndDeleted();
        onSucceeded();
        state.Tasks.Finished();
    }

    /// <summary>
    /// Removes a map on the server in two steps: first its texture blobs, then the row is marked
    /// deleted. An asset that is not active in UserMapsTable counts as already gone and succeeds at
    /// once.
    /// </summary>
    public void UploadDeletedMap(Guid assetID, System.Action onSucceeded, Action<string> onFailed,
        AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(() => { this.UploadDeletedMap(assetID, onSucceeded, onFailed, state); }))
            return;

        state.OnOperationSucceededAction = onSucceeded;
        state.OnOperationFailedActionString = onFailed;

        TorvaTia.UserMapsItem table;
        bool found = state.UserMapsTable.TryGetActiveAsset(assetID, out table);
        if (found)
        {
            // Delete texture blobs if they exist
            ITextureDeleter textureDeleter = state.TextureTasks.NewTextureDeleter(state.BlobsTable, state.MSClient, state.UserThumbnailsSmallTable, state.UserThumbnailsMediumTable, state.UserTexturesSmallTable, state.UserTexturesMediumTable);
            // The deleter gets the four blob list tables that FetchUserBlobLists fills and that
            // LogOut sets to null. It reports the asset ID back to the next step.
            textureDeleter.Begin(assetID,
                id => { this.OnDeleteAssetTextureBlobsSucceeded(id, state.UserMapsTable, state); },
                e => { OnOperationFailedActionString("Failed to upload deleted map.  " + e, state); }
            );
        }
        else
        {
            OnOperationSucceededAction(state);
        }
    }

    /// <summary>
    /// Shared by maps and miniatures. The row is looked up again as active. If it still is,
    /// IsDeleted is set and the row is updated on the server, so the row stays and only carries the
    /// flag. If it is no longer active, success is reported with no update.
    /// </summary>
    private void OnDeleteAssetTextureBlobsSucceeded<T>(Guid assetID, TorvaTia.IMobileServiceAssetTable<T> table,
        AzureMobileServicesState state) where T : TorvaTia.AssetTableItem
    {
        ZalraDor.SafeDebug.Log("OnDeleteMapTextureBlobsSucceeded()");

        T assetToDelete;
        bool isInActives = table.TryGetActiveAsset(assetID, out assetToDelete);
        if (isInActives)
        {
            assetToDelete.IsDeleted = true;
            table.BeginUpdate(assetToDelete,
                s => { OnOperationSucceededAction(state); },
                e => { OnOperationFailedActionString("Failed to update deleted item.  " + e, state); }
            );
        }
        else
        {
            OnOperationSucceededAction(state);
        }
    }

    /// <summary>
    /// Same two-step removal as UploadDeletedMap, on UserMiniaturesTable.
    /// </summary>
    public void UploadDeletedMiniature(Guid assetID, System.Action onSucceeded, Action<string> onFailed,
        AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(() =>
        {
            this.UploadDeletedMiniature(assetID, onSucceeded, onFailed, state);
        }))
            return;

        state.OnOperationSucceededAction = onSucceeded;
        state.OnOperationFailedActionString = onFailed;

        TorvaTia.UserMiniaturesItem table;
        bool found = state.UserMiniaturesTable.TryGetActiveAsset(assetID, out table);
        if (found)
        {
            // Delete texture blobs if they exist
            ITextureDeleter textureDeleter = state.TextureTasks.NewTextureDeleter(state.BlobsTable, state.MSClient, state.UserThumbnailsSmallTable, state.UserThumbnailsMediumTable, state.UserTexturesSmallTable, state.UserTexturesMediumTable);
            textureDeleter.Begin(assetID,
                id => { this.OnDeleteAssetTextureBlobsSucceeded(id, state.UserMiniaturesTable, state); },
                e => { OnOperationFailedActionString("Failed to upload deleted miniature.  " + e, state); }
            );
        }
        else
        {
            OnOperationSucceededAction(state);
        }
    }

    /// <summary>
    /// Uploads a map's four images and then inserts its row. The insert starts only after the
    /// uploader reports success, so a failed image upload leaves no row.
    /// </summary>
    public void UploadMap(MapAsset map, string textureMediumPath, string textureSmallPath,
        string thumbnailMediumPath, string thumbnailSmallPath,
        System.Action onSucceeded, Action<string> onFailed, AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(
            () =>
            {
                this.UploadMap(map, textureMediumPath, textureSmallPath, thumbnailMediumPath, thumbnailSmallPath,
                    onSucceeded, onFailed, state);
            }))
            return;

        state.OnOperationSucceededAction = onSucceeded;
        state.OnOperationFailedActionString = onFailed;

        TorvaTia.UserMapsItem table;
        // Existence is checked with TryGetValue, whereas the delete path uses TryGetActiveAsset. A
        // map found here succeeds without uploading anything.
        bool found = state.UserMapsTable.TryGetValue(map.AssetID, out table);
        if (found)
            OnOperationSucceededAction(state);             // Map already in table
        else
        {
            ITextureUploader textureUploader = state.TextureTasks.NewTextureUploader(state.BlobsTable, state.MSClient, state.UserThumbnailsSmallTable, state.UserThumbnailsMediumTable, state.UserTexturesSmallTable, state.UserTexturesMediumTable);
            // The uploader takes the thumbnails first and then the textures, small before medium.
            // This is a different order from this method's own parameter list.
            textureUploader.Begin(state.AppUserID, map.AssetID,
                thumbnailSmallPath, thumbnailMediumPath, textureSmallPath, textureMediumPath,
                () => { this.OnMapTexturesUploadSucceeded(map, state); },
                e => { OnOperationFailedActionString("Failed to upload map images.  " + e, state); }
            );
        }
    }

    /// <summary>
    /// Builds the row from the map asset, the current AppUserID and the logger, and inserts it into
    /// UserMapsTable. The insert reply is not read.
    /// </summary>
    private void OnMapTexturesUploadSucceeded(MapAsset mapAsset, AzureMobileServicesState state)
    {
        var userMapsItem = new TorvaTia.UserMapsItem(mapAsset, state.AppUserID, state.Logger);
        state.UserMapsTable.BeginInsert(userMapsItem,
            s => { OnOperationSucceededAction(state); },
            e => { OnOperationFailedActionString("Failed to upload map details.  " + e, state); }
        );
    }

    /// <summary>
    /// Same flow as UploadMap, for a portrait going into UserMiniaturesTable.
    /// </summary>
    public void UploadMiniature(PortraitAsset portrait, string textureMediumPath, string textureSmallPath,
        string thumbnailMediumPath, string thumbnailSmallPath,
        System.Action onSucceeded, Action<string> onFailed, AzureMobileServicesState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(
            () =>
            {
                this.UploadMiniature(portrait, textureMediumPath, textureSmallPath, thumbnailMediumPath,
                    thumbnailSmallPath, onSucceeded, onFailed, state);
            }))
            return;

        state.OnOperationSucceededAction = onSucceeded;
        state.OnOperationFailedActionString = onFailed;

        TorvaTia.UserMiniaturesItem tableRow;
        // Like UploadMap, it uses TryGetValue, so a portrait already present succeeds with no
        // upload.
        bool found = state.UserMiniaturesTable.TryGetValue(portrait.AssetID, out tableRow);
        if (found)
            OnOperationSucceededAction(state);             // Miniature already in table
        else
        {
            ITextureUploader textureUploader = state.TextureTasks.NewTextureUploader(state.BlobsTable, state.MSClient, state.UserThumbnailsSmallTable, state.UserThumbnailsMediumTable, state.UserTexturesSmallTable, state.UserTexturesMediumTable);
            textureUploader.Begin(state.AppUserID, portrait.AssetID,
                thumbnailSmallPath, thumbnailMediumPath, textureSmallPath, textureMediumPath,
                () => { this.OnMiniatureTexturesUploadSucceeded(portrait, state); },
                e => { OnOperationFailedActionString("Failed to upload miniature images.  " + e, state); }
            );
        }
    }

    /// <summary>
    /// Builds the miniature row from the portrait and the current AppUserID and inserts it. The
    /// insert reply is not read.
    /// </summary>
    private void OnMiniatureTexturesUploadSucceeded(PortraitAsset portraitAsset, AzureMobileServicesState state)
    {
        var avatarsItem = new TorvaTia.UserMiniaturesItem(portraitAsset, state.AppUserID);
        state.UserMiniaturesTable.BeginInsert(avatarsItem,
            s => { OnOperationSucceededAction(state); },
            e => { OnOperationFailedActionString("Failed to upload miniature details.  " + e, state); }
        );
    }

    #region AzureMobileServicesState - Generic State Operations Completion Actions

    private void OnOperationNotFoundAction(AzureMobileServicesState state)
    {
        // Calls the not-present callback stored by BeginGetAppUserID, then ends the task.
        state.OnOperationNotFoundAction(); 
        state.Tasks.Finished();
    }

    private void OnOperationSucceededAction(AzureMobileServicesState state)
    {
        // The stored callback runs first, so Tasks.Finished is reached only after the caller's
        // code returns.
        state.OnOperationSucceededAction();
        state.Tasks.Finished();
    }

    private void OnOperationSucceededActionString(string content, AzureMobileServicesState state)
    {
        state.OnOperationSucceededActionString(content);
        state.Tasks.Finished();
    }

    private void OnOperationSucceededActionAppUser(TorvaTia.AppUsersItem appUser, AzureMobileServicesState state)
    {
        // Used by both BeginCreateAppUser and BeginGetAppUser, which store the callback this
        // calls.
        state.OnOperationSucceededActionAppUser(appUser);
        state.Tasks.Finished();
    }

    private void OnOperationSucceededActionInt(int result, AzureMobileServicesState state)
    {
        state.OnOperationSucceededActionInt(result);
        state.Tasks.Finished();
    }

    private void OnOperationSucceededActionJsonDict(Dictionary<string, object> jsonDict,
        AzureMobileServicesState state)
    {
        state.OnOperationSucceededActionJsonDict(jsonDict);
        state.Tasks.Finished();
    }

    private void OnOperationSucceededActionList(List<object> list, AzureMobileServicesState state)
    {
        state.OnOperationSucceededActionList(list);
        state.Tasks.Finished();
    }

    private void OnOperationCancelledAction(AzureMobileServicesState state)
    {
        state.OnOperationCancelledAction();
        state.Tasks.Finished();
    }

    private void OnOperationFailedActionString(string errorDescription, AzureMobileServicesState state)
    {
        // Failures are also logged through SafeDebug before the stored failure callback receives
        // the message.
        ZalraDor.SafeDebug.Log(errorDescription);
        state.OnOperationFailedActionString(errorDescription);
        state.Tasks.Finished();
    }

    #endregion AzureMobileServicesState - Generic State Operations Completion Actions
}
