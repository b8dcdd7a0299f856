namespace ZalraDor
{
	/// <summary>
	/// A <see cref="IThumbnailedItem" /> that is included with the application, 
	/// instead of downloaded from the API servers. Thus can be read in a synchronous manner.
	/// </summary>
	public class ThumbnailedItemIncluded
	{
		/// <summary>
		/// Takes no dependencies and does not derive from ThumbnailedItem.
		/// </summary>
		public ThumbnailedItemIncluded()
		{
		}
	}
}
