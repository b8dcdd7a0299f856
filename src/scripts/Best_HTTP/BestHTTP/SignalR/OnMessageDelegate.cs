/*
 * Callback for non-hub data, given the connection and the raw data object.
 */
namespace BestHTTP.SignalR
{
	public delegate void OnNonHubMessageDelegate(Connection connection, object data);
}
