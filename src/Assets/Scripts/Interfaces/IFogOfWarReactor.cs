/*
 * Applies fog-of-war changes to the tabletop controller passed into each call. It can hide or
 * reveal everything, single grid positions, one or many areas, or batches of positions, and it can
 * swap the map. Every method finishes through its onComplete callback instead of a return value,
 * so follow-up work has to be chained there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IFogOfWarReactor
{
	void HideAllAsync(ITabletopController tabletopController, Action onComplete);
	void HideGridAsync(Vector3 gridPosition, ITabletopController tabletopController, Action onComplete);
	void ProcessAfterOptimizedRevealAsync(ITabletopController tabletopController, Action onComplete);
	void ReplaceMapAsync(ReplaceMapEventArgs mapArgs, bool chosenLocally, bool showExtents, ITabletopController tabletopController, Action onComplete);
	void RevealAllAsync(ITabletopController tabletopController, Action onComplete);
	void RevealAreaAsync(Rect area, ITabletopController tabletopController, Action onComplete);
	void RevealAreasAsync(List<Rect> areas, bool processAfter, ITabletopController tabletopController, Action onComplete);
	void RevealGridAsync(Vector3 gridPosition, ITabletopController tabletopController, Action onComplete);
	void RevealGridsAsync(Vector3[] gridPositions, bool processAfter, ITabletopController tabletopController, Action onComplete);
}
