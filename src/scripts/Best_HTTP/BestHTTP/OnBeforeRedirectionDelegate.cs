using System;

namespace BestHTTP
{
	/// <summary>
	/// Called before a redirection is sent. If it returns false then the redirection is not made and the response is processed as-is. Parameters: (HTTPRequest originalRequest, HTTPResponse response, Uri redirectUri)
	/// </summary>
	public delegate bool OnBeforeRedirectionDelegate(HTTPRequest originalRequest, HTTPResponse response, Uri redirectUri);
}
