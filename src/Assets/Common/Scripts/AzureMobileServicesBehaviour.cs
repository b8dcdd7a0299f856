/*
 * Connects the app to the mobile service through a two-step Google log in and keeps the resulting
 * user. Init must run first, because it builds MSClient from the inspector settings and every log
 * in path uses that client. BeginLogIn asks the device's Google sign-in (an Android Java class)
 * for an access token, passing this GameObject's name so the answer comes back to
 * OnGoogleSignInSucceeded or OnGoogleSignInFailed, which call the pending callback. The token is
 * then posted to the service, and the user ID and authentication token from its answer become
 * MSClient.CurrentUser and are saved in PlayerPrefs. BeginRestoreLogin reads those saved values at
 * the next start, and LogOut clears all of it.
 */
using System;
using System.Collections.Generic;
using TorvaTia;
using UnityEngine;
using ZalraDor;

/// <summary>
/// The scene's bridge to the mobile service: builds the mobile service client from the settings below, signs in
/// with the device's Google sign-in and then the service's Google log in, keeps the user ID and token so that the
/// log in is restored at the next start, and logs out.
/// </summary>
public class AzureMobileServicesBehaviour : MonoBehaviour, IAzureMobileServicesBehaviour, IAzureMobileServicesLogIn
{
    /// <summary>
    /// Java class of the device's Google sign-in; its static SignIn and SignOut are called through
    /// AndroidJavaClass.
    /// </summary>
    private const string GoogleSignInClass = "com.veltanor.threedvirtualtabletop.exported.GoogleSignIn";
    /// <summary>
    /// Appended directly to MSClient.ApplicationUri to form the address of the service log in
    /// request.
    /// </summary>
    private const string LogInPath = "login/google";
    /// <summary>
    /// PlayerPrefs keys that keep the log in between runs; BeginRestoreLogin restores nothing
    /// unless both hold a non-empty value.
    /// </summary>
    private const string PrefsKeyAuthenticationToken = "AzureMobileServicesAuthenticationToken";
    private const string PrefsKeyUserID = "AzureMobileServicesUserID";

    // Settings, as the scene's inspector gives them.
    public string ServiceUrl = string.Empty;
    /// <summary>
    /// Passed to the client in Init and sent back in the application key header of the service log
    /// in request.
    /// </summary>
    public string ApplicationKey = string.Empty;
    public string SignInUrl = string.Empty;
    /// <summary>
    /// Given to the client in Init; Http also sends the service log in request itself.
    /// </summary>
    public HttpBehaviour Http;
    public MainThreadTasksBehaviour MainThreadTasks;

    /// <summary>
    /// Set together by SetUser and cleared together by LogOut, so the two always describe the same
    /// user.
    /// </summary>
    private string authenticationToken;
    /// <summary>
    /// Kept for the rest of the run so GetGoogleAccessToken can answer without another device
    /// sign-in; a failed sign-in or LogOut forgets it.
    /// </summary>
    private string googleAccessToken;
    private ZalraDor.ILogger logger;
    /// <summary>
    /// Callbacks of the sign-in in progress; a new BeginGoogleSignIn replaces them, and each answer
    /// clears both before calling one.
    /// </summary>
    private Action<string> onGoogleSignInFailed;
    private Action<string> onGoogleSignInSucceeded;
    private string userID;

    /// <summary>
    /// Null until Init runs.
    /// </summary>
    public IMobileServiceClient MSClient { get; private set; }

    public void Init(ZalraDor.ILogger logger)
    {
        SafeDebug.Log("AzureMobileServicesBehaviour.Init()");

        this.logger = logger;
        // Must happen before any log in, restore or SetUser, which all use MSClient.
        MSClient = new MobileServiceClient(ServiceUrl, ApplicationKey, this, Http, MainThreadTasks);
    }

    #region IAzureMobileServicesLogIn

