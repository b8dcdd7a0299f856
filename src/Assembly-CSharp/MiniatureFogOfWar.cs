/*
 * Exposes per-miniature fog visibility. It builds a MiniatureFogOfWarState and its internal
 * handler. Visibility updates are deferred onto the sub-frame task queue, and onComplete runs in
 * the same task right after the update. SetMapIsCompletelyHidden, by contrast, applies
 * immediately.
 */
using System;
using UnityEngine;
using ZalraDor;

public class MiniatureFogOfWar : IMiniatureFogOfWar
{	
	public MiniatureFogOfWar(IGameAuthority gameAuthority, IMaterialFactory materials, ISubFrameTaskQueue tasks,
            ITabletop tabletop, IAsyncQueue<ITabletopController> tabletopQueue)
	{                
        state = new MiniatureFogOfWarState(gameAuthority, materials, tasks, tabletop, tabletopQueue);
		miniFowInternal = new MiniatureFogOfWarInternal(state);		
	}
    
	public void SetMapIsCompletelyHidden(bool completelyHidden)
	{
        miniFowInternal.SetMapIsCompletelyHidden(completelyHidden, state);
	}
    
	public void SetMiniatureVisibilityAsync(IMiniature mini, bool force, ITabletopController tabletopController, Action onComplete)
	{
        state.Tasks.Enqueue(() =>
        {
            miniFowInternal.SetMiniatureVisibility(mini, force, tabletopController, state);
            // Called only after the update returns. If the update throws, onComplete is not
            // reached.
            onComplete();
        }
        );
	}
    
	public void SetMiniatureVisibilityToAsync(IMiniature mini, bool visible, ITabletopController tabletopController, Action onComplete)
	{
        state.Tasks.Enqueue(() =>
        {
            // The visibility is applied as given, with no fog lookup.
            miniFowInternal.SetMiniatureVisibilityTo(mini, visible, tabletopController, state);
            onComplete();
        }
        );		
	}
	
	
	private MiniatureFogOfWarInternal miniFowInternal;
    private MiniatureFogOfWarState state;
}
