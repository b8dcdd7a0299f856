using System;

namespace BestHTTP
{
	/// <summary>
	/// Delegate for the UploadProgressHandler
	/// </summary>
	public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);
}
