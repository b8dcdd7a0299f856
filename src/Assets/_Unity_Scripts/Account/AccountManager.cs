/*
 * Puts sign-in, subscriptions and cloud sync behind one object. The constructor finds the Google
 * sign-in address in the scene. It puts the app user manager, the mobile service, the Google
 * account manager and the HTTP client into one AccountManagerState shared with
 * AccountManagerInternal, and forwards that class's LoggedIn event. Fire-and-poll calls reset the
 * shared outcome through BeginTransaction, then give the mobile service callbacks that write
 * success, cancellation or failure back into the state. Subscription calls go to the tub manager
 * with the current app user's ID. Index lookups pass through to the mobile service, turning string
 * IDs into Guids and raw numbers into Unity and enum types.
 */
using System;
using UnityEngine;
using ZalraDor;

namespace TorvaTia
{
    /// <summary>
    /// The user's account: log in (Google, then the mobile service, then the app user), subscriptions (forwarded to
    /// the tub manager), and the cloud sync calls of the mobile service turned into fire-and-poll calls:
    /// each call clears IsComplete, and IsComplete, IsError and ErrorDescription tell how it ended.
    /// </summary>
    public class AccountManager : IAccountManager, IAccountInfo
    {
        /// <summary>
        /// Does the log-in and account work on the shared state and raises LoggedIn.
        /// </summary>
        private AccountManagerInternal accountManagerInternal;
        private AppUserManager appUserManager;
        private IAzureMobileServices azure;
        /// <summary>
        /// Shared with accountManagerInternal. The transaction callbacks at the end of this class
        /// write the outcome into it for the polling properties.
        /// </summary>
        private AccountManagerState state;
        private ITubManager tubManager;

        public AccountManager(AppUserManager appUserManager, IAzureMobileServices azure, IHttp http, ITubManager tubManager)
        {
            SafeDebug.Log("AccountManager()");

            this.appUserManager = appUserManager;
            this.azure = azure;
            this.tubManager = tubManager;

            // The Google account manager is built here and is kept only inside the state.
            IGoogleAccountManager google = new GoogleAccountManager(azure, http, GoogleSignInUrl());

            state = new AccountManagerState(this, appUserManager, azure, google, http);
            accountManagerInternal = new AccountManagerInternal(state);
            // Re-raised through OnLoggedIn, so callers subscribe to this class's event.
            accountManagerInternal.LoggedIn += OnLoggedIn;
        }

        public event Action LoggedIn;

        public int ActiveTubsCount
        {
            get { return tubManager.ActiveCount; }
        }

        public string ErrorDescription
        {
            get { return state.ErrorDescription; }
        }

        public bool IsCancelled
        {
            get { return state.IsCancelled; }
        }

        public bool IsComplete
        {
            get { return state.IsComplete; }
        }

        public bool IsError
        {
            // Worked out by accountManagerInternal from the state rather than stored here.
            get { return accountManagerInternal.IsError(state); }
        }

        public bool IsLoggedIn
        {
            get { return state.IsLoggedIn; }
        }

        public bool IsLoggedInToAzure
        {
            get { return state.IsLoggedInToAzure; }
        }

        public bool LastTubRefreshSucceeded
        {
            // Set by BeginRefreshingTubInfo and cleared by LogOut.
            get { return state.LastTubRefreshSucceeded; }
        }

        public bool LoggingInAutomatically
        {
            get { return state.LoggingInAutomatically; }
        }

        public string TubStatus
        {
            get { return tubManager.Status; }
        }

        private string AppUserID
        {
            // Null when no app user is known; purchases and subscription refreshes treat that as
            // not logged in.
            get { return appUserManager.User != null ? appUserManager.User.ID : null; }
        }

        #region Log in

        /// <summary>
        /// Signs in again with the log in kept from the last run, then gets the account.
        /// </summary>
        public void BeginRestoreLogin()
        {
            SafeDebug.Log("AccountManager.BeginRestoreLogin()");

            // The previous outcome is cleared first, so polling reflects this call only.
            accountManagerInternal.ClearTransactionInfo(state);
            accountManagerInternal.BeginRestoreLogin(state);
        }

