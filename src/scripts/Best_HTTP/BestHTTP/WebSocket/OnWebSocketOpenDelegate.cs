using System;

namespace BestHTTP.WebSocket
{
	/// <summary>
	/// Delegate for the WebSocket.OnOpen event.
	/// </summary>
	public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
}
