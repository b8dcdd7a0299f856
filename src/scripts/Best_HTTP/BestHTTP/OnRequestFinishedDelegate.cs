namespace BestHTTP
{
	/// <summary>
	/// Signature of the callback that is called after a request is processed. Result of the request is in the associated HTTPResponse object. Parameters: (HTTPRequest req, HTTPResponse resp)
	/// </summary>
	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
}
