/*
 * Callback raised with the connection and its old and new states.
 */
namespace BestHTTP.SignalR
{
	public delegate void OnStateChanged(Connection connection, ConnectionStates oldState, ConnectionStates newState);
}
