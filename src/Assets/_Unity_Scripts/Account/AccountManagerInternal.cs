/*
 * Runs the account log-in and log-out flows over a shared AccountManagerState and reports progress
 * only by writing its fields. IsComplete marks the end of an operation, ErrorDescription holds any
 * failure, and IsLoggedIn/IsLoggedInToAzure mark success. Restoring a login goes from the Azure
 * restore to Google account info and then to the app user manager. The separate app-user-ID chain
 * fetches an existing app user, or creates one when no ID is present. Successful log-ins raise
 * this class's LoggedIn event after the flags are set.
 */
using System;
using TorvaTia;
using ZalraDor;

public class AccountManagerInternal
{
    /// <summary>
    /// Resets the state before subscribing; the handler captures this state object, so later
    /// AccountManager LoggedIn events always act on it.
    /// </summary>
    public AccountManagerInternal(AccountManagerState state)
    {
        Clear(state);

        // Handle Account Manager events internally.
        state.AccountManager.LoggedIn += () =>
        {
            OnLoggedIn(state);
        };
        
    }

    // External events.

    public event Action LoggedIn;


    public void BeginRestoreLogin(AccountManagerState state)
	{
        // Set before the Azure call so that OnLoggedIn and the Google failure handler can tell
        // this run is automatic.
        state.LoggingInAutomatically = true;

        state.Azure.BeginRestoreLogin(
            () =>
            {
                OnLogInRestoreSucceeded(state);
            },

            (e) =>
            {
                OnLogInRestoreFailed(e, state);
            }
        );

	}

    /// <summary>
    /// Acts only after an automatic log-in: it starts a tub-info refresh with true and an empty
    /// completion callback, then clears the flag so later LoggedIn events do not refresh again.
    /// </summary>
    private void OnLoggedIn(AccountManagerState state)
    {
        if (state.LoggingInAutomatically)
        {
            state.AccountManager.BeginRefreshingTubInfo(
                true,
                () => { /* do nothing */ }
            );

            state.LoggingInAutomatically = false;
        }

    }

	private void OnLogInRestoreSucceeded(AccountManagerState state)
	{
		GetAccountInfo(state);
	}

	private void OnLogInRestoreFailed(string error, AccountManagerState state)
	{
        state.ErrorDescription = error;
        state.LoggingInAutomatically = false;
        state.IsComplete = true;
	}

    /// <summary>
    /// There are three outcomes: an ID leads to fetching that user, no ID leads to creating one,
    /// and an error completes the operation with that message.
    /// </summary>
    private void BeginGetAppUserID(AccountManagerState state)
    {
        SafeDebug.Log("AccountManagerInternal.BeginGetAppUser()");

        state.Azure.BeginGetAppUserID(
            (s) =>
            {
                OnGetAppUserIDSucceeded(s, state);
            },
            () =>
            {
                OnGetAppUserIDNotPresent(state);
            },
            (s) =>
            {
                OnGetAppUserIDFailed(s, state);
            }
        );
    }

    private void OnGetAppUserIDSucceeded(string appUserID, AccountManagerState state)
    {
        SafeDebug.Log("AccountManagerInternal.OnGetAppUserIDSucceeded() with: " + appUserID);

        BeginGetAppUser(appUserID, state);
    }

    private void OnGetAppUserIDNotPresent(AccountManagerState state)
    {
        SafeDebug.Log("AccountManagerInternal.OnGetAppUserIDNotPresent()");

        BeginCreateAppUser(state);
    }

    private void OnGetAppUserIDFailed(string errorDescription, AccountManagerState state)
    {
        SafeDebug.Log("AccountManagerInternal.OnGetAppUserIDFailed() with: " + errorDescription);

        state.ErrorDescription = errorDescription;
        state.IsComplete = true;
    }

        private void BeginGetAppUser(string appUserId, AccountManagerState state)
        {
        SafeDebug.Log("AccountManagerInternal.BeginGetAppUser()");

            state.Azure.BeginGetAppUser(
                appUserId,
                (i) =>
                {
                    OnGetAppUserSucceeded(i, state);
                },
                (e) =>
                {
                    OnGetAppUserFailed(e, state);
                }
            );
        }

    /// <summary>
    /// The flags are set before LoggedIn is raised, so handlers see a finished, logged-in state;
    /// the returned user itself is not kept here.
    /// </summary>
    private void OnGetAppUserSucceeded(AppUsersItem appUser, AccountManagerState state)
    {
        SafeDebug.Log("AccountManagerInternal.OnGetAppUserSucceeded()");

        state.IsLoggedIn = true;
        state.IsLoggedInToAzure = true;
        state.IsComplete = true;

        if (LoggedIn != null)
        {
            LoggedIn();
        }
    }

