/*
 * Carries out fog-of-war commands for the tabletop. Most operations first send the change to other
 * players through MapSpawner when Multiplayer.IsInGame is true, then apply it locally through the
 * asynchronous FogOfWarReactor, handing it the caller's onComplete. ReplaceMap is the exception:
 * it waits for the local map swap to finish before syncing and deciding whether to reveal. Every
 * method takes its data from the FogOfWarState argument, and the class itself keeps only the
 * preferences key. The constructor hooks multiplayer events so that new players receive the master
 * client's map and visible regions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using ZalraDor;

using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public class FogOfWarInternal
{
#region Private Variables
	/// <summary>
	/// Preferences key for state.MapWasChosenLocally. The constructor reads it, and ReplaceMap and
	/// OnJoinedOthersGame write it.
	/// </summary>
	private const string kMapWasChosenLocally = "MapWasChosenLocally";
#endregion // Private Variables



	/// <summary>
	/// Each handler captures the state passed here, so later multiplayer events act on that same
	/// object. If the flag was never stored, it defaults to false.
	/// </summary>
	public FogOfWarInternal(FogOfWarState state)
	{
		state.Multiplayer.CreatedGame += () => { this.OnCreatedGame(state); };
		state.Multiplayer.JoinedOthersGame += () => { this.OnJoinedOthersGame(state); };
		state.Multiplayer.PlayerConnected += (player) => { this.OnPlayerConnected(player, state); };

		state.MapWasChosenLocally = state.PrefsPersistence.GetBool(kMapWasChosenLocally, false);
	}



	/// <summary>
	/// Floors each axis to snap a point to the corner of its grid square. For example, (2.7, 0,
	/// -0.3) becomes (2, 0, -1): negative values round down, not toward zero.
	/// </summary>
	private Vector3 GridLocationFromPointWithin(Vector3 pointWithin)
	{
		return new Vector3(Mathf.Floor(pointWithin.x), Mathf.Floor(pointWithin.y), Mathf.Floor(pointWithin.z));
	}



	/// <summary>
	/// Remote players are told before the local reveal starts. Only the local reactor calls
	/// onComplete.
	/// </summary>
	public void HideAll(ITabletopController tabletopController, Action onComplete, FogOfWarState state)
	{
		if (state.Multiplayer.IsInGame)
		{
			state.MapSpawner.FogOfWarHideAllElsewhere();
		}
		state.FogOfWarReactor.HideAllAsync(tabletopController, onComplete);
	}
	public void HideGrid(Vector3 pointWithin, ITabletopController tabletopController, Action onComplete, FogOfWarState state)
	{
		Vector3 gridLocation = GridLocationFromPointWithin(pointWithin);
		// Acts only on a square that is currently visible. An already hidden square sends nothing
		// to other players and calls onComplete at once, so the caller still gets its callback.
		if (tabletopController.FogOfWarGridIsVisible(gridLocation))
		{
			if (state.Multiplayer.IsInGame)
			{
				state.MapSpawner.FogOfWarHideGridElsewhere(gridLocation);
			}
			state.FogOfWarReactor.HideGridAsync(gridLocation, tabletopController, onComplete);
		}
		else
		{
			SafeDebug.Log("FogOfWarInternal.HideGrid() location was already hidden.");
			onComplete();
		}
	}

	/// <summary>
	/// Handles initial map placement, map swapping, Multiplayer reveals. 
	/// Should be called anytime somebody has placed a new map, whether we are in a game or not.
	/// </summary>
	public void ReplaceMap(ReplaceMapEventArgs mapArgs, bool chosenLocally, bool isInitialPlacement, bool showExtents, ITabletopController tabletopController, Action onComplete, FogOfWarState state)
	{
		// All follow-up work runs inside the reactor's completion callback, so the flag is saved
		// and the map is synced only after the local swap is done. If maps start hidden, only an
		// initial placement shows a message. Otherwise, an initial placement reveals the whole
		// map, and later swaps leave the fog as it is. Each branch either calls onComplete or
		// hands it to RevealAllAsync.
		state.FogOfWarReactor.ReplaceMapAsync(mapArgs, chosenLocally, showExtents, tabletopController, new Action(
			() =>
			{
				state.MapWasChosenLocally = chosenLocally;
				state.PrefsPersistence.SetBool(kMapWasChosenLocally, chosenLocally);
				if (state.Multiplayer.IsInGame)
				{
					// Peers receive the same map arguments before any reveal is broadcast, so a
					// reveal is never sent ahead of its map.
					state.MapSpawner.SpawnMapElsewhere(mapArgs);

					if (state.Settings.MapsStartHidden)
					{
						if (isInitialPlacement)
						{
							// The GM is told why the map is dark, while other players get a
							// plainer notice.
							if (state.Multiplayer.AmGM)
							{
								state.Notifier.NotificationDisplayer.ShowMessage("The map is dark because it is hidden by Fog of War.", false);
							}
							else
							{
								state.Notifier.NotificationDisplayer.ShowMessage("The map is hidden by Fog of War.", false);
							}
						}
						onComplete();
					}
					else
					{
						if (isInitialPlacement)
						{
							state.MapSpawner.FogOfWarRevealAllElsewhere();
							state.FogOfWarReactor.RevealAllAsync(tabletopController, onComplete);
						}
						else
						{
							onComplete();
						}
					}
				}
				else
				{
					// Offline branch with the same decisions, minus the MapSpawner calls. It
					// always shows the GM wording.
					if (state.Settings.MapsStartHidden)
					{
						if (isInitialPlacement)
						{
							state.Notifier.NotificationDisplayer.ShowMessage("The map is dark because it is hidden by Fog of War.", false);
						}
						onComplete();
					}
					else
					{
						if (isInitialPlacement)
						{
							state.FogOfWarReactor.RevealAllAsync(tabletopController, onComplete);
						}
						else
						{
							onComplete();
						}
					}
				}
			}));
	}

	public void RevealAll(ITabletopController tabletopController, Action onComplete, FogOfWarState state)
	{
		if (state.Multiplayer.IsInGame)
		{
			state.MapSpawner.FogOfWarRevealAllElsewhere();
		}
		state.FogOfWarReactor.RevealAllAsync(tabletopController, onComplete);
	}	

	public void RevealAreas(List<Rect> areas, ITabletopController tabletopController, Action onComplete, FogOfWarState state)
	{
		if (state.Multiplayer.IsInGame)
		{
			state.MapSpawner.FogOfWarRevealAreasElsewhere(areas);
		}
		// The areas list is passed unchanged to both the remote and the local call.
		state.FogOfWarReactor.RevealAreasAsync(areas, true, tabletopController, onComplete);
	}

	public void RevealGrid(Vector3 pointWithin, ITabletopController tabletopController, Action onComplete, FogOfWarState state)
	{
		Vector3 gridLocation = GridLocationFromPointWithin(pointWithin);
		// Reveals only a hidden square. An already visible square sends nothing remotely and
		// completes at once.
		if (!tabletopController.FogOfWarGridIsVisible(gridLocation))
		{
			if (state.Multiplayer.IsInGame)
			{
				state.MapSpawner.FogOfWarRevealGridElsewhere(gridLocation);
			}
			state.FogOfWarReactor.RevealGridAsync(gridLocation, tabletopController, onComplete);
		}
		else
		{
			onComplete();
		}
	}
	/// <summary>
	/// Unlike RevealGrid, this method does not floor the positions or check current visibility. The
	/// positions are passed as given.
	/// </summary>
	public void RevealGrids(Vector3[] positions, ITabletopController tabletopController, Action onComplete, FogOfWarState state)
	{
		if (state.Multiplayer.IsInGame)
		{
			state.MapSpawner.FogOfWarRevealGridsElsewhere(positions);
		}
		state.FogOfWarReactor.RevealGridsAsync(positions, true, tabletopController, new Action(
			() =>
			{
				onComplete();
			}));
	}



	/// <summary>
	/// Creating a game leaves the fog state unchanged.
	/// </summary>
	private void OnCreatedGame(FogOfWarState state)
	{
	}

	/// <summary>
	/// A non-GM joining someone else's game clears the locally-chosen flag, persists that, and
	/// resets Mode to None. A GM keeps its values.
	/// </summary>
	private void OnJoinedOthersGame(FogOfWarState state)
	{
		if (!state.Multiplayer.AmGM)
		{
			state.MapWasChosenLocally = false;
			state.Mode = FogOfWarManager.eMode.None;
			state.PrefsPersistence.SetBool(kMapWasChosenLocally, state.MapWasChosenLocally);
		}
	}

	/// <summary>
	/// Only the master client answers a new connection. The queued action runs when the queue
	/// reaches it and gets the current tabletop info. It sends the map to that one player first,
	/// then its visible regions, and calls onComplete so the queue can continue.
	/// </summary>
	private void OnPlayerConnected(PhotonPlayer player, FogOfWarState state)
	{
		if (state.Multiplayer.IsMasterClient)
		{
			state.TabletopInfoQueue.Enqueue(
				new AsyncQueue<ITabletopControllerInfo>.AsyncQueueAction(
					(ti, onComplete) =>
					{
						state.MapSpawner.SpawnMapToPlayer(ti.MapArgs, player);

						Regions visibleRegions = ti.FogOfWarGetVisibleRegions();

						state.MapSpawner.FogOfWarRevealRegionsToPlayer(visibleRegions, player);
						onComplete();
					}));
		}
	}
}
