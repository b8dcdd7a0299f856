using System;

namespace BestHTTP.WebSocket
{
	/// <summary>
	/// A delegate for the WebSocket.OnError event.
	/// </summary>
	public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);

	/// <summary>
	/// An alternate delegate for the WebSocket.OnError to report simple plugin errors (HTTP Upgrade is failed, couldn't parse an incoming frame...).
	/// </summary>
	/// <param name="webSocket"></param>
	/// <param name="reason"></param>
	public delegate void OnWebSocketErrorDescriptionDelegate(WebSocket webSocket, string reason);
}
