/*
 * Server message with a MessageTypes kind that fills itself from parsed data through Parse.
 */
using System;
using BestHTTP.SignalR.JsonEncoders;

namespace BestHTTP.SignalR.Messages
{
	public interface IServerMessage
	{
		MessageTypes Type { get; }

		void Parse(object data);
	}
}
