/*
 * Read-only side of the tabletop controller. It offers events for a map replacement and for a
 * miniature about to be removed, texture download state, map arguments, and fog-of-war visibility
 * queries.
 */
using System;
using UnityEngine;

public interface ITabletopControllerInfo
{
	#region Events
	event Action<Guid> MapReplaced;
	event Action<Guid> MiniatureWillBeRemoved;
	#endregion

	#region Properties
	bool DownloadingSceneTextures { get; }
	ReplaceMapEventArgs MapArgs { get; }
	#endregion

	#region Methods
	#region Tabletop Redirects
	void FogOfWarAGridIsVisibleAsync(Action<bool> onGrid);
	bool FogOfWarGridIsVisible(Vector3 position);
	Regions FogOfWarGetVisibleRegions();
	#endregion
	#endregion
}
