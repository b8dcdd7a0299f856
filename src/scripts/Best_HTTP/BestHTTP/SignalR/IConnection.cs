/*
 * SignalR connection contract: it takes server messages, transport start, reconnect and abort
 * signals and errors, builds request URIs per request type, prepares requests and parses
 * responses, with a negotiation result and a replaceable JSON encoder.
 */
using System;
using BestHTTP.SignalR.JsonEncoders;
using BestHTTP.SignalR.Messages;
using BestHTTP.SignalR.Transports;

namespace BestHTTP.SignalR
{
	public interface IConnection
	{
		NegotiationData NegotiationResult
		{
			get;
		}

		IJsonEncoder JsonEncoder { get; set; }

		void OnMessage(IServerMessage msg);

		void TransportStarted();

		void TransportReconnected();

		void TransportAborted();

		void Error(string reason);

		Uri BuildUri(RequestTypes type);

		Uri BuildUri(RequestTypes type, TransportBase transport);

		HTTPRequest PrepareRequest(HTTPRequest req, RequestTypes type);

		string ParseResponse(string responseStr);
	}
}