    /// <summary>
    /// Signs in with the device's Google account, then logs in to the service with its access token.
    /// </summary>
    public void BeginLogIn(Action onLogInSucceeded, Action onLogInCancelled, Action<string> onLogInFailed)
    {
        SafeDebug.Log("AzureMobileServicesBehaviour.BeginLogIn()");

        // Only a successful device sign-in goes on to the service log in; a failure ends the log
        // in with a prefixed message.
        BeginGoogleSignIn(
            (accessToken) =>
            {
                BeginServiceLogIn(accessToken, onLogInSucceeded, onLogInFailed);
            },
            (e) =>
            {
                onLogInFailed("Google sign-in failed. " + e);
            }
        );
    }

    #endregion IAzureMobileServicesLogIn

    public void BeginRestoreLogin(Action onLogInSucceeded, Action<string> onLogInFailed)
    {
        SafeDebug.Log("AzureMobileServicesBehaviour.BeginRestoreLogin()");

        // An empty string is the default, so a missing key and an empty value both count as no
        // saved log in.
        string savedUserID = PlayerPrefs.GetString(PrefsKeyUserID, string.Empty);
        string savedToken = PlayerPrefs.GetString(PrefsKeyAuthenticationToken, string.Empty);
        if (string.IsNullOrEmpty(savedUserID) || string.IsNullOrEmpty(savedToken))
        {
            onLogInFailed("No saved log in.");
            return;
        }

        // No request is made; the saved token is used as is, and success is reported at once.
        SetUser(savedUserID, savedToken);
        onLogInSucceeded();
    }

    /// <summary>
    /// The Google access token of this run's sign-in; signs in with the device's account when there is none yet.
    /// </summary>
    public void GetGoogleAccessToken(Action<string> onSucceeded, Action<string> onFailed)
    {
        // A token from an earlier sign-in in this run answers at once, with no call to the device.
        if (!string.IsNullOrEmpty(googleAccessToken))
        {
            onSucceeded(googleAccessToken);
            return;
        }

        BeginGoogleSignIn(onSucceeded, onFailed);
    }

    public void LogOut()
    {
        SafeDebug.Log("AzureMobileServicesBehaviour.LogOut()");

        // Pending callbacks are dropped so that a late answer from a sign-in still in progress
        // calls nothing.
        onGoogleSignInSucceeded = null;
        onGoogleSignInFailed = null;
        googleAccessToken = null;
        userID = null;
        authenticationToken = null;
        // Guarded because LogOut can run before Init has built the client.
        if (MSClient != null)
        {
            MSClient.CurrentUser = null;
        }

        // Deleting the saved keys stops the next start from restoring this user.
        PlayerPrefs.DeleteKey(PrefsKeyUserID);
        PlayerPrefs.DeleteKey(PrefsKeyAuthenticationToken);
        PlayerPrefs.Save();

        using (var googleSignIn = new AndroidJavaClass(GoogleSignInClass))
        {
            googleSignIn.CallStatic("SignOut");
        }
    }

    public bool TryGetAuthenticationToken(out string authenticationToken)
    {
        authenticationToken = this.authenticationToken;
        // True only for a non-empty token, that is after a log in or restore and before LogOut.
        return !string.IsNullOrEmpty(authenticationToken);
    }

    public bool TryGetUserID(out string userID)
    {
        userID = this.userID;
        return !string.IsNullOrEmpty(userID);
    }

    #region Google sign-in (device)

    private void BeginGoogleSignIn(Action<string> onSucceeded, Action<string> onFailed)
    {
        // Replaces any pending callbacks, so an earlier sign-in still waiting will never have its
        // callbacks called.
        onGoogleSignInSucceeded = onSucceeded;
        onGoogleSignInFailed = onFailed;

        using (var googleSignIn = new AndroidJavaClass(GoogleSignInClass))
        {
            // The GameObject's name tells the Java side which object should receive the answer.
            googleSignIn.CallStatic("SignIn", gameObject.name);
        }
    }

