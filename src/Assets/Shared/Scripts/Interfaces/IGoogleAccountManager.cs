/*
 * Fetches Google account info into User, with success, cancel and failure callbacks.
 */
using System;

public interface IGoogleAccountManager
{
	GoogleUser User { get; }

	void BeginGetAccountInfo(Action onSucceeded, Action onLogInCancelled, Action<string> onFailed);
	void Clear();
}
