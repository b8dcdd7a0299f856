/*
 * Drives fog-of-war changes on the tabletop: hiding or revealing the whole map, one grid,
 * rectangular areas or batches of grids, plus map replacement and game-authority changes. A
 * typical method sets the completely-hidden flag on state.MiniatureFogOfWar, asks the tabletop
 * controller to change the fog, walks the miniature list to match each miniature's visibility, and
 * finally calls onComplete. Work is chained through completion callbacks, so callers learn of
 * completion only through onComplete. The class keeps no fields, and dependencies arrive in the
 * FogOfWarReactorState passed to each call. Under StandaloneGM authority, hidden-grid materials
 * switch between illuminated and blanked out depending on whether any grid is visible.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZalraDor;

public class FogOfWarReactorInternal
{
    /// <summary>
    /// The state argument is ignored; every method takes the state again as a parameter, so one
    /// instance can serve any state object.
    /// </summary>
    public FogOfWarReactorInternal(FogOfWarReactorState state)
    {
        
    }
    
    /// <summary>
    /// Marks the whole map hidden before the controller hides the fog, then forces the miniatures
    /// invisible one at a time; onComplete fires only after the last miniature has been processed.
    /// </summary>
    public void HideAll(ITabletopController tabletopController, Action onComplete, FogOfWarReactorState state)
    {
        state.MiniatureFogOfWar.SetMapIsCompletelyHidden(true);
        tabletopController.FogOfWarHideAllAsync(() =>
        {
            // Illuminate the hidden grid materials
            if (state.GameAuthority.Current == GameAuthority.eKind.StandaloneGM)
                state.MaterialFactory.IlluminateHiddenGridMaterials();

            tabletopController.GetMiniaturesAsync((List<IMiniature> minis)=>
            {
                // Index 0 starts the sequential walk over the full miniature list with visible set
                // to false, whatever each miniature's current Hidden flag is.
                SetMiniaturesVisibilityToAsync(minis, false, 0, tabletopController, onComplete, state);
            });
        });
    }
    
    /// <summary>
    /// Hides one grid square, then updates only the miniatures on it that are still visible. If the
    /// authority is StandaloneGM and no grid remains visible, the map is treated as completely
    /// hidden: the flag is set, hidden-grid materials are illuminated, and every hidden miniature
    /// is re-hidden before onComplete.
    /// </summary>
    public void HideGrid(Vector3 gridPosition, ITabletopController tabletopController, Action onComplete, FogOfWarReactorState state)
    {
        tabletopController.FogOfWarHideGridAsync(gridPosition, true, ()=>
        {
            // Find all miniatures on this grid that are still visible and update them.
            Vector3 tmpCenter = gridPosition + new Vector3(0.5f, 0f, 0.5f);
            // gridPosition is the square's corner, so adding 0.5 on x and z gives the centre of a
            // unit square. A radius of about 0.7071, half the diagonal, reaches all four corners,
            // so any miniature touching the square overlaps the sphere. For gridPosition (3,0,7)
            // the centre is (3.5,0,7.5). The value matches
            // FogOfWarReactorState.SquareCornerDistanceFromCentre.
            const float diagonals = 0.707107f;  // = ((1f / 1.414214f) * 2f) * 0.5f;
            // Only miniatures on the visible-miniature layer are returned, so miniatures already
            // hidden by fog are excluded by the physics query itself.
            List<IMiniature> minis = state.PhysicsWrapper.OverlapSphereForMiniatures(tmpCenter, diagonals, ModelFactory.LayerMaskMiniaturesVisible);

            // The helper also skips any miniature whose Hidden flag is set, which adds a second
            // filter on top of the layer mask; force is false.
            SetMiniaturesVisibilityIfVisibleAsync(minis, false, 0, tabletopController, () =>
            {
                if (state.GameAuthority.Current == GameAuthority.eKind.StandaloneGM)
                {
                    // Whether any grid remains visible decides between finishing immediately and
                    // switching to the whole-map-hidden state.
                    tabletopController.FogOfWarAGridIsVisibleAsync((bool visible)=>
                    {
                        if (visible)
                            onComplete();
                        else
                        {
                            state.MiniatureFogOfWar.SetMapIsCompletelyHidden(true);
                            state.MaterialFactory.IlluminateHiddenGridMaterials();
                            tabletopController.GetMiniaturesAsync((List<IMiniature> allMinis)=>
                            {
                                RehideMiniaturesIfHiddenAsync(allMinis, 0, tabletopController, onComplete, state);
                            });
                        }
                    });
                }
                else
                    onComplete();
            }, state);
        });
    }
    
    // Async due to using SetMiniatureVisibilityToAsync in the chain 
    public void ProcessAfterOptimizedRevealAsync(ITabletopController tabletopController, Action onComplete, FogOfWarReactorState state)
    {
        // Runs only the post-reveal miniature pass and makes no fog change; it pairs with reveals
        // made with processAfter false, which skip that pass.
        RevealPostTasksAsync(tabletopController, onComplete, state);
    }

    // Ensures miniatures which overlay hidden grids are re-hidden, as they will show tiny squares on visible grids.
    private void RehideMiniaturesIfHiddenAsync(List<IMiniature> minis, int index, ITabletopController tabletopController, System.Action onComplete, FogOfWarReactorState state)
    {
        // Recursion through the completion callback processes the list strictly in order. The next
        // miniature starts only after the previous visibility call reports back, and onComplete
        // runs once, when index reaches minis.Count. An empty list completes at once.
        if (index < minis.Count)
        {
            IMiniature currentMini = minis[index];
            
            // Visible miniatures are passed over; only those flagged Hidden get
            // SetMiniatureVisibilityToAsync(false) again.
            if (currentMini.Hidden)
            {
                state.MiniatureFogOfWar.SetMiniatureVisibilityToAsync(currentMini, false, tabletopController, ()=> 
                {
                    RehideMiniaturesIfHiddenAsync(minis, index + 1, tabletopController, onComplete, state);
                });
            }
            else
                RehideMiniaturesIfHiddenAsync(minis, index + 1, tabletopController, onComplete, state);
        }
        else
            onComplete();
    }

    // Async because of TryRenderAboveFogOfWar
    private void SetMiniaturesVisibilityToAsync(List<IMiniature> minis, bool visible, int index, ITabletopController tabletopController, System.Action onComplete, FogOfWarReactorState state)
    {
        // Unlike the conditional helpers, this applies the same visible value to every miniature
        // regardless of its Hidden flag. It still works one after another and calls onComplete
        // after the last.
        if (index < minis.Count)
        {
            state.MiniatureFogOfWar.SetMiniatureVisibilityToAsync(minis[index], visible, tabletopController, ()=> 
            {
                SetMiniaturesVisibilityToAsync(minis, visible, index + 1, tabletopController, onComplete, state);
            });
        }
        else
            onComplete();
    }
    
    // Async due to TryRenderAboveFogOfWar event
    private void SetMiniaturesVisibilityIfHiddenAsync(List<IMiniature> minis, bool force, int index, ITabletopController tabletopController, System.Action onComplete, FogOfWarReactorState state)
    {
        // Selects only miniatures whose Hidden flag is set and lets MiniatureFogOfWar settle their
        // visibility through SetMiniatureVisibilityAsync, passing force through. The reveal paths
        // use it so that miniatures on newly cleared grids can appear.
        if (index < minis.Count)
        {
            IMiniature currentMini = minis[index];
            if (currentMini.Hidden)
            {
                state.MiniatureFogOfWar.SetMiniatureVisibilityAsync(currentMini, force, tabletopController, ()=> 
                {
                    SetMiniaturesVisibilityIfHiddenAsync(minis, force, index + 1, tabletopController, onComplete, state);
                });
            }
            else
                SetMiniaturesVisibilityIfHiddenAsync(minis, force, index + 1, tabletopController, onComplete, state);
        }
        else
            onComplete();
    }
    
    // Async due to TryRenderAboveFogOfWar event
    private void SetMiniaturesVisibilityIfVisibleAsync(List<IMiniature> minis, bool force, int index, ITabletopController tabletopController, System.Action onComplete, FogOfWarReactorState state)
    {
        // Mirror of the hidden-only walk that acts only on miniatures whose Hidden flag is clear;
        // in HideGrid these are the miniatures that may now stand on fog.
        if (index < minis.Count)
        {
            IMiniature currentMini = minis[index];
            if (!currentMini.Hidden)
            {
                state.MiniatureFogOfWar.SetMiniatureVisibilityAsync(currentMini, force, tabletopController, ()=> 
                {
                    SetMiniaturesVisibilityIfVisibleAsync(minis, force, index + 1, tabletopController, onComplete, state);
                });
            }
            else
                SetMiniaturesVisibilityIfVisibleAsync(minis, force, index + 1, tabletopController, onComplete, state);
        }
        else
            onComplete();
    }
    
    /// <summary>
    /// Chooses the hidden-grid material treatment for the new authority, then re-hides hidden
    /// miniatures; onComplete is passed on and is called only by that final miniature pass.
    /// </summary>
    public void OnGameAuthorityChanged(GameAuthority.eKind authority, ITabletopController tabletopController, System.Action onComplete, FogOfWarReactorState state)
    {
        // Based on the new authority, show/hide the grid materials
        switch (authority)
        {
            // On switching to MultiplayerGM, hidden grids are illuminated unconditionally.
            case GameAuthority.eKind.MultiplayerGM:
                state.MaterialFactory.IlluminateHiddenGridMaterials();
                OnGameAuthorityChangedForMiniatures(tabletopController, onComplete, state);
            break;

            // A standalone GM gets blanked materials once any grid is revealed and illuminated
            // materials while the whole map is fogged, which is the same rule the reveal and hide
            // methods apply.
            case GameAuthority.eKind.StandaloneGM:
            {
                tabletopController.FogOfWarAGridIsVisibleAsync((bool visible)=>
                {
                    // Blank out hidden grids if a grid is visible, else illuminate them
                    if (visible)
                        state.MaterialFactory.BlankOutHiddenGridMaterials();
                    else
                        state.MaterialFactory.IlluminateHiddenGridMaterials();
                    
                    OnGameAuthorityChangedForMiniatures(tabletopController, onComplete, state);
                });
            
                } break;
            
            // Every other authority gets hidden grids blanked out.
            default:
                state.MaterialFactory.BlankOutHiddenGridMaterials();
                OnGameAuthorityChangedForMiniatures(tabletopController, onComplete, state);
            break;
        }
    }

    private void OnGameAuthorityChangedForMiniatures(ITabletopController tabletopController, System.Action onComplete, FogOfWarReactorState state)
    {
        // Rehide minis on hidden grids to that they don't show
        tabletopController.GetMiniaturesAsync((List<IMiniature> minis)=>
        {
            RehideMiniaturesIfHiddenAsync(minis, 0, tabletopController, onComplete, state);
        });
    }
    
    /// <summary>
    /// When the map was chosen locally and the authority is StandaloneWasPlayer, all miniatures are
    /// removed before the map is replaced. In every other case the miniatures stay and the
    /// replacement starts at once.
    /// </summary>
    public void ReplaceMap(ReplaceMapEventArgs mapArgs, bool chosenLocally, bool showExents, ITabletopController tabletopController, Action onComplete, FogOfWarReactorState state)
    {
        if (chosenLocally && state.GameAuthority.Current == GameAuthority.eKind.StandaloneWasPlayer)
        {
            // The standalone mode isn't multiplayer, so if the tablet chose to export a current map we need to get rid of
            // all its miniatures so they don't overlap. Other logic will handle hiding of these minis if they're out of
            // position. Only do this if it's chosen locally, else we don't know what's been added to the map and the export
            // becomes unusable.
            state.MiniatureReactor.RemoveAllAsync(tabletopController, ()=> 
            {
                ReplaceMapKeepMiniatures(mapArgs, chosenLocally, showExents, tabletopController, onComplete, state);
            });
        }
        else
            ReplaceMapKeepMiniatures(mapArgs, chosenLocally, showExents, tabletopController, onComplete, state);
    }
    
    private void ReplaceMapKeepMiniatures(ReplaceMapEventArgs mapArgs, bool chosenLocally, bool showExents, ITabletopController tabletopController, Action onComplete, FogOfWarReactorState state)
    {
        // A replaced map starts fully hidden, so the flag is set before the controller clears and
        // reloads the map.
        state.MiniatureFogOfWar.SetMapIsCompletelyHidden(true);
            
        // MapReplaced runs before any controller work, so the authority check inside the queued
        // task below sees the authority as it stands after the replacement.
        state.GameAuthority.MapReplaced(chosenLocally);
            
        tabletopController.ClearMapEntirely();

        SafeDebug.Log("FogOfWarInternal.ReplaceMapKeepMiniatures() calling tabletopController.ReplaceMapAsync()");
        tabletopController.ReplaceMapAsync(mapArgs, showExents, ()=> 
        {
            SafeDebug.Log("FogOfWarInternal.ReplaceMapKeepMiniatures() tabletopController.ReplaceMapAsync() completed.");
            
            // After the map has loaded, the material and miniature pass is deferred through
            // state.TaskQueue rather than run inside the controller's callback. It forces every
            // miniature invisible to match the fully hidden new map.
            state.TaskQueue.Enqueue( ()=> 
            {
                // Illuminate the hidden grid materials
                if (state.GameAuthority.Current == GameAuthority.eKind.StandaloneGM)
                    state.MaterialFactory.IlluminateHiddenGridMaterials();
                
                tabletopController.GetMiniaturesAsync((List<IMiniature> minis)=>
                {
                    SetMiniaturesVisibilityToAsync(minis, false, 0, tabletopController, onComplete, state);
                });
            });
        });
    }

    /// <summary>
    /// Clears the hidden flag, reveals all fog, then makes every miniature visible in order. Under
    /// StandaloneGM the hidden-grid materials are blanked because no fog remains.
    /// </summary>
    public void RevealAll(ITabletopController tabletopController, Action onComplete, FogOfWarReactorState state)
    {
        // Set the overarching visibility flag.
        state.MiniatureFogOfWar.SetMapIsCompletelyHidden(false);

        tabletopController.FogOfWarRevealAllAsync(()=>
        {
            // Hide all usually-opaque materials
            if (state.GameAuthority.Current == GameAuthority.eKind.StandaloneGM)
                state.MaterialFactory.BlankOutHiddenGridMaterials();

            tabletopController.GetMiniaturesAsync((List<IMiniature> minis)=>
            {
                SetMiniaturesVisibilityToAsync(minis, true, 0, tabletopController, onComplete, state);
            });
        });
    }
    
    /// <summary>
    /// Reveals one rectangle and then shows any hidden miniatures it uncovered. Under StandaloneGM
    /// the visibility check runs before the reveal, so materials are blanked only when this reveal
    /// makes the first area visible.
    /// </summary>
    public void RevealArea(Rect area, ITabletopController tabletopController, Action onComplete, FogOfWarReactorState state)
    {
        // Set the overarching visibility flag.
        state.MiniatureFogOfWar.SetMapIsCompletelyHidden(false);
            
        if (state.GameAuthority.Current == GameAuthority.eKind.StandaloneGM)
        {
            tabletopController.FogOfWarAGridIsVisibleAsync((bool aGridIsVisible)=>
            {
                // First, hide all usually-opaque materials if no grid is visible
                if (!aGridIsVisible)
                    state.MaterialFactory.BlankOutHiddenGridMaterials();

                // Now do the reveal
                tabletopController.FogOfWarRevealAreaAsync(area, false, ()=>
                {
                    RevealPostTasksAsync(tabletopController, onComplete, state);
                });
            });
        }
        else
        {
            // Trivial case just a reveal then post tasks
            tabletopController.FogOfWarRevealAreaAsync(area, false, ()=>
            {
                RevealPostTasksAsync(tabletopController, onComplete, state);
            });
        }
    }

    /// <summary>
    /// Multi-rectangle version in which the material check runs once, up front. processAfter
    /// decides whether the hidden-miniature pass runs after the last area.
    /// </summary>
    public void RevealAreas(List<Rect> areas, bool processAfter, ITabletopController tabletopController, Action onComplete, FogOfWarReactorState state)
    {
        // Set the overarching visibility flag.
        state.MiniatureFogOfWar.SetMapIsCompletelyHidden(false);

        if (state.GameAuthority.Current == GameAuthority.eKind.StandaloneGM)
        {
            tabletopController.FogOfWarAGridIsVisibleAsync((bool aGridIsVisible)=>
            {
                // First, hide all usually-opaque materials if no grid is visible
                if (!aGridIsVisible)
                    state.MaterialFactory.BlankOutHiddenGridMaterials();

                RevealAreasOnly(areas, 0, processAfter, tabletopController, onComplete, state);
            });
        }
        else
        {
            RevealAreasOnly(areas, 0, processAfter, tabletopController, onComplete, state);
        }
    }

    private void RevealAreasOnly(List<Rect> areas, int index, bool processAfter, ITabletopController tabletopController, Action onComplete, FogOfWarReactorState state)
    {
        // Areas are revealed in list order, and each is followed by an optimize before the next
        // starts; with an empty list only the processAfter branch runs.
        if (index < areas.Count)
        {
            tabletopController.FogOfWarRevealAreaAsync(areas[index], false, ()=>
            {
                // Perform optimization and then do the next area reveal
                tabletopController.FogOfWarOptimizeAsync(()=> 
                {
                    RevealAreasOnly(areas, index + 1, processAfter, tabletopController, onComplete, state);});
            });
        }
        else if (processAfter)
            RevealPostTasksAsync(tabletopController, onComplete, state);
        else
            onComplete();
    }

    /// <summary>
    /// Reveals one grid square. Under StandaloneGM with no grid visible yet, materials are blanked
    /// and all hidden miniatures are re-hidden before the reveal; when some grid is already visible
    /// the reveal proceeds directly.
    /// </summary>
    public void RevealGrid(Vector3 gridPosition, ITabletopController tabletopController, Action onComplete, FogOfWarReactorState state)
    {
        // Set the overarching visibility flag.
        state.MiniatureFogOfWar.SetMapIsCompletelyHidden(false);
        
        if (state.GameAuthority.Current == GameAuthority.eKind.StandaloneGM)
        {
            tabletopController.FogOfWarAGridIsVisibleAsync((bool visible)=>
            {
                if (visible)
                    RevealGridOnly(gridPosition, tabletopController, onComplete, state);
                else
                {
                    state.MaterialFactory.BlankOutHiddenGridMaterials();
                    
                    // Rehide all hidden miniatures before revealing the grid.
                    tabletopController.GetMiniaturesAsync((List<IMiniature> allMinis)=>
                    {
                        RehideMiniaturesIfHiddenAsync(allMinis, 0, tabletopController, ()=>
                        {
                            RevealGridOnly(gridPosition, tabletopController, onComplete, state);
                        }, state);
                    });
                }
            });
        }
        else
            RevealGridOnly(gridPosition, tabletopController, onComplete, state);
    }

    /// <summary>
    /// After the square is revealed, miniatures on the fog-hidden layer within the corner-reaching
    /// sphere go to the hidden-only walk so they can become visible; miniatures elsewhere are not
    /// touched.
    /// </summary>
    private void RevealGridOnly(Vector3 gridPosition, ITabletopController tabletopController, Action onComplete, FogOfWarReactorState state)
    {
        // Any actions are done, so reveal the grid now
        tabletopController.FogOfWarRevealGridAsync(gridPosition, true, ()=>
        {
            // Find all hidden miniatures on this grid and make them visible.
            Vector3 tmpCenter = gridPosition + new Vector3(0.5f, 0f, 0.5f);
            const float diagonals = 0.707107f;  // = ((1f / 1.414214f) * 2f) * 0.5f;
            // Same centre and radius as in HideGrid, but the query targets the hidden-by-fog
            // layer.
            List<IMiniature> minis = state.PhysicsWrapper.OverlapSphereForMiniatures(tmpCenter, diagonals, ModelFactory.LayerMaskMiniaturesHiddenByFogOfWar);
            
            SetMiniaturesVisibilityIfHiddenAsync(minis, false, 0, tabletopController, onComplete, state);
        });
    }
    
    /// <summary>
    /// Reveals up to maxBlockSize grids from startIndex, counting offset from 0, then runs one
    /// optimize. With 600 positions, startIndex 516 and maxBlockSize 258, offsets 0 to 83 reveal
    /// indices 516 to 599, and the array end stops the block early. The optimize runs even when no
    /// grid was revealed.
    /// </summary>
    private void RevealGridsInBlock(Vector3[] gridPositions, int startIndex, int offset, int maxBlockSize, ITabletopController tabletopController, Action onComplete, FogOfWarReactorState state)
    {
        int index = startIndex + offset;
        if (offset < maxBlockSize && index < gridPositions.Length)
        {
            tabletopController.FogOfWarRevealGridAsync(gridPositions[index], false, ()=>
            {
                RevealGridsInBlock(gridPositions, startIndex, offset + 1, maxBlockSize, tabletopController, onComplete, state);
            });
        }
        else
        {
            // Cleanup by optimizing at the end of the block.
            SafeDebug.LogWithTime("FogOfWarReactorInternal.RevealGridsInBlock() completing, calling end-of-block optimize.");
            tabletopController.FogOfWarOptimizeAsync(()=>
            {
                SafeDebug.LogWithTime("End-of-block optimize is complete.");
                onComplete();
            });
        }
    }
    
    /// <summary>
    /// Clears the hidden flag and adjusts materials, reveals all grids in blocks, then optionally
    /// runs the hidden-miniature pass; onComplete waits for all three.
    /// </summary>
    public void RevealGridsInBlocks(Vector3[] gridPositions, int maxBlockSize, bool processAfter, ITabletopController tabletopController, Action onComplete, FogOfWarReactorState state)
    {
        RevealPreparation(tabletopController, ()=>
        {
            RevealGridsInBlocksOnly(gridPositions, 0, maxBlockSize, tabletopController, ()=>
            {
                if (processAfter)
                    RevealPostTasksAsync(tabletopController, onComplete, state);
                else
                    onComplete();
            }, state);
        }, state);
    }
    
    /// <summary>
    /// Handles one block per call. After a block's optimize finishes, the next call is queued on
    /// state.TaskQueue at start + maxBlockSize instead of being made directly, so each block runs
    /// as its own queued task. With 600 positions and blocks of 258, calls start at 0, 258, 516 and
    /// 774, and the call at 774 completes.
    /// </summary>
    public void RevealGridsInBlocksOnly(Vector3[] gridPositions, int start, int maxBlockSize, ITabletopController tabletopController, Action onComplete, FogOfWarReactorState state)
    {
        SafeDebug.LogWithTime("FogOfWarReactorInternal.RevealGridsInBlocksOnly() with index: " + start);
        if (start < gridPositions.Length)
        {
            RevealGridsInBlock(gridPositions, start, 0, maxBlockSize, tabletopController, ()=>
            {
                // Now queue the next series of reveals
                int startBlockIndex = start + maxBlockSize;
                
                SafeDebug.LogWithTime("FogOfWarReactorInternal.RevealGridsInBlocksOnly() queueing subsequent call with index: " + startBlockIndex);
                state.TaskQueue.Enqueue(()=> 
                {
                    RevealGridsInBlocksOnly(gridPositions, startBlockIndex, maxBlockSize, tabletopController, onComplete, state);
                });
            }, state);
        }
        else
        {
            SafeDebug.LogWithTime(SafeDebug.eRichTextColour.orange, "FogOfWarReactorInternal.RevealGridsInBlocksOnly() completing.");
            // The end-of-block optimize is enough.
            onComplete();
        }
    }

    /// <summary>
    /// Reveals every position in order, with no blocking, optimizing or queuing.
    /// </summary>
    private void RevealGridsOnly(Vector3[] gridPositions, ITabletopController tabletopController, Action onComplete, FogOfWarReactorState state)
    {
        RevealGridForGrids(gridPositions, 0, tabletopController, onComplete, state);
    }

    // Reveals all grids contained with the specified 1D array of Vector3
    private void RevealGridForGrids(Vector3[] gridPositions, int index, ITabletopController tabletopController, Action onComplete, FogOfWarReactorState state)
    {
        // Each reveal starts only after the previous one has reported completion; an empty array
        // completes at once.
        if (index < gridPositions.Length)
        {
            tabletopController.FogOfWarRevealGridAsync(gridPositions[index], false, ()=>
            {
                RevealGridForGrids(gridPositions, index + 1, tabletopController, onComplete, state);
            });
        }
        else
            onComplete();
    }

    /// <summary>
    /// Fetches every miniature and lets the hidden-only walk recompute the visibility of each one
    /// still flagged Hidden, so miniatures on newly revealed grids can show.
    /// </summary>
    private void RevealPostTasksAsync(ITabletopController tabletopController, Action onComplete, FogOfWarReactorState state)
    {
        SafeDebug.LogWithTime(SafeDebug.eRichTextColour.orange, "FogOfWarReactorInternal.RevealPostTasksAsync().");
        
        tabletopController.GetMiniaturesAsync((List<IMiniature> minis)=>
        {
            SetMiniaturesVisibilityIfHiddenAsync(minis, false, 0, tabletopController, onComplete, state);
        });
    }

    /// <summary>
    /// Shared prelude for block reveals that clears the whole-map-hidden flag. Under StandaloneGM
    /// it blanks hidden-grid materials if no grid was visible before the reveal begins.
    /// </summary>
    private void RevealPreparation(ITabletopController tabletopController, Action onComplete, FogOfWarReactorState state)
    {
        state.MiniatureFogOfWar.SetMapIsCompletelyHidden(false);
        
        if (state.GameAuthority.Current == GameAuthority.eKind.StandaloneGM)
        {
            tabletopController.FogOfWarAGridIsVisibleAsync((bool visible)=>
            {
                // First, hide all usually-opaque materials if no grid is visible
                if (!visible)
                    state.MaterialFactory.BlankOutHiddenGridMaterials();
            
                onComplete();
            });
        }
        else
            onComplete();
    }
}