        public void GetAccountInfo()
        {
            SafeDebug.Log("AccountManager.GetAccountInfo()");

            accountManagerInternal.ClearTransactionInfo(state);
            accountManagerInternal.GetAccountInfo(state);
        }

        public GoogleUser GoogleUser()
        {
            // Read from the Google account manager held in the state.
            return state.Google.User;
        }

        public void LogIn()
        {
            SafeDebug.Log("AccountManager.LogIn()");

            BeginTransaction();
            // Log-in is the only call in this class that passes a cancel callback, so only it can
            // set IsCancelled.
            azure.BeginLogIn(OnTransactionSucceeded, OnTransactionCancelled, OnTransactionFailed);
        }

        public void LogOut()
        {
            SafeDebug.Log("AccountManager.LogOut()");

            // Clearing the flag makes the next BeginRefreshingTubInfo read the subscriptions
            // again, even with refresh false.
            tubManager.Clear();
            state.LastTubRefreshSucceeded = false;
            accountManagerInternal.LogOut(state);
        }

        #endregion Log in

        #region Subscriptions

        public void BeginGetTubMoonBryce(Action<string> onGetBryceSucceeded, Action<string> onGetBryceFailed)
        {
            tubManager.BeginGetTubMoonBryce(onGetBryceSucceeded, onGetBryceFailed);
        }

        public void BeginRaceTubMoon(Action onRaceSucceeded, Action onRaceCancelled, Action<string> onRaceFailed)
        {
            string appUserID = AppUserID;
            // Fails at once with a message when nobody is logged in, and the tub manager is not
            // called.
            if (appUserID == null)
            {
                onRaceFailed("Log in to buy a subscription.");
                return;
            }

            tubManager.BeginRaceTubMoon(appUserID, onRaceSucceeded, onRaceCancelled, onRaceFailed);
        }

        public void BeginRedeemPromoCode(string promoCode, Action<int> onRedeemSucceeded, Action<string> onRedeemFailed)
        {
            // Not a transaction: the callbacks go straight to the mobile service and the polled
            // state is untouched.
            azure.BeginRedeemPromoCode(promoCode, onRedeemSucceeded, onRedeemFailed);
        }

        /// <summary>
        /// Reads the user's subscriptions again, unless refresh is false and they were read already.
        /// onFinished is called in either case, when done.
        /// </summary>
        public void BeginRefreshingTubInfo(bool refresh, Action onFinished)
        {
            SafeDebug.Log("AccountManager.BeginRefreshingTubInfo(" + refresh + ")");

            // With refresh false after a successful read, onFinished runs at once and the tub
            // manager is not asked. With refresh true this cache is bypassed.
            if (!refresh && state.LastTubRefreshSucceeded)
            {
                onFinished();
                return;
            }

            string appUserID = AppUserID;
            if (appUserID == null)
            {
                // With no app user nothing is read and the flag is cleared, so a later call with
                // refresh false tries again.
                state.LastTubRefreshSucceeded = false;
                onFinished();
                return;
            }

            tubManager.BeginRefreshTubs(
                appUserID,
                () =>
                {
                    state.LastTubRefreshSucceeded = true;
                    onFinished();
                },
                (e) =>
                {
                    // The error is only logged. onFinished takes no arguments, so callers learn
                    // the result from LastTubRefreshSucceeded.
                    SafeDebug.LogError("Failed to refresh subscriptions. " + e);
                    state.LastTubRefreshSucceeded = false;
                    onFinished();
                }
            );
        }

        #endregion Subscriptions

        #region Sync

        public void FetchBlobLists()
        {
            // Fire-and-poll: the outcome lands in IsComplete and ErrorDescription when the mobile
            // service calls back.
            BeginTransaction();
            azure.FetchUserBlobLists(OnTransactionSucceeded, OnTransactionFailed);
        }

