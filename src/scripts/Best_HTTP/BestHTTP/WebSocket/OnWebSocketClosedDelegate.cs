using System;

namespace BestHTTP.WebSocket
{
	/// <summary>
	/// Delegate for the WebSocket.OnClosed event.
	/// </summary>
	public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, UInt16 code, string message);
}
