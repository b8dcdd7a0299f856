/*
 * Implements IFogOfWarReactor. It builds a FogOfWarReactorState and a FogOfWarReactorInternal,
 * then forwards each async call to the internal object together with that state. Game authority
 * changes are not handled directly: they are queued on the tabletop queue, so they run in order
 * with other queued tabletop work. RevealGridsAsync reveals in blocks of the multiplayer grid
 * limit and defers its completion callback to the sub-frame task queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZalraDor;

public class FogOfWarReactor : IFogOfWarReactor
{
    public FogOfWarReactor(IGameAuthority gameAuthority, IMaterialFactory materialFactory, IMiniatureFogOfWar miniFogOfWar, 
        IMiniatureReactor miniatureReactor, IModelFactory modelFactory, IPhysicsWrapper physics, ISettingsInfo settings,
        IAsyncQueue<ITabletopController> tabletopQueue, ISubFrameTaskQueue taskQueue)
	{
        state = new FogOfWarReactorState(gameAuthority, materialFactory, miniFogOfWar, miniatureReactor, modelFactory, physics, settings, taskQueue);
		reactorInternal = new FogOfWarReactorInternal(state);
        this.tabletopQueue = tabletopQueue;
		// Subscribed in the constructor, so authority changes are observed from the moment the
		// reactor exists.
		gameAuthority.Changed += OnGameAuthorityChanged;
	}
    
	public void HideAllAsync(ITabletopController tabletopController, Action onComplete)
	{
		reactorInternal.HideAll(tabletopController, onComplete, state);
	}

	public void HideGridAsync(Vector3 gridPosition, ITabletopController tabletopController, Action onComplete)
	{
		reactorInternal.HideGrid(gridPosition, tabletopController, onComplete, state);
	}

	private void OnGameAuthorityChanged(GameAuthority.eKind newAuthority)
	{
        // The authority value is captured now. The work runs when the queue hands over a
        // controller.
        tabletopQueue.Enqueue((tc, onComplete) =>
            {
                reactorInternal.OnGameAuthorityChanged(newAuthority, tc, onComplete, state);
            }
        );
	}

	public void ProcessAfterOptimizedRevealAsync(ITabletopController tabletopController, Action onComplete)
	{
		SafeDebug.Log(SafeDebug.eRichTextColour.orange, "FogOfWarReactorInternal.ProcessAfterOptimizedRevealAsync()");
        reactorInternal.ProcessAfterOptimizedRevealAsync(tabletopController, onComplete, state);
	}

	public void ReplaceMapAsync(ReplaceMapEventArgs mapArgs, bool chosenLocally, bool showExtents, ITabletopController tabletopController, Action onComplete)
	{
		reactorInternal.ReplaceMap(mapArgs, chosenLocally, showExtents, tabletopController, onComplete, state);
	}

	public void RevealAreaAsync(Rect area, ITabletopController tabletopController, Action onComplete)
	{
		reactorInternal.RevealArea(area, tabletopController, onComplete, state);
	}

	public void RevealAreasAsync(List<Rect> areas, bool processAfter, ITabletopController tabletopController, Action onComplete)
	{
		reactorInternal.RevealAreas(areas, processAfter, tabletopController, onComplete, state);
	}

	public void RevealAllAsync(ITabletopController tabletopController, Action onComplete)
	{
		reactorInternal.RevealAll(tabletopController, onComplete, state);
	}

	public void RevealGridAsync(Vector3 gridPosition, ITabletopController tabletopController, Action onComplete)
	{	
		reactorInternal.RevealGrid(gridPosition, tabletopController, onComplete, state);
	}

	public void RevealGridsAsync(Vector3[] gridPositions, bool processAfter, ITabletopController tabletopController, Action onComplete)
	{
		// Block size reuses the network limit of 258. When all blocks finish, onComplete is not
		// called inline; it is enqueued on the task queue, so the caller's callback runs on a
		// later task-queue step.
		reactorInternal.RevealGridsInBlocks(gridPositions, FogOfWarMultiplayerState.MaxGridsAtOnce, processAfter, tabletopController, () => { state.TaskQueue.Enqueue(onComplete); }, state);
    }

    private FogOfWarReactorInternal reactorInternal;
    private FogOfWarReactorState state;    
    /// <summary>
    /// Kept outside the reactor state, and used here only for authority-change jobs.
    /// </summary>
    private IAsyncQueue<ITabletopController> tabletopQueue;
}
