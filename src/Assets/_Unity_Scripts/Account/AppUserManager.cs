/*
 * Resolves the current app user through Azure. It fetches the app user ID, then either loads that
 * user or creates a new one when no ID exists. The result is stored in User and the success
 * callback is called. Every failure gets a prefix naming its stage, is logged, and is passed to
 * the failure callback.
 */
using System;
using DraleVik;
using TorvaTia;
using ZalraDor;

public class AppUserManager : IAppUserManager
{
    private IAzureMobileServices azure;
    private ILogger logger;

    private Action onSucceededCallback;
    private Action<string> onFailedCallback;

    public AppUserManager(IAzureMobileServices azure, ILogger logger)
    {
        this.azure = azure;
        this.logger = logger;
    }

    public AppUsersItem User { get; private set; }

    public void BeginGetInfo(Action onSucceeded, Action<string> onFailed)
    {
        SafeDebug.Log("AppUserManager.BeginGetInfo()");

        // Each call replaces the stored callbacks, so if two requests overlap, both results go to
        // the latest caller's callbacks.
        onSucceededCallback = onSucceeded;
        onFailedCallback = onFailed;

        azure.BeginGetAppUserID(OnGetAppUserIDSucceeded, OnGetAppUserIDNotPresent, OnGetAppUserIDFailed);
    }

    public void Clear()
    {
        // Only forgets the cached user; no Azure call is made.
        User = null;
    }

    private void OnCreateAppUserFailed(string errorDescription)
    {

        OnFailed("Failed to create user account. " + errorDescription);
    }

    private void OnFailed(string errorDescription)
    {
        logger.LogError(errorDescription);
        onFailedCallback(errorDescription);
    }

    private void OnGetAppUserIDSucceeded(string appUserID)
    {
        SafeDebug.Log("AppUserManager.OnGetAppUserIDSucceeded()");

        azure.BeginGetAppUser(appUserID, OnGetAppUserSucceeded, OnGetAppUserFailed);
    }

    // No appUserID and therefore no user account, we need to create an account.
    private void OnGetAppUserIDNotPresent()
    {
        // A created user goes through the same success handler as a fetched one, so User is set
        // either way.
        azure.BeginCreateAppUser(OnGetAppUserSucceeded, OnCreateAppUserFailed);
    }

    private void OnGetAppUserIDFailed(string errorDescription)
    {
        OnFailed("Failed to get app user ID. " + errorDescription);
    }

    private void OnGetAppUserSucceeded(AppUsersItem item)
    {
        SafeDebug.Log("AppUserManager.OnGetAppUserSucceeded()");

        User = item;
        OnSucceeded();
    }

    private void OnGetAppUserFailed(string errorDescription)
    {
        OnFailed("Failed to get app user. " + errorDescription);
    }
    
    private void OnSucceeded()
    {
        onSucceededCallback();
    }
}