    private void BeginCreateAppUser(AccountManagerState state)
    {
        SafeDebug.Log("AccountManagerInternal.BeginCreateAppUser()");

        state.Azure.BeginCreateAppUser(
            (i) =>
            {
                OnGetAppUserSucceeded(i, state);
            },
            (e) =>
            {
                OnCreateAppUserFailed(e, state);
            }
        );
    }

    private void OnCreateAppUserFailed(string errorDescription, AccountManagerState state)
    {
        SafeDebug.Log("AccountManagerInternal.OnCreateAppUserFailed() with: " + errorDescription);

        state.ErrorDescription = errorDescription;
        state.IsComplete = true;
    }

	/// <summary>
	/// Resets the transaction fields and login flags and clears the app user and Google managers;
	/// it does not contact Azure, which LogOut does separately.
	/// </summary>
	private void Clear(AccountManagerState state)
	{

        ClearTransactionInfo(state);

        state.AppUserManager.Clear();
        state.Google.Clear();
	
        state.IsLoggedIn = false;
        state.IsLoggedInToAzure = false;
        state.LoggingInAutomatically = false;
	}

    public void ClearTransactionInfo(AccountManagerState state)
    {
        // Set to empty rather than null, so IsError reports no error after a reset.
        state.ErrorDescription = string.Empty;
        state.IsCancelled = false;
        state.IsComplete = false;
    }
    
	/// <summary>
	/// Google account info must succeed before AppUserManager.BeginGetInfo starts; a cancel or a
	/// failure stops the chain.
	/// </summary>
	public void GetAccountInfo(AccountManagerState state)
	{
        SafeDebug.Log("AccountManagerInternal.GetAccountInfo()");

		state.Google.BeginGetAccountInfo(
            () =>
            {
                OnGetGoogleAccountInfoSucceeded(state);
            },
            () =>
            {
                OnGetGoolgeAccountInfoCancelled(state);
            },
            (e) =>
            {
                OnGetGoogleAccountInfoFailed(e, state);
            }
        );
	}
	
	private void OnGetGoogleAccountInfoSucceeded(AccountManagerState state)
	{
        SafeDebug.Log("AccountManagerInternal.OnGetGoogleAccountInfoSucceeded()");

		state.AppUserManager.BeginGetInfo(
            () =>
            {
                OnGetAppUserSucceeded(state);
            },
            (e) =>
            {
                OnGetAppUserFailed(e, state);
            }
        );
    }
    
    private void OnGetGoolgeAccountInfoCancelled(AccountManagerState state)
    {
        // Cancellation always ends the session: it records a fixed message, marks completion and
        // logs out of Azure.
        state.ErrorDescription = "Failed to get Google user.  Automatic log in cancelled.";
        state.IsComplete = true;
        state.LoggingInAutomatically = false;
        state.Azure.LogOut();
    }
    
    private void OnGetGoogleAccountInfoFailed(string errorDescription, AccountManagerState state)
    {
        state.ErrorDescription = "Failed to get Google user. " + errorDescription;
        state.IsComplete = true;

        // The flag is read here before it is cleared below. During an automatic log-in the Azure
        // session is kept; otherwise it is logged out.
        if (!state.LoggingInAutomatically)
        {
            state.Azure.LogOut();
        }
        state.LoggingInAutomatically = false;
    }

    /// <summary>
    /// Same outcome as the AppUsersItem overload, used when AppUserManager has fetched the user
    /// itself.
    /// </summary>
    private void OnGetAppUserSucceeded(AccountManagerState state)
    {
        state.IsLoggedIn = true;
        state.IsLoggedInToAzure = true;
        state.IsComplete = true;
        
        if (LoggedIn != null)
        {
            LoggedIn();
        }
    }

    /// <summary>
    /// Unlike the Google failure path, this always logs out of Azure after recording the error.
    /// </summary>
    private void OnGetAppUserFailed(string errorDescription, AccountManagerState state)
    {
        state.ErrorDescription = errorDescription;
        state.IsComplete = true;
        state.LoggingInAutomatically = false;

        state.Azure.LogOut();
    }

    public bool IsError(AccountManagerState state)
    {
        // Null and empty both mean no error, so a state that was never cleared, with
        // ErrorDescription still null, reads as no error.
        return !string.IsNullOrEmpty(state.ErrorDescription);
    }

    public void LogOut(AccountManagerState state)
    {
        // Local state is cleared before the Azure logout call.
        Clear(state);
		
        state.Azure.LogOut();
    }
}
