/*
 * Callback given the connection, a request and its request type to prepare it.
 */
namespace BestHTTP.SignalR
{
	public delegate void OnPrepareRequestDelegate(Connection connection, HTTPRequest req, RequestTypes type);
}
