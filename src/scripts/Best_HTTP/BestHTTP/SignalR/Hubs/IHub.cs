/*
 * SignalR hub contract: it sends client messages, checks sent message ids, closes, and receives
 * method calls and server messages.
 */
using BestHTTP.SignalR.Messages;

namespace BestHTTP.SignalR.Hubs
{
	public interface IHub
	{
		Connection Connection { get; set; }

		void Call(ClientMessage msg);

		bool HasSentMessageId(ulong id);

		void Close();

		void OnMethod(MethodCallMessage msg);

		void OnMessage(IServerMessage msg);
	}
}
