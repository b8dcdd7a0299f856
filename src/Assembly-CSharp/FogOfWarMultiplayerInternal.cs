/*
 * Bridges fog-of-war changes with the network. On the sending side it splits large reveal lists
 * into chunks that fit one message and packs rectangles into flat float arrays. On the receiving
 * side it turns each message into a job on the tabletop controller queue that calls the reactor.
 * Batched reveals (areas, grid lists) are applied with processAfter false and open or extend a
 * short wait window. Once the window lapses, ProcessIfNoSubsequestRevealCoBody queues a single
 * ProcessAfterOptimizedRevealAsync pass. Hide, replace-map, reveal-all and single-grid messages
 * close the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZalraDor;

public class FogOfWarMultiplayerInternal
{
	/// <summary>
	/// Keeps nothing; every method takes the state explicitly.
	/// </summary>
	public FogOfWarMultiplayerInternal(FogOfWarMultiplayerState state)
    {
	}

	/// <summary>
	/// Splits into full chunks of MaxAreasAtOnce, then one remainder chunk. Example: 400 areas
	/// gives 400/193 = 2 full chunks (indices 0–192 and 193–385), then 400 − 386 = 14 areas
	/// starting at 386. An empty list yields an empty result, and each chunk is a new list.
	/// </summary>
	public List<List<Rect>> AreaGroups(List<Rect> areas, FogOfWarMultiplayerState state)
    {
		List<List<Rect>> areaGroups = new List<List<Rect>>();        

		int count = areas.Count;
		int wholeGroups = count / FogOfWarMultiplayerState.MaxAreasAtOnce;

		if (wholeGroups > 0)
		{
			for (int i = 0; i < wholeGroups; ++i)
			{                
				List<Rect> group = areas.GetRange(i * FogOfWarMultiplayerState.MaxAreasAtOnce, FogOfWarMultiplayerState.MaxAreasAtOnce);                
				areaGroups.Add(group);
			}
		}

		int partialCount = count - (wholeGroups * FogOfWarMultiplayerState.MaxAreasAtOnce);
		if (partialCount > 0)
		{            
			List<Rect> group = areas.GetRange(wholeGroups * FogOfWarMultiplayerState.MaxAreasAtOnce, partialCount);			
			areaGroups.Add(group);
		}

		return areaGroups;
	}

	/// <summary>
	/// Flattens each rect to xMin, yMin, width, height, so rect i starts at index 4·i. Two rects
	/// give eight floats. AreaRects is the inverse.
	/// </summary>
	public float[] AreaParams(List<Rect> areas, FogOfWarMultiplayerState state)
	{
		float[] rectParams = new float[areas.Count * FogOfWarMultiplayerState.FloatsPerArea];
		for (int i = 0, c = areas.Count; i < c; i++)
		{
			Rect rect = areas[i];			
			rectParams[i * FogOfWarMultiplayerState.FloatsPerArea] = rect.xMin;
			rectParams[i * FogOfWarMultiplayerState.FloatsPerArea + 1] = rect.yMin;
			rectParams[i * FogOfWarMultiplayerState.FloatsPerArea + 2] = rect.width;
			rectParams[i * FogOfWarMultiplayerState.FloatsPerArea + 3] = rect.height;
		}

		return rectParams;
	}
    
	public List<Rect> AreaRects(float[] areaParams, FogOfWarMultiplayerState state)
	{
		// Integer division drops any trailing floats that do not make a whole rect. For example,
		// 10 floats yield 2 rects.
		int areaCount = areaParams.Length / FogOfWarMultiplayerState.FloatsPerArea;
		List<Rect> rectList = new List<Rect>();
		for (int i = 0; i < areaCount; ++i)
		{
			float rectMinX = areaParams[i * FogOfWarMultiplayerState.FloatsPerArea];
			float rectMinY = areaParams[i * FogOfWarMultiplayerState.FloatsPerArea + 1];
			float rectWidth = areaParams[i * FogOfWarMultiplayerState.FloatsPerArea + 2];
			float rectHeight = areaParams[i * FogOfWarMultiplayerState.FloatsPerArea + 3];
			Rect rect = new Rect(rectMinX, rectMinY, rectWidth, rectHeight);
			rectList.Add(rect);
		}

		return rectList;
	}
    
	/// <summary>
	/// Same chunking as AreaGroups, but copies into new arrays. For example, 600 positions give
	/// chunks of 258, 258 and 600 − 516 = 84.
	/// </summary>
	public List<Vector3[]> GridPositionGroups(Vector3[] positions, FogOfWarMultiplayerState state)
    {		
		List<Vector3[]> gridPositionGroups = new List<Vector3[]>();		
		int count = positions.Length;
		int wholeBundles = count / FogOfWarMultiplayerState.MaxGridsAtOnce;

		if (wholeBundles > 0)
		{
			for (int i = 0; i < wholeBundles; ++i)
			{				
				Vector3[] group = new Vector3[FogOfWarMultiplayerState.MaxGridsAtOnce];
				Array.Copy(positions, i * FogOfWarMultiplayerState.MaxGridsAtOnce, group, 0, FogOfWarMultiplayerState.MaxGridsAtOnce);
				gridPositionGroups.Add(group);
			}
        }

		int partialCount = count - (wholeBundles * FogOfWarMultiplayerState.MaxGridsAtOnce);
        if (partialCount > 0)
        {			
			Vector3[] group = new Vector3[partialCount];
			Array.Copy(positions, wholeBundles * FogOfWarMultiplayerState.MaxGridsAtOnce, group, 0, partialCount);
            gridPositionGroups.Add(group);
		}
		
		return gridPositionGroups;
	}
    
	public void HideAllFromNetwork(FogOfWarMultiplayerState state)
	{
		// Clearing the flag means the next batched reveal starts the wait coroutine again.
		StopOptimizationWait(state);
        state.TabletopControllerQueue.Enqueue((tc, onComplete) =>
            {
                state.FogOfWarReactor.HideAllAsync(tc, onComplete);
            }
        );
    }	
  
	public void HideGridFromNetwork(Vector3 position, FogOfWarMultiplayerState state)
	{						
		StopOptimizationWait(state);        
        state.TabletopControllerQueue.Enqueue((tc, onComplete) =>
            {
                state.FogOfWarReactor.HideGridAsync(position, tc, onComplete);
            }
        );
	}	
		
	/// <summary>
	/// Does nothing while the current time is still inside the wait window, so it has to be called
	/// again until the window has passed. Each burst of batched reveals then leads to one
	/// processing pass.
	/// </summary>
	public void ProcessIfNoSubsequestRevealCoBody(FogOfWarMultiplayerState state)
	{
		if (state.Time.UTCNow() > state.WaitAfterRevealToProcessEndTime)
		{
			// Reset first, so a reveal arriving after this point opens a new window and coroutine.
			state.WaitingAfterRevealToProcess = false;
			SafeDebug.Log(SafeDebug.eRichTextColour.orange, "FogOfWarMultiplayerInternal optimising after reveal wait expired.");            
            state.TabletopControllerQueue.Enqueue((tc, onComplete) =>
                {
                    state.FogOfWarReactor.ProcessAfterOptimizedRevealAsync(tc, onComplete);
                }
            );
		}
	}
    
	public void ReplaceMapFromNetwork(string assetID, Vector2 offset, float size, string escapedName, FogOfWarMultiplayerState state)
	{
		SafeDebug.Log(SafeDebug.eRichTextColour.orange, "FogOfWarMultiplayrInternal.ReplaceMapFromNetwork(," + escapedName + ")");		
		StopOptimizationWait(state);
		// new Guid throws FormatException if assetID is not a valid GUID string.
		var mapArgs = new ReplaceMapEventArgs(new Guid(assetID), offset, size, escapedName);
        // Extents are shown for every authority except the multiplayer GM.
        bool showExtents = (state.GameAuthority.Current != GameAuthority.eKind.MultiplayerGM);
        state.TabletopControllerQueue.Enqueue((tc, onComplete) =>
            {
                // The false argument is chosenLocally, since this map came from the network.
                state.FogOfWarReactor.ReplaceMapAsync(mapArgs, false, showExtents, tc, onComplete);
            }
        );
	}
    
	/// <summary>
	/// Each call moves the end time to now + 0.5 s. For example, reveals at t = 0 and t = 0.3 give
	/// an end time of 0.8. The coroutine is started only when the flag goes from false to true, so
	/// one coroutine serves the whole burst.
	/// </summary>
	private void RestartOptimizationWait(FogOfWarMultiplayerState state)
	{
		state.WaitAfterRevealToProcessEndTime = state.Time.UTCNow().AddSeconds(FogOfWarMultiplayerState.MaxWaitForSubsequentRevealBeforeProcessingSeconds);
				
		// start coroutine to check for finish
		if (state.WaitingAfterRevealToProcess == false)
		{
			state.WaitingAfterRevealToProcess = true;
			state.StartWaitAfterRevealToProcessCoroutine();
		}
	}
    
	public void RevealAllFromNetwork(FogOfWarMultiplayerState state)
	{
		StopOptimizationWait(state);
        state.TabletopControllerQueue.Enqueue((tc, onComplete) =>
            {
                state.FogOfWarReactor.RevealAllAsync(tc, onComplete);
            }
        );
	}	

	public void RevealAreasFromNetwork(float[] rectParams, FogOfWarMultiplayerState state)
	{
		// The window is opened before queuing, so the deferred pass cannot be queued in between.
		RestartOptimizationWait(state);
		List<Rect> areas = AreaRects(rectParams, state);
        state.TabletopControllerQueue.Enqueue((tc, onComplete) =>
            {
                // processAfter false leaves processing to the deferred
                // ProcessAfterOptimizedRevealAsync pass.
                state.FogOfWarReactor.RevealAreasAsync(areas, false, tc, onComplete);
            }
        );
	}	

	public void RevealGridFromNetwork(Vector3 position, FogOfWarMultiplayerState state)
	{		
		// Closes the wait window without queuing the deferred processing pass itself.
		StopOptimizationWait(state);        
        state.TabletopControllerQueue.Enqueue((tc, onComplete) =>
            {
                state.FogOfWarReactor.RevealGridAsync(position, tc, onComplete);
            }
        );
    }		
    
	public void RevealGridsFromNetwork(Vector3[] positions, FogOfWarMultiplayerState state)
	{
		RestartOptimizationWait(state);		
        state.TabletopControllerQueue.Enqueue((tc, onComplete) =>
            {
                // Unlike areas, the positions arrive already as an array and go to the reactor
                // unchanged.
                state.FogOfWarReactor.RevealGridsAsync(positions, false, tc, onComplete);
            }
        );
	}	

	private void StopOptimizationWait(FogOfWarMultiplayerState state)
	{
		state.WaitingAfterRevealToProcess = false;
	}	
}
