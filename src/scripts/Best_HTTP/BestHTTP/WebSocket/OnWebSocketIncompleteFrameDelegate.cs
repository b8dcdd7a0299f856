using System;
using BestHTTP.WebSocket.Frames;

namespace BestHTTP.WebSocket
{
	/// <summary>
	/// Delegate for the WebSocket.OnIncompleteFrame event.
	/// </summary>
	public delegate void OnWebSocketIncompleteFrameDelegate(WebSocket webSocket, WebSocketFrameReader frame);
}
