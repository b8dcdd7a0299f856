/*
 * Main play-screen controller. It exposes flags for GM role, login, downloads, syncing and
 * multiplayer state, and actions to lock, rename and remove miniatures. RemoveAllMiniatures takes
 * a Vector2 source.
 */
using System;

public interface IPlayingMainViewController : IViewController, IVisualOnlyViewController
{
	event Action<Guid, bool> MiniatureLockChanged;

	bool AmGM { get; }
	bool Downloading { get; }
	bool InGame { get; }
	bool LoggedIn { get; }
	bool MapChosenLocally { get; }
	bool MultiplayerError { get; }
	bool MultiplayerTransitioning { get; }
	bool Syncing { get; }

	void FogOfWarIdle();
	void LockMiniature(IMiniature mini, bool locked);
	void RemoveAllMiniatures(UnityEngine.Vector2 source);
	void RemoveMiniature(IMiniature mini);
	void RenameMiniature(string name, IMiniature mini);
	void ShowScenarios();
}
