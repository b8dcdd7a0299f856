/*
 * Declares a class with no members beyond an empty constructor.
 */
using MiniJSON;
using ZalraDor;

public class HttpInternal
{
	public HttpInternal()
	{
	}
}
