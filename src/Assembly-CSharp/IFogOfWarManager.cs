/*
 * Declares the fog of war operations on a tabletop: hiding or revealing everything, one grid
 * square at a position, several squares, or rectangular areas, and replacing the map. Each
 * operation takes the tabletop controller to act on and a completion callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IFogOfWarManager
{
	bool MapWasChosenLocally { get; }
	FogOfWarManager.eMode Mode { get; set; }

	void HideAll(ITabletopController tabletopController, Action onComplete);
	void HideGrid(Vector3 position, ITabletopController tabletopController, Action onComplete);
	void ReplaceMap(ReplaceMapEventArgs mapArgs, bool mapWasChosenLocally, bool isInitialPlacement, bool showExtents, ITabletopController tabletopController, Action onComplete);
	void RevealAll(ITabletopController tabletopController, Action onComplete);
	void RevealAreas(List<Rect> areas, ITabletopController tabletopController, Action onComplete);
	void RevealGrid(Vector3 position, ITabletopController tabletopController, Action onComplete);
	void RevealGrids(List<Vector3> positions, ITabletopController tabletopController, Action onComplete);
}
