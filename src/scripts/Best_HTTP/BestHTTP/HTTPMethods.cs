namespace BestHTTP
{
	/// <summary>
	/// Http methods defined in the specification.
	/// </summary>
	public enum HTTPMethods : byte
	{
		/// <summary>
		/// Backed by byte. Get is 0 and is therefore the default method.
		/// </summary>
		Get,
		Head,
		Post,
		Put,
		Delete,
		Patch
	}
}
