/*
 * Drives Photon connection and games on top of IMultiplayerInfo. It connects, creates, joins and
 * leaves games, reports detailed connection state, and checks guest spots for a game.
 */
using System;

public interface IMultiplayerManager : IMultiplayerInfo
{
	event Action JoiningGame;
	/// <summary>
	/// Redeclares PlayerConnected from IMultiplayerInfo and hides it. A single public event on the
	/// implementing class satisfies both, unless either one is implemented explicitly.
	/// </summary>
	event Action<PhotonPlayer> PlayerConnected;
	event Action PlayerDisconnected;

	PeerState ConnectionStateDetailed { get; }
	bool ConnectionStateIsChanging { get; }
	string ConnectionStateMessage { get; }
	string ErrorDescription { get; }
	bool IsReadyToEnterAGame { get; }
	string GameName { get; }
	int GuestSpotsAvailableInCurrentGame { get; }
	string SupplementaryStatusMessage { get; }

	void Connect();
	void CreateGame(string gameName);
	void JoinGame(string gameName, Action onNoSubscriptionAndNoAvailableGuestSpots);
	void LeaveGame();

	void EnsureIsConnected();

	bool GameExists(string gameName);
	bool TryGetGuestSpotsAvailableInGame(string gameName, out int guestSpots);
}