    // Sent by the device's Google sign-in.
    private void OnGoogleSignInSucceeded(string accessToken)
    {
        SafeDebug.Log("AzureMobileServicesBehaviour.OnGoogleSignInSucceeded()");

        googleAccessToken = accessToken;

        // The callback is taken and both fields cleared before it runs, so a callback that starts
        // a new sign-in keeps its own callbacks, and a repeated answer calls nothing.
        Action<string> onSucceeded = onGoogleSignInSucceeded;
        onGoogleSignInSucceeded = null;
        onGoogleSignInFailed = null;
        if (onSucceeded != null)
        {
            onSucceeded(accessToken);
        }
    }

    // Sent by the device's Google sign-in.
    private void OnGoogleSignInFailed(string errorDescription)
    {
        SafeDebug.Log("AzureMobileServicesBehaviour.OnGoogleSignInFailed(" + errorDescription + ")");

        // A failure also forgets any token cached earlier in the run.
        googleAccessToken = null;

        Action<string> onFailed = onGoogleSignInFailed;
        onGoogleSignInSucceeded = null;
        onGoogleSignInFailed = null;
        if (onFailed != null)
        {
            onFailed(errorDescription);
        }
    }

    #endregion Google sign-in (device)

    #region Service log in

    private void BeginServiceLogIn(string accessToken, Action onLogInSucceeded, Action<string> onLogInFailed)
    {
        var headers = new Dictionary<string, string>();
        // HttpBehaviour moves the Content-Type entry onto the body and adds the other headers to
        // the request.
        headers.Add(MobileServiceHttpClientState.RequestApplicationKeyHeader, MSClient.ApplicationKey);
        headers.Add("Content-Type", MobileServiceHttpClientState.RequestJsonContentType);

        var body = new Dictionary<string, object>();
        // Serialized below as the JSON body {"access_token": token}.
        body.Add("access_token", accessToken);

        string url = MSClient.ApplicationUri + LogInPath;
        Http.CreateThenSend("POST", url,
            (s) =>
            {
                // Only a 2xx answer reaches this point; because no onHttpError is given, a
                // transport failure and any other status both reach the error lambda.
                OnServiceLogInSucceeded(s, onLogInSucceeded, onLogInFailed);
            },
            (e) =>
            {
                logger.LogError("Log in to the service failed. " + e);
                onLogInFailed("Log in to the service failed. " + e);
            },
            headers,
            MiniJSON.Json.Serialize(body));
    }

    private void OnServiceLogInSucceeded(string response, Action onLogInSucceeded, Action<string> onLogInFailed)
    {
        // Expects an answer such as {"user":{"userId":"u1"},"authenticationToken":"t1"}; id stays
        // null when user is missing or is not an object.
        var result = MiniJSON.Json.Deserialize(response) as Dictionary<string, object>;
        object user;
        object token;
        object id = null;
        if (result != null && result.TryGetValue("user", out user) && user is Dictionary<string, object>)
        {
            ((Dictionary<string, object>)user).TryGetValue("userId", out id);
        }
        // A non-object answer or any missing or non-string piece fails the whole log in, and
        // nothing is saved.
        if (result == null || !result.TryGetValue("authenticationToken", out token) || !(token is string) || !(id is string))
        {
            logger.LogError("Log in to the service failed. Answer not recognised: " + response);
            onLogInFailed("Log in to the service failed. Answer not recognised.");
            return;
        }

        // SetUser fills userID and authenticationToken, which are saved next, so it must come
        // before the PlayerPrefs calls.
        SetUser((string)id, (string)token);

        PlayerPrefs.SetString(PrefsKeyUserID, userID);
        PlayerPrefs.SetString(PrefsKeyAuthenticationToken, authenticationToken);
        PlayerPrefs.Save();

        SafeDebug.Log("AzureMobileServicesBehaviour logged in as " + userID);
        onLogInSucceeded();
    }

    /// <summary>
    /// Shared by fresh log in and restore; it makes the user current on MSClient along with its
    /// token.
    /// </summary>
    private void SetUser(string newUserID, string newAuthenticationToken)
    {
        userID = newUserID;
        authenticationToken = newAuthenticationToken;

        var user = new MobileServiceUser(userID);
        user.MobileServiceAuthenticationToken = authenticationToken;
        MSClient.CurrentUser = user;
    }

    #endregion Service log in
}
