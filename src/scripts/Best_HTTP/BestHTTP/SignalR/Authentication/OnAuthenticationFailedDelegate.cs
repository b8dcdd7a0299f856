/*
 * Callback raised with the provider and a reason when authentication fails.
 */
namespace BestHTTP.SignalR.Authentication
{
	public delegate void OnAuthenticationFailedDelegate(IAuthenticationProvider provider, string reason);
}
