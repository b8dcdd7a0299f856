/*
 * Callback for a hub call result, given the original message and its result.
 */
using BestHTTP.SignalR.Messages;

namespace BestHTTP.SignalR.Hubs
{
	public delegate void OnMethodResultDelegate(Hub hub, ClientMessage originalMessage, ResultMessage result);
}
