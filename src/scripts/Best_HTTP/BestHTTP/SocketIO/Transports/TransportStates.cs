namespace BestHTTP.SocketIO.Transports
{
	public enum TransportStates
	{
		/// <summary>
		/// Connecting is 0, so it is the default state.
		/// </summary>
		Connecting,
		Opening,
		Open,
		Closed,

		/// <summary>
		/// Internal state, needed to represent the paused state of a polling transport!
		/// </summary>
		Paused
	}
}
