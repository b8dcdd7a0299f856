/*
 * Fetches the signed-in user's Google profile in two asynchronous steps: it asks the Azure service
 * for the Google access token, then sends a GET carrying that token as a Bearer header to the user
 * info path under the sign-in address. The callbacks given to BeginGetAccountInfo are kept in
 * fields and called from whichever step ends the chain, and a failure at either step goes through
 * OnFailed. On success User holds the parsed profile until Clear sets it back to null.
 */
using System;
using System.Collections.Generic;
using TorvaTia;
using ZalraDor;

/// <summary>
/// Gets the Google profile (name and profile link) of the signed-in user from Google's user info service,
/// with the Google access token of the sign-in.
/// </summary>
public class GoogleAccountManager : IGoogleAccountManager
{
    private const string UserInfoPath = "/signin/google/userinfo";

    private IAzureMobileServices azure;
    private IHttp http;
    private string signInUrl;

    private Action onSucceededCallback;
    private Action<string> onFailedCallback;

    /// <param name="signInUrl">The address of the Google sign-in service (a setting).</param>
    public GoogleAccountManager(IAzureMobileServices azure, IHttp http, string signInUrl)
    {
        this.azure = azure;
        this.http = http;
        this.signInUrl = signInUrl;
    }

    public GoogleUser User { get; private set; }

    public void BeginGetAccountInfo(Action onSucceeded, Action onLogInCancelled, Action<string> onFailed)
    {
        SafeDebug.Log("GoogleAccountManager.BeginGetAccountInfo()");

        // Kept in fields because the result arrives in later callbacks; a second call before the
        // first ends replaces them, so both chains report to the newer callers.
        onSucceededCallback = onSucceeded;
        onFailedCallback = onFailed;

        azure.GetGoogleAccessToken(OnGetAccessTokenSucceeded, OnFailed);
    }

    public void Clear()
    {
        User = null;
    }

    private void OnGetAccessTokenSucceeded(string accessToken)
    {
        SafeDebug.Log("GoogleAccountManager.OnGetAccessTokenSucceeded()");

        var headers = new Dictionary<string, string>();
        headers.Add("Authorization", "Bearer " + accessToken);

        // TrimEnd keeps the path from doubling its slash when the setting ends in '/'; the token
        // from the first step is the only credential sent.
        http.CreateThenSend("GET", signInUrl.TrimEnd('/') + UserInfoPath, OnGetUserInfoSucceeded, OnFailed, headers);
    }

    private void OnGetUserInfoSucceeded(string response)
    {
        // Any reply that is not a JSON object, including unparsable text, gives null here and ends
        // the chain as a failure.
        var userInfo = MiniJSON.Json.Deserialize(response) as Dictionary<string, object>;
        if (userInfo == null)
        {
            OnFailed("Google user info not recognised.");
            return;
        }

        object name;
        object link;
        userInfo.TryGetValue("name", out name);
        userInfo.TryGetValue("link", out link);

        // A missing or non-string name or link becomes an empty string, so User is never built
        // with null fields.
        User = new GoogleUser(name as string ?? string.Empty, link as string ?? string.Empty);
        SafeDebug.Log("GoogleAccountManager got the Google user: " + User.Name);

        // Success is reported only after User is set, so the callback can read it.
        onSucceededCallback();
    }

    /// <summary>
    /// Shared by the token request and the user info request, and it passes the error description
    /// through unchanged.
    /// </summary>
    private void OnFailed(string errorDescription)
    {
        SafeDebug.LogError("GoogleAccountManager failed: " + errorDescription);
        onFailedCallback(errorDescription);
    }
}
