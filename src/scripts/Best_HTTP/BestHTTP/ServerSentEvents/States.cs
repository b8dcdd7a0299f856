namespace BestHTTP.ServerSentEvents
{
	/// <summary>
	/// Possible states of an EventSource object.
	/// </summary>
	public enum States
	{
		/// <summary>
		/// The values are explicit, so reordering the members keeps their numbers.
		/// </summary>
		Initial = 0,
		Connecting = 1,
		Open = 2,
		Retrying = 3,
		Closing = 4,
		Closed = 5
	}
}
