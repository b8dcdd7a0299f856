/*
 * Holds the Content-Type header name as a shared string constant.
 */
namespace TorvaTia
{
	public class HttpHeaders
	{
		public const string ContentType = "Content-Type";

		public HttpHeaders()
		{
		}
	}
}
