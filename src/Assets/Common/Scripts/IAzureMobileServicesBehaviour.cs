using System;

/// <summary>
/// The scene's bridge to the mobile service client and to the device's Google sign-in.
/// </summary>
public interface IAzureMobileServicesBehaviour : IAzureMobileServicesLogIn
{
    TorvaTia.IMobileServiceClient MSClient { get; }

    void BeginRestoreLogin(Action onLogInSucceeded, Action<string> onLogInFailed);
    void GetGoogleAccessToken(Action<string> onSucceeded, Action<string> onFailed);
    void LogOut();
    bool TryGetAuthenticationToken(out string authenticationToken);
    bool TryGetUserID(out string userID);
}
