namespace BestHTTP
{
	public interface IProtocol
	{
		/// <summary>
		/// True, if the protocol is closed and can't be used anymore
		/// </summary>
		bool IsClosed
		{
			get;
		}

		/// <summary>
		/// Called repeatedly to process incoming data
		/// </summary>
		void HandleEvents();
	}
}
