// Stand-in for the BestHTTP plug-in: only the 19 types that the first commit's BestHTTP fragments
// (src/scripts/Best_HTTP: enums, delegates, interfaces) name. Nothing else in the game uses BestHTTP,
// so they carry no behaviour.
namespace BestHTTP
{
	public class HTTPRequest { }
	public class HTTPResponse { }
}

namespace BestHTTP.ServerSentEvents
{
	public class EventSource { }
	public class Message { }
}

namespace BestHTTP.SignalR
{
	public class Connection { }
	public class NegotiationData { }
}

namespace BestHTTP.SignalR.Hubs
{
	public class Hub { }
}

namespace BestHTTP.SignalR.Messages
{
	public class ClientMessage { }
	public class MethodCallMessage { }
	public class FailureMessage { }
	public class ProgressMessage { }
	public class ResultMessage { }
}

namespace BestHTTP.SignalR.Transports
{
	public abstract class TransportBase { }
	public enum TransportStates { Initial, Connecting, Reconnecting, StartCall, Started, Closing, Closed }
}

namespace BestHTTP.SocketIO
{
	public class Socket { }
	public class Packet { }
}

namespace BestHTTP.WebSocket
{
	public class WebSocket { }
}

namespace BestHTTP.WebSocket.Frames
{
	public enum WebSocketFrameTypes : byte { Continuation = 0x0, Text = 0x1, Binary = 0x2, ConnectionClose = 0x8, Ping = 0x9, Pong = 0xA }
	public class WebSocketFrameReader { }
}
