using System;

namespace BestHTTP.Statistics
{
	/// <summary>
	/// The single-bit members combine with |. All sets every bit of the byte, including bits no
	/// member uses.
	/// </summary>
	[Flags]
	public enum StatisticsQueryFlags : byte
	{
		// Collect information about connections
		Connections = 1,

		// Collect information about the http cache
		Cache = 2,

		// Collect information about the cookies
		Cookies = 4,

		// Collect all available information
		All = 0xFF
	}
}
