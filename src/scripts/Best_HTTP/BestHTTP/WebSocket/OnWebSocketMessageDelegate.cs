using System;

namespace BestHTTP.WebSocket
{
	/// <summary>
	/// Delegate for the WebSocket.OnMessage event.
	/// </summary>
	public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
}
