/*
 * SignalR connection lifecycle states, from Initial through authenticating, negotiating and
 * connecting to Closed.
 */
namespace BestHTTP.SignalR
{
	public enum ConnectionStates
	{
		Initial,
		Authenticating,
		Negotiating,
		Connecting,
		Connected,
		Reconnecting,
		Closed
	}
}
