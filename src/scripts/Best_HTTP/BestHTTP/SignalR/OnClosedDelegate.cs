/*
 * Callback raised with the connection when it closes.
 */
namespace BestHTTP.SignalR
{
	public delegate void OnClosedDelegate(Connection connection);
}
