/*
 * Hub message carrying the invocation id that ties it to a call.
 */
namespace BestHTTP.SignalR.Messages
{
	public interface IHubMessage
	{
		ulong InvocationId { get; }
	}
}
