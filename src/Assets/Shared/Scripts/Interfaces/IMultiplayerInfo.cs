/*
 * Read-only multiplayer status. It offers game lifecycle and connection events, plus flags for GM
 * role, error, being in a game, master client and transitioning.
 */
using System;

public interface IMultiplayerInfo
{
	event Action CreatedGame;
	event Action JoinedOthersGame;
	event Action JoinedOwnGame;
	event Action LeavingGame;

	event Action ConnectionFailed;
	event Action<PhotonPlayer> PlayerConnected;

	bool AmGM { get; }
	bool IsError { get; }
	bool IsInGame { get; }
	bool IsMasterClient { get; }
	bool IsTransitioning { get; }
}
