/*
 * Flush modes for a zlib stream, ordered from None up to Finish.
 */
namespace BestHTTP.Decompression.Zlib
{
	// Flush type. 
	public enum FlushType
	{
		None,
		Partial,
		Sync,
		Full,
		Finish
	}
}
