/*
 * Decides how a miniature is drawn under fog. SetMiniatureVisibility derives visibility from the
 * squares the miniature covers and changes the display only when forced or when the current hidden
 * flag disagrees. SetMiniatureVisibilityTo applies a given visibility unconditionally. In both, a
 * hidden miniature is darkened for a multiplayer GM, darkened for a standalone GM only when the
 * map is completely hidden, and otherwise has rendering and raycast hits disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using ZalraDor;

public class MiniatureFogOfWarInternal
{
    public MiniatureFogOfWarInternal(MiniatureFogOfWarState state)
    {
        state.GameAuthority.Changed += (k) => OnGameAuthorityChanged(k, state);
    }

    private void OnGameAuthorityChanged(GameAuthority.eKind authority, MiniatureFogOfWarState state)
    {        
    }

    private void OnShowGridChanged(bool showGrid, MiniatureFogOfWarState state)
    {        
    }

    public void SetMapIsCompletelyHidden(bool completelyHidden, MiniatureFogOfWarState state)
    {
        state.MapIsCompletelyHidden = completelyHidden;
    }

    public void SetMiniatureVisibility(IMiniature mini, bool force, ITabletopController tabletopController, MiniatureFogOfWarState state)    
	{
		// Covered squares depend on the size derived from the miniature's size category.
		float size = MeshFactory.SizeFromSizeCategory(mini.SizeCategory);				
        List<Vector3> positions = MapUtils.SquaresCoveredByMiniature(mini, size);
        // One visible covered square is enough. The loop stops at the first one, so a miniature
        // covering four squares with one visible is shown.
        bool visible = false;
        foreach (var pos in positions)
        {
            if (state.Tabletop.FogOfWarTree.PositionIsVisible(pos))
            {
                visible = true;
                break;
            }
        }
        
		if (visible) 
        {
            // A miniature that is already shown is not redrawn unless force is set.
            if (force || mini.Hidden)
            {
                mini.DisplayNormally(state.Tabletop.IsTopDownView, state.Materials, tabletopController);
            }					
		}
		else if (force || !mini.Hidden)
        {
			// Reached when no covered square is visible and either force is set or the miniature
			// is not currently hidden.
			switch (state.GameAuthority.Current)
			{
				case GameAuthority.eKind.MultiplayerGM:
					mini.SetDark(state.Tabletop.IsTopDownView, state.Materials);
					break;
				case GameAuthority.eKind.StandaloneGM:
					// for standalone gm display darken to gm if map is visible otherwise make invisible altogether
					if (state.MapIsCompletelyHidden)
					{												
						mini.SetDark(state.Tabletop.IsTopDownView, state.Materials);
					}
					else
					{
						mini.DisableRenderingAndRaycastHits(tabletopController);
					}
					break;
				// Any other authority gets neither the dark display nor raycast hits.
				default:
					mini.DisableRenderingAndRaycastHits(tabletopController);
					break;
			}					
		}
	}

    public void SetMiniatureVisibilityTo(IMiniature mini, bool visible, ITabletopController tabletopController, MiniatureFogOfWarState state)
    { 
		// Unlike SetMiniatureVisibility, there is no fog-tree lookup or Hidden check, so the
		// display is always reapplied.
		if (visible) 
        {
            mini.DisplayNormally(state.Tabletop.IsTopDownView, state.Materials, tabletopController);
		}
		else
		{
            switch (state.GameAuthority.Current)
			{
				case GameAuthority.eKind.MultiplayerGM:
					mini.SetDark(state.Tabletop.IsTopDownView, state.Materials );
					break;
				case GameAuthority.eKind.StandaloneGM:
					// for standalone gm display darken to gm if map is visible otherwise make invisible altogether
					if (state.MapIsCompletelyHidden)
					{												
						mini.SetDark(state.Tabletop.IsTopDownView, state.Materials );
					}
					else
					{
						mini.DisableRenderingAndRaycastHits(tabletopController);
					}					
					break;
				default:				
					mini.DisableRenderingAndRaycastHits(tabletopController);
					break;				
			}		
		}        
    }	
}
