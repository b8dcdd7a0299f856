namespace BestHTTP.ServerSentEvents
{
	/// <summary>
	/// Default callback for the OnError event
	/// </summary>
	public delegate void OnErrorDelegate(EventSource eventSource, string error);

	/// <summary>
	/// Handler for events
	/// </summary>
	public delegate void OnEventDelegate(EventSource eventSource, Message message);

	/// <summary>
	/// General setting for EventSource callbacks
	/// </summary>
	public delegate void OnGeneralEventDelegate(EventSource eventSource);

	/// <summary>
	/// Default callback for the OnMessage event
	/// </summary>
	public delegate void OnMessageDelegate(EventSource eventSource, Message message);

	/// <summary>
	/// Default callback for the OnRetry event
	/// </summary>
	public delegate bool OnRetryDelegate(EventSource eventSource);

	/// <summary>
	/// The old state is passed first and the new state second.
	/// </summary>
	public delegate void OnStateChangedDelegate(EventSource eventSource, States oldState, States newState);
}
