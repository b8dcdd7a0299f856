/*
 * HTTP authentication schemes; Unknown is the default zero value, followed by Basic and Digest.
 */
namespace BestHTTP.Authentication
{
	public enum AuthenticationTypes
	{
		//Reserved
		Unknown,
		Basic,
		Digest
	}
}
