using System;

/// <summary>
/// Logs in to the mobile service again, e.g. when a request was refused as not authorized.
/// </summary>
public interface IAzureMobileServicesLogIn
{
    void BeginLogIn(Action onLogInSucceeded, Action onLogInCancelled, Action<string> onLogInFailed);
}
