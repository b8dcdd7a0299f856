/*
 * Exposes the current GameAuthority kind, a Changed event, and MapReplaced, which takes whether
 * the map was chosen locally.
 */
using System;

public interface IGameAuthority
{
	event Action<GameAuthority.eKind> Changed;
	GameAuthority.eKind Current { get; }

	void MapReplaced(bool chosenLocally);
}
