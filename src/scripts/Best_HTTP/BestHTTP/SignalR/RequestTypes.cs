/*
 * Kinds of HTTP request a SignalR connection makes, from negotiation to ping.
 */
namespace BestHTTP.SignalR
{
	public enum RequestTypes
	{
		Negotiate,
		Connect,
		Start,
		Poll,
		Send,
		Reconnect,
		Abort,
		Ping
	}
}
