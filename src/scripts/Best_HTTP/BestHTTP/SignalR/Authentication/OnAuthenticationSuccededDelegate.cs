/*
 * Callback raised with the provider when authentication succeeds.
 */
namespace BestHTTP.SignalR.Authentication
{
	public delegate void OnAuthenticationSuccededDelegate(IAuthenticationProvider provider);
}
