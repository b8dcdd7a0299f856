/*
 * Callback raised with the connection once it is connected.
 */
namespace BestHTTP.SignalR
{
	public delegate void OnConnectedDelegate(Connection connection);
}
