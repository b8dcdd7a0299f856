/*
 * Serves as the public fog-of-war entry point: it builds one FogOfWarState from its dependencies
 * and hands that state to a FogOfWarInternal. Each hide, reveal and map-replace call is forwarded
 * to that internal object, with the same state object passed as the last argument. Mode and
 * MapWasChosenLocally are read and written through the shared state, so the manager and the
 * internal object always see the same values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZalraDor;

public class FogOfWarManager : IFogOfWarManager
{
	public FogOfWarManager(IFogOfWarReactor fogOfWarReactor, IMapSpawner mapSpawner, IMultiplayerInfo multiplayerInfo
		, INotifier notifier, IPlayerPrefsWrapper prefs, ISettings settings, IAsyncQueue<ITabletopControllerInfo> tabletopInfoQueue)
	{
		// The state must exist before FogOfWarInternal is built, because its constructor receives
		// it.
		state = new FogOfWarState(fogOfWarReactor, mapSpawner, multiplayerInfo, notifier, prefs, settings, tabletopInfoQueue);
		fogOfWarI = new FogOfWarInternal(state);
	}

	public bool MapWasChosenLocally
	{
		get
		{
			return state.MapWasChosenLocally;
		}
    }

	/// <summary>
	/// Stored in the shared state rather than a field, so FogOfWarInternal sees a mode change at
	/// once.
	/// </summary>
	public FogOfWarManager.eMode Mode 
    {
		get	{
			return state.Mode;
		}
		set	{
			state.Mode = value;
		}
	}

	#region IFogOfWarManager
	public void HideAll(ITabletopController tabletopController, Action onComplete)
	{
		fogOfWarI.HideAll(tabletopController, onComplete, state);
	}

	public void HideGrid(Vector3 position, ITabletopController tabletopController, Action onComplete)
	{
		fogOfWarI.HideGrid(position, tabletopController, onComplete, state);
	}

	public void ReplaceMap(ReplaceMapEventArgs mapArgs, bool mapWasChosenLocally, bool isInitialPlacement, bool showExtents, ITabletopController tabletopController, Action onComplete)
	{
		fogOfWarI.ReplaceMap(mapArgs, mapWasChosenLocally, isInitialPlacement, showExtents, tabletopController, onComplete, state);
	}

	public void RevealAll(ITabletopController tabletopController, Action onComplete)
	{
		fogOfWarI.RevealAll(tabletopController, onComplete, state);
	}

	public void RevealAreas(List<Rect> areas, ITabletopController tabletopController, Action onComplete)
	{
		fogOfWarI.RevealAreas(areas, tabletopController, onComplete, state);
	}

	public void RevealGrid(Vector3 position, ITabletopController tabletopController, Action onComplete)
	{
		fogOfWarI.RevealGrid(position, tabletopController, onComplete, state);
	}

	public void RevealGrids(List<Vector3> positions, ITabletopController tabletopController, Action onComplete)
	{
		// The list is copied into an array for the internal call, and onComplete is looked up and
		// invoked only when the internal work completes.
		fogOfWarI.RevealGrids(positions.ToArray(), tabletopController, () => { onComplete(); }, state);
	}
	#endregion


    public enum eMode
    {
        /// <summary>
        /// The value FogOfWarState starts with.
        /// </summary>
        None = 0,
        Hide = 1,
        Reveal = 2,
    }


    private FogOfWarInternal fogOfWarI;
    private FogOfWarState state;
}
