using System;

namespace BestHTTP.WebSocket
{
	/// <summary>
	/// Delegate for the WebSocket.OnBinary event.
	/// </summary>
	public delegate void OnWebSocketBinaryDelegate(WebSocket webSocket, byte[] data);
}
