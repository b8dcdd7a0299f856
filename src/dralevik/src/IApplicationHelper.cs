using System;

/// <summary>
/// The game app beginning (started or brought back into focus) and ending (lost focus, put to sleep or quit).
/// </summary>
public interface IApplicationHelper
{
	event Action Began;
	event Action Ended;

	string Version { get; }

	void OnBegin();
	void OnEnd();
}