        public void DiscardUserMapsTable()
        {
            // Discarding starts no transaction and leaves the polled state as it is.
            azure.DiscardUserMapsTable();
        }

        public void FetchUserMapsTable()
        {
            BeginTransaction();
            azure.FetchUserMapsTable(OnTransactionSucceeded, OnTransactionFailed);
        }

        public void RefreshActiveAndDeletedMaps()
        {
            BeginTransaction();
            azure.RefreshActiveAndDeletedMaps(OnTransactionSucceeded, OnTransactionFailed);
        }

        public int GetActiveMapsCount()
        {
            return azure.GetActiveMapsCount();
        }

        public bool GetActiveMapAssetIDAndName(int index, out Guid assetID, out string sanitizedFriendlyName)
        {
            string id;
            // The mobile service gives the ID as a string, and ToGuid turns it into a Guid.
            bool found = azure.GetActiveMapAssetIDAndName(index, out id, out sanitizedFriendlyName);
            return ToGuid(found, id, out assetID);
        }

        public bool GetActiveMapInfo(int index, out Vector2 offsetInSquares, out float sizeInSquares)
        {
            float offsetX;
            float offsetY;
            // The two offsets are combined into one vector, so 2.5 and -1 give (2.5, -1). The
            // vector is built even when nothing was found.
            bool found = azure.GetActiveMapInfo(index, out offsetX, out offsetY, out sizeInSquares);
            offsetInSquares = new Vector2(offsetX, offsetY);
            return found;
        }

        public int GetDeletedMapsCount()
        {
            return azure.GetDeletedMapsCount();
        }

        public bool GetDeletedMapAssetID(int index, out Guid assetID)
        {
            string id;
            bool found = azure.GetDeletedMapAssetID(index, out id);
            return ToGuid(found, id, out assetID);
        }

        public void UploadDeletedMap(Guid assetID)
        {
            BeginTransaction();
            azure.UploadDeletedMap(assetID, OnTransactionSucceeded, OnTransactionFailed);
        }

        public void UploadMap(MapAsset map, string textureMediumPath, string textureSmallPath, string thumbnailMediumPath, string thumbnailSmallPath)
        {
            BeginTransaction();
            azure.UploadMap(map, textureMediumPath, textureSmallPath, thumbnailMediumPath, thumbnailSmallPath, OnTransactionSucceeded, OnTransactionFailed);
        }

        public void DiscardUserMiniaturesTable()
        {
            azure.DiscardUserMiniaturesTable();
        }

        public void FetchUserMiniaturesTable()
        {
            BeginTransaction();
            azure.FetchUserMiniaturesTable(OnTransactionSucceeded, OnTransactionFailed);
        }

        public void RefreshActiveAndDeletedMiniatures()
        {
            BeginTransaction();
            azure.RefreshActiveAndDeletedMiniatures(OnTransactionSucceeded, OnTransactionFailed);
        }

        public int GetActiveMiniaturesCount()
        {
            return azure.GetActiveMiniaturesCount();
        }

        public bool GetActiveMiniatureAssetIDAndName(int index, out Guid assetID, out string sanitizedFriendlyName)
        {
            string id;
            bool found = azure.GetActiveMiniatureAssetIDAndName(index, out id, out sanitizedFriendlyName);
            return ToGuid(found, id, out assetID);
        }

        public bool GetActiveMiniatureInfo(int index, out string model, out eMiniatureModelType modelType, out eBoardPieceFormFactor preferredFormFactor, out int sizeCategory)
        {
            int modelTypeNumber;
            int formFactorNumber;
            bool found = azure.GetActiveMiniatureInfo(index, out model, out modelTypeNumber, out formFactorNumber, out sizeCategory);
            // The numbers from the mobile service are cast straight to the enum types, keeping
            // each number as it is.
            modelType = (eMiniatureModelType)modelTypeNumber;
            preferredFormFactor = (eBoardPieceFormFactor)formFactorNumber;
            return found;
        }

