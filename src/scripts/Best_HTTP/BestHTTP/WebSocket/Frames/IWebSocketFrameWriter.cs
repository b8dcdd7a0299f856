using System;

namespace BestHTTP.WebSocket.Frames
{
	public interface IWebSocketFrameWriter
	{
		/// <summary>
		/// Type of the frame
		/// </summary>
		WebSocketFrameTypes Type { get; }

		/// <summary>
		/// Returns the whole frame as one byte array.
		/// </summary>
		byte[] Get();
	}
}
