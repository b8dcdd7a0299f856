/*
 * Contract for fetching app user info asynchronously and clearing it again.
 */
using System;

public interface IAppUserManager
{
    void BeginGetInfo(Action onSucceeded, Action<string> onFailed);
    void Clear();
}