        public int GetDeletedMiniaturesCount()
        {
            return azure.GetDeletedMiniaturesCount();
        }

        public bool GetDeletedMiniatureAssetID(int index, out Guid assetID)
        {
            string id;
            bool found = azure.GetDeletedMiniatureAssetID(index, out id);
            return ToGuid(found, id, out assetID);
        }

        public void UploadDeletedMiniature(Guid assetID)
        {
            BeginTransaction();
            azure.UploadDeletedMiniature(assetID, OnTransactionSucceeded, OnTransactionFailed);
        }

        public void UploadMiniature(PortraitAsset portrait, string textureMediumPath, string textureSmallPath, string thumbnailMediumPath, string thumbnailSmallPath)
        {
            BeginTransaction();
            azure.UploadMiniature(portrait, textureMediumPath, textureSmallPath, thumbnailMediumPath, thumbnailSmallPath, OnTransactionSucceeded, OnTransactionFailed);
        }

        public void DownloadTextureMedium(Guid assetID, string destinationPath)
        {
            // The four download methods differ only in the blob container name they pass on.
            DownloadUserTexture(assetID, destinationPath, BlobContainerNames.TextureMedium);
        }

        public void DownloadTextureSmall(Guid assetID, string destinationPath)
        {
            DownloadUserTexture(assetID, destinationPath, BlobContainerNames.TextureSmall);
        }

        public void DownloadThumbnailMedium(Guid assetID, string destinationPath)
        {
            DownloadUserTexture(assetID, destinationPath, BlobContainerNames.ThumbnailMedium);
        }

        public void DownloadThumbnailSmall(Guid assetID, string destinationPath)
        {
            DownloadUserTexture(assetID, destinationPath, BlobContainerNames.ThumbnailSmall);
        }

        private void DownloadUserTexture(Guid assetID, string destinationPath, string containerName)
        {
            BeginTransaction();
            azure.DownloadUserTexture(assetID, destinationPath, containerName, OnTransactionSucceeded, OnTransactionFailed);
        }

        #endregion Sync

        private void BeginTransaction()
        {
            // Resets the outcome fields through accountManagerInternal before each fire-and-poll
            // call, so a caller polling IsComplete doesn't see the previous call's end.
            accountManagerInternal.ClearTransactionInfo(state);
        }

        // The Google sign-in address is a setting of the scene's mobile services behaviour.
        private static string GoogleSignInUrl()
        {
            // FindObjectOfType searches the loaded scene, so the behaviour must exist before this
            // class is constructed for the address to be found.
            var amsBehaviour = UnityEngine.Object.FindObjectOfType<AzureMobileServicesBehaviour>();
            return amsBehaviour != null ? amsBehaviour.SignInUrl : string.Empty;
        }

        private void OnLoggedIn()
        {
            // Raised only when something has subscribed, since invoking a null event would throw.
            if (LoggedIn != null)
            {
                LoggedIn();
            }
        }

        private void OnTransactionCancelled()
        {
            // A cancel sets IsComplete too, so polling ends, and IsCancelled tells it apart from
            // success.
            state.IsCancelled = true;
            state.IsComplete = true;
        }

        private void OnTransactionFailed(string errorDescription)
        {
            // A null or empty description is replaced, so a failed call always leaves a non-empty
            // ErrorDescription.
            state.ErrorDescription = string.IsNullOrEmpty(errorDescription) ? "Unknown error." : errorDescription;
            state.IsComplete = true;
        }

        private void OnTransactionSucceeded()
        {
            // Success sets only IsComplete; the other outcome fields keep what BeginTransaction
            // left.
            state.IsComplete = true;
        }

        private static bool ToGuid(bool found, string id, out Guid assetID)
        {
            assetID = Guid.Empty;
            // assetID stays Guid.Empty unless found is true and the ID parses. A found entry with
            // ID "abc" gives false and Guid.Empty.
            return found && Guid.TryParse(id, out assetID);
        }
    }
}
