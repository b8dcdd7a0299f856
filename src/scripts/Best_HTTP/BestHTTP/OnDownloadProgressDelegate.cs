using System;

namespace BestHTTP
{
	/// <summary>
	/// Delegate for the DownloadProgressHandler
	/// </summary>
	public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);
}
