/*
 * Declares what the account screen reads and does. Read-only status properties cover the user,
 * game, sync, tub and moon, and commands create, join or leave a game, log out, view tubs and race
 * the tub moon.
 */
using System;

public interface IAccountViewController : IBackViewController
{
	int ActiveTubs { get; }
	bool GameDidError { get; }
	string GameErrorDescription { get; }
	int GameGuestSpotsAvailable { get; }
	string GameStatusDescription { get; }
	bool IsInGame { get; }
	bool IsReadyToEnterAGame { get; }
	DateTime LastSuccessfulSync { get; }
	string MoonBryce { get; }
	string MoonStatus { get; }
	string MoonTubError { get; }
	bool ShowMoonBryce { get; }
	bool ShowMoonFreeTrial { get; }
	bool ShowSyncError { get; }
	string SyncErrorDescription { get; }
	bool SyncInProgress { get; }
	string SyncStatusMessage { get; }
	string TubStatus { get; }
	string UserLink { get; }
	string UserName { get; }

	void CreateGame(string name);
	void JoinGame(string name);
	void LeaveGame();
	void OnLogOut();
	void RaceTubMoon();
	void ViewTubs();
}
