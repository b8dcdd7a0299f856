/*
 * Starts work in the background: a plain action, or one taking two strings and callbacks.
 */
using System;

namespace TorvaTia
{
	public interface IBackgroundThread
	{
		void Start(Action task);
		void Start(Action<string, string, Action, Action<string>> task, string arg0, string arg1, Action successCallback, Action<string> errorCallback);
	}
}
