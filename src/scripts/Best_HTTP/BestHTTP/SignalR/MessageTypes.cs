/*
 * Kinds of SignalR server message, from keep-alive to progress.
 */
using System;

namespace BestHTTP.SignalR
{
	public enum MessageTypes
	{
		KeepAlive,
		Data,
		Multiple,
		Result,
		Failure,
		MethodCall,
		Progress
	}
}
