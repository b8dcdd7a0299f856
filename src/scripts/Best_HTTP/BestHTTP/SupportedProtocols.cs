/*
 * Protocols the client handles; Unknown is the default zero value.
 */
namespace BestHTTP
{
	public enum SupportedProtocols
	{
		//Reseved
		Unknown,
		HTTP,
		WebSocket,
		ServerSentEvents
	}
}
