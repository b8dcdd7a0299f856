/*
 * SignalR authentication contract: it exposes success and failure events, a pre-authentication
 * flag, a start call, and PrepareRequest for each request type.
 */
namespace BestHTTP.SignalR.Authentication
{
	public interface IAuthenticationProvider
	{
		event OnAuthenticationSuccededDelegate OnAuthenticationSucceded;

		event OnAuthenticationFailedDelegate OnAuthenticationFailed;

		bool IsPreAuthRequired { get; }

		void StartAuthentication();

		void PrepareRequest(HTTPRequest request, RequestTypes type);
	}
}
